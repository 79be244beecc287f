// Stand-in for ValdeRa.VelneNix, which no registry serves.
namespace ValdeRa.VelneNix.Components.Actions;

public enum SbButtonVariant
{
    Outlined,
    Ghost
}
