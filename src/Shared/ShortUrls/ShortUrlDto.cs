/*
 * A link as the service stores and returns it. Because it is a record, `with { }` produces the
 * shallow copies the service hands out.
 */
using System;

namespace ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;

public record ShortUrlDto
{
    public Guid Id { get; set; }
    public string ShortCode { get; set; } = string.Empty;
    public string DestinationUrl { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// The configured base URL followed by the short code, set once at creation.
    /// </summary>
    public string FullShortUrl { get; set; } = string.Empty;
    public int ClickCount { get; set; }
    public bool IsActive { get; set; }
    public DateTime? ExpiresAt { get; set; }
    public string CreatedByModule { get; set; } = string.Empty;
    public DateTime CreationTime { get; set; }
}
