/*
 * Holds whether the current user is in expert mode, false by default.
 */
namespace ValviVio.Mobile.Services.Services.User
{
    public class UserService : IUserService
    {
        public UserService()
        {
            IsExpert = false;
        }

        public bool IsExpert { get; set; }
    }
}
