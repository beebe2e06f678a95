/*
 * Per-session contract that extends ISession with start and stop, login, and one controller per
 * area: views, variables, function execution, color palettes, fonts, language files, user
 * management and event messages. LogIn takes the same two salts that PasswordCrypt.EncryptPasswort
 * uses.
 */
using Microsoft.AspNet.SignalR;
using NLog;
using Scada.Common;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Localization;
using Scada.WebEngine.WebLogic.Controllers;

namespace Scada.WebEngine.WebLogic
{
    public interface IWebSessionContext:ISession
    {
        string Start(string startupFunctionName);
        void Stop();

        void LogIn(string username, string encrpytedPassword, ulong clientSalt, ulong serverSalt);
        
        IViewController ViewController { get; }
        IVariableController VariableController { get; }
        IFunctionExecutionController FunctionExecutionController { get; }
        IColorPaletteController ColorPaletteController { get; }
        IFontListController FontListController { get; }
        ILanguageFileController LanguageFileController { get; }
        IUserManagementController UserManagementController { get; }
        IEventMessageController EventMessageController { get; }
    }
}
