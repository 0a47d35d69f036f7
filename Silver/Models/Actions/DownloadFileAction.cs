namespace Silver.Models.Actions
{
    /// <summary>
    /// Downloads the bytes of property PropertyName, or else the evaluated Content, as FileName (a template).
    /// </summary>
    public class DownloadFileAction : BaseAction
    {
        public string FileName { get; set; }
        public string? PropertyName { get; set; }
        public string? Content { get; set; }
    }
}
