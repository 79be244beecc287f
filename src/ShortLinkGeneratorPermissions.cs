/*
 * Permission names derived from the ShortLinks prefix. A new constant must also be listed in All
 * to get a policy.
 */
namespace ValdeRa.ZalnoLor.ZalnoLor.ShortLinkGenerator;

public static class ShortLinkGeneratorPermissions
{
    public const string ShortLinks = "ShortLinkGenerator.ShortLinks";
    public const string Create = ShortLinks + ".Create";
    public const string Edit = ShortLinks + ".Edit";
    public const string Delete = ShortLinks + ".Delete";

    public static readonly string[] All = [ShortLinks, Create, Edit, Delete];
}
