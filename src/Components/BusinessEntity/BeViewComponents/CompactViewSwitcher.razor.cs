/*
 * Draws three toggle buttons, for form, table and compact table views, that show and change the
 * application-wide view mode held in IAppState. Each button is selected when appState.FormView
 * equals its mode, and clicking it calls SetCompactView with that mode. The OnChange subscription,
 * added in OnInitialized and removed in Dispose, re-renders the group whenever the shared state
 * reports a change.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class CompactViewSwitcher : SilverSolutionComponentBase, IDisposable
{
    [Inject]  private IAppState appState { get; set; }

    // Another switcher on the page may change the view; this one shows it too.
    protected override void OnInitialized() => appState.OnChange += OnAppStateChanged;
    private void OnAppStateChanged() => InvokeAsync(StateHasChanged);
    public void Dispose() => appState.OnChange -= OnAppStateChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "view-modes-container");

        builder.OpenComponent<SfButtonGroup>(2);
        // Multiple mode lets the group hold more than one pressed button; which buttons appear
        // pressed comes from each button's Selected parameter on every render.
        builder.AddComponentParameter(3, "Mode", SelectionMode.Multiple);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(groupBuilder =>
        {
            // Each call uses four sequence numbers, from sequence up to sequence plus three, so
            // the starts are spaced ten apart to stay distinct; for example, 30 uses 30 to 33.
            RenderViewButton(groupBuilder, 10, FormViewMode.FormView, SetFormView, "Form view", "fas fa-th");
            groupBuilder.AddMarkupContent(20, "\n        ");
            RenderViewButton(groupBuilder, 30, FormViewMode.TableView, SetTableView, "Table view", "fas fa-table");
            groupBuilder.AddMarkupContent(40, "\n        ");
            RenderViewButton(groupBuilder, 50, FormViewMode.CompactTableView, SetCompactTableView, "Compact Table view", "far fa-table");
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderViewButton(RenderTreeBuilder builder, int sequence, FormViewMode viewMode, Func<Task> onClick, string tooltip, string iconClass)
    {
        builder.OpenComponent<ButtonGroupButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "Selected", appState.FormView == viewMode);
        builder.AddComponentParameter(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.OpenComponent<SfTooltip>(0);
            buttonBuilder.AddComponentParameter(1, "Content", tooltip);
            buttonBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                // The icon class is placed straight into raw markup, so it is expected to be plain
                // class names such as the constants passed above.
                tooltipBuilder.AddMarkupContent(0, $"<i class=\"{iconClass}\"></i>");
            }));
            buttonBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Maps a view mode to a title attribute; any mode other than the three listed returns an empty
    /// dictionary.
    /// </summary>
    private Dictionary<string, object> GetAttributes(FormViewMode viewMode)
    {
        var result = new Dictionary<string, object>();

        switch (viewMode)
        {
            case FormViewMode.TableView:
                result.Add("title", "Table View");
                break;
            case FormViewMode.CompactTableView:
                result.Add("title", "Compact Table View");
                break;
            case FormViewMode.FormView:
                result.Add("title", "Form View");
                break;
        }

        return result;
    }

    private async Task SetFormView()
    {
        await appState.SetCompactView(FormViewMode.FormView);
    }


    private async Task SetTableView()
    {
        await appState.SetCompactView(FormViewMode.TableView);

    }


    private async Task SetCompactTableView()
    {
        await appState.SetCompactView(FormViewMode.CompactTableView);

    }

}
