namespace ValdeRa.ZalnoLor.ZalnoLor.ShortLinkGenerator;

/// <summary>
/// Marks the module's texts, in ShortLinkGeneratorResource.resx beside this file.
/// </summary>
public class ShortLinkGeneratorResource
{
}
