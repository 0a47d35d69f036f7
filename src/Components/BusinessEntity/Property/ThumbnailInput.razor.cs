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
    public partial class ThumbnailInput : SilverSolutionComponentBase, IDisposable
    {
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        [Parameter]
        public SilverBusinessEntity Sbe { get; set; }

        [Parameter]
        public BusinessEntityProperty Sbep { get; set; }

        private bool Invalid { get; set; }
        private string ValidationError { get; set; }

        protected override void OnInitialized()
        {
            SbeEditState.OnFormValidated += OnStateChanged;
            SbeEditState.OnSbeChange += OnSbeChange;
            SbeEditState.OnEditModeChange += OnStateChanged;
        }

        private void OnStateChanged() => InvokeAsync(StateHasChanged);

        private void OnSbeChange(bool changed) => InvokeAsync(StateHasChanged);

        public void Dispose()
        {
            if (SbeEditState is null) return;
            SbeEditState.OnFormValidated -= OnStateChanged;
            SbeEditState.OnSbeChange -= OnSbeChange;
            SbeEditState.OnEditModeChange -= OnStateChanged;
        }

        private async Task OnFileChange(InputFileChangeEventArgs e)
        {
            var limit = Sbep.Mapping.Input.MaxFileSize > 0 ? Sbep.Mapping.Input.MaxFileSize * 1024L : 1024L * 1024 * 400;
            byte[] bytes;
            try
            {
                await using var stream = e.File.OpenReadStream(limit);
                using var ms = new MemoryStream();
                await stream.CopyToAsync(ms);
                bytes = ms.ToArray();
            }
            catch (IOException)
            {
                Fail($"{Sbep.Mapping.Label.LabelText} is larger than {limit / 1024} KB");
                return;
            }

            if (!SilverFileService.IsValidImage(bytes))
            {
                Fail($"{Sbep.Mapping.Label.LabelText} is not a valid image");
                return;
            }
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
            SbeEditState.UpdateItem(Sbep.BaseMappingBaseEntityPropertyName, null);
        }
    }
}
