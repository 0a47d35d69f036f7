namespace Silver.Core
{
    /// <summary>
    /// A message shown to the user.
    /// </summary>
    public interface INotification
    {
        string Title { get; set; }
        string Message { get; set; }
        NotificationType TypeOfNotification { get; set; }

        public enum NotificationType
        {
            Success,
            Warning,
            Error
        }
    }
}
