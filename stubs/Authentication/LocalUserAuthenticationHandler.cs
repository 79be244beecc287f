// Stand-in for the framework's sign-in, which is not rebuilt here: every request is signed in as one
// local user, holding the permissions listed, comma-separated, in the setting LocalUser:Permissions.
using System;
using System.Linq;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ValdeRa.ZalnoLor.UI.Blazor.Authentication;

public class LocalUserAuthenticationHandler(
    IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SchemeName = "LocalUser";
    public const string PermissionClaimType = "Permission";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var permissions = (configuration["LocalUser:Permissions"] ?? string.Empty)
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var identity = new ClaimsIdentity(
            permissions.Select(permission => new Claim(PermissionClaimType, permission)).Append(new Claim(ClaimTypes.Name, "local user")),
            SchemeName);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
    }
}
