using Silver.Core;

namespace Silver.Models
{
    /// <summary>
    /// A notification for the signed-in user.
    /// </summary>
    public class Notification : INotification
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public INotification.NotificationType TypeOfNotification { get; set; }
    }
}
