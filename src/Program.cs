/*
 * Configures and starts the web host with Razor components in interactive server mode,
 * localization, one shared link service, a local authentication scheme and one authorization
 * policy per permission. Requests to /s/{shortCode} are resolved by the link service and
 * redirected. Other pages are served by the components rooted at App.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using ValdeRa.ZalnoLor.ShortLinkGenerator;
using ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;
using ValdeRa.ZalnoLor.ShortLinkGenerator.ShortUrls;
using ValdeRa.ZalnoLor.UI.Blazor.Authentication;
using ValdeRa.ZalnoLor.ZalnoLor.ShortLinkGenerator;

var builder = WebApplication.CreateBuilder(args);
// Serves blazor.web.js to `dotnet run` in any environment, not only in Development.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddLocalization();
// A singleton, so every request and circuit shares one in-memory store, and links last as long as
// the process.
builder.Services.AddSingleton<IShortUrlAppService, ShortUrlAppService>();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddAuthentication(LocalUserAuthenticationHandler.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, LocalUserAuthenticationHandler>(LocalUserAuthenticationHandler.SchemeName, null);
builder.Services.AddAuthorization(options =>
{
    // Each policy is named after its permission and passes only when the user holds a Permission
    // claim with that same value, so AuthorizeAsync(user, permission) maps straight to a claim.
    foreach (var permission in ShortLinkGeneratorPermissions.All)
    {
        options.AddPolicy(permission, policy => policy.RequireClaim(LocalUserAuthenticationHandler.PermissionClaimType, permission));
    }
});

var app = builder.Build();

app.UseAntiforgery();
app.MapStaticAssets();
// A known, active, unexpired code gives a 302 redirect to its destination. Any code for which
// ResolveAsync returns null gives 404.
app.MapGet("/s/{shortCode}", async (string shortCode, IShortUrlAppService shortUrlAppService) =>
    await shortUrlAppService.ResolveAsync(shortCode) is { } destinationUrl ? Results.Redirect(destinationUrl) : Results.NotFound());
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
