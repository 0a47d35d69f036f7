/*
 * Reads a chosen image file into memory under a size cap, checks that the bytes form an image, and
 * writes them to the shared edit state under the mapped property name. Remove writes null to the
 * same property. A failure only sets Invalid and ValidationError and returns, so the edit state
 * keeps its earlier value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Silver.BusinessEntities;
using Silver.Blazor.ExtendedServices;
using Silver.Services.Implementation;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    /// <summary>
    /// Shows an image property as a thumbnail and, in edit mode, lets the user choose or remove the image.
    /// </summary>
    public partial class ThumbnailInput : SbepInputBase
    {
        [Parameter]
        public SilverBusinessEntity Sbe { get; set; }


        private async Task OnFileChange(InputFileChangeEventArgs e)
        {
            // MaxFileSize is counted in kilobytes: 200 gives 204800 bytes. Zero or less falls back
            // to 400 MB, which is 419430400 bytes.
            var limit = Sbep.Mapping.Input.MaxFileSize > 0 ? Sbep.Mapping.Input.MaxFileSize * 1024L : 1024L * 1024 * 400;
            byte[] bytes;
            try
            {
                // OpenReadStream throws IOException once more than limit bytes are read, and the
                // catch below reports that as an oversize file.
                await using var stream = e.File.OpenReadStream(limit);
                using var ms = new MemoryStream();
                await stream.CopyToAsync(ms);
                bytes = ms.ToArray();
            }
            catch (IOException)
            {
                // Turns limit back into KB with integer division, so 204800 bytes is reported as
                // 200 KB.
                Fail($"{Sbep.Mapping.Label.LabelText} is larger than {limit / 1024} KB");
                return;
            }

            if (!SilverFileService.IsValidImage(bytes))
            {
                Fail($"{Sbep.Mapping.Label.LabelText} is not a valid image");
                return;
            }
            // Cleared before the update so that an error from an earlier attempt no longer shows
            // once a good image is stored.
            Invalid = false;
            SbeEditState.UpdateItem(Sbep.BaseMappingBaseEntityPropertyName, bytes);
        }

        private void Fail(string message)
        {
            Invalid = true;
            ValidationError = message;
        }

        private void Remove()
        {
            Invalid = false;
            // Storing null empties the property. Invalid is reset because a removal has nothing to
            // validate.
            SbeEditState.UpdateItem(Sbep.BaseMappingBaseEntityPropertyName, null);
        }
    }
}
