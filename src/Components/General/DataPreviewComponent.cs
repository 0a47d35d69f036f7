/*
 * Renders an inline preview of a file inside a data-preview div. It decides from the bytes when
 * they are available, and otherwise from the file extension of the link. OnParametersSetAsync
 * fetches a link's bytes only when Link changes, Data is absent and the extension is a text type,
 * and it keeps them in linkData so that rendering treats them like passed-in Data. BuildFromData
 * sniffs the content and embeds an image, a PDF frame or plain text. BuildFromLink decides by
 * extension alone and points an img, an iframe or a new-tab link at Link.
 */
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Services.Implementation;

namespace Silver.Blazor.Components.General
{
    /// <summary>
    /// Inline preview of a file: from its bytes (image, PDF or text), or from FileName and Link.
    /// </summary>
    public class DataPreviewComponent : SilverSolutionComponentBase
    {
        /// <summary>
        /// Extension lists are used only for link previews; byte previews detect the type from
        /// content.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp", ".svg" };
        private static readonly string[] FrameExtensions = { ".pdf", ".htm", ".html" };
        // A frame would let the browser download types such as text/csv, so these are read and shown as text.
        private static readonly string[] TextExtensions = { ".txt", ".csv", ".json", ".xml", ".log", ".md" };
        /// <summary>
        /// One client is shared by every instance of the component, instead of one per fetch.
        /// </summary>
        private static readonly HttpClient Http = new();

        [Inject] private NavigationManager Navigation { get; set; }
        /// <summary>
        /// Remembers the Link last handled, so a re-render with the same Link does not fetch again.
        /// </summary>
        private string readLink;
        private byte[] linkData;

        [Parameter] public byte[] Data { get; set; }
        [Parameter] public string FileName { get; set; }
        [Parameter] public string Link { get; set; }
        [Parameter] public string Id { get; set; }

        /// <summary>
        /// Lower-cased so that Report.CSV matches .csv. A null FileName gives an empty extension,
        /// which matches no list.
        /// </summary>
        private string Extension => Path.GetExtension(FileName ?? "").ToLowerInvariant();

        protected override async Task OnParametersSetAsync()
        {
            // readLink starts as null, so a first call with a null Link returns here.
            if (Link == readLink) return;
            readLink = Link;
            // Cleared before any early return so that bytes fetched for an earlier Link never show
            // for a new one.
            linkData = null;
            // Given Data always wins. Images and framed types are loaded by the browser from Link,
            // so only text types are fetched here.
            if (Data != null || !TextExtensions.Contains(Extension)) return;
            try
            {
                // ToAbsoluteUri resolves a relative Link against the app's base address, because
                // this HttpClient has no base address of its own.
                linkData = await Http.GetByteArrayAsync(Navigation.ToAbsoluteUri(Link));
            }
            catch (HttpRequestException e)
            {
                // On failure the error is logged and linkData stays null, so rendering falls back
                // to BuildFromLink, which shows a text file as a plain link.
                ManageError(e);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "data-preview");
            if (!string.IsNullOrEmpty(Id))
            {
                builder.AddAttribute(2, "id", "data-preview-" + Id);
            }
            // Passed Data takes precedence over fetched bytes. With neither of them and no Link,
            // the div stays empty.
            var data = Data ?? linkData;
            if (data != null)
            {
                BuildFromData(builder, data);
            }
            else if (!string.IsNullOrEmpty(Link))
            {
                BuildFromLink(builder);
            }
            builder.CloseElement();
        }

        private void BuildFromData(RenderTreeBuilder builder, byte[] data)
        {
            // The checks run in the order image, PDF, text, so a PDF is never shown as text.
            if (SilverFileService.IsValidImage(data))
            {
                builder.OpenElement(10, "img");
                builder.AddAttribute(11, "class", "img-fluid");
                builder.AddAttribute(12, "alt", FileName ?? "preview");
                // The whole file is Base64-encoded into src, which makes the markup about a third
                // larger than the file.
                builder.AddAttribute(13, "src", $"data:{SilverFileService.ImageContentType(data)};base64,{Convert.ToBase64String(data)}");
                builder.CloseElement();
            }
            else if (IsPdf(data))
            {
                // One data URL serves both the frame and the download link below.
                var url = "data:application/pdf;base64," + Convert.ToBase64String(data);
                builder.OpenElement(14, "iframe");
                builder.AddAttribute(15, "class", "data-preview-frame");
                builder.AddAttribute(16, "style", "width:100%;height:70vh;border:0;");
                builder.AddAttribute(17, "src", url);
                builder.CloseElement();
                builder.OpenElement(18, "a");
                builder.AddAttribute(19, "href", url);
                // The download attribute saves the file under FileName, or under document.pdf when
                // FileName is null.
                builder.AddAttribute(20, "download", FileName ?? "document.pdf");
                builder.AddContent(21, "Open PDF");
                builder.CloseElement();
            }
            else if (TryReadText(data, out var text))
            {
                builder.OpenElement(22, "pre");
                builder.AddAttribute(23, "class", "data-preview-text");
                builder.AddContent(24, text);
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(25, "<span class=\"text-muted\">No preview available</span>");
            }
        }

        private void BuildFromLink(RenderTreeBuilder builder)
        {
            if (ImageExtensions.Contains(Extension))
            {
                builder.OpenElement(30, "img");
                builder.AddAttribute(31, "class", "img-fluid");
                builder.AddAttribute(32, "alt", FileName);
                builder.AddAttribute(33, "src", Link);
                builder.CloseElement();
            }
            else if (FrameExtensions.Contains(Extension))
            {
                builder.OpenElement(34, "iframe");
                builder.AddAttribute(35, "class", "data-preview-frame");
                builder.AddAttribute(36, "style", "width:100%;height:70vh;border:0;");
                builder.AddAttribute(37, "src", Link);
                builder.CloseElement();
            }
            else
            {
                // Every other extension ends here, including a text file whose fetch failed. The
                // link opens in a new tab and is labelled with FileName, or with Link when
                // FileName is null.
                builder.OpenElement(38, "a");
                builder.AddAttribute(39, "href", Link);
                builder.AddAttribute(40, "target", "_blank");
                builder.AddContent(41, FileName ?? Link);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Compares the first four bytes with fixed values. Data shorter than four bytes returns
        /// false before any indexing.
        /// </summary>
        private static bool IsPdf(byte[] data) =>
            data.Length >= 4 && data[0] == 0x25 && data[1] == 0x50 && data[2] == 0x44 && data[3] == 0x46;

        /// <summary>
        /// Only the first 4096 bytes are scanned for a zero byte, which marks the data as binary.
        /// The text is then decoded as strict UTF-8, which throws on any invalid sequence instead
        /// of substituting characters. Empty data passes both checks and yields an empty string.
        /// </summary>
        private static bool TryReadText(byte[] data, out string text)
        {
            text = null;
            if (data.Take(4096).Any(b => b == 0))
            {
                return false;
            }
            try
            {
                text = new UTF8Encoding(false, true).GetString(data);
                return true;
            }
            catch (DecoderFallbackException)
            {
                return false;
            }
        }
    }
}
