using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Services.Implementation;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    /// <summary>
    /// Shows image bytes as a thumbnail through a data URL whose content type is read from the bytes.
    /// </summary>
    public class ThumbnailImage : SilverSolutionComponentBase
    {
        [Parameter]
        public byte[]? Bytes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Bytes == null)
            {
                return;
            }

            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "class", "thumbnail");
            builder.AddAttribute(2, "src", $"data:{SilverFileService.ImageContentType(Bytes) ?? "application/octet-stream"};base64,{Convert.ToBase64String(Bytes)}");
            builder.CloseElement();
        }
    }
}
