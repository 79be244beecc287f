/*
 * Builds the short-link management page directly as a render tree: a toolbar, a filter bar, a
 * paged and sortable grid of short URLs, and create, edit and delete dialogs. The state,
 * permission flags, localized strings and event handlers it wires in are inherited from
 * ShortLinkManagementBase, so this class only turns that state into component parameters and
 * callbacks. Each small helper wraps one component in its own render region, which lets every
 * caller number its frames from zero without clashing with sibling frames. Optional settings are
 * emitted only when a value is supplied, so the component keeps its own default otherwise.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ValdeRa.ZalnoLor.ShortLinkGenerator.Shared.ShortUrls;
using ValdeRa.ZalnoLor.ZalnoLor.ShortLinkGenerator;
using ValdeRa.ZalnoLor.UI.Blazor.Components;
using ValdeRa.VelneNix.Components;
using ValdeRa.VelneNix.Components.Actions;
using ValdeRa.VelneNix.Components.Common;
using ValdeRa.VelneNix.Components.Data;
using ValdeRa.VelneNix.Components.Feedback;
using ValdeRa.VelneNix.Components.Forms;
using ValdeRa.VelneNix.Components.Layout;
using ValdeRa.VelneNix.Components.Overlays;
using ValdeRa.VelneNix.Components.Surfaces;
using ValdeRa.VelneNix.Components.Typography;
using ValdeRa.VelneNix.Contracts.Data;

namespace ValdeRa.ZalnoLor.ShortLinkGenerator.Blazor.Pages.ShortLinkGenerator;

/// <summary>
/// Only users meeting the short-links permission policy can reach this route.
/// </summary>
[Authorize(ShortLinkGeneratorPermissions.ShortLinks)]
[Route("/short-link/short-links")]
public class ShortLinkManagement : ShortLinkManagementBase
{
    /// <summary>
    /// The top-level sequence numbers are split across the builders: the toolbar region is 0, the
    /// content stack 1, and the create, edit and delete dialogs 2, 3 and 4. The dialogs are always
    /// in the tree, and their Open parameter decides whether they are shown.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        BuildToolbar(builder);
        BuildContent(builder);
        BuildCreateDialog(builder);
        BuildEditDialog(builder);
        BuildDeleteDialog(builder);
    }

    private void BuildToolbar(RenderTreeBuilder builder)
    {
        // The region gives the toolbar its own sequence space, so the component inside can start
        // again at 0.
        builder.OpenRegion(0);
        builder.OpenComponent<ZalnoLorPageToolbar>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(toolbar =>
        {
            // The create button appears only with create permission, while Refresh is always
            // present, so the toolbar is never empty.
            if (HasCreatePermission)
            {
                AddButton(toolbar, 0, L["CreateShortLink"], OpenCreateModalAsync, SbColor.Primary, icon: "plus");
            }
            AddButton(toolbar, 1, L["Refresh"], RefreshAsync, SbColor.Primary, SbButtonVariant.Outlined, icon: "refresh");
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        // Two cards are stacked vertically with gap 4: filters first, then the grid.
        AddStack(builder, 1, content =>
        {
            content.OpenComponent<SbCard>(0);
            content.AddAttribute(1, "ChildContent", (RenderFragment)BuildFilterBar);
            content.CloseComponent();
            content.OpenComponent<SbCard>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)BuildGrid);
            content.CloseComponent();
        }, SbStackDirection.Column, 4);
    }

    private void BuildFilterBar(RenderTreeBuilder builder)
    {
        AddStack(builder, 0, bar =>
        {
            // The filter inputs wrap on narrow widths; the active-filter block is added only when
            // the base class reports filters in effect.
            AddStack(bar, 0, BuildFilterFields, SbStackDirection.Row, 2, SbAlign.Center, true);
            if (HasActiveFilters)
            {
                AddStack(bar, 1, BuildActiveFilters, SbStackDirection.Column, 1);
            }
        }, SbStackDirection.Row, 4, SbAlign.Center, true, SbJustify.SpaceBetween);
    }

    private void BuildFilterFields(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "filter-field");
        // The keydown handler sits on the wrapper div, so key presses bubbling up from the text
        // field inside it reach HandleFilterKeyDown.
        builder.AddAttribute(2, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleFilterKeyDown));
        builder.OpenElement(3, "label");
        builder.AddAttribute(4, "class", "filter-field-label");
        builder.AddContent(5, (string)L["Filter"]);
        builder.CloseElement();
        // The label is null because the label element above already names the field. Typing only
        // updates FilterText; the filter is applied from the Search button or the key handler, not
        // on each change.
        AddTextField(builder, 6, null, L["SearchByCodeOrUrl"], "Clearable", FilterText,
            value => FilterText = value, () => FilterText, "search");
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "filter-field");
        // Aligning to the bottom keeps the Search button level with the labeled input next to it.
        builder.AddAttribute(9, "style", "align-self: flex-end;");
        AddButton(builder, 10, L["Search"], ApplyFiltersAsync, SbColor.Primary, icon: "search");
        builder.CloseElement();
    }

    private void BuildActiveFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "filter-label");
        AddIcon(builder, 2, "filter", SbSize.Small);
        builder.AddContent(3, " ");
        builder.AddContent(4, (string)L["Filter"]);
        builder.AddContent(5, ":");
        builder.CloseElement();
        // The chip row currently holds only a small ghost Clear button, which calls
        // ClearFiltersAsync.
        AddStack(builder, 6, chips =>
            AddButton(chips, 0, L["Clear"], ClearFiltersAsync, SbColor.Secondary, SbButtonVariant.Ghost, SbSize.Small, "x", SbSize.Small),
            SbStackDirection.Row, 2, SbAlign.Center, true);
    }

    private void BuildGrid(RenderTreeBuilder builder)
    {
        // Paging and sorting state live in the base class: the grid receives the current page,
        // size and total, and reports changes back through the two callbacks.
        builder.OpenComponent<SbDataGrid<ShortUrlDto>>(0);
        builder.AddComponentParameter(1, "Items", ShortUrlList);
        builder.AddComponentParameter(2, "Loading", IsLoading);
        builder.AddComponentParameter(3, "Striped", true);
        builder.AddComponentParameter(4, "Hoverable", true);
        builder.AddComponentParameter(5, "PageIndex", PageIndex);
        builder.AddComponentParameter(6, "PageSize", PageSize);
        // The value is converted to long because component parameters are assigned from the boxed
        // object without numeric conversion, so the boxed type has to match the parameter type.
        builder.AddComponentParameter(7, "TotalCount", (long)TotalCount);
        builder.AddComponentParameter(8, "PageIndexChanged", EventCallback.Factory.Create<int>(this, OnPageIndexChangedAsync));
        builder.AddComponentParameter(9, "OnSortChanged", EventCallback.Factory.Create<SbSort>(this, OnSortChangedAsync));
        // Rows are keyed by their Id text, so the grid can keep row identity across re-renders and
        // page changes.
        builder.AddComponentParameter(10, "KeySelector", new Func<ShortUrlDto, string>(item => item.Id.ToString()));
        builder.AddAttribute(11, "EmptyTemplate", (RenderFragment)BuildEmptyState);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)BuildColumns);
        builder.CloseComponent();
    }

    private void BuildEmptyState(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SbEmptyState>(0);
        builder.AddComponentParameter(1, "Class", "text-center p-5");
        builder.AddComponentParameter(2, "Title", (string)L["ShortLinks"]);
        // The empty state reuses the search hint string as its description.
        builder.AddComponentParameter(3, "Description", (string)L["SearchByCodeOrUrl"]);
        builder.AddAttribute(4, "Icon", (RenderFragment)(icon => AddIcon(icon, 0, "link", SbSize.ExtraLarge)));
        builder.CloseComponent();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        // The actions column has no field, so it cannot be bound or sorted. Each cell template
        // captures its own row item for the action handlers.
        AddColumn(builder, 0, null, L["Actions"], false, "160px",
            context => cell => BuildActionsCell(cell, context.Item));

        AddColumn(builder, 1, "ShortCode", L["ShortCode"], true, null,
            context => cell => BuildShortCodeCell(cell, context.Item));

        // Sortable is left null here, so the grid's default decides whether this column sorts; the
        // URL is shortened for display by GetTrimmedUrl.
        AddColumn(builder, 2, "DestinationUrl", L["DestinationUrl"], null, null,
            context => cell => cell.AddContent(0, GetTrimmedUrl(context.Item.DestinationUrl)));

        AddColumn(builder, 3, "ClickCount", L["ClickCount"], true, "120px",
            context => cell => AddBadge(cell, SbColor.Primary, context.Item.ClickCount));

        AddColumn(builder, 4, "IsActive", L["IsActive"], true, "120px",
            context => cell => AddBadge(cell,
                context.Item.IsActive ? SbColor.Success : SbColor.Secondary,
                (string)(context.Item.IsActive ? L["Yes"] : L["No"])));

        // No template is given, so the grid renders the CreationTime field itself using the format
        // string, for example 2024-03-05 14:07.
        AddColumn(builder, 5, "CreationTime", L["CreatedAt"], true, "180px", format: "yyyy-MM-dd HH:mm");
    }

    private void BuildActionsCell(RenderTreeBuilder builder, ShortUrlDto item)
    {
        // Copy is always offered, while Edit and Delete depend on their permission flags. Each
        // icon keeps its fixed sequence (0, 1, 2) even when a sibling is skipped, so diffing stays
        // stable when permissions differ.
        AddStack(builder, 0, actions =>
        {
            if (HasEditPermission)
            {
                AddIconAction(actions, 0, L["Edit"], "edit", () => OpenEditModalAsync(item));
            }
            // Passing true as the second argument is the only variant used on this page.
            AddIconAction(actions, 1, L["CopyLink"], "copy", () => CopyShortLinkAsync(item.FullShortUrl, true));
            if (HasDeletePermission)
            {
                AddIconAction(actions, 2, L["Delete"], "trash", () => PromptDeleteAsync(item), SbColor.Danger);
            }
        }, SbStackDirection.Row, 1);
    }

    /// <summary>
    /// Static because it reads only the row item passed in.
    /// </summary>
    private static void BuildShortCodeCell(RenderTreeBuilder builder, ShortUrlDto item)
    {
        AddStack(builder, 0, cell =>
        {
            cell.OpenComponent<SbText>(0);
            cell.AddComponentParameter(1, "Class", "fw-semibold");
            cell.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, item.ShortCode)));
            cell.CloseComponent();
            // The link is added only when a full short URL exists, so blank values show the code
            // alone. The link opens in a new tab.
            if (!string.IsNullOrWhiteSpace(item.FullShortUrl))
            {
                cell.OpenComponent<SbLink>(3);
                cell.AddComponentParameter(4, "Href", item.FullShortUrl);
                cell.AddComponentParameter(5, "Target", "_blank");
                cell.AddAttribute(6, "ChildContent", (RenderFragment)(link => link.AddContent(0, item.FullShortUrl)));
                cell.CloseComponent();
            }
        }, gap: 1);
    }

    private void BuildCreateDialog(RenderTreeBuilder builder)
    {
        // The OpenChanged lambda writes the dialog's visibility back into IsCreateDialogOpen, and
        // the close button runs CloseCreateModalAsync. Fields bind straight into NewEntity, which
        // also acts as the form model.
        AddDialog(builder, 2, L["CreateShortLink"], SbDialogSize.Large, IsCreateDialogOpen,
            EventCallback.Factory.Create<bool>(this, value => IsCreateDialogOpen = value),
            CloseCreateModalAsync,
            content => AddForm(content, NewEntity, CreateShortUrlAsync, fields =>
            {
                // "Required" is passed as the flag name, so the text field gets Required set to
                // true.
                AddTextField(fields, 0, L["DestinationUrl"], L["EnterDestinationUrl"], "Required", NewEntity.DestinationUrl,
                    value => NewEntity.DestinationUrl = value, () => NewEntity.DestinationUrl);
                AddDescriptionField(fields, 1, NewEntity.Description, value => NewEntity.Description = value);
                // The expiry date goes through NewEntityExpiresAt and its change handler rather
                // than binding a NewEntity member directly.
                AddExpiresAtField(fields, 2, NewEntityExpiresAt, OnNewEntityExpiresAtChanged);
                // This field has a label but no placeholder and no flag.
                AddTextField(fields, 3, L["CreatedByModule"], null, null, NewEntity.CreatedByModule,
                    value => NewEntity.CreatedByModule = value, () => NewEntity.CreatedByModule);
            }),
            footer => AddDialogFooter(footer, CloseCreateModalAsync, L["Save"], CreateShortUrlAsync, SbColor.Primary));
    }

    private void BuildEditDialog(RenderTreeBuilder builder)
    {
        // The form model is EditingEntity, while the short code is shown from EditingEntityDto in
        // a read-only field.
        AddDialog(builder, 3, L["EditShortLink"], SbDialogSize.Large, IsEditDialogOpen,
            EventCallback.Factory.Create<bool>(this, value => IsEditDialogOpen = value),
            CloseEditModalAsync,
            content => AddForm(content, EditingEntity, UpdateShortUrlAsync, fields =>
            {
                // "ReadOnly" sets ReadOnly to true on the field. The setter is still wired, but
                // the field is not editable.
                AddTextField(fields, 0, L["ShortCode"], null, "ReadOnly", EditingEntityDto.ShortCode,
                    value => EditingEntityDto.ShortCode = value, () => EditingEntityDto.ShortCode);
                AddTextField(fields, 1, L["DestinationUrl"], null, "Required", EditingEntity.DestinationUrl,
                    value => EditingEntity.DestinationUrl = value, () => EditingEntity.DestinationUrl);
                AddDescriptionField(fields, 2, EditingEntity.Description, value => EditingEntity.Description = value);
                AddExpiresAtField(fields, 3, EditingEntityExpiresAt, OnEditingEntityExpiresAtChanged);

                // The checkbox uses sequences 4 to 7 directly in the fields fragment. This does
                // not collide with the earlier fields, because each of those sits inside its own
                // region numbered 0 to 3.
                fields.OpenComponent<SbCheckbox>(4);
                fields.AddComponentParameter(5, "Label", (string)L["IsActive"]);
                fields.AddComponentParameter(6, "Value", EditingEntity.IsActive);
                fields.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => EditingEntity.IsActive = value));
                fields.CloseComponent();
            }),
            footer => AddDialogFooter(footer, CloseEditModalAsync, L["Save"], UpdateShortUrlAsync, SbColor.Primary));
    }

    private void BuildDeleteDialog(RenderTreeBuilder builder)
    {
        // The delete dialog passes no close handler, so OnCloseButtonClick is not set. Its
        // visibility changes go to OnDeleteDialogOpenChanged instead of a plain assignment.
        AddDialog(builder, 4, L["Delete"], SbDialogSize.Small, IsDeleteDialogOpen,
            EventCallback.Factory.Create<bool>(this, OnDeleteDialogOpenChanged),
            null,
            content =>
            {
                content.OpenComponent<SbText>(0);
                content.AddAttribute(1, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)L["AreYouSureToDelete"])));
                content.CloseComponent();
                content.OpenComponent<SbText>(2);
                content.AddComponentParameter(3, "Color", SbColor.Muted);
                content.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)L["ThisActionCannotBeUndone"])));
                content.CloseComponent();
            },
            footer => AddDialogFooter(footer, CancelDelete, L["Delete"], DeleteConfirmedAsync, SbColor.Danger));
    }

    /// <summary>
    /// Wraps SbDialog in a region at the caller's sequence, so the three dialogs can reuse the same
    /// internal numbers. OnCloseButtonClick is added only when a close handler is given.
    /// </summary>
    private void AddDialog(RenderTreeBuilder builder, int sequence, string title, SbDialogSize size, bool open,
        EventCallback<bool> openChanged, Func<Task>? onClose, RenderFragment content, RenderFragment footer)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SbDialog>(0);
        if (onClose != null)
        {
            builder.AddComponentParameter(1, "OnCloseButtonClick", EventCallback.Factory.Create(this, onClose));
        }
        builder.AddComponentParameter(2, "Size", size);
        builder.AddComponentParameter(3, "Title", title);
        builder.AddComponentParameter(4, "Open", open);
        builder.AddComponentParameter(5, "OpenChanged", openChanged);
        builder.AddAttribute(6, "ChildContent", content);
        builder.AddAttribute(7, "Footer", footer);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Cancel uses the outlined variant with the default color, and the confirm button uses the
    /// caller's text and color. Both are right-aligned.
    /// </summary>
    private void AddDialogFooter(RenderTreeBuilder builder, Func<Task> onCancel, string confirmText, Func<Task> onConfirm, SbColor confirmColor)
    {
        AddStack(builder, 0, buttons =>
        {
            AddButton(buttons, 0, L["Cancel"], onCancel, variant: SbButtonVariant.Outlined);
            AddButton(buttons, 1, confirmText, onConfirm, confirmColor);
        }, SbStackDirection.Row, 2, justify: SbJustify.End);
    }

    /// <summary>
    /// The EditContext argument from OnValidSubmit is ignored; the factory adapts the parameterless
    /// handler. The caller's fields are placed in a vertical stack with gap 3.
    /// </summary>
    private void AddForm(RenderTreeBuilder builder, object model, Func<Task> onValidSubmit, RenderFragment fields)
    {
        builder.OpenComponent<SbForm>(0);
        builder.AddComponentParameter(1, "Model", model);
        builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmit));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(form => AddStack(form, 0, fields, gap: 3)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The flag argument names a boolean parameter to set to true, for example "Clearable",
    /// "Required" or "ReadOnly". Value, ValueChanged and ValueExpression are passed together, as
    /// bound inputs use the expression to identify the member for validation messages.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string? label, string? placeholder, string? flag,
        string value, Action<string> setValue, Expression<Func<string>> valueExpression, string? icon = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SbTextField<string>>(0);
        if (label != null)
        {
            builder.AddComponentParameter(1, "Label", label);
        }
        if (placeholder != null)
        {
            builder.AddComponentParameter(2, "Placeholder", placeholder);
        }
        if (flag != null)
        {
            builder.AddComponentParameter(3, flag, true);
        }
        builder.AddComponentParameter(4, "Value", value);
        // Creating the callback with this as receiver means this component handles the event and
        // re-renders after setValue runs.
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(6, "ValueExpression", valueExpression);
        if (icon != null)
        {
            // The icon fragment opens a fresh builder, so its sequence restarts at 0.
            builder.AddAttribute(7, "StartIcon", (RenderFragment)(iconBuilder => AddIcon(iconBuilder, 0, icon)));
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// A three-row text area with fixed localized label and helper text. Unlike AddTextField, it
    /// passes no ValueExpression.
    /// </summary>
    private void AddDescriptionField(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SbTextArea>(0);
        builder.AddComponentParameter(1, "Label", (string)L["Description"]);
        builder.AddComponentParameter(2, "Rows", 3);
        builder.AddComponentParameter(3, "HelperText", (string)L["DescriptionHelp"]);
        builder.AddComponentParameter(4, "Value", value);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The date picker takes a nullable DateOnly, so a cleared date reaches onChanged as null.
    /// </summary>
    private void AddExpiresAtField(RenderTreeBuilder builder, int sequence, DateOnly? value, Func<DateOnly?, Task> onChanged)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SbDatePicker>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<DateOnly?>(this, onChanged));
        builder.AddComponentParameter(3, "Label", (string)L["ExpiresAt"]);
        builder.AddComponentParameter(4, "Placeholder", (string)L["ExpiresAt"]);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Color, variant, size and icon are all optional and emitted only when given. The click
    /// callback discards the mouse event arguments and just awaits onClick.
    /// </summary>
    private void AddButton(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick,
        SbColor? color = null, SbButtonVariant? variant = null, SbSize? size = null, string? icon = null, SbSize? iconSize = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SbButton>(0);
        if (color.HasValue)
        {
            builder.AddComponentParameter(1, "Color", color.Value);
        }
        if (variant.HasValue)
        {
            builder.AddComponentParameter(2, "Variant", variant.Value);
        }
        if (size.HasValue)
        {
            builder.AddComponentParameter(3, "Size", size.Value);
        }
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        if (icon != null)
        {
            // iconSize may be null, in which case AddIcon leaves the icon at its default size.
            builder.AddAttribute(5, "StartIcon", (RenderFragment)(iconBuilder => AddIcon(iconBuilder, 0, icon, iconSize)));
        }
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps a small icon button in a tooltip. The button has no visible text, so the same text is
    /// also set as its aria label.
    /// </summary>
    private void AddIconAction(RenderTreeBuilder builder, int sequence, string text, string icon, Func<Task> onClick, SbColor? color = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SbTooltip>(0);
        builder.AddComponentParameter(1, "Text", text);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<SbIconButton>(0);
            tooltip.AddComponentParameter(1, "Size", SbSize.Small);
            if (color.HasValue)
            {
                tooltip.AddComponentParameter(2, "Color", color.Value);
            }
            tooltip.AddComponentParameter(3, "AriaLabel", text);
            tooltip.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            tooltip.AddAttribute(5, "Icon", (RenderFragment)(iconBuilder => AddIcon(iconBuilder, 0, icon)));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Field, sortable, width, format and cell template are each set only when supplied. The
    /// actions column, for example, has no Field and relies entirely on its template.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string? field, string title,
        bool? sortable = null, string? width = null, RenderFragment<SbCellContext<ShortUrlDto>>? cellTemplate = null, string? format = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SbColumn<ShortUrlDto>>(0);
        if (field != null)
        {
            builder.AddComponentParameter(1, "Field", field);
        }
        builder.AddComponentParameter(2, "Title", title);
        if (sortable.HasValue)
        {
            builder.AddComponentParameter(3, "Sortable", sortable.Value);
        }
        if (width != null)
        {
            builder.AddComponentParameter(4, "Width", width);
        }
        if (format != null)
        {
            builder.AddComponentParameter(5, "Format", format);
        }
        if (cellTemplate != null)
        {
            builder.AddAttribute(6, "CellTemplate", cellTemplate);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The content is typed as object, so both the numeric click count and the localized yes/no
    /// text can be passed. There is no region here, so callers use it as the only content of a cell
    /// fragment.
    /// </summary>
    private static void AddBadge(RenderTreeBuilder builder, SbColor color, object content)
    {
        builder.OpenComponent<SbBadge>(0);
        builder.AddComponentParameter(1, "Color", color);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(badge => badge.AddContent(0, content)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wrap is a plain bool and is emitted only when true; the nullable options are emitted only
    /// when they have values. The content fragment is always attached.
    /// </summary>
    private static void AddStack(RenderTreeBuilder builder, int sequence, RenderFragment content,
        SbStackDirection? direction = null, int? gap = null, SbAlign? align = null, bool wrap = false, SbJustify? justify = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SbStack>(0);
        if (direction.HasValue)
        {
            builder.AddComponentParameter(1, "Direction", direction.Value);
        }
        if (gap.HasValue)
        {
            builder.AddComponentParameter(2, "Gap", gap.Value);
        }
        if (align.HasValue)
        {
            builder.AddComponentParameter(3, "Align", align.Value);
        }
        if (wrap)
        {
            builder.AddComponentParameter(4, "Wrap", true);
        }
        if (justify.HasValue)
        {
            builder.AddComponentParameter(5, "Justify", justify.Value);
        }
        builder.AddAttribute(6, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Size is emitted only when given, so the icon otherwise uses its default size.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string name, SbSize? size = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SbIcon>(0);
        builder.AddComponentParameter(1, "Name", name);
        if (size.HasValue)
        {
            builder.AddComponentParameter(2, "Size", size.Value);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
