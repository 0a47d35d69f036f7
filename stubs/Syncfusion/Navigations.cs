// Stand-in for the outside library Syncfusion.Blazor (not served by any registry): tabs and accordion.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Navigations
{
    /// <summary>
    /// Only Top and Left exist in this stub; Syncfusion's HeaderPosition also has Bottom and Right.
    /// </summary>
    public enum HeaderPosition { Top, Left }

    /// <summary>
    /// Tabs: items register themselves, the header bar is drawn from their header texts and the
    /// selected item renders its ContentTemplate in place.
    /// </summary>
    public class SfTab : ComponentBase, IDisposable
    {
        [Parameter] public HeaderPosition HeaderPlacement { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal TabEvents Events { get; set; }
        private readonly List<TabItem> items = new();
        private TabItem selected;
        private bool disposed;

        /// <summary>
        /// Until a tab is clicked the first registered item counts as selected; the stub takes no
        /// SelectedItem parameter, which Syncfusion's SfTab uses to choose the open tab by index.
        /// </summary>
        internal bool IsSelected(TabItem item) => item == (selected ?? items.FirstOrDefault());

        internal void Add(TabItem item)
        {
            items.Add(item);
            Refresh();
        }

        internal void Remove(TabItem item)
        {
            items.Remove(item);
            if (selected == item) selected = null;
            Refresh();
        }

        internal void Refresh()
        {
            if (!disposed) StateHasChanged();
        }

        private async Task Select(TabItem item)
        {
            if (IsSelected(item)) return;
            // IsSwiped is always false and no tab indexes are filled in; Syncfusion's
            // SelectingEventArgs also carries the current and target indexes.
            var args = new SelectingEventArgs { IsSwiped = false };
            if (Events != null) await Events.Selecting.InvokeAsync(args);
            if (args.Cancel) return;
            selected = item;
            foreach (var tabItem in items) tabItem.Refresh();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var vertical = HeaderPlacement == HeaderPosition.Left;
            var direction = vertical ? "flex-row" : "flex-column";
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"sf-tab header-{HeaderPlacement.ToString().ToLowerInvariant()} d-flex {direction}");
            builder.OpenElement(2, "ul");
            builder.AddAttribute(3, "class", vertical ? "nav nav-pills flex-column" : "nav nav-tabs");
            builder.AddAttribute(4, "role", "tablist");
            foreach (var item in items)
            {
                builder.OpenElement(5, "li");
                builder.SetKey(item);
                builder.AddAttribute(6, "class", "nav-item");
                builder.OpenElement(7, "button");
                builder.AddAttribute(8, "type", "button");
                builder.AddAttribute(9, "role", "tab");
                builder.AddAttribute(10, "class", IsSelected(item) ? "nav-link active" : "nav-link");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(item)));
                builder.AddContent(12, item.HeaderText);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "tab-content flex-grow-1");
            builder.OpenComponent<CascadingValue<SfTab>>(15);
            builder.AddComponentParameter(16, "Value", this);
            builder.AddComponentParameter(17, "IsFixed", true);
            builder.AddComponentParameter(18, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        public void Dispose() => disposed = true;
    }

    /// <summary>Holds the animation settings; accepted and ignored.</summary>
    public class TabAnimationSettings : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    public class TabAnimationPrevious : ComponentBase
    {
        [Parameter] public AnimationEffect Effect { get; set; }
        [Parameter] public int Duration { get; set; }
    }

    public class TabAnimationNext : ComponentBase
    {
        [Parameter] public AnimationEffect Effect { get; set; }
        [Parameter] public int Duration { get; set; }
    }

    /// <summary>Registers the Selecting handler with the enclosing tab.</summary>
    public class TabEvents : ComponentBase, IDisposable
    {
        [CascadingParameter] private SfTab Tab { get; set; }
        [Parameter] public EventCallback<SelectingEventArgs> Selecting { get; set; }

        protected override void OnInitialized()
        {
            if (Tab != null) Tab.Events = this;
        }

        public void Dispose()
        {
            if (Tab?.Events == this) Tab.Events = null;
        }
    }

    public class SelectingEventArgs
    {
        public bool IsSwiped { get; set; }
        public bool Cancel { get; set; }
    }

    public class TabItems : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>One tab: ChildContent carries its TabHeader, ContentTemplate shows while selected.</summary>
    public class TabItem : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfTab Tab { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public RenderFragment ContentTemplate { get; set; }

        internal string HeaderText { get; set; }

        internal void Refresh() => StateHasChanged();

        protected override void OnInitialized() => Tab?.Add(this);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<TabItem>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
            if (Tab == null || Tab.IsSelected(this))
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "tab-pane active");
                builder.AddAttribute(6, "role", "tabpanel");
                builder.AddContent(7, ContentTemplate);
                builder.CloseElement();
            }
        }

        public void Dispose() => Tab?.Remove(this);
    }

    /// <summary>Gives its TabItem the header text.</summary>
    public class TabHeader : ComponentBase
    {
        [CascadingParameter] private TabItem Item { get; set; }
        [Parameter] public string Text { get; set; }

        protected override void OnParametersSet()
        {
            if (Item == null || Item.HeaderText == Text) return;
            Item.HeaderText = Text;
            Item.Tab?.Refresh();
        }
    }

    public class SfAccordion : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-accordion accordion");
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }

    public class AccordionItems : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>A header that expands or collapses its content on click.</summary>
    public class AccordionItem : ComponentBase
    {
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
        [Parameter] public RenderFragment ContentTemplate { get; set; }

        /// <summary>
        /// Every item starts collapsed and no Expanded parameter is declared; Syncfusion's
        /// AccordionItem takes Expanded to open an item from the start.
        /// </summary>
        private bool expanded;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "accordion-item");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "class", expanded ? "accordion-button" : "accordion-button collapsed");
            builder.AddAttribute(5, "aria-expanded", expanded ? "true" : "false");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => expanded = !expanded));
            builder.AddContent(7, HeaderTemplate);
            builder.CloseElement();
            if (expanded)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "accordion-body");
                builder.AddContent(10, ContentTemplate);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
