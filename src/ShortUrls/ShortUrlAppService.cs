/*
 * Implements the link service over a dictionary keyed by Id. Create and update validate the
 * destination before changing the store. Listing filters, sorts and pages the stored links, and
 * resolving finds a code by value and counts the click on the stored entry. Short codes are random
 * seven-character strings, drawn until none in the store matches. A bad destination or an unknown
 * id surfaces as ArgumentException, which the page shows to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;

namespace ValdeRa.ZalnoLor.ShortLinkGenerator.ShortUrls;

/// <summary>
/// Holds the links in memory for every circuit, so each call takes the lock, and hands out copies.
/// </summary>
public class ShortUrlAppService(IConfiguration configuration) : IShortUrlAppService
{
    /// <summary>
    /// 62 letters and digits; at seven characters that allows 62^7, about 3.5 trillion, codes.
    /// </summary>
    private const string CodeCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
    private const int CodeLength = 7;

    /// <summary>
    /// Keyed by Id; uniqueness of ShortCode is kept by NewShortCode, not by the dictionary.
    /// </summary>
    private readonly Dictionary<Guid, ShortUrlDto> links = [];
    private readonly Lock linksLock = new();

    public Task<PagedResultDto<ShortUrlDto>> GetListAsync(GetShortUrlListDto input)
    {
        // No sorting means newest first; "ClickCount DESC" splits into the field ClickCount and
        // the direction DESC.
        var sorting = (input.Sorting ?? "CreationTime DESC").Split(' ');
        // Field names not listed here, Description included, fall back to CreationTime.
        Func<ShortUrlDto, object> key = sorting[0] switch
        {
            nameof(ShortUrlDto.ShortCode) => link => link.ShortCode,
            nameof(ShortUrlDto.DestinationUrl) => link => link.DestinationUrl,
            nameof(ShortUrlDto.ClickCount) => link => link.ClickCount,
            nameof(ShortUrlDto.IsActive) => link => link.IsActive,
            _ => link => link.CreationTime
        };
        lock (linksLock)
        {
            // Case-insensitive substring match on code or destination; a null or empty filter
            // keeps every link.
            var found = links.Values.Where(link => string.IsNullOrEmpty(input.Filter)
                || link.ShortCode.Contains(input.Filter, StringComparison.OrdinalIgnoreCase)
                || link.DestinationUrl.Contains(input.Filter, StringComparison.OrdinalIgnoreCase)).ToList();
            // Only an exact second word DESC sorts descending; anything else, "desc" included,
            // sorts ascending.
            var sorted = sorting.Length > 1 && sorting[1] == "DESC" ? found.OrderByDescending(key) : found.OrderBy(key);
            // Pages after sorting and copies each item so callers cannot alter stored links. With
            // 11 matches, SkipCount 10 and MaxResultCount 10 give one item.
            var page = sorted.Skip(input.SkipCount).Take(input.MaxResultCount).Select(link => link with { }).ToList();
            return Task.FromResult(new PagedResultDto<ShortUrlDto>(page, found.Count));
        }
    }

    public Task<ShortUrlDto> CreateAsync(CreateShortUrlDto input)
    {
        // Validation runs before the lock, so a refused destination changes nothing.
        CheckDestinationUrl(input.DestinationUrl);
        lock (linksLock)
        {
            // Drawn inside the lock, so two concurrent creates cannot both take the same free
            // code.
            var shortCode = NewShortCode();
            var link = new ShortUrlDto
            {
                Id = Guid.NewGuid(),
                ShortCode = shortCode,
                DestinationUrl = input.DestinationUrl,
                Description = input.Description,
                FullShortUrl = configuration["ShortLinkGenerator:BaseUrl"] + shortCode,
                IsActive = true,
                ExpiresAt = input.ExpiresAt,
                CreatedByModule = input.CreatedByModule,
                CreationTime = DateTime.Now
            };
            links.Add(link.Id, link);
            return Task.FromResult(link with { });
        }
    }

    public Task<ShortUrlDto> UpdateAsync(Guid id, UpdateShortUrlDto input)
    {
        CheckDestinationUrl(input.DestinationUrl);
        lock (linksLock)
        {
            // Throws ArgumentException for an unknown id before anything is written.
            var link = Find(id);
            link.DestinationUrl = input.DestinationUrl;
            link.Description = input.Description;
            link.ExpiresAt = input.ExpiresAt;
            link.IsActive = input.IsActive;
            return Task.FromResult(link with { });
        }
    }

    public Task DeleteAsync(Guid id)
    {
        lock (linksLock)
        {
            // Find throws for an unknown id, so deleting a missing link is refused rather than
            // ignored.
            links.Remove(Find(id).Id);
        }
        return Task.CompletedTask;
    }

    public Task<string?> ResolveAsync(string shortCode)
    {
        lock (linksLock)
        {
            // A linear scan by code. Inactive or expired links are treated like unknown codes, and
            // an ExpiresAt equal to now already counts as expired.
            var link = links.Values.FirstOrDefault(link => link.ShortCode == shortCode
                && link.IsActive && (link.ExpiresAt == null || link.ExpiresAt > DateTime.Now));
            if (link == null)
            {
                return Task.FromResult<string?>(null);
            }
            // Incremented on the stored entry under the lock, so concurrent clicks are each
            // counted.
            link.ClickCount++;
            return Task.FromResult<string?>(link.DestinationUrl);
        }
    }

    private ShortUrlDto Find(Guid id) =>
        links.TryGetValue(id, out var link) ? link : throw new ArgumentException("This short link no longer exists.");

    private string NewShortCode()
    {
        string shortCode;
        do
        {
            // Each of the seven characters is drawn independently from CodeCharacters.
            shortCode = new string(Random.Shared.GetItems(CodeCharacters.AsSpan(), CodeLength));
        }
        while (links.Values.Any(link => link.ShortCode == shortCode));
        return shortCode;
    }

    private static void CheckDestinationUrl(string destinationUrl)
    {
        // Relative addresses are refused, as is any scheme other than http or https, such as ftp.
        if (!Uri.TryCreate(destinationUrl, UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            throw new ArgumentException("The destination URL must be an absolute http or https address.");
        }
    }
}
