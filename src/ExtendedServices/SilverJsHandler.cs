using Microsoft.JSInterop;

namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// Calls the functions of silver.js through the circuit's JS runtime.
    /// </summary>
    public class SilverJsHandler : ISilverJsHandler
    {
        private readonly IJSRuntime jsRuntime;

        public SilverJsHandler(IJSRuntime jsRuntime)
        {
            this.jsRuntime = jsRuntime;
        }

        public async Task DownloadFileFromByteArray(string fileName, byte[] data)
        {
            await jsRuntime.InvokeVoidAsync("silverBlazor.downloadFileFromByteArray", fileName, data ?? Array.Empty<byte>());
        }
    }
}
