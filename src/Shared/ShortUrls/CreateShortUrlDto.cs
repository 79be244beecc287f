/*
 * Input for a new link; the service validates DestinationUrl and fills in the code, activity and
 * creation time itself.
 */
using System;

namespace ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;

public class CreateShortUrlDto
{
    public string DestinationUrl { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public DateTime? ExpiresAt { get; set; }
    public string CreatedByModule { get; set; } = string.Empty;
}
