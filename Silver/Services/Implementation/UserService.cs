// Stand-in for the sign-in service: one configured user, no real authentication.
using Silver.Models;

namespace Silver.Services.Implementation
{
    /// <summary>
    /// Stand-in sign-in: the signed-in user is always the solution's configured UserName ("demo" when
    /// none); notifications are kept in a list.
    /// </summary>
    public class UserService : IUserService
    {
        private readonly SilverUser user;

        public UserService(ISolutionService solutionService)
        {
            var userName = solutionService.GetSolution().Configuration.UserName;
            user = new SilverUser { CurrentUserName = string.IsNullOrEmpty(userName) ? "demo" : userName };
        }

        public List<Notification> Notifications { get; } = new();

        public SilverUser GetLoggedInUser() => user;

        public void SetNotification(Notification notification) => Notifications.Add(notification);
    }
}
