/*
 * Displays the value of a business entity property, picking a presentation from its mapping and
 * wrapping the result in a NavigationWrapper that can turn it into a link. On each parameter
 * update, OnParametersSetAsync sets IsLoading, awaits methodEvaluator.ValidateHideFromUi for the
 * entity and property, then clears the flag and requests a render. BuildRenderTree draws nothing
 * while loading or when HideFromUI is set. Otherwise it tests the cases in a fixed order and the
 * first match wins: password mask, lookup value, boolean, image bytes, HTML box, barcode, QR code,
 * then the plain UI value. The barcode helpers turn the configured type string into a BarcodeType
 * and adjust the value text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessEntities;
using Silver.Services;
using Silver.Utilities;
using Silver.Blazor.Components.General;
using Syncfusion.Blazor.BarcodeGenerator;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public class SbepValueViewer : SilverSolutionComponentBase
    {

        [Inject]
        private IMethodEvaluator methodEvaluator { get; set; } = default!;
        /// <summary>
        /// Gets or sets the BusinessEntityProperty.
        /// </summary>
        /// <value>
        /// The BusinessEntityProperty.
        /// </value>
        [Parameter]
        public BusinessEntityProperty Sbep { get; set; } = null!;

        [Parameter]
        public IBusinessEntity BusinessEntity { get; set; } = null!;

        /// <summary>
        /// Guards BuildRenderTree while OnParametersSetAsync is awaiting the hide check.
        /// </summary>
        private bool IsLoading { get; set; } = false;

        public string? Link { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing at all is rendered here, not even the NavigationWrapper.
            if (IsLoading || Sbep.HideFromUI)
            {
                return;
            }

            // The value markup is built as a fragment and passed to NavigationWrapper as
            // ChildContent, so every branch below renders inside that wrapper.
            RenderFragment content = valueBuilder =>
            {
                // Password fields never show their value; a fixed mask is emitted instead.
                if (Sbep.Mapping.Input.TextBoxPassword)
                {
                    valueBuilder.AddMarkupContent(4, "<span>********</span>");
                }
                else if (Sbep.LookUpValue != null)
                {
                    // A property with a lookup value shows UIValue, ahead of the boolean and other
                    // type-based checks.
                    valueBuilder.AddContent(5, Sbep.UIValue);
                }
                else if (Sbep.Base.Mapping.TreatAsBoolean)
                {
                    // The BooleanIcon view shows the configured true or false icon and nothing for
                    // a null value. Any other view shows a check mark for true values and nothing
                    // for false ones.
                    if (Sbep.Mapping.Label.ViewType == "BooleanIcon")
                    {
                        if (Sbep.Value != null)
                        {
                            if (isBooleanTrue(Sbep.Value))
                            {
                                valueBuilder.OpenElement(6, "i");
                                valueBuilder.AddAttribute(7, "class", "ms-1 me-4 " + Sbep.Mapping.Label.TrueIcon);
                                valueBuilder.CloseElement();
                            }
                            else
                            {
                                valueBuilder.OpenElement(8, "i");
                                valueBuilder.AddAttribute(9, "class", Sbep.Mapping.Label.FalseIcon);
                                valueBuilder.CloseElement();
                            }
                        }
                    }
                    else if (isBooleanTrue(Sbep.Value))
                    {
                        valueBuilder.AddMarkupContent(10, "<i class=\"fas fa-check-square text-success\"></i>");
                    }
                }
                else if (Sbep.Base.Mapping.DataType == "oledbimage")
                {
                    // The value is cast straight to a byte array, and the mapping's control type
                    // chooses between a thumbnail and a preview popup.
                    var bytes = (byte[])Sbep.Value;
                    if (Sbep.Base.Mapping.InputControl.ControlType == "Thumbnail")
                    {
                        valueBuilder.OpenElement(11, "div");
                        valueBuilder.AddAttribute(12, "class", "column-thumbnail");
                        valueBuilder.OpenComponent<ThumbnailImage>(13);
                        valueBuilder.AddComponentParameter(14, "Bytes", bytes);
                        valueBuilder.CloseComponent();
                        valueBuilder.CloseElement();
                    }
                    else
                    {
                        valueBuilder.OpenComponent<DataPreviewerPopupComponent>(15);
                        valueBuilder.AddComponentParameter(16, "Data", bytes);
                        valueBuilder.CloseComponent();
                    }
                }
                else if (Sbep.Mapping.Input.ControlType == "SilverHtmlBox")
                {
                    valueBuilder.OpenElement(17, "div");
                    valueBuilder.AddAttribute(18, "class", "markup-wrapper");
                    // Wrapping the text in MarkupString inserts it as HTML instead of encoded
                    // text.
                    valueBuilder.AddContent(19, new MarkupString(Sbep.ValueToString));
                    valueBuilder.CloseElement();
                }
                else if (Sbep.Mapping.Label.ViewType == "BarCode")
                {
                    var settings = Sbep.Mapping.Label.BarcodeSettings;
                    valueBuilder.OpenComponent<SfBarcodeGenerator>(20);
                    valueBuilder.AddComponentParameter(21, "Height", settings.Height.GetStyleValueString());
                    valueBuilder.AddComponentParameter(22, "Width", settings.Witdh.GetStyleValueString());
                    valueBuilder.AddComponentParameter(23, "ForeColor", settings.Color);
                    valueBuilder.AddComponentParameter(24, "Type", GetBarcodeType());
                    // GetValue uppercases the text for Code39 and Code93 and passes other types
                    // through unchanged.
                    valueBuilder.AddComponentParameter(25, "Value", GetValue());
                    // The display text component is supplied as child content so that ShowText
                    // sets its visibility.
                    valueBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.OpenComponent<BarcodeGeneratorDisplayText>(27);
                        textBuilder.AddComponentParameter(28, "Visibility", Sbep.Mapping.Label.BarcodeSettings.ShowText);
                        textBuilder.CloseComponent();
                    }));
                    valueBuilder.CloseComponent();
                }
                else if (Sbep.Mapping.Label.ViewType == "QRCode")
                {
                    // The QR generator reads the same barcode settings and takes ValueToString
                    // without uppercasing.
                    var settings = Sbep.Mapping.Label.BarcodeSettings;
                    valueBuilder.OpenComponent<SfQRCodeGenerator>(29);
                    valueBuilder.AddComponentParameter(30, "Width", settings.Witdh.GetStyleValueString());
                    valueBuilder.AddComponentParameter(31, "Height", settings.Witdh.GetStyleValueString());
                    valueBuilder.AddComponentParameter(32, "ForeColor", settings.Color);
                    valueBuilder.AddComponentParameter(33, "Value", Sbep.ValueToString);
                    valueBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(qrBuilder =>
                    {
                        qrBuilder.OpenComponent<QRCodeGeneratorDisplayText>(35);
                        qrBuilder.AddComponentParameter(36, "Visibility", settings.ShowText);
                        qrBuilder.CloseComponent();

                        // A logo component is added only when a logo URL is configured.
                        if (!string.IsNullOrEmpty(settings.LogoUrl))
                        {
                            qrBuilder.OpenComponent<QRCodeLogo>(37);
                            qrBuilder.AddComponentParameter(38, "ImageSource", settings.LogoUrl);
                            qrBuilder.CloseComponent();
                        }

                        qrBuilder.OpenComponent<QRCodeGeneratorDisplayText>(39);
                        qrBuilder.AddComponentParameter(40, "Visibility", settings.ShowText);
                        qrBuilder.CloseComponent();
                    }));
                    valueBuilder.CloseComponent();
                }
                else
                {
                    valueBuilder.AddContent(41, Sbep.UIValue);
                }
            };

            // The wrapper receives the property and the entity so it can evaluate the navigation
            // URL against this entity.
            builder.OpenComponent<NavigationWrapper>(0);
            builder.AddComponentParameter(1, "BusinessEntityProperty", Sbep);
            builder.AddComponentParameter(2, "BusinessEntity", BusinessEntity);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Set before the await so that any render during ValidateHideFromUi draws nothing.
            IsLoading = true;

            // The HideFromUI check in BuildRenderTree is only reached after this call returns,
            // because IsLoading stays true until then.
            await methodEvaluator.ValidateHideFromUi(BusinessEntity, Sbep);

            IsLoading = false;

            // Requests a render through the component's dispatcher once loading ends, so the value
            // appears even if an earlier render ran while IsLoading was true.
            await InvokeAsync(StateHasChanged);
        }
        private string? GetValue()
        {
            string? barcodeType = Sbep.Mapping.Label.BarcodeSettings.Type;
            // For example, "abc-1" becomes "ABC-1" for Code39 or Code93, while every other type
            // gets ValueToString unchanged.
            if (barcodeType == "BarcodeType.Code39" || barcodeType == "BarcodeType.Code93")
            {
                return this.Sbep.ValueToString.ToUpper();
            }
            else
                return this.Sbep.ValueToString;
        }
        /// <summary>
        /// Maps the stored string, written as "BarcodeType." plus an enum member name, to the
        /// Syncfusion BarcodeType.
        /// </summary>
        public BarcodeType GetBarcodeType()
        {
            switch (Sbep.Mapping.Label.BarcodeSettings.Type)
            {
                case "BarcodeType.Code128":
                    return BarcodeType.Code128;
                case "BarcodeType.Code39":
                    return BarcodeType.Code39;
                case "BarcodeType.Codabar":
                    return BarcodeType.Codabar;
                case "BarcodeType.Code93":
                    return BarcodeType.Code93;
                case "BarcodeType.Code11":
                    return BarcodeType.Code11;
                case "BarcodeType.Code39Extension":
                    return BarcodeType.Code39Extension;
                case "BarcodeType.Code32":
                    return BarcodeType.Code32;
                // A null or unlisted type string falls back to Codabar.
                default:
                    return BarcodeType.Codabar;
            }
        }
        private bool isBooleanTrue(object? val)
        {
            // A value counts as true when its string form is "1" or "true" in any case, for
            // example 1, "TRUE" or a bool true; null and all other values are false.
            return val != null && (val.ToString() == "1" || val.ToString().ToLower() == "true");
        }
    }
}
