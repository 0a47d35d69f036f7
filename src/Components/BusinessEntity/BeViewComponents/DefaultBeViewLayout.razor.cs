/*
 * Lays out the business entity view: a control bar, a column of action buttons with all four
 * button groups turned on, and a content area. The content area is either the plain entity form or
 * a tab strip. The strip's first tab holds the form with its replies, and each further tab shows
 * one configured sub-controller through ISubControllerRenderer. The choice depends on the cascaded
 * SbeEditState, so the component subscribes to OnEditModeChange in OnInitialized, re-renders on
 * each change, and unsubscribes in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply;
using Silver.BusinessEntities;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Navigations;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class DefaultBeViewLayout : SilverSolutionComponentBase, IDisposable
{
    [Inject] private ISubControllerRenderer SubControllerRenderer { get; set; }

    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState SbeEditState { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "businessEntity-container  ");

        builder.OpenComponent<BeViewControlBar>(2);
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "outer-wrapper");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "action-buttons");
        builder.OpenComponent<BeViewActionButtons>(7);
        builder.AddComponentParameter(8, "ShowEditButtons", true);
        builder.AddComponentParameter(9, "ShowUserActionButtons", true);
        builder.AddComponentParameter(10, "ShowActionButtons", true);
        builder.AddComponentParameter(11, "ShowMethodButtons", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "inner-wrapper");

        // Tabs appear only for an entity being edited outside a card that has at least one
        // sub-controller. For example, Edit mode with no Card and two sub-controllers gives three
        // tabs; any other case renders the form alone.
        var showSubControllerTabs = SbeEditState.Card == null
            && SbeEditState.Sbe.Data.EditMode == EditModes.Edit
            && SbeEditState.SilverBc.Configuration.SubControllers.Count > 0;

        if (showSubControllerTabs)
        {
            builder.OpenComponent<SfTab>(14);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)RenderTabContent);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<BeViewForm>(16);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderTabContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TabAnimationSettings>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(animationBuilder =>
        {
            animationBuilder.OpenComponent<TabAnimationPrevious>(0);
            // Both directions use no effect and a 50 ms duration, so switching tabs is close to
            // instant.
            animationBuilder.AddComponentParameter(1, "Effect", AnimationEffect.None);
            animationBuilder.AddComponentParameter(2, "Duration", 50);
            animationBuilder.CloseComponent();

            animationBuilder.OpenComponent<TabAnimationNext>(3);
            animationBuilder.AddComponentParameter(4, "Effect", AnimationEffect.None);
            animationBuilder.AddComponentParameter(5, "Duration", 50);
            animationBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TabEvents>(2);
        builder.AddComponentParameter(3, "Selecting", EventCallback.Factory.Create<SelectingEventArgs>(this, DisableSwiping));
        builder.CloseComponent();

        builder.OpenComponent<TabItems>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(itemsBuilder =>
        {
            RenderTabItem(itemsBuilder, 0, SbeEditState.SilverBc.Configuration.UiName, contentBuilder =>
            {
                contentBuilder.OpenComponent<BeViewForm>(0);
                contentBuilder.CloseComponent();

                contentBuilder.OpenComponent<ReplyView>(1);
                contentBuilder.CloseComponent();
            });

            // Every sub-controller tab uses the same sequence 10 and no key, so tab items are
            // matched by their order in the configuration.
            foreach (var subController in SbeEditState.SilverBc.Configuration.SubControllers)
            {
                RenderTabItem(itemsBuilder, 10, subController.UiName, contentBuilder =>
                {
                    contentBuilder.AddContent(0, SubControllerRenderer.Render(subController, null, 15, false, false));
                });
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses three sequence numbers from the given start, for the item, its header and its content;
    /// for example, 10, 11 and 12 for sub-controller tabs.
    /// </summary>
    private static void RenderTabItem(RenderTreeBuilder builder, int sequence, string headerText, RenderFragment content)
    {
        builder.OpenComponent<TabItem>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenComponent<TabHeader>(0);
            headerBuilder.AddComponentParameter(1, "Text", headerText);
            headerBuilder.CloseComponent();
        }));
        builder.AddAttribute(sequence + 2, "ContentTemplate", content);
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        SbeEditState.OnEditModeChange += OnEditModeChange;
    }

    private void OnEditModeChange()
    {
        // Goes through InvokeAsync because the edit state may raise the event outside the
        // renderer's context; the re-render checks again whether tabs are shown.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Cancels a tab change that comes from a swipe gesture, so tabs change only when a header is
    /// selected; other selections go through unchanged.
    /// </summary>
    public void DisableSwiping(SelectingEventArgs args)
    {
        if (args.IsSwiped)
        {
            args.Cancel = true;
        }
    }


    public void Dispose()
    {
        SbeEditState.OnEditModeChange -= OnEditModeChange;
    }
}
