namespace Silver.Models.EditModel.BusinessEntity
{
    /// <summary>
    /// Replies to a record: records of ControllerName whose MainKeyProperty holds the record's key,
    /// threaded through InlineParentId when inline replies are enabled.
    /// </summary>
    public class ReplyModeConfiguration
    {
        public string ControllerName { get; set; }
        public string MainKeyProperty { get; set; }
        public bool EnableInline { get; set; }
        public string? InlineParentId { get; set; }
    }
}
