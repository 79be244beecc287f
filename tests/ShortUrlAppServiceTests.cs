/*
 * Tests the in-memory link service directly, without a host. It covers filtering, sorting and
 * paging, the refusal of bad destinations and unknown ids, and which resolves count a click. xUnit
 * builds a new instance for each test, so each test gets its own service with empty configuration
 * and no links carried over.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;
using ValdeRa.ZalnoLor.ShortLinkGenerator.ShortUrls;
using Xunit;

namespace ShortLinkGenerator.Tests;

public class ShortUrlAppServiceTests
{
    private readonly ShortUrlAppService service = new(new ConfigurationBuilder().Build());

    [Fact]
    public async Task FilterFindsCodeOrUrlAndTotalCountsBeforePaging()
    {
        // The upper-case host shows that URL matching ignores case.
        var apple = await Create("https://APPLE.example/");
        await Create("https://apple.example/pie");
        var pear = await Create("https://pear.example/");
        // One click on apple, so sorting by ClickCount DESC puts it first.
        await service.ResolveAsync(apple.ShortCode);

        // Both apple links match; MaxResultCount 1 returns one of them while TotalCount still
        // reports 2.
        var byUrl = await service.GetListAsync(new GetShortUrlListDto { Filter = "apple", MaxResultCount = 1 });
        // The upper-cased code still finds pear, since code matching also ignores case.
        var byCode = await service.GetListAsync(new GetShortUrlListDto { Filter = pear.ShortCode.ToUpperInvariant(), MaxResultCount = 10 });
        var byClicks = await service.GetListAsync(new GetShortUrlListDto { Sorting = "ClickCount DESC", MaxResultCount = 10 });

        Assert.Equal((2, 1), (byUrl.TotalCount, byUrl.Items.Count));
        Assert.Equal(pear.Id, byCode.Items.Single().Id);
        Assert.Equal(apple.Id, byClicks.Items[0].Id);
    }

    [Theory]
    [InlineData("example.com/page")]
    [InlineData("ftp://example.com/file")]
    public async Task BadDestinationIsRefused(string destinationUrl)
    {
        // A stored link, used to show that a refused update leaves it unchanged.
        var link = await Create("https://example.com/");

        // One value has no scheme and so is not absolute; the other uses a scheme other than http
        // or https.
        await Assert.ThrowsAsync<ArgumentException>(() => service.CreateAsync(new CreateShortUrlDto { DestinationUrl = destinationUrl }));
        await Assert.ThrowsAsync<ArgumentException>(() => service.UpdateAsync(link.Id, new UpdateShortUrlDto { DestinationUrl = destinationUrl }));

        var stored = (await service.GetListAsync(new GetShortUrlListDto { MaxResultCount = 10 })).Items;
        // The refused create added no link, and the refused update left the stored destination
        // unchanged.
        Assert.Equal("https://example.com/", Assert.Single(stored).DestinationUrl);
    }

    [Fact]
    public async Task UnknownIdIsRefused()
    {
        // Both operations look the id up through Find. The update's URL is valid, so the refusal
        // comes from the random id.
        await Assert.ThrowsAsync<ArgumentException>(() => service.UpdateAsync(Guid.NewGuid(), new UpdateShortUrlDto { DestinationUrl = "https://example.com/" }));
        await Assert.ThrowsAsync<ArgumentException>(() => service.DeleteAsync(Guid.NewGuid()));
    }

    [Fact]
    public async Task ResolveCountsClicksOfActiveUnexpiredLinksOnly()
    {
        // Expires in a day, so it still resolves.
        var active = await service.CreateAsync(new CreateShortUrlDto { DestinationUrl = "https://example.com/a", ExpiresAt = DateTime.Now.AddDays(1) });
        var inactive = await service.CreateAsync(new CreateShortUrlDto { DestinationUrl = "https://example.com/i" });
        // Deactivated through an update, since a created link always starts active.
        await service.UpdateAsync(inactive.Id, new UpdateShortUrlDto { DestinationUrl = inactive.DestinationUrl, IsActive = false });
        // Already expired at creation; the service does not refuse past dates.
        var expired = await service.CreateAsync(new CreateShortUrlDto { DestinationUrl = "https://example.com/e", ExpiresAt = DateTime.Now.AddDays(-1) });

        Assert.Equal("https://example.com/a", await service.ResolveAsync(active.ShortCode));
        Assert.Null(await service.ResolveAsync(inactive.ShortCode));
        Assert.Null(await service.ResolveAsync(expired.ShortCode));
        // A code that was never created also resolves to null.
        Assert.Null(await service.ResolveAsync("unknown"));

        // Only the successful resolve counted; refused resolves leave ClickCount at 0.
        var clicks = (await service.GetListAsync(new GetShortUrlListDto { MaxResultCount = 10 })).Items.ToDictionary(link => link.Id, link => link.ClickCount);
        Assert.Equal((1, 0, 0), (clicks[active.Id], clicks[inactive.Id], clicks[expired.Id]));
    }

    private Task<ShortUrlDto> Create(string destinationUrl) =>
        service.CreateAsync(new CreateShortUrlDto { DestinationUrl = destinationUrl });
}
