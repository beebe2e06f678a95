/*
 * Delegates for logging in with an encrypted password and both salts, logging in without a
 * password, and logging out.
 */
namespace Scada.WebEngine.WebLogic.Controllers
{
    internal delegate void LogInDelegate(string username, string encryptedPassword, string clientSalt, string serverSalt);
    internal delegate void LogInWithoutPasswordDelegate(string username);
    internal delegate void LogOutDelegate();
}
