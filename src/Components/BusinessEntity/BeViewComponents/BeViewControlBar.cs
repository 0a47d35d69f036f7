/*
 * Renders the toolbar above a record and keeps it current with the cascaded edit state. On
 * initialization it subscribes to the edit-mode and record-change events of SbeEditState, each
 * handler queues a redraw, and Dispose removes both handlers. BuildRenderTree lays out a left
 * group with the controller title and the record's display text, and a right group with the view
 * switcher, the required-field switch, the field visibility slider and the action queue list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.BusinessController;
using Silver.Blazor.Components.User;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

/// <summary>
/// The bar above a record: controller and record titles, view switcher, visibility filters and
/// the record's action queue. It redraws when the record or the edit mode changes.
/// </summary>
public class BeViewControlBar : SilverSolutionComponentBase, IDisposable
{
    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState SbeEditState { get; set; }

    protected override void OnInitialized()
    {
        // These subscriptions are paired with the removals in Dispose; the events hold delegates
        // to this component, so without the removals the handlers would keep running after it is
        // gone.
        SbeEditState.OnEditModeChange += OnEditModeChange;
        SbeEditState.OnSbeChange += OnSbeChange;
    }

    /// <summary>
    /// InvokeAsync runs StateHasChanged on the component's dispatcher, because the events can be
    /// raised from code outside the render cycle; the changed flag is ignored, so every record
    /// change redraws.
    /// </summary>
    private void OnEditModeChange() => InvokeAsync(StateHasChanged);
    private void OnSbeChange(bool changed) => InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "beview-control-bar d-flex flex-wrap align-items-center justify-content-between");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-items-center");
        builder.OpenComponent<ControllerTitle>(4);
        builder.CloseComponent();
        builder.OpenComponent<BusinessEntityDisplayText>(5);
        builder.AddComponentParameter(6, "Sbe", SbeEditState.Sbe);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-flex flex-wrap align-items-center gap-2");
        builder.OpenComponent<CompactViewSwitcher>(9);
        builder.CloseComponent();
        builder.OpenComponent<BeViewRequiredFieldVisibilitySwitch>(10);
        builder.CloseComponent();
        builder.OpenComponent<BeViewFieldsVisibilitySlider>(11);
        builder.CloseComponent();
        builder.OpenComponent<UserActionQueueList>(12);
        builder.AddComponentParameter(13, "AccessType", UserActionQueueList.ActionHandlerAccessLevel.BusinessEntity);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    public void Dispose()
    {
        SbeEditState.OnEditModeChange -= OnEditModeChange;
        SbeEditState.OnSbeChange -= OnSbeChange;
    }
}
