// Stand-in for ValdeRa.VelneNix, which no registry serves.
using Microsoft.AspNetCore.Components;

namespace ValdeRa.VelneNix.Components.Data;

/// <summary>
/// Renders nothing itself: it adds itself to the grid around it, which draws its header and cells.
/// </summary>
public class SbColumn<TItem> : ComponentBase
{
    [CascadingParameter] public SbDataGrid<TItem> Grid { get; set; } = default!;
    [Parameter] public string? Field { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public bool Sortable { get; set; } = true;
    [Parameter] public string? Width { get; set; }
    [Parameter] public string? Format { get; set; }
    [Parameter] public RenderFragment<SbCellContext<TItem>>? CellTemplate { get; set; }

    protected override void OnInitialized() => Grid.AddColumn(this);
}
