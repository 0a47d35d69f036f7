/*
 * Shows a list of image properties as one large photo and, when there are two or more, a row of
 * thumbnails with one per property. OnParametersSet takes the first property's bytes as
 * SelectedImage. BuildRenderTree passes those bytes, and each property's Value cast to a byte
 * array, to ThumbnailImage components.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class BeViewImageViewer : SilverSolutionComponentBase
{
    /// <summary>
    /// Added to every element as an attribute with no value, so the component's scoped stylesheet
    /// selectors match markup that is built by hand here.
    /// </summary>
    private const string CssScope = "b-3bx25dw7n9";

    [Parameter] public List<BusinessEntityProperty> ImageBeps { get; set; }

    public byte[] SelectedImage { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-12");
        builder.AddAttribute(5, CssScope);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "main-photo-container");
        builder.AddAttribute(8, CssScope);
        builder.OpenComponent<ThumbnailImage>(9);
        builder.AddComponentParameter(10, "Bytes", SelectedImage);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // With a single image the strip would only repeat the main photo, so it is left out; an
        // empty list also skips it.
        if (ImageBeps.Count > 1)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-12");
            builder.AddAttribute(13, CssScope);
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "row");
            builder.AddAttribute(16, CssScope);

            // Each pass reuses sequences 17 to 24 and sets no key, so the renderer matches
            // thumbnails to earlier ones by their position in the list.
            foreach (var imageBep in ImageBeps)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-3 p-0");
                builder.AddAttribute(19, CssScope);
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "sub-photo-container flex");
                builder.AddAttribute(22, CssScope);
                builder.OpenComponent<ThumbnailImage>(23);
                builder.AddComponentParameter(24, "Bytes", (byte[])imageBep.Value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // When the list is empty, SelectedImage is left alone and keeps whatever it held before,
        // which is null at first.
        var bep = ImageBeps.FirstOrDefault();

        if (bep != null)
        {
            SelectedImage = (byte[])bep.Value;
        }
    }
}
