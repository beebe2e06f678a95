/*
 * Logs in with a username, password and client salt, exposes the server salt, and logs out.
 */
namespace Scada.WebEngine.WebLogic.Controllers
{
    public interface IUserManagementController
    {
        void LogIn(string username, string password, string clientSalt);
        string CurrentServerSalt { get; }
        void LogOut();
    }
}
