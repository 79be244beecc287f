using System;
using System.Threading.Tasks;

namespace ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;

public interface IShortUrlAppService
{
    Task<PagedResultDto<ShortUrlDto>> GetListAsync(GetShortUrlListDto input);

    Task<ShortUrlDto> CreateAsync(CreateShortUrlDto input);

    Task<ShortUrlDto> UpdateAsync(Guid id, UpdateShortUrlDto input);

    Task DeleteAsync(Guid id);

    /// <summary>
    /// Returns the destination of an active, unexpired link and counts the click; null for any other code.
    /// </summary>
    Task<string?> ResolveAsync(string shortCode);
}
