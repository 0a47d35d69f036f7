/*
 * Shows a spinner with Message only after Loading has stayed true for Delay milliseconds, so short
 * loads don't flash it. Each change of Loading from false to true starts a numbered run.
 * ShowAfterDelay sets visible only if Loading is still true and no newer run has begun.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Silver.Blazor.Components.General
{
    /// <summary>
    /// A spinner with a message, shown once Loading has stayed true for Delay milliseconds.
    /// </summary>
    public class SilverLoading : SilverSolutionComponentBase
    {
        public enum LoadingPosition
        {
            Center
        }

        [Parameter] public string Message { get; set; }
        [Parameter] public bool Loading { get; set; }
        [Parameter] public int Delay { get; set; } = 500;
        [Parameter] public LoadingPosition Position { get; set; }

        private bool visible;
        private int loadingRun;
        private bool wasLoading;

        protected override void OnParametersSet()
        {
            if (!Loading)
            {
                visible = false;
            }
            else if (!wasLoading)
            {
                // Only a change from false to true starts a run, and parameter updates during
                // loading leave the pending delay alone. If Loading is true at 0 ms, false at 300
                // and true again at 400, run 1 wakes at 500 and finds loadingRun at 2, so only run
                // 2 shows the spinner, at 900.
                var run = ++loadingRun;
                if (Delay <= 0)
                {
                    visible = true;
                }
                else
                {
                    // The task is discarded so that the delay runs without holding up parameter
                    // setting.
                    _ = ShowAfterDelay(run);
                }
            }
            wasLoading = Loading;
        }

        private async Task ShowAfterDelay(int run)
        {
            await Task.Delay(Delay);
            if (Loading && run == loadingRun)
            {
                visible = true;
                // Called through InvokeAsync because code after Task.Delay can resume off the
                // renderer's context.
                await InvokeAsync(StateHasChanged);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!visible || !Loading)
            {
                return;
            }
            builder.OpenElement(0, "div");
            // Position becomes a lower-cased CSS class. The enum's only value gives center.
            builder.AddAttribute(1, "class", "silver-loading " + Position.ToString().ToLower());
            builder.AddAttribute(2, "role", "status");
            builder.AddMarkupContent(3, "<div class=\"spinner-border spinner-border-sm\"></div>");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "ms-2");
            builder.AddContent(6, Message);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
