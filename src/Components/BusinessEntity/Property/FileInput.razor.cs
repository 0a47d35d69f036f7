/*
 * Edits one file-valued property of a business entity inside a shared edit form. DataBep holds the
 * file bytes or stored key, and LabelBep holds the file name and storage mapping. Assigning Value
 * or FileName pushes the new value into SbeEditState, whose events the component subscribes to in
 * OnInitialized and drops in Dispose, re-rendering on each. Files arrive either by reading them
 * into memory or through the chunk uploader, whose success response supplies the key and name; the
 * Uploading flag makes validation fail meanwhile. Downloads stream bytes through JavaScript or
 * navigate to the file server, depending on the mapping's storage type.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Silver.BusinessEntities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Silver.Blazor.Components.General;
using Syncfusion.Blazor.Inputs;
using System.Text;
using System.Text.Json;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public partial class FileInput : SilverSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// Every handler except Dispose dereferences this without a null check, so it must be
        /// cascaded before initialization.
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")] public ExtendedServices.SbeEditState SbeEditState { get; set; }

        [Inject] private NavigationManager navManager { get; set; }


        [Inject] private ExtendedServices.IAppState appState { get; set; }
        [Inject] private ExtendedServices.ISilverJsHandler silverJsHandler { get; set; }


        [Parameter] public string CssStyle { get; set; }
        [Parameter] public BusinessEntityProperty LabelBep { get; set; }
        [Parameter] public BusinessEntityProperty DataBep { get; set; }
        private bool Invalid { get; set; }
        private string ValidationError { get; set; }
        /// <summary>
        /// Created once per component instance in OnInitialized and sent with every upload request.
        /// </summary>
        private string uploadSession = null!;
        private SfUploader? chunkUploader;
        private string fileName;
        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value;
                // Unlike Value, this notifies the edit state on every assignment, even when the
                // name is unchanged.
                NotifyNameChange();
            }
        }

        private object value;

        public object Value
        {
            get => value;
            set
            {
                // Both sides are typed object, so this compares references; a freshly built byte
                // array always counts as a change.
                if (this.value != value)
                {
                    this.value = value;
                    NotifyDataChange();
                }
            }
        }

        private void NotifyDataChange()
        {
            // The edit state keys the update by the mapped base property name, not by the display
            // name.
            SbeEditState.UpdateItem(DataBep.BaseMappingBaseEntityPropertyName, value);
        }

        private void NotifyNameChange()
        {
            SbeEditState.UpdateItem(LabelBep.BaseMappingBaseEntityPropertyName, FileName);
        }

        public Dictionary<string, object> BepAttributes { get; set; }

        protected override void OnInitialized()
        {
            uploadSession = Guid.NewGuid().ToString();
            SbeEditState.OnFormValidated += FormValidatedHandler;
            SbeEditState.OnSbeChange += SbeChangeHandler;
            SbeEditState.OnEditModeChange += EditModeChangeHandler;
        }
        private void FormValidatedHandler() => InvokeAsync(StateHasChanged);

        private void SbeChangeHandler(bool sbeChanged)
        {
            // Same reference comparison as the Value setter, so a re-render happens only when the
            // entity holds a different object.
            if (DataBep.Value != Value)
            {
                InvokeAsync(StateHasChanged);
            }
        }

        private void EditModeChangeHandler() => InvokeAsync(StateHasChanged);

        public void Dispose()
        {
            // Guards the case where the cascaded state was never supplied.
            if (SbeEditState is null) return;
            SbeEditState.OnFormValidated -= FormValidatedHandler;
            SbeEditState.OnSbeChange -= SbeChangeHandler;
            SbeEditState.OnEditModeChange -= EditModeChangeHandler;
        }

        protected override void OnParametersSet()
        {
            if (DataBep is not null)
            {
                // Goes through the setter, so a parameter set bringing a different reference is
                // also written back into SbeEditState.
                Value = DataBep.Value;
            }
        }

        public string Style { get; set; } = "form-control";
        private string GetFileLink()
        {
            // With endpoint E and stored value "a b.pdf", this yields E + "/a%20b.pdf".
            return LabelBep.Mapping.FileServerEndpoint + "/" + Uri.EscapeDataString(DataBep.ValueToString);
        }

        /// <summary>
        /// The file server's download address of the stored key, named after the label's file name.
        /// </summary>
        private string GetDownloadLink()
        {
            return LabelBep.Mapping.FileServerEndpoint + @"\" + Uri.EscapeDataString(Value.ToString()) + "?fileName=" + Uri.EscapeDataString(LabelBep.ValueToString);
        }

        public bool Validate()
        {
            var valid = true;
            // An upload in progress fails validation whether or not the property is required.
            if (Uploading)
            {
                valid = false;
                ValidationError = DataBep.Name + " is Uploading";
            }
            else
            {
                //validate if Required and null
                if (LabelBep.Required && DataBep.Value is null)
                {
                    valid = false;
                    ValidationError = DataBep.Name + " is Required!";
                }
            }

            Invalid = !valid;
            return valid;
        }

        private async Task OnChange(UploadChangeEventArgs args)
        {
            foreach (var uploadFile in args.Files)
            {
                // Caps each file at 1024 * 1024 * 400 = 419,430,400 bytes; reading a larger file
                // fails.
                await using var readStream = uploadFile.File.OpenReadStream(maxAllowedSize: 1024 * 1024 * 400);
                // Presizes the buffer to the file size, clamped to int.MaxValue so the cast cannot
                // overflow.
                using var ms = new MemoryStream((int)Math.Min(uploadFile.FileInfo.Size, int.MaxValue));
                await readStream.CopyToAsync(ms);
                // With several files, each pass overwrites Value and FileName, so the last file
                // wins.
                Value = ms.ToArray();
                FileName = uploadFile.FileInfo.Name;
            }

            Uploading = false;
        }

        private async Task DownloadFile()
        {
            var fileName = LabelBep.ValueToString;
            // "Database" storage keeps the raw bytes in Value; any other type treats Value as a
            // key on the file server.
            if (LabelBep.Mapping.DataStorageType == "Database")
            {
                var bytes = Value as byte[];
                await silverJsHandler.DownloadFileFromByteArray(fileName, bytes);
            }
            else
            {
                navManager.NavigateTo(GetDownloadLink(),false,false);
            }
        }

        private void EmptyFileStorage()
        {
            // Both setters push null into the edit state, clearing the data and the label.
            Value = null;
            FileName = null;
        }

        public bool Uploading { get; set; } = false;

        private void BeforeUploadHandler(BeforeUploadEventArgs args)
        {
            // Cleared again by OnChange, SuccessHandler and FailedChunk.
            Uploading = true;
            // Each anonymous object carries one setting the server needs to place and name the
            // stored file.
            args.CustomFormData = new List<object>
                { new { UploadSession = uploadSession } ,
                    new { DataStorageMethod = LabelBep.Mapping.DataStorageMethod },
                    new { DataStorageFileDirectory = LabelBep.Mapping.DataStorageFileDirectory },
                    new { StorageNamingEncryption = LabelBep.Mapping.StorageNamingEncryption }
                    };
        }

        private void SuccessHandler(SuccessEventArgs args)
        {
            var json = args.Response.ResponseText;
            using var doc = JsonDocument.Parse(json);

            // If the response lacks a property, the previous value is kept.
            if (doc.RootElement.TryGetProperty("fileKey", out var fileKeyElement))
            {
                var fileKey = fileKeyElement.GetString();
                Console.WriteLine("Uploaded fileKey: " + fileKey);
                Value = fileKey;
            }

            if (doc.RootElement.TryGetProperty("fileName", out var fileNameElement))
            {
                // Writes the label entity directly instead of FileName, so NotifyNameChange is not
                // called here.
                LabelBep.Value = fileNameElement.GetString();
            }

            Uploading = false;
        }

        private void FailedChunk(FailureEventArgs args)
        {
            Uploading = false;
            // Set without calling Validate, so the error stays shown until the next validation run
            // recomputes Invalid.
            Invalid = true;
            ValidationError = DataBep.Name + " upload failed";
        }
    }
}
