/*
 * Listens to the cascaded edit state for input requests. For a request whose user action id equals
 * UserActionId, it shows a modal dialog with one text box per field. The requester awaits the
 * TaskCompletionSource it passed in. Close completes that task with true on OK, or with false on
 * Cancel, on the dialog's close event or when the passed token is cancelled, and writes the typed
 * texts into the fields only on OK. inputAction, taskCompletion and values hold the pending
 * request, and nothing renders while none is pending.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Actions;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.General
{
    /// <summary>
    /// Answers the input requests of one user action on the cascaded edit state: a dialog with a
    /// text input per field; OK writes the fields' values and confirms, Cancel declines.
    /// </summary>
    public class InputActionConfirmForm : SilverSolutionComponentBase, IDisposable
    {
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
        [Parameter] public string UserActionId { get; set; }

        private InputAction inputAction;
        private TaskCompletionSource<bool> taskCompletion;
        private List<string> values = new();
        private CancellationTokenRegistration cancellationRegistration;

        protected override void OnInitialized()
        {
            // The subscription is made only when an edit state is cascaded at initialization, and
            // Dispose removes it under the same condition.
            if (SbeEditState != null)
                SbeEditState.OnInputActionRequest += OnInputActionRequest;
        }

        private void OnInputActionRequest(string userActionId, InputAction action, TaskCompletionSource<bool> tcs, CancellationTokenSource ct)
        {
            // Requests for other user actions are ignored, so several forms can listen to one edit
            // state, each for its own id.
            if (userActionId != UserActionId) return;
            // The event can arrive outside the renderer's context, so the fields are set and the
            // re-render is requested inside InvokeAsync.
            InvokeAsync(() =>
            {
                inputAction = action;
                taskCompletion = tcs;
                // Each field starts from its own Value, else from the entity's current property
                // value as text, else from an empty string. A field without a Value, for a
                // property Name that holds Oak, starts as Oak.
                values = action.Fields.Select(f => f.Value ?? SbeEditState.Sbe.Data.Property(f.PropertyName)?.ValueToString ?? "").ToList();
                // The registration of an earlier request is dropped first, so its token can no
                // longer close this dialog.
                cancellationRegistration.Dispose();
                // Cancelling the requester's token declines the request, and the close runs on the
                // renderer via InvokeAsync.
                cancellationRegistration = ct.Token.Register(() => InvokeAsync(() => Close(false)));
                StateHasChanged();
            });
        }

        private void Close(bool confirmed)
        {
            // Returns when nothing is pending, so later closes from the buttons, the dialog event
            // or the token do nothing once the request is finished.
            if (inputAction == null) return;
            if (confirmed)
            {
                // values was built with one entry per field in the same order, so the indexes line
                // up.
                for (var i = 0; i < inputAction.Fields.Count; i++)
                {
                    inputAction.Fields[i].Value = values[i];
                }
            }
            // The task is completed last, after the state is cleared and a re-render is queued, so
            // code that resumes from the awaited task finds no pending request. TrySetResult does
            // nothing if the task already has a result.
            var tcs = taskCompletion;
            inputAction = null;
            taskCompletion = null;
            cancellationRegistration.Dispose();
            StateHasChanged();
            tcs?.TrySetResult(confirmed);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (inputAction == null) return;
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "400px");
            builder.AddComponentParameter(2, "IsModal", true);
            builder.AddComponentParameter(3, "Visible", true);
            builder.AddComponentParameter(4, "ShowCloseIcon", true);
            builder.AddComponentParameter(5, "CloseOnEscape", true);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(0);
                // The null-conditional guards a header render that happens after the request was
                // cleared.
                dialogBuilder.AddAttribute(1, "Header", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, inputAction?.Title)));
                dialogBuilder.AddAttribute(2, "Content", (RenderFragment)BuildFields);
                dialogBuilder.CloseComponent();
                dialogBuilder.OpenComponent<DialogButtons>(3);
                dialogBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(0);
                    buttonsBuilder.AddComponentParameter(1, "Content", "OK");
                    buttonsBuilder.AddComponentParameter(2, "IsPrimary", true);
                    buttonsBuilder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(true)));
                    buttonsBuilder.CloseComponent();
                    buttonsBuilder.OpenComponent<DialogButton>(4);
                    buttonsBuilder.AddComponentParameter(5, "Content", "Cancel");
                    buttonsBuilder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(false)));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.OpenComponent<DialogEvents>(5);
                // Closing by icon or Escape goes through this handler and counts as Cancel.
                dialogBuilder.AddComponentParameter(6, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => Close(false)));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            if (inputAction == null) return;
            for (var i = 0; i < inputAction.Fields.Count; i++)
            {
                // A local copy lets each oninput lambda capture its own index instead of the loop
                // variable's final value.
                var index = i;
                var field = inputAction.Fields[i];
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "mb-2 input-action-field");
                builder.OpenElement(2, "label");
                builder.AddAttribute(3, "class", "form-label");
                builder.AddContent(4, string.IsNullOrEmpty(field.Label) ? field.PropertyName : field.Label);
                builder.CloseElement();
                builder.OpenElement(5, "input");
                builder.AddAttribute(6, "type", "text");
                builder.AddAttribute(7, "class", "form-control");
                builder.AddAttribute(8, "value", values[index]);
                // Every keystroke stores the box's text in values[index], so OK always writes what
                // is currently typed.
                builder.AddAttribute(9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => values[index] = e.Value?.ToString() ?? ""));
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Drops the token registration and unsubscribes, so the edit state no longer calls into
        /// this component once it is removed.
        /// </summary>
        public void Dispose()
        {
            cancellationRegistration.Dispose();
            if (SbeEditState != null)
                SbeEditState.OnInputActionRequest -= OnInputActionRequest;
        }
    }
}
