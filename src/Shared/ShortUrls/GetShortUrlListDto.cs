namespace ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;

/// <summary>
/// Sorting is a field name, followed by " DESC" for descending order.
/// </summary>
public class GetShortUrlListDto
{
    public string? Filter { get; set; }
    public string? Sorting { get; set; }
    public int SkipCount { get; set; }
    public int MaxResultCount { get; set; }
}
