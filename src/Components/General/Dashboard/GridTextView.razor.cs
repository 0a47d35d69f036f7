/*
 * Shows a dashboard grid item whose body is plain text, inside a GridItemWrapper given the
 * resolved title and CSS class. Each parameter set resolves the title, class and text against the
 * cascaded entity data when it is present. When a source method is selected, it then runs that
 * method and resolves the three values again against its ReturnAction. The loading flag brackets
 * this work with a re-render on each side, so the loader covers the method call and the text
 * appears only after the final values are set.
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

    public class GridTextView : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState? SbeEditState { get; set; }

        [Parameter]
        public GridTextItem GridTextItem { get; set; }
        [Inject]
        private IMethodEvaluator methodEvaluator { get; set; }
        [Inject]
        private IValueEvaluatorService valueEvalService { get; set; }
        /// <summary>
        /// Set at the start of resolution and cleared once every value is final; while true the
        /// text div is omitted.
        /// </summary>
        private bool isLoading;
        private string title;
        private string textValue;
        private string css;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridItemWrapper>(0);
            builder.AddComponentParameter(1, "BaseItem", GridTextItem);
            builder.AddComponentParameter(2, "CssClass", css);
            builder.AddComponentParameter(3, "Title", title);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(childBuilder =>
            {
                if (!isLoading)
                {
                    childBuilder.OpenElement(5, "div");
                    // Added as text content, so the resolved value is not parsed as markup.
                    childBuilder.AddContent(6, textValue);
                    childBuilder.CloseElement();
                }
                childBuilder.OpenComponent<SilverLoading>(7);
                childBuilder.AddComponentParameter(8, "Loading", isLoading);
                childBuilder.AddComponentParameter(9, "Message", "Loading...");
                // A delay of 100 here, where the embedded view passes 0.
                childBuilder.AddComponentParameter(10, "Delay", 100);
                childBuilder.AddComponentParameter(11, "Position", default(SilverLoading.LoadingPosition));
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            isLoading = true;
            await InvokeAsync(StateHasChanged);
            // The work runs on the renderer's context, so a second parameter set cannot write the
            // fields at the same time.
            await InvokeAsync(async ()=> {

                title = GetParameterValue(GridTextItem.Title);
                css = GetParameterValue(GridTextItem.Style.Class);
                textValue = GetParameterValue(GridTextItem.TextValue);
                // The second pass runs after the entity-data pass, so a value may hold parts that
                // only the method result can fill.
                if (GridTextItem.IsMethodSelected())
                {
                    // The action is marked active before it is run, on every parameter set.
                    GridTextItem.SourceMethodAction.IsActive = true;
                    ReturnAction returnAction = null;
                    // With an edit state the method gets a context over the entity's data; without
                    // one it is called with no context.
                    if (SbeEditState != null)
                    {
                        IMethodEvaluationContext context = new BusinessEntityMethodEvaluatorContext(SbeEditState.Sbe.Data);

                        returnAction = await methodEvaluator.RunMethodCaller<ReturnAction>(context, GridTextItem.SourceMethodAction, "Grid Embbeded Item");
                    }
                    else
                    {
                        returnAction = await methodEvaluator.RunMethodCaller<ReturnAction>(GridTextItem.SourceMethodAction, "Grid Embbeded Item");
                    }
                    // If the method returns null, the title, text and class keep their
                    // entity-resolved values.
                    if (returnAction != null)
                    {
                        title = valueEvalService.GetParameterValue(title, returnAction);
                        textValue = valueEvalService.GetParameterValue(textValue, returnAction);
                        css = valueEvalService.GetParameterValue(css, returnAction);
                    }


                }

                isLoading = false;
                await InvokeAsync(StateHasChanged);
            });


        }
        private string GetParameterValue(string value)
        {
            // Returns the input unchanged when no edit state is cascaded, so the Title, for
            // example, is shown as stored.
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
