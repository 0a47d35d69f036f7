using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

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
            builder.AddAttribute(2, "src", $"data:{ContentType(Bytes)};base64,{Convert.ToBase64String(Bytes)}");
            builder.CloseElement();
        }

        public static string ContentType(byte[] bytes)
        {
            static bool StartsWith(byte[] b, params byte[] head) => b.Length >= head.Length && b.AsSpan(0, head.Length).SequenceEqual(head);

            if (StartsWith(bytes, 0x89, 0x50, 0x4E, 0x47)) return "image/png";
            if (StartsWith(bytes, 0xFF, 0xD8, 0xFF)) return "image/jpeg";
            if (StartsWith(bytes, 0x47, 0x49, 0x46, 0x38)) return "image/gif";
            if (StartsWith(bytes, 0x42, 0x4D)) return "image/bmp";
            if (bytes.Length >= 12 && StartsWith(bytes, 0x52, 0x49, 0x46, 0x46) && bytes.AsSpan(8, 4).SequenceEqual("WEBP"u8)) return "image/webp";
            return "application/octet-stream";
        }
    }
}
