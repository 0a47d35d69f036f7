// Stand-in for the outside library Syncfusion.Blazor (not served by any registry): calendars.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Calendars
{
    /// <summary>Two date inputs bound two-way to StartDate and EndDate; extra attributes go on the first.</summary>
    public class SfDateRangePicker<TValue> : ComponentBase
    {
        [Parameter] public string CssClass { get; set; }
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public TValue StartDate { get; set; }
        [Parameter] public EventCallback<TValue> StartDateChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> StartDateExpression { get; set; }
        [Parameter] public TValue EndDate { get; set; }
        [Parameter] public EventCallback<TValue> EndDateChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> EndDateExpression { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

        /// <summary>The stand-in has no popup: the browser's own date inputs are shown at all times.</summary>
        public Task ShowPopupAsync() => Task.CompletedTask;

        private static string Format(TValue value) => value switch
        {
            DateTime date => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateTimeOffset date => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateOnly date => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            _ => null
        };

        private async Task OnStartChange(ChangeEventArgs e)
        {
            if (!BindConverter.TryConvertTo<TValue>(e.Value, CultureInfo.InvariantCulture, out var value)) return;
            StartDate = value;
            await StartDateChanged.InvokeAsync(value);
        }

        private async Task OnEndChange(ChangeEventArgs e)
        {
            if (!BindConverter.TryConvertTo<TValue>(e.Value, CultureInfo.InvariantCulture, out var value)) return;
            EndDate = value;
            await EndDateChanged.InvokeAsync(value);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"sf-daterangepicker input-group {CssClass}");
            builder.OpenElement(2, "input");
            builder.AddMultipleAttributes(3, AdditionalAttributes);
            builder.AddAttribute(4, "type", "date");
            builder.AddAttribute(5, "class", "form-control sf-start-date");
            // The placeholder goes on a date input, which browsers mostly draw with their own date
            // pattern instead; Syncfusion shows it in its single empty range box.
            builder.AddAttribute(6, "placeholder", Placeholder);
            builder.AddAttribute(7, "value", Format(StartDate));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnStartChange));
            builder.CloseElement();
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "input-group-text");
            builder.AddContent(11, "–");
            builder.CloseElement();
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "type", "date");
            builder.AddAttribute(14, "class", "form-control sf-end-date");
            builder.AddAttribute(15, "value", Format(EndDate));
            builder.AddAttribute(16, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnEndChange));
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
