/*
 * Component tests for the management page using bUnit. Each test gets a fresh container holding a
 * real in-memory link service, a fixed base URL, localization, and a test authorization state that
 * grants all four permissions. JS interop runs in loose mode, so clipboard and alert calls succeed
 * without setup and can still be verified. Links are mostly seeded through the service before
 * rendering. The page is then driven by its buttons and fields and checked through the rendered
 * markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ValdeRa.ZalnoLor.ShortLinkGenerator.Blazor.Pages.ShortLinkGenerator;
using ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;
using ValdeRa.ZalnoLor.ShortLinkGenerator.ShortUrls;
using ValdeRa.ZalnoLor.ZalnoLor.ShortLinkGenerator;
using Xunit;

namespace ShortLinkGenerator.Tests;

/// <summary>
/// Renders the real page with the real service and texts and the stand-in components, and drives it
/// through its own buttons and fields.
/// </summary>
public class ShortLinkManagementTests : BunitContext
{
    /// <summary>
    /// The same singleton the page receives, so links seeded here appear on the page and changes
    /// made there can be read back.
    /// </summary>
    private readonly IShortUrlAppService service;
    private readonly Bunit.TestDoubles.BunitAuthorizationContext authorization;

    public ShortLinkManagementTests()
    {
        // A fixed base URL keeps FullShortUrl predictable for assertions.
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["ShortLinkGenerator:BaseUrl"] = "http://localhost:5080/s/" })
            .Build());
        Services.AddLocalization();
        Services.AddSingleton<IShortUrlAppService, ShortUrlAppService>();
        authorization = AddAuthorization();
        // Signs in an authenticated user. SetPolicies then decides which of the page's
        // AuthorizeAsync calls succeed.
        authorization.SetAuthorized("local user");
        // All four policies pass by default; the view-only test narrows this.
        authorization.SetPolicies(ShortLinkGeneratorPermissions.All);
        service = Services.GetRequiredService<IShortUrlAppService>();
        // Loose mode answers any JS call without setup while still recording it for VerifyInvoke.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    [Fact]
    public void ListShowsEachLinkOrTheEmptyState()
    {
        // Rendered before any link exists, so the empty state must appear.
        Assert.Contains("Search by code or URL", Render<ShortLinkManagement>().Find(".sb-empty-state").TextContent);

        // A 100-character destination, a 20-character prefix plus 80 letters, to exercise
        // trimming.
        var link = Create("https://example.com/" + new string('a', 80));
        // A second render, so the page loads the link created after the first render.
        var cells = Render<ShortLinkManagement>().FindAll("tbody td").Select(cell => cell.TextContent.Trim()).ToList();

        // Index 1 holds the full short URL and index 2 the trimmed destination, followed by
        // clicks, activity and creation time.
        Assert.Contains(link.FullShortUrl, cells[1]);
        // The first 60 characters, meaning the 20-character prefix and 40 of the 80 letters,
        // followed by the ellipsis.
        Assert.Equal("https://example.com/" + new string('a', 40) + "…", cells[2]);
        // The collection comparison also requires exactly three cells after the destination.
        Assert.Equal(["0", "Yes", link.CreationTime.ToString("yyyy-MM-dd HH:mm")], cells[3..]);
    }

    [Fact]
    public void RefreshReloadsTheList()
    {
        // Rendered first, so the link created next is absent until Refresh reloads the list.
        var page = Render<ShortLinkManagement>();
        Create("https://example.com/new");

        Button(page, "Refresh").Click();

        Assert.Single(page.FindAll("tbody tr"));
    }

    [Fact]
    public void FilterBySearchOrEnterThenClear()
    {
        Create("https://example.com/apple");
        Create("https://example.com/pear");
        var page = Render<ShortLinkManagement>();

        // Upper-case input still matches, because the service filters case-insensitively.
        page.Find(".filter-field input").Input("APPLE");
        Button(page, "Search").Click();
        Assert.Single(page.FindAll("tbody tr"));
        // The Clear control appears only while the last load used a filter.
        Assert.Contains("Clear", page.Find(".filter-label").Parent!.TextContent);

        page.Find(".filter-field input").Input("pear");
        // Enter on the filter field applies the new filter without the Search button.
        page.Find(".filter-field").KeyDown(new KeyboardEventArgs { Key = "Enter" });
        Assert.Contains("pear", page.Find("tbody").TextContent);

        Button(page, "Clear").Click();
        Assert.Equal(2, page.FindAll("tbody tr").Count);
        // Clear empties the filter and reloads, which removes the filter label.
        Assert.Empty(page.FindAll(".filter-label"));
    }

    [Fact]
    public void PagerMovesBetweenPages()
    {
        // Eleven links against a page size of 10: the first page shows 10 and the second the one
        // left.
        for (var i = 0; i < 11; i++)
        {
            Create("https://example.com/" + i);
        }
        var page = Render<ShortLinkManagement>();
        Assert.Equal(10, page.FindAll("tbody tr").Count);

        Button(page, "Next").Click();

        Assert.Single(page.FindAll("tbody tr"));
        Assert.Contains("Page 2 of 2", page.Find(".sb-pager").TextContent);
    }

    [Fact]
    public void SortableHeaderSortsAscendingThenDescending()
    {
        // Created out of order, so neither creation order nor its reverse matches the sorted
        // order.
        Create("https://example.com/b");
        Create("https://example.com/a");
        Create("https://example.com/c");
        var page = Render<ShortLinkManagement>();

        // The second header button sorts by destination; a second click on the same header is
        // expected to reverse the order.
        page.FindAll("th button")[1].Click();
        Assert.Equal(["https://example.com/a", "https://example.com/b", "https://example.com/c"], Column(page, 2));

        page.FindAll("th button")[1].Click();
        Assert.Equal(["https://example.com/c", "https://example.com/b", "https://example.com/a"], Column(page, 2));
    }

    [Fact]
    public void CreateStoresTheLinkOrRefusesABadDestination()
    {
        var page = Render<ShortLinkManagement>();

        Button(page, "Create short link").Click();
        // Saving with an empty destination is refused: the service's message is alerted and the
        // dialog stays open.
        Button(page, "Save").Click();
        Assert.Contains("http or https", JSInterop.VerifyInvoke("alert").Arguments[0]!.ToString());
        Assert.NotEmpty(page.FindAll("[role=dialog]"));

        // The first input in the dialog is taken as the destination field.
        page.Find("[role=dialog] input").Input("https://example.com/created");
        // The date input stores midnight of the chosen day, checked below as 2099-01-31 00:00.
        page.Find("[role=dialog] input[type=date]").Change("2099-01-31");
        Button(page, "Save").Click();

        // A successful save closes the dialog and reloads the list.
        Assert.Empty(page.FindAll("[role=dialog]"));
        var link = Assert.Single(service.GetListAsync(new GetShortUrlListDto { MaxResultCount = 10 }).Result.Items);
        Assert.Equal(("https://example.com/created", new DateTime(2099, 1, 31)), (link.DestinationUrl, link.ExpiresAt));
        Assert.Contains(link.ShortCode, page.Find("tbody").TextContent);
    }

    [Fact]
    public void EditStoresTheChanges()
    {
        var link = Create("https://example.com/old");
        var page = Render<ShortLinkManagement>();

        page.Find("button[aria-label='Edit']").Click();
        // The read-only input shows the short code, which cannot be edited.
        Assert.Equal(link.ShortCode, page.Find("[role=dialog] input[readonly]").GetAttribute("value"));
        // Index 1 is the second dialog input, after the read-only code.
        page.FindAll("[role=dialog] input")[1].Input("https://example.com/new");
        // Unchecking the active box should make the active column show "No" after saving.
        page.Find("[role=dialog] input[type=checkbox]").Change(false);
        Button(page, "Save").Click();

        Assert.Equal(["https://example.com/new"], Column(page, 2));
        Assert.Equal("No", Column(page, 4).Single());
    }

    [Fact]
    public void DeleteRemovesTheLinkAndCancelKeepsIt()
    {
        Create("https://example.com/doomed");
        var page = Render<ShortLinkManagement>();

        page.Find("button[aria-label='Delete']").Click();
        // Cancel closes the dialog and keeps the link.
        Button(page, "Cancel").Click();
        Assert.Single(page.FindAll("tbody tr"));

        page.Find("button[aria-label='Delete']").Click();
        // Button requires exactly one match, which here is the dialog's confirm button.
        Button(page, "Delete").Click();
        Assert.Empty(page.FindAll("tbody tr"));
    }

    [Fact]
    public void CopyPutsTheRowsShortUrlOnTheClipboard()
    {
        Create("https://example.com/one");
        var second = Create("https://example.com/two");
        var page = Render<ShortLinkManagement>();

        // Index 0 is the newest link under the default order, so the link created second is the
        // one copied.
        page.FindAll("button[aria-label='Copy link']")[0].Click();

        Assert.Equal(second.FullShortUrl, JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments[0]);
        // A success alert follows the clipboard write.
        Assert.Equal("The link was copied to the clipboard.", JSInterop.VerifyInvoke("alert").Arguments[0]);
    }

    [Fact]
    public void ViewOnlyUserSeesNoCreateEditOrDelete()
    {
        // Only the view policy passes, so the create, edit and delete flags are false.
        authorization.SetPolicies(ShortLinkGeneratorPermissions.ShortLinks);
        Create("https://example.com/");

        var page = Render<ShortLinkManagement>();

        Assert.DoesNotContain("Create short link", page.Markup);
        Assert.Empty(page.FindAll("button[aria-label='Edit'], button[aria-label='Delete']"));
        // Copy is shown to a view-only user as well.
        Assert.Single(page.FindAll("button[aria-label='Copy link']"));
    }

    /// <summary>
    /// The service returns already completed tasks, so .Result does not block.
    /// </summary>
    private ShortUrlDto Create(string destinationUrl) =>
        service.CreateAsync(new CreateShortUrlDto { DestinationUrl = destinationUrl }).Result;

    /// <summary>
    /// Matches by trailing text, so content before the label is allowed; Single throws unless
    /// exactly one button matches.
    /// </summary>
    private static IElement Button(IRenderedComponent<ShortLinkManagement> page, string text) =>
        page.FindAll("button").Single(button => button.TextContent.Trim().EndsWith(text));

    /// <summary>
    /// The trimmed text of one cell per body row; index 2 is the destination.
    /// </summary>
    private static string[] Column(IRenderedComponent<ShortLinkManagement> page, int index) =>
        page.FindAll("tbody tr").Select(row => row.Children[index].TextContent.Trim()).ToArray();
}
