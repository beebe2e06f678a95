namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// Separate delegates exist for login with a password and without one.
    /// </summary>
    internal delegate void LogInDelegate(string username, string password);
    internal delegate void LogInWithoutPasswordDelegate(string username);
    internal delegate void LogOutDelegate();
}
