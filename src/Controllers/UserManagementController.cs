using Scada.Common;
using Scada.WebEngine.CryptShared;

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// Logs users in and out through the session; the browser encrypts the password with the
    /// server salt that this controller hands out.
    /// </summary>
    internal class UserManagementController : IUserManagementController
    {
        private readonly LogInDelegate _logInDelegate;
        private readonly LogOutDelegate _logOutDelegate;
        private readonly string _currentServerSalt;

        internal UserManagementController(LogInDelegate logInDelegate, LogOutDelegate logOutDelegate)
        {
            ArgumentValidation.Validate("logInDelegate", logInDelegate);
            ArgumentValidation.Validate("logOutDelegate", logOutDelegate);

            _logInDelegate = logInDelegate;
            _logOutDelegate = logOutDelegate;
            _currentServerSalt = PasswordCrypt.GetNewSalt().ToString("x16");
        }

        /// <summary>
        /// The salt as 16 hex digits.
        /// </summary>
        public string CurrentServerSalt
        {
            get { return _currentServerSalt; }
        }

        public void LogIn(string username, string password, string clientSalt)
        {
            _logInDelegate(username, password, clientSalt, _currentServerSalt);
        }

        public void LogOut()
        {
            _logOutDelegate();
        }
    }
}
