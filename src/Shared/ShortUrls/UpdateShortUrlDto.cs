/*
 * Editable fields of an existing link; an update overwrites all four on the stored link, IsActive
 * included.
 */
using System;

namespace ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;

public class UpdateShortUrlDto
{
    public string DestinationUrl { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public DateTime? ExpiresAt { get; set; }
    public bool IsActive { get; set; }
}
