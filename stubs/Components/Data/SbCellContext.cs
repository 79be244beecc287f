// Stand-in for ValdeRa.VelneNix, which no registry serves.
namespace ValdeRa.VelneNix.Components.Data;

public record SbCellContext<TItem>(TItem Item);
