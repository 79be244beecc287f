// Stand-in for ValdeRa.VelneNix, which no registry serves.
namespace ValdeRa.VelneNix.Contracts.Data;

public record SbSort(string Field, SbSortDirection Direction);

public enum SbSortDirection
{
    Ascending,
    Descending
}
