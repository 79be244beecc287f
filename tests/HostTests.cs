/*
 * Runs the real host in memory through WebApplicationFactory. It checks the redirect route end to
 * end, and checks that the page answers according to the permissions configured for the local
 * user.
 */
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;
using ValdeRa.ZalnoLor.ShortLinkGenerator.ShortUrls;
using Xunit;

namespace ShortLinkGenerator.Tests;

/// <summary>
/// Starts the host program as the README does, on the test server.
/// </summary>
public class HostTests
{
    [Fact]
    public async Task ShortUrlRedirectsToItsDestinationAndCountsTheClick()
    {
        // The factory locates the application from the assembly of its type argument.
        using var host = new WebApplicationFactory<ShortUrlAppService>();
        var service = host.Services.GetRequiredService<IShortUrlAppService>();
        var link = await service.CreateAsync(new CreateShortUrlDto { DestinationUrl = "https://example.com/target" });
        // Redirects are not followed, so the 302 and its Location header can be inspected.
        var client = host.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        var response = await client.GetAsync(link.FullShortUrl);

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal("https://example.com/target", response.Headers.Location!.ToString());
        // With default newest-first sorting, one result is the single link created here; its count
        // shows the redirect registered a click.
        Assert.Equal(1, (await service.GetListAsync(new GetShortUrlListDto { MaxResultCount = 1 })).Items[0].ClickCount);
        // An unknown code gets 404 rather than a redirect.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/s/unknown")).StatusCode);
    }

    [Theory]
    [InlineData("ShortLinkGenerator.ShortLinks", HttpStatusCode.OK)]
    [InlineData("", HttpStatusCode.Forbidden)]
    public async Task PageNeedsTheViewPermission(string permissions, HttpStatusCode expected)
    {
        // Overrides LocalUser:Permissions, which the authentication handler turns into Permission
        // claims; an empty value means no claims, and the test expects 403.
        using var host = new WebApplicationFactory<ShortUrlAppService>()
            .WithWebHostBuilder(builder => builder.UseSetting("LocalUser:Permissions", permissions));

        var response = await host.CreateClient().GetAsync("/short-link/short-links");

        Assert.Equal(expected, response.StatusCode);
    }
}
