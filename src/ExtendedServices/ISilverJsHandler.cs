namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// Browser calls of the library (script: _content/Silver.Blazor/silver.js).
    /// </summary>
    public interface ISilverJsHandler
    {
        Task DownloadFileFromByteArray(string fileName, byte[] data);
    }
}
