/*
 * Renders an action button for one extended method of the cascaded business controller, but only
 * when the controller pre-validates that method against the cascaded main entity; otherwise
 * nothing is drawn. Inline methods get a fading, clickable button labelled with the method's UI
 * name, and a click forwards the method name to the shared edit state. Other methods get a plain
 * button labelled with the raw method name, disabled according to the method's GUI button state,
 * with no click handler attached here.
 */
using BlazorAnimate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Silver.Blazor.Components;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using System;
using System.Threading.Tasks;



namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons
{
    public class BeViewMethodButton : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SilverBc")] public SilverBusinessController SilverBc { get; set; }
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
        [CascadingParameter(Name = "MainSbe")] public SilverBusinessEntity MainSbe { get; set; }
        [Parameter] public BusinessControllerExtendedMethod ExtendedMethod { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (SilverBc.PreValidateExtendedMethod(MainSbe, ExtendedMethod.Name))
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "action-button-wrapper");
                // Sequence numbers 7 to 11 belong to the inline fragment and 12 to 15 to the plain
                // button, so each branch keeps its own stable numbers for render diffing.
                if (ExtendedMethod.Configuration.Inline)
                {
                    builder.OpenComponent<Animate>(2);
                    builder.AddComponentParameter(3, "Animation", Animations.Fade);
                    builder.AddComponentParameter(4, "Easing", Easings.EaseInOut);
                    builder.AddComponentParameter(5, "Duration", TimeSpan.FromSeconds(0.5));
                    // The animated content is built by a separate method passed as a
                    // RenderFragment, which Animate renders as its child content.
                    builder.AddAttribute(6, "ChildContent", new RenderFragment(BuildInlineButton));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenElement(12, "button");
                    builder.AddAttribute(13, "class", "btn btn-secondary btn-sm");
                    builder.AddAttribute(14, "disabled", ExtendedMethod.GuiButtonStateDisabled);
                    builder.AddContent(15, ExtendedMethod.Name);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        private void BuildInlineButton(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "btn btn-secondary btn-sm");
            // Suppressing the browser's default click action keeps a click from, for example,
            // submitting an enclosing form.
            builder.AddEventPreventDefaultAttribute(9, "onclick", true);
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddContent(11, ExtendedMethod.Configuration.UiName);
            builder.CloseElement();
        }

        private async Task OnClick()
        {
            SbeEditState.NotifyOnExtendedMethodClick(ExtendedMethod.Name);
        }
    }
}
