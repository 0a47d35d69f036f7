// Stand-in for the outside library Syncfusion.Blazor (not served by any registry): buttons.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Buttons
{
    /// <summary>A switch drawn as a checkbox, bound two-way through Checked/CheckedChanged.</summary>
    public class SfSwitch<TChecked> : ComponentBase
    {
        [Parameter] public string CssClass { get; set; }
        [Parameter] public string OnLabel { get; set; }
        [Parameter] public string OffLabel { get; set; }
        [Parameter] public TChecked Checked { get; set; }
        [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<TChecked>> CheckedExpression { get; set; }

        private bool IsOn => Checked is true;

        private async Task OnChange(ChangeEventArgs e)
        {
            var on = e.Value is true || (e.Value is string text && bool.TryParse(text, out var parsed) && parsed);
            Checked = (TChecked)(object)on;
            await CheckedChanged.InvokeAsync(Checked);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", $"sf-switch form-check form-switch {CssClass}");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "checkbox");
            builder.AddAttribute(4, "class", "form-check-input");
            builder.AddAttribute(5, "checked", IsOn);
            builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            builder.CloseElement();
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "form-check-label");
            // One text beside the checkbox shows OnLabel or OffLabel; Syncfusion draws its own
            // switch and shows these labels inside it.
            builder.AddContent(9, IsOn ? OnLabel : OffLabel);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
