// Stand-in for ValdeRa.VelneNix, which no registry serves.
namespace ValdeRa.VelneNix.Components.Overlays;

public enum SbDialogSize
{
    Small,
    Large
}
