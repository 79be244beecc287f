using System.Collections.Generic;

namespace ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;

/// <summary>
/// TotalCount counts every item that the filter matched, not only the page in Items.
/// </summary>
public record PagedResultDto<T>(IReadOnlyList<T> Items, int TotalCount);
