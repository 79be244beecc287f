// Stand-in for ValdeRa.VelneNix, which no registry serves.
namespace ValdeRa.VelneNix.Components;

public enum SbColor
{
    Primary,
    Secondary,
    Success,
    Danger,
    Muted
}

public enum SbSize
{
    Small,
    ExtraLarge
}
