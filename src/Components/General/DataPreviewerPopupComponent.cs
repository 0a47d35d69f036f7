/*
 * Renders a Preview button that sets showDialog. While showDialog is true, it also renders a modal
 * SfDialog whose content is a DataPreviewComponent with the same Data, FileName, Link and Id. The
 * dialog exists in the render tree only while showDialog is true, so closing it removes the
 * preview component. Reopening builds a new DataPreviewComponent, which fetches a text link again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.General
{
    /// <summary>
    /// A Preview button that opens a dialog with the file's DataPreviewComponent.
    /// </summary>
    public class DataPreviewerPopupComponent : SilverSolutionComponentBase
    {
        [Parameter] public byte[] Data { get; set; }
        [Parameter] public string FileName { get; set; }
        [Parameter] public string Link { get; set; }
        [Parameter] public string Id { get; set; }

        private bool showDialog;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-secondary btn-sm");
            // The callback's receiver is this component, so Blazor re-renders it after the click
            // and the dialog branch appears.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showDialog = true));
            builder.AddMarkupContent(4, "<i class=\"fas fa-eye\"></i> Preview");
            builder.CloseElement();

            if (showDialog)
            {
                builder.OpenComponent<SfDialog>(5);
                builder.AddComponentParameter(6, "Width", "80%");
                builder.AddComponentParameter(7, "IsModal", true);
                builder.AddComponentParameter(8, "ShowCloseIcon", true);
                builder.AddComponentParameter(9, "CloseOnEscape", true);
                // Visible is always passed as true. The dialog is hidden by dropping it from the
                // tree, which happens when VisibleChanged or OnClose clears showDialog.
                builder.AddComponentParameter(10, "Visible", true);
                builder.AddComponentParameter(11, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => showDialog = value));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(dialogBuilder =>
                {
                    dialogBuilder.OpenComponent<DialogTemplates>(0);
                    // The header falls back to Preview when FileName is null.
                    dialogBuilder.AddAttribute(1, "Header", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, FileName ?? "Preview")));
                    dialogBuilder.AddAttribute(2, "Content", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.OpenComponent<DataPreviewComponent>(0);
                        contentBuilder.AddComponentParameter(1, "Data", Data);
                        contentBuilder.AddComponentParameter(2, "FileName", FileName);
                        contentBuilder.AddComponentParameter(3, "Link", Link);
                        contentBuilder.AddComponentParameter(4, "Id", Id);
                        contentBuilder.CloseComponent();
                    }));
                    dialogBuilder.CloseComponent();
                    dialogBuilder.OpenComponent<DialogEvents>(3);
                    // Both this handler and VisibleChanged reset showDialog, so closing by icon or
                    // Escape is reflected in this component's state.
                    dialogBuilder.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => showDialog = false));
                    dialogBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
