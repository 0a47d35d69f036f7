/*
 * Shows a range slider bound to the shared priority level of the cascaded edit state, topped by
 * the record's highest property priority. Dragging writes the level, and PeriorityChanged then
 * redraws every subscribed slider, this one included.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

/// <summary>
/// A range input from 1 to the highest priority of the record's properties that sets the edit
/// state's priority level.
/// </summary>
public class BeViewFieldsVisibilitySlider : SilverSolutionComponentBase, IDisposable
{
    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState SbeEditState { get; set; }

    // Another slider on the page may change the level; this one shows it too.
    protected override void OnInitialized() => SbeEditState.PeriorityState.PeriorityChanged += OnPeriorityChanged;
    private void OnPeriorityChanged() => InvokeAsync(StateHasChanged);
    /// <summary>
    /// Without this the state's event keeps a delegate to the removed component and keeps calling
    /// it.
    /// </summary>
    public void Dispose() => SbeEditState.PeriorityState.PeriorityChanged -= OnPeriorityChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // DefaultIfEmpty stops Max from throwing on a record with no properties, and Math.Max
        // keeps the top at least 1 so it never falls below min: priorities 2, 5, 3 give 5, while
        // none or all 0 give 1.
        var max = Math.Max(1, SbeEditState.Sbe.Data.Properties.Select(p => p.Mapping.Periority).DefaultIfEmpty(1).Max());

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "visibility-slider-container");
        builder.AddMarkupContent(2, "<label>Fields</label>");
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "range");
        builder.AddAttribute(5, "class", "form-range");
        builder.AddAttribute(6, "min", 1);
        builder.AddAttribute(7, "max", max);
        builder.AddAttribute(8, "step", 1);
        builder.AddAttribute(9, "value", SbeEditState.PeriorityState.Periority);
        builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
        {
            // A value that is not an integer is ignored, so the level stays as it was.
            if (int.TryParse(e.Value?.ToString(), out var level))
            {
                SbeEditState.PeriorityState.Periority = level;
            }
        }));
        builder.CloseElement();
        builder.CloseElement();
    }
}
