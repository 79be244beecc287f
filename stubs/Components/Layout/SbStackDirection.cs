// Stand-in for ValdeRa.VelneNix, which no registry serves.
namespace ValdeRa.VelneNix.Components.Layout;

public enum SbStackDirection
{
    Row,
    Column
}

public enum SbAlign
{
    Center
}

public enum SbJustify
{
    SpaceBetween,
    End
}
