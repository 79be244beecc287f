/*
 * Reads the user's create, edit and delete rights once, then loads one page of links from the link
 * service using the current filter, sort string and page index. Filter and sort changes restart at
 * the first page, while pager moves keep the chosen index. Create, edit and delete all go through
 * TryChangeAsync, which reloads the list on success. On a refusal it shows the service's
 * ArgumentException message as a browser alert. The dialog flags and the entity being created,
 * edited or deleted persist here between events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ValdeRa.VelneNix.Contracts.Data;
using ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;
using ValdeRa.ZalnoLor.ZalnoLor.ShortLinkGenerator;

namespace ValdeRa.ZalnoLor.ShortLinkGenerator.Blazor.Pages.ShortLinkGenerator;

/// <summary>
/// The state and handlers of ShortLinkManagement; the page itself only builds the render tree.
/// </summary>
public abstract class ShortLinkManagementBase : ComponentBase
{
    /// <summary>
    /// Displayed URLs longer than this are cut to this many characters plus an ellipsis; see
    /// GetTrimmedUrl.
    /// </summary>
    private const int TrimmedUrlLength = 60;

    /// <summary>
    /// Stays null until a header is clicked, so the service falls back to newest first by
    /// CreationTime.
    /// </summary>
    private string? currentSorting;
    /// <summary>
    /// The row awaiting delete confirmation, set by PromptDeleteAsync and cleared whenever the
    /// delete dialog closes.
    /// </summary>
    private ShortUrlDto? deletingEntity;

    [Inject] protected IStringLocalizer<ShortLinkGeneratorResource> L { get; set; } = default!;
    [Inject] private IShortUrlAppService ShortUrlAppService { get; set; } = default!;
    [Inject] private IAuthorizationService AuthorizationService { get; set; } = default!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = default!;

    /// <summary>
    /// Computed once in OnInitializedAsync, so a change of rights shows only after the component is
    /// created again.
    /// </summary>
    protected bool HasCreatePermission { get; private set; }
    protected bool HasEditPermission { get; private set; }
    protected bool HasDeletePermission { get; private set; }

    protected IReadOnlyList<ShortUrlDto> ShortUrlList { get; private set; } = [];
    protected bool IsLoading { get; private set; }
    /// <summary>
    /// Zero-based. SkipCount is PageIndex * PageSize, so index 1 skips the first 10 links.
    /// </summary>
    protected int PageIndex { get; private set; }
    protected int PageSize { get; } = 10;
    protected int TotalCount { get; private set; }
    protected string FilterText { get; set; } = string.Empty;
    /// <summary>
    /// Reflects FilterText as of the last load, not as it is being typed.
    /// </summary>
    protected bool HasActiveFilters { get; private set; }

    protected CreateShortUrlDto NewEntity { get; private set; } = new();
    protected bool IsCreateDialogOpen { get; set; }
    /// <summary>
    /// A date-only view of the DateTime the DTO holds, for the date input.
    /// </summary>
    protected DateOnly? NewEntityExpiresAt => ToDate(NewEntity.ExpiresAt);

    protected ShortUrlDto EditingEntityDto { get; private set; } = new();
    protected UpdateShortUrlDto EditingEntity { get; private set; } = new();
    protected bool IsEditDialogOpen { get; set; }
    protected DateOnly? EditingEntityExpiresAt => ToDate(EditingEntity.ExpiresAt);

    protected bool IsDeleteDialogOpen { get; private set; }

    /// <summary>
    /// Awaits the cascaded authentication state, checks each of the three change policies for that
    /// user, then loads the first page.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var user = (await AuthenticationStateTask).User;
        HasCreatePermission = (await AuthorizationService.AuthorizeAsync(user, ShortLinkGeneratorPermissions.Create)).Succeeded;
        HasEditPermission = (await AuthorizationService.AuthorizeAsync(user, ShortLinkGeneratorPermissions.Edit)).Succeeded;
        HasDeletePermission = (await AuthorizationService.AuthorizeAsync(user, ShortLinkGeneratorPermissions.Delete)).Succeeded;
        await GetShortUrlsAsync();
    }

    /// <summary>
    /// Replaces the list and total from one service call; HasActiveFilters is set here so it
    /// matches the data actually loaded.
    /// </summary>
    private async Task GetShortUrlsAsync()
    {
        IsLoading = true;
        var result = await ShortUrlAppService.GetListAsync(new GetShortUrlListDto
        {
            Filter = FilterText,
            Sorting = currentSorting,
            SkipCount = PageIndex * PageSize,
            MaxResultCount = PageSize
        });
        ShortUrlList = result.Items;
        TotalCount = result.TotalCount;
        HasActiveFilters = !string.IsNullOrEmpty(FilterText);
        IsLoading = false;
    }

    protected Task RefreshAsync() => GetShortUrlsAsync();

    /// <summary>
    /// Page 0 is needed because the old page index may lie past the end of the newly filtered or
    /// sorted result.
    /// </summary>
    protected Task ApplyFiltersAsync()
    {
        PageIndex = 0;
        return GetShortUrlsAsync();
    }

    protected Task ClearFiltersAsync()
    {
        FilterText = string.Empty;
        return ApplyFiltersAsync();
    }

    /// <summary>
    /// Only Enter applies the filter; other keys leave the list unchanged.
    /// </summary>
    protected Task HandleFilterKeyDown(KeyboardEventArgs e) => e.Key == "Enter" ? ApplyFiltersAsync() : Task.CompletedTask;

    protected Task OnPageIndexChangedAsync(int pageIndex)
    {
        PageIndex = pageIndex;
        return GetShortUrlsAsync();
    }

    protected Task OnSortChangedAsync(SbSort sort)
    {
        // Builds the service's sort string: DestinationUrl descending gives "DestinationUrl DESC",
        // and ascending sends the bare field name.
        currentSorting = sort.Direction == SbSortDirection.Descending ? sort.Field + " DESC" : sort.Field;
        return ApplyFiltersAsync();
    }

    protected Task OnNewEntityExpiresAtChanged(DateOnly? value)
    {
        // Stores midnight of the chosen date; clearing the picker gives null, meaning no expiry.
        NewEntity.ExpiresAt = value?.ToDateTime(TimeOnly.MinValue);
        return Task.CompletedTask;
    }

    protected Task OpenCreateModalAsync()
    {
        // A fresh DTO each time, so text from a cancelled dialog does not reappear.
        NewEntity = new CreateShortUrlDto();
        IsCreateDialogOpen = true;
        return Task.CompletedTask;
    }

    protected Task CloseCreateModalAsync()
    {
        IsCreateDialogOpen = false;
        return Task.CompletedTask;
    }

    /// <summary>
    /// On refusal the dialog stays open, so the user can correct the input.
    /// </summary>
    protected async Task CreateShortUrlAsync()
    {
        if (await TryChangeAsync(() => ShortUrlAppService.CreateAsync(NewEntity)))
        {
            IsCreateDialogOpen = false;
            await ShowMessageAsync(L["SavedSuccessfully"]);
        }
    }

    protected Task OnEditingEntityExpiresAtChanged(DateOnly? value)
    {
        EditingEntity.ExpiresAt = value?.ToDateTime(TimeOnly.MinValue);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Copies the editable fields into a separate UpdateShortUrlDto so that typing in the dialog
    /// does not alter the listed row. EditingEntityDto keeps the id and the read-only fields.
    /// </summary>
    protected Task OpenEditModalAsync(ShortUrlDto shortUrl)
    {
        EditingEntityDto = shortUrl;
        EditingEntity = new UpdateShortUrlDto
        {
            DestinationUrl = shortUrl.DestinationUrl,
            Description = shortUrl.Description,
            ExpiresAt = shortUrl.ExpiresAt,
            IsActive = shortUrl.IsActive
        };
        IsEditDialogOpen = true;
        return Task.CompletedTask;
    }

    protected Task CloseEditModalAsync()
    {
        IsEditDialogOpen = false;
        return Task.CompletedTask;
    }

    protected async Task UpdateShortUrlAsync()
    {
        if (await TryChangeAsync(() => ShortUrlAppService.UpdateAsync(EditingEntityDto.Id, EditingEntity)))
        {
            IsEditDialogOpen = false;
            await ShowMessageAsync(L["SavedSuccessfully"]);
        }
    }

    protected Task PromptDeleteAsync(ShortUrlDto shortUrl)
    {
        deletingEntity = shortUrl;
        // Opening and closing share OnDeleteDialogOpenChanged, so the flag and deletingEntity
        // change together.
        return OnDeleteDialogOpenChanged(true);
    }

    /// <summary>
    /// Bound to the dialog's open state; any close, whether by cancel, dismissal or confirmation,
    /// forgets deletingEntity.
    /// </summary>
    protected Task OnDeleteDialogOpenChanged(bool open)
    {
        IsDeleteDialogOpen = open;
        if (!open)
        {
            deletingEntity = null;
        }
        return Task.CompletedTask;
    }

    protected Task CancelDelete() => OnDeleteDialogOpenChanged(false);

    protected async Task DeleteConfirmedAsync()
    {
        // Captured before closing, because closing sets deletingEntity to null.
        var shortUrl = deletingEntity!;
        await OnDeleteDialogOpenChanged(false);
        // The result is not needed: the dialog is already closed, and a refusal is still alerted
        // by TryChangeAsync.
        await TryChangeAsync(() => ShortUrlAppService.DeleteAsync(shortUrl.Id));
    }

    protected async Task CopyShortLinkAsync(string url, bool notify)
    {
        try
        {
            // Writes through the browser clipboard API. A JavaScript failure arrives as a
            // JSException and is reported by alert instead.
            await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", url);
        }
        catch (JSException)
        {
            await ShowMessageAsync(L["CopyFailed"]);
            return;
        }
        // With notify false the copy is silent on success; failures are reported either way.
        if (notify)
        {
            await ShowMessageAsync(L["CopiedToClipboard"]);
        }
    }

    /// <summary>
    /// An 80-character URL becomes its first 60 characters plus one ellipsis character; 60 or fewer
    /// stay as they are.
    /// </summary>
    protected static string GetTrimmedUrl(string url) =>
        url.Length > TrimmedUrlLength ? url[..TrimmedUrlLength] + "…" : url;

    /// <summary>
    /// Reloads the list after the change, or shows the service's message when it refuses it.
    /// </summary>
    private async Task<bool> TryChangeAsync(Func<Task> change)
    {
        try
        {
            await change();
            await GetShortUrlsAsync();
            return true;
        }
        catch (ArgumentException exception)
        {
            // Only ArgumentException, the service's refusal, is caught, and the list is not
            // reloaded. Any other exception propagates to the caller.
            await ShowMessageAsync(exception.Message);
            return false;
        }
    }

    /// <summary>
    /// Messages appear as a blocking browser alert through JS interop.
    /// </summary>
    private async Task ShowMessageAsync(string message) => await JSRuntime.InvokeVoidAsync("alert", message);

    /// <summary>
    /// Drops the time of day; null stays null.
    /// </summary>
    private static DateOnly? ToDate(DateTime? value) => value.HasValue ? DateOnly.FromDateTime(value.Value) : null;
}
