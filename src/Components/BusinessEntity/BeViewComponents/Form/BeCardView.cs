/*
 * Fills a card's HTML template with the values of the cascaded record and renders it as markup,
 * followed by one button per card button. OnParametersSet keeps a single subscription to the
 * record-change event of whichever SbeEditState is cascaded, and Dispose removes it. FillTemplate
 * replaces each {BusinessEntityProperty:Name} placeholder through the value evaluator, encoding
 * the result unless the named property's control is an HTML box. A button click passes its card
 * button to the edit state.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Template;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    /// <summary>
    /// Shows a card's template filled from the cascaded record, and a button per card button that
    /// notifies the edit state. Values are HTML-encoded, except those of HTML box properties.
    /// </summary>
    public class BeCardView : SilverSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// The capture group is everything up to the next closing brace, so in
        /// {BusinessEntityProperty: Price } it is " Price ", which is trimmed before the property
        /// lookup.
        /// </summary>
        private static readonly Regex Placeholder = new(@"\{BusinessEntityProperty:([^}]+)\}");

        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
        [Parameter] public BeCard Card { get; set; }
        [Inject] private IValueEvaluatorService valueEvaluator { get; set; }

        private SbeEditState subscribedEditState;

        protected override void OnParametersSet()
        {
            // OnParametersSet runs on every parent render; returning on the same instance keeps
            // the handler from being added twice, and a different instance first loses the old
            // handler.
            if (subscribedEditState == SbeEditState) return;
            Unsubscribe();
            subscribedEditState = SbeEditState;
            SbeEditState.OnSbeChange += OnSbeChange;
        }

        private void OnSbeChange(bool changed) => InvokeAsync(StateHasChanged);

        private string FillTemplate()
        {
            var data = SbeEditState.Sbe.Data;
            // A null template becomes an empty string, so the card renders an empty template
            // block.
            return Placeholder.Replace(Card.Template ?? "", match =>
            {
                // The evaluator gets the whole placeholder text, braces included, while the
                // property lookup uses only the captured name; an unknown name gives a null
                // property and therefore an encoded value.
                var value = valueEvaluator.GetParameterValue(match.Value, data);
                var property = data.Property(match.Groups[1].Value.Trim());
                return property?.Mapping.Input.ControlType == "SilverHtmlBox" ? value : WebUtility.HtmlEncode(value);
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "be-card-view");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "be-card-template");
            builder.AddMarkupContent(4, FillTemplate());
            builder.CloseElement();
            if (Card.Buttons != null && Card.Buttons.Count > 0)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "be-card-buttons d-flex gap-1");
                foreach (var button in Card.Buttons)
                {
                    builder.OpenElement(7, "button");
                    builder.AddAttribute(8, "type", "button");
                    builder.AddAttribute(9, "class", "btn btn-secondary btn-sm");
                    // The lambda captures the foreach variable, which is a fresh variable on each
                    // iteration, so each button reports its own card button.
                    builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SbeEditState.NotifyActionButtonClick(button)));
                    builder.AddContent(11, button.Text);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private void Unsubscribe()
        {
            if (subscribedEditState != null)
            {
                subscribedEditState.OnSbeChange -= OnSbeChange;
                subscribedEditState = null;
            }
        }

        public void Dispose() => Unsubscribe();
    }
}
