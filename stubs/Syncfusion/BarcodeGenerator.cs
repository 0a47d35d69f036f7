// Stand-in for the outside library Syncfusion.Blazor (not served by any registry): barcode and QR code.
// These stand-ins draw no symbol: a box of the given size and colour shows the type and the value.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.BarcodeGenerator
{
    public enum BarcodeType { Code128, Code39, Codabar, Code93, Code11, Code39Extension, Code32 }

    /// <summary>Shared box for both generators; display-text children set ShowText.</summary>
    public abstract class CodeGeneratorBase : ComponentBase
    {
        [Parameter] public string Width { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string ForeColor { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        private bool showText = true;

        internal void SetShowText(bool visible)
        {
            if (showText == visible) return;
            showText = visible;
            StateHasChanged();
        }

        protected abstract string Kind { get; }

        protected void BuildBox(RenderTreeBuilder builder, string cssClass)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "title", $"{Kind}: {Value}");
            builder.AddAttribute(3, "style", $"display:inline-flex;flex-direction:column;align-items:center;justify-content:center;position:relative;"
                + $"width:{Width ?? "auto"};height:{Height ?? "auto"};color:{ForeColor ?? "black"};border:2px solid {ForeColor ?? "black"};padding:2px;");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "code-symbol small");
            builder.AddContent(6, Kind);
            builder.CloseElement();
            if (showText)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "code-text");
                builder.AddContent(9, Value);
                builder.CloseElement();
            }
            builder.AddContent(10, ChildContent);
            builder.CloseElement();
        }
    }

    public class SfBarcodeGenerator : CodeGeneratorBase
    {
        [Parameter] public BarcodeType Type { get; set; }

        protected override string Kind => Type.ToString();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfBarcodeGenerator>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(b => BuildBox(b, "sf-barcode")));
            builder.CloseComponent();
        }
    }

    public class SfQRCodeGenerator : CodeGeneratorBase
    {
        protected override string Kind => "QR";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfQRCodeGenerator>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(b => BuildBox(b, "sf-qrcode")));
            builder.CloseComponent();
        }
    }

    public class BarcodeGeneratorDisplayText : ComponentBase
    {
        [CascadingParameter] private SfBarcodeGenerator Generator { get; set; }
        /// <summary>
        /// Only Visibility is read here, and the stub declares none of the Text, Position or
        /// Alignment settings that Syncfusion's display-text tag takes.
        /// </summary>
        [Parameter] public bool Visibility { get; set; } = true;

        protected override void OnParametersSet() => Generator?.SetShowText(Visibility);
    }

    public class QRCodeGeneratorDisplayText : ComponentBase
    {
        [CascadingParameter] private SfQRCodeGenerator Generator { get; set; }
        [Parameter] public bool Visibility { get; set; } = true;

        protected override void OnParametersSet() => Generator?.SetShowText(Visibility);
    }

    /// <summary>The logo image, drawn in place in the middle of the QR box.</summary>
    public class QRCodeLogo : ComponentBase
    {
        [Parameter] public string ImageSource { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "class", "qr-logo");
            builder.AddAttribute(2, "src", ImageSource);
            builder.AddAttribute(3, "alt", "");
            builder.AddAttribute(4, "style", "max-width:30%;max-height:30%;");
            builder.CloseElement();
        }
    }
}
