// Stand-in for the outside library Syncfusion.Blazor (not served by any registry): the file uploader.
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>
    /// A file input. Without a SaveUrl the chosen files go to ValueChange; with one, each file is
    /// posted as multipart form data (plus the BeforeUpload custom form data) and the answer goes
    /// to Success or OnChunkFailure.
    /// </summary>
    public class SfUploader : ComponentBase
    {
        private static readonly HttpClient Http = new();

        [Inject] private NavigationManager Navigation { get; set; }

        [Parameter] public string ID { get; set; }
        [Parameter] public bool AutoUpload { get; set; } = true;
        [Parameter] public bool AllowMultiple { get; set; } = true;
        /// <summary>
        /// Zero or less means no size limit in this stub, and zero is the default here;
        /// Syncfusion's own default limit is 30000000 bytes.
        /// </summary>
        [Parameter] public double MaxFileSize { get; set; }
        [Parameter] public string AllowedExtensions { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal UploaderEvents Events { get; set; }
        internal UploaderAsyncSettings AsyncSettings { get; set; }
        private string message;

        /// <summary>The chosen files go up at once (AutoUpload).</summary>
        private async Task OnFilesChosen(InputFileChangeEventArgs e)
        {
            message = null;
            var chosen = new List<IBrowserFile>();
            var files = AllowMultiple ? e.GetMultipleFiles(int.MaxValue) : new[] { e.File };
            foreach (var file in files)
            {
                var problem = Check(file);
                if (problem == null) chosen.Add(file);
                else message = problem;
            }
            // Files go up at once even when AutoUpload is false; Syncfusion then keeps them in its
            // list until its Upload button is pressed.
            await UploadAsync(chosen);
        }

        private string Check(IBrowserFile file)
        {
            if (MaxFileSize > 0 && file.Size > MaxFileSize)
                return $"{file.Name}: the file is larger than {MaxFileSize:0} bytes.";
            var allowed = (AllowedExtensions ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (allowed.Length > 0 && !allowed.Any(x => string.Equals(x.StartsWith('.') ? x : "." + x, Path.GetExtension(file.Name), StringComparison.OrdinalIgnoreCase)))
                return $"{file.Name}: the file type is not allowed.";
            return null;
        }

        private async Task UploadAsync(List<IBrowserFile> files)
        {
            if (files.Count == 0) return;
            if (string.IsNullOrEmpty(AsyncSettings?.SaveUrl))
            {
                await RaiseBeforeUpload();
                var args = new UploadChangeEventArgs
                {
                    Files = files.Select(f => new UploadFile { File = f, FileInfo = new UploadFileInfo { Name = f.Name, Size = f.Size } }).ToList()
                };
                if (Events != null) await Events.ValueChange.InvokeAsync(args);
                return;
            }
            foreach (var file in files) await PostAsync(file, await RaiseBeforeUpload());
        }

        private async Task<BeforeUploadEventArgs> RaiseBeforeUpload()
        {
            var args = new BeforeUploadEventArgs();
            if (Events != null) await Events.BeforeUpload.InvokeAsync(args);
            return args;
        }

        private async Task PostAsync(IBrowserFile file, BeforeUploadEventArgs before)
        {
            byte[] bytes;
            await using (var stream = file.OpenReadStream(MaxFileSize > 0 ? (long)MaxFileSize : long.MaxValue))
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                bytes = memory.ToArray();
            }
            var url = Navigation.ToAbsoluteUri(AsyncSettings.SaveUrl);
            FailureEventArgs failure = null;
            for (var attempt = 0; attempt <= Math.Max(0, AsyncSettings.RetryCount); attempt++)
            {
                if (attempt > 0) await Task.Delay(TimeSpan.FromMilliseconds(Math.Max(0, AsyncSettings.RetryAfterDelay)));
                try
                {
                    using var form = new MultipartFormDataContent();
                    foreach (var data in before.CustomFormData ?? new List<object>())
                        foreach (var property in data?.GetType().GetProperties() ?? Array.Empty<System.Reflection.PropertyInfo>())
                            form.Add(new StringContent(property.GetValue(data)?.ToString() ?? ""), property.Name);
                    var content = new ByteArrayContent(bytes);
                    content.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType);
                    form.Add(content, string.IsNullOrEmpty(ID) ? "UploadFiles" : ID, file.Name);
                    // The post is sent from the server's HttpClient, so no browser cookies or
                    // headers go with it; Syncfusion posts from the browser.
                    using var response = await Http.PostAsync(url, form);
                    var text = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        message = $"{file.Name}: uploaded.";
                        if (Events != null) await Events.Success.InvokeAsync(new SuccessEventArgs { Response = new ResponseEventArgs { ResponseText = text } });
                        return;
                    }
                    failure = new FailureEventArgs { Message = string.IsNullOrEmpty(text) ? response.ReasonPhrase : text };
                }
                catch (Exception ex) when (ex is HttpRequestException or IOException or TaskCanceledException)
                {
                    failure = new FailureEventArgs { Message = ex.Message };
                }
            }
            message = $"{file.Name}: upload failed ({failure.Message}).";
            // Whole-file failures go to OnChunkFailure here; Syncfusion raises OnFailure for them
            // and OnChunkFailure only for chunked uploads.
            if (Events != null) await Events.OnChunkFailure.InvokeAsync(failure);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-uploader");
            builder.OpenComponent<InputFile>(2);
            builder.AddComponentParameter(3, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFilesChosen));
            builder.AddAttribute(4, "id", ID);
            builder.AddAttribute(5, "class", "form-control");
            builder.AddAttribute(6, "multiple", AllowMultiple);
            builder.AddAttribute(7, "accept", AllowedExtensions);
            builder.CloseComponent();
            if (message != null)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "sf-uploader-message small");
                builder.AddContent(15, message);
                builder.CloseElement();
            }
            builder.OpenComponent<CascadingValue<SfUploader>>(16);
            builder.AddComponentParameter(17, "Value", this);
            builder.AddComponentParameter(18, "IsFixed", true);
            builder.AddComponentParameter(19, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>Registers the uploader's event handlers.</summary>
    public class UploaderEvents : ComponentBase, IDisposable
    {
        [CascadingParameter] private SfUploader Uploader { get; set; }
        [Parameter] public EventCallback<BeforeUploadEventArgs> BeforeUpload { get; set; }
        [Parameter] public EventCallback<UploadChangeEventArgs> ValueChange { get; set; }
        [Parameter] public EventCallback<SuccessEventArgs> Success { get; set; }
        [Parameter] public EventCallback<FailureEventArgs> OnChunkFailure { get; set; }

        protected override void OnInitialized()
        {
            if (Uploader != null) Uploader.Events = this;
        }

        public void Dispose()
        {
            if (Uploader?.Events == this) Uploader.Events = null;
        }
    }

    /// <summary>Where and how the uploader posts files; ChunkSize is accepted, files go whole.</summary>
    public class UploaderAsyncSettings : ComponentBase, IDisposable
    {
        [CascadingParameter] private SfUploader Uploader { get; set; }
        [Parameter] public string SaveUrl { get; set; }
        [Parameter] public double ChunkSize { get; set; }
        /// <summary>
        /// RetryCount and RetryAfterDelay default to zero and here retry whole posts; in Syncfusion
        /// they apply to chunk uploads and default to 3 and 500 milliseconds.
        /// </summary>
        [Parameter] public int RetryCount { get; set; }
        [Parameter] public double RetryAfterDelay { get; set; }

        protected override void OnInitialized()
        {
            if (Uploader != null) Uploader.AsyncSettings = this;
        }

        public void Dispose()
        {
            if (Uploader?.AsyncSettings == this) Uploader.AsyncSettings = null;
        }
    }

    public class BeforeUploadEventArgs
    {
        /// <summary>Objects whose public properties are posted as form fields with the file.</summary>
        public List<object> CustomFormData { get; set; }
    }

    public class UploadChangeEventArgs
    {
        public List<UploadFile> Files { get; set; }
    }

    public class UploadFile
    {
        public IBrowserFile File { get; set; }
        public UploadFileInfo FileInfo { get; set; }
    }

    public class UploadFileInfo
    {
        public string Name { get; set; }
        public long Size { get; set; }
    }

    public class SuccessEventArgs
    {
        public ResponseEventArgs Response { get; set; }
    }

    public class ResponseEventArgs
    {
        public string ResponseText { get; set; }
    }

    /// <summary>Raised through OnChunkFailure.</summary>
    public class FailureEventArgs
    {
        public string Message { get; set; }
    }
}
