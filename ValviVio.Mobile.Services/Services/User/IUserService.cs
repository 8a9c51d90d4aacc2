/*
 * Holds one settable flag, IsExpert, that callers can read or change.
 */
namespace ValviVio.Mobile.Services.Services.User
{
    public interface IUserService
    {
        bool IsExpert { get; set; }
    }
}
