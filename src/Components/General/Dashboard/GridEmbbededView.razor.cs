/*
 * Shows a dashboard grid item whose body is an HTML template, inside a GridItemWrapper that
 * receives the resolved title and CSS class. On each parameter set, the title, class and template
 * are first resolved against the cascaded entity data when it is present. If the item has a source
 * method selected, that method is then run and its ReturnAction is used to resolve the three
 * values a second time. A loading flag is raised before this work and cleared after it, each
 * change followed by a re-render, so the loader shows while the method runs and the HTML viewer
 * appears only once the values are final.
 */
namespace Silver.Blazor.Components.General.Dashboard
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Silver.Blazor.Components.General;
    using Silver.Blazor.ExtendedServices;
    using Silver.Models.Actions;
    using Silver.Models.Dashboard.Grid;
    using Silver.Models.SilverModels;
    using Silver.Services;
    using System.Threading.Tasks;

    public class GridEmbbededView : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState? SbeEditState { get; set; }

        [Parameter]
        public GridEmbeddedItem GridEmbbededItem { get; set; }
        [Inject]
        private IMethodEvaluator methodEvaluator { get; set; }
        [Inject]
        private IValueEvaluatorService valueEvalService { get; set; }
        /// <summary>
        /// True from the start of parameter resolution until all values are final; while true it
        /// hides the HTML viewer and drives the loader.
        /// </summary>
        private bool isLoading;
        private string title;
        private string html;
        private string css;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridItemWrapper>(0);
            builder.AddComponentParameter(1, "BaseItem", GridEmbbededItem);
            builder.AddComponentParameter(2, "CssClass", css);
            builder.AddComponentParameter(3, "Title", title);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(childBuilder =>
            {
                // The loader is always added and receives the flag itself, with a delay of 0.
                if (!isLoading)
                {
                    childBuilder.OpenComponent<DynamicHtmlViewer>(5);
                    childBuilder.AddComponentParameter(6, "Template", html);
                    childBuilder.CloseComponent();
                }
                childBuilder.OpenComponent<SilverLoading>(7);
                childBuilder.AddComponentParameter(8, "Loading", isLoading);
                childBuilder.AddComponentParameter(9, "Message", "Loading...");
                childBuilder.AddComponentParameter(10, "Delay", 0);
                childBuilder.AddComponentParameter(11, "Position", default(SilverLoading.LoadingPosition));
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            // This first re-render runs before any method call, so the loader replaces the
            // previous HTML at once.
            isLoading = true;
            await InvokeAsync(StateHasChanged);
            // The resolution runs on the renderer's context, so a second parameter set cannot
            // write the fields at the same time.
            await InvokeAsync(async () => {

                title = GetParameterValue(GridEmbbededItem.Title);
                css = GetParameterValue(GridEmbbededItem.Style.Class);
                html = GetParameterValue(GridEmbbededItem.Source);
                // Order matters: values left unresolved after the entity-data pass can still be
                // filled from the method result.
                if (GridEmbbededItem.IsMethodSelected())
                {
                    GridEmbbededItem.SourceMethodAction.IsActive = true;
                    ReturnAction returnAction = null;
                    // With an entity edit state the method runs in a context built from its data;
                    // otherwise it runs without one.
                    if (SbeEditState != null)
                    {
                        IMethodEvaluationContext context = new BusinessEntityMethodEvaluatorContext(SbeEditState.Sbe.Data);

                        returnAction = await methodEvaluator.RunMethodCaller<ReturnAction>(context, GridEmbbededItem.SourceMethodAction, "Grid Embbeded Item");
                    }
                    else
                    {
                        returnAction = await methodEvaluator.RunMethodCaller<ReturnAction>(GridEmbbededItem.SourceMethodAction, "Grid Embbeded Item");
                    }
                    // A null result keeps the values from the first pass.
                    if (returnAction != null)
                    {
                        title = valueEvalService.GetParameterValue(title, returnAction);
                        html = valueEvalService.GetParameterValue(html, returnAction);
                        css = valueEvalService.GetParameterValue(css, returnAction);
                    }


                }

                isLoading = false;
                await InvokeAsync(StateHasChanged);
            });


        }
        private string GetParameterValue(string value)
        {
            // Without a cascaded edit state the raw value is returned unchanged.
            var result = value;
            if (SbeEditState != null)
            {

                result = valueEvalService.GetParameterValue(new SilverParameter()
                {
                    Value = result,
                    ParameterType = SilverParameterType.String
                }, SbeEditState.Sbe.Data);

            }
            return result;


        }
    }
}
