/*
 * Shows a Required/All switch bound to the edit state's RequiredOnly flag, but only when the
 * entity has at least one required property. Flipping the switch writes the flag back through
 * CheckedChanged. The PeriorityChanged subscription, added in OnInitialized and removed in
 * Dispose, redraws the switch when the flag changes.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Syncfusion.Blazor.Buttons;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class BeViewRequiredFieldVisibilitySwitch : SilverSolutionComponentBase, IDisposable
{

    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState SbeEditState { get; set; }

    // Another switch on the page may change the flag; this one shows it too.
    protected override void OnInitialized() => SbeEditState.PeriorityState.PeriorityChanged += OnPeriorityChanged;
    /// <summary>
    /// InvokeAsync moves the re-render onto the renderer's context, because the event may be raised
    /// from outside it.
    /// </summary>
    private void OnPeriorityChanged() => InvokeAsync(StateHasChanged);
    public void Dispose() => SbeEditState.PeriorityState.PeriorityChanged -= OnPeriorityChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Evaluated on each render; with no required property the component outputs no markup at
        // all.
        var hasRequiredProperties = SbeEditState.Sbe.Data.Properties.Any(property => property.Required);
        if (!hasRequiredProperties)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "read-only-container");
        builder.AddMarkupContent(2, "<label>Visibility</label>\n        ");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class");

        builder.OpenComponent<SfSwitch<bool>>(5);
        builder.AddComponentParameter(6, "CssClass", "mr-1 required-switch");
        builder.AddComponentParameter(7, "OnLabel", "Required");
        builder.AddComponentParameter(8, "OffLabel", "All");
        builder.AddComponentParameter(9, "Checked", SbeEditState.PeriorityState.RequiredOnly);
        builder.AddComponentParameter(10, "CheckedChanged",
            EventCallback.Factory.Create<bool>(this, value => SbeEditState.PeriorityState.RequiredOnly = value));
        // Identifies the bound value for the switch, the way Blazor two-way binding passes it
        // alongside Checked and CheckedChanged.
        builder.AddComponentParameter(11, "CheckedExpression",
            (Expression<Func<bool>>)(() => SbeEditState.PeriorityState.RequiredOnly));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }
}
