using Silver.Models;

namespace Silver.Services
{
    /// <summary>
    /// The signed-in user and the notifications for them.
    /// </summary>
    public interface IUserService
    {
        List<Notification> Notifications { get; }
        SilverUser GetLoggedInUser();
        void SetNotification(Notification notification);
    }

    public class SilverUser
    {
        public string CurrentUserName { get; set; }
    }
}
