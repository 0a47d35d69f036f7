// Stand-in for the outside library Syncfusion.Blazor (not served by any registry): popups.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups
{
    /// <summary>A dialog shown only while visible; its child components render in place inside it.</summary>
    public class SfDialog : ComponentBase
    {
        [Parameter] public string Width { get; set; }
        [Parameter] public string MinHeight { get; set; }
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public bool IsModal { get; set; }
        [Parameter] public string Header { get; set; }
        [Parameter] public string Content { get; set; }
        [Parameter] public bool CloseOnEscape { get; set; }
        [Parameter] public bool ShowCloseIcon { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal DialogEvents Events { get; set; }
        private bool shown;
        private bool? lastVisible;

        /// <summary>The Visible parameter wins only when it changes, so a dialog closed by itself stays closed.</summary>
        protected override void OnParametersSet()
        {
            if (lastVisible != Visible)
            {
                lastVisible = Visible;
                shown = Visible;
            }
        }

        internal async Task CloseAsync()
        {
            if (!shown) return;
            shown = false;
            // OnClose gets an empty BeforeCloseEventArgs and the close always proceeds. In
            // Syncfusion a handler can set Cancel on these args to keep the dialog open.
            if (Events != null) await Events.OnClose.InvokeAsync(new BeforeCloseEventArgs());
            await VisibleChanged.InvokeAsync(false);
        }

        private Task OnKeyDown(KeyboardEventArgs e) => CloseOnEscape && e.Key == "Escape" ? CloseAsync() : Task.CompletedTask;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!shown) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-dialog-container" + (IsModal ? " sf-dialog-overlay" : ""));
            builder.AddAttribute(2, "style", "position:fixed;inset:0;z-index:1055;display:flex;align-items:center;justify-content:center;"
                + (IsModal ? "background:rgba(0,0,0,.45);" : "pointer-events:none;"));
            builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            builder.AddEventStopPropagationAttribute(4, "onkeydown", true);
            builder.OpenElement(5, "div");
            // Syncfusion renders its dialog with e-prefixed classes such as e-dialog; this stub
            // uses sf-dialog plus Bootstrap modal classes, which the tests select on.
            builder.AddAttribute(6, "class", "sf-dialog modal-content position-relative shadow");
            builder.AddAttribute(7, "role", "dialog");
            builder.AddAttribute(8, "tabindex", "-1");
            builder.AddAttribute(9, "style", $"pointer-events:auto;width:{Width ?? "auto"};max-width:95vw;max-height:95vh;overflow:auto;"
                + (MinHeight != null ? $"min-height:{MinHeight};" : ""));
            if (ShowCloseIcon)
            {
                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "type", "button");
                builder.AddAttribute(12, "class", "btn-close sf-dialog-close position-absolute top-0 end-0 m-2");
                builder.AddAttribute(13, "aria-label", "Close");
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                builder.CloseElement();
            }
            if (!string.IsNullOrEmpty(Header))
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "modal-header");
                builder.OpenElement(17, "h5");
                builder.AddAttribute(18, "class", "modal-title");
                builder.AddContent(19, Header);
                builder.CloseElement();
                builder.CloseElement();
            }
            if (!string.IsNullOrEmpty(Content))
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "modal-body");
                builder.AddContent(22, Content);
                builder.CloseElement();
            }
            builder.OpenComponent<CascadingValue<SfDialog>>(23);
            builder.AddComponentParameter(24, "Value", this);
            builder.AddComponentParameter(25, "IsFixed", true);
            builder.AddComponentParameter(26, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>Header and body fragments, rendered in place inside the dialog.</summary>
    public class DialogTemplates : ComponentBase
    {
        [Parameter] public RenderFragment Header { get; set; }
        [Parameter] public RenderFragment Content { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Header != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "modal-header");
                builder.OpenElement(2, "h5");
                builder.AddAttribute(3, "class", "modal-title");
                builder.AddContent(4, Header);
                builder.CloseElement();
                builder.CloseElement();
            }
            if (Content != null)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "modal-body");
                builder.AddContent(7, Content);
                builder.CloseElement();
            }
        }
    }

    /// <summary>The dialog's footer holding its DialogButton children.</summary>
    public class DialogButtons : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-footer sf-dialog-footer");
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }

    public class DialogButton : ComponentBase
    {
        [Parameter] public string Content { get; set; }
        [Parameter] public bool IsPrimary { get; set; }
        [Parameter] public string IconCss { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", IsPrimary ? "btn btn-primary" : "btn btn-secondary");
            builder.AddAttribute(3, "onclick", OnClick);
            if (!string.IsNullOrEmpty(IconCss))
            {
                builder.OpenElement(4, "span");
                builder.AddAttribute(5, "class", IconCss + " me-1");
                builder.CloseElement();
            }
            builder.AddContent(6, Content);
            builder.CloseElement();
        }
    }

    /// <summary>Accepted and ignored: the stand-in dialog does not animate.</summary>
    public class DialogAnimationSettings : ComponentBase
    {
        [Parameter] public int Duration { get; set; }
    }

    /// <summary>Registers the close handler with the enclosing dialog.</summary>
    public class DialogEvents : ComponentBase, IDisposable
    {
        [CascadingParameter] private SfDialog Dialog { get; set; }
        [Parameter] public EventCallback<BeforeCloseEventArgs> OnClose { get; set; }

        protected override void OnInitialized()
        {
            if (Dialog != null) Dialog.Events = this;
        }

        public void Dispose()
        {
            if (Dialog?.Events == this) Dialog.Events = null;
        }
    }

    /// <summary>
    /// Empty here; Syncfusion's BeforeCloseEventArgs carries a Cancel flag among other members.
    /// </summary>
    public class BeforeCloseEventArgs
    {
    }

    public class SfTooltip : ComponentBase
    {
        [Parameter] public string Content { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "sf-tooltip");
            // The tooltip is only the browser's native title text; Syncfusion's SfTooltip draws
            // its own popup on hover.
            builder.AddAttribute(2, "title", Content);
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }

    public class DialogOptions
    {
        public DialogButtonOptions PrimaryButtonOptions { get; set; }
        public DialogButtonOptions CancelButtonOptions { get; set; }
        public PositionDataModel Position { get; set; }
    }

    public class DialogButtonOptions
    {
        public string IconCss { get; set; }
        public string Content { get; set; }
    }

    public class PositionDataModel
    {
        public string X { get; set; }
        public string Y { get; set; }
    }

    /// <summary>One confirm or alert waiting for the user's answer in an SfDialogProvider.</summary>
    public class DialogRequest
    {
        internal DialogRequest(bool isConfirm, string content, string title, DialogOptions options)
        {
            IsConfirm = isConfirm;
            Content = content;
            Title = title;
            Options = options ?? new DialogOptions();
        }

        public bool IsConfirm { get; }
        public string Content { get; }
        public string Title { get; }
        public DialogOptions Options { get; }
        internal TaskCompletionSource<bool> Completion { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public Task<bool> Result => Completion.Task;
    }

    /// <summary>
    /// Scoped service for predefined dialogs. Requests queue up and are answered through the
    /// SfDialogProvider that the host places in its layout.
    /// </summary>
    public class SfDialogService
    {
        private readonly List<DialogRequest> queue = new();

        public event Action OnChange;

        public DialogRequest Pending
        {
            get { lock (queue) return queue.FirstOrDefault(); }
        }

        public Task<bool> ConfirmAsync(string content, string title = null, DialogOptions options = null)
            => Enqueue(new DialogRequest(true, content, title, options));

        public Task AlertAsync(string content, string title = null, DialogOptions options = null)
            => Enqueue(new DialogRequest(false, content, title, options));

        /// <summary>Answers a request: true for the primary button, false for cancel or close.</summary>
        public void Answer(DialogRequest request, bool confirmed)
        {
            lock (queue)
            {
                if (!queue.Remove(request)) return;
            }
            request.Completion.TrySetResult(confirmed);
            OnChange?.Invoke();
        }

        private Task<bool> Enqueue(DialogRequest request)
        {
            lock (queue) queue.Add(request);
            OnChange?.Invoke();
            return request.Result;
        }
    }
}
