using System;
using System.Globalization;
using System.Linq;
using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.Localization;
using Scada.WebEngine.WebLogic.Controllers;
using Scada.WebEngine.WebLogic.Functions;
using NLog;
using Project = Scada.WebEngine.Data.MetadataFormat.Project;

namespace Scada.WebEngine.WebLogic
{
    /// <summary>
    /// The context about the state of queries from web-clients
    /// </summary>
    public class WebSessionContext : IWebSessionContext, ISession
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ColorPaletteController _colorPaletteController;
        private readonly FontListController _fontListController;
        private readonly FunctionExecutionController _functionExecutionController;
        private readonly ILanguageFileController _languageFileController;
        private readonly string _sessionId;
        private readonly UserManagementController _userManagementController;
        private readonly VariableController _variableController;
        private readonly ViewController _viewController;
        private readonly EventMessageController _eventMessageController;

        private readonly ITemplateModelContext _workspaceContext;

        /// <summary>
        /// Object for multithreading access's synchronization
        /// </summary>
        private readonly object _syncObject = new object();

        private IRuntimeApplication _application;
        private Project _project;
        /// <summary>
        /// Kept so that Restart reruns the same startup function.
        /// </summary>
        private string _startupFunctionName;

        private readonly string _connectorServerAddress;

        /// <summary>
        /// Both fields change only through SetSystemState, and only after every asked controller
        /// accepts the change.
        /// </summary>
        private SystemState _systemState;
        private SystemFlags _systemFlags;

        #region Конструктор

        /// <summary>
        /// Initializes a new instance of the WebSessionContext class
        /// </summary>
        public WebSessionContext(
            ITemplateModelContext workspaceContext,
            IControllerEventSink controllerEventSink,
            string sessionId,
            string connectorServerAddress,
            bool isWriteAllowed)
        {
            ArgumentValidation.Validate("workspaceContext", workspaceContext);
            ArgumentValidation.ValidateString("sessionId", sessionId);
            ArgumentValidation.ValidateString("connectorServerAddress", connectorServerAddress);

            _workspaceContext = workspaceContext;
            _sessionId = sessionId;
            _connectorServerAddress = connectorServerAddress;

            // создание контроллеров
            _languageFileController = new LanguageFileController(workspaceContext);
            // Every controller must exist before the function registrations below, which bind
            // controller methods as delegates.
            _variableController = new VariableController(workspaceContext);
            _functionExecutionController = new FunctionExecutionController(workspaceContext);
            _fontListController = new FontListController(workspaceContext);
            _colorPaletteController = new ColorPaletteController(workspaceContext);
            // Receives this instance before the constructor has finished.
            _viewController = new ViewController(workspaceContext, this, controllerEventSink);
            // Login and logout requested through the user management controller run in this
            // session, so the connection and the system state stay owned here.
            _userManagementController = new UserManagementController(
                (username, encryptedPassword, clientSalt, serverSalt) => // делегат логина
                    LogIn(username, encryptedPassword, clientSalt, serverSalt),
                () => // делегат логаута
                    LogOut());
            _eventMessageController = new EventMessageController(this, controllerEventSink);

            // регистрация функций, вызываемых из контроллера вычислительных функций (ФПФ)
            _functionExecutionController.AddFunction(
                FunctionTemplateTypes.OpenScreenFilter, // смена экрана
                new ScreenSwitchFunction(_viewController.SwitchScreen));
            _functionExecutionController.AddFunction(
                FunctionTemplateTypes.CloseFrameFilter, // закрытие кадра
                new CloseFrameFunction(_viewController.CloseFramesByName));
            _functionExecutionController.AddFunction(
                FunctionTemplateTypes.ScriptExecuteOnlineFilter, // выполнение скрипта
                new ScriptExecuteOnlineFunction(
                    _functionExecutionController.ExecuteScript,
                    _functionExecutionController.GetScriptPrecondition));
            _functionExecutionController.AddFunction(
                FunctionTemplateTypes.LanguageSwitchFilter, // смена языка
                new LanguageSwitchFunction(
                    _languageFileController.SwitchToLanguageFile,
                    _fontListController.SwitchToFontList));
            _functionExecutionController.AddFunction(
                FunctionTemplateTypes.ColorSchemeSwitchFilter, // смена цветовой схемы
                new ColorPaletteSwitchFunction(_colorPaletteController.SwitchToColorPalette));
            _functionExecutionController.AddFunction(
                FunctionTemplateTypes.LogoutFilter, // выход из учетной записи 
                new LogoutFunction(_userManagementController.LogOut));
            _functionExecutionController.AddFunction(
                FunctionTemplateTypes.SetValueFilter,
                new SetValueFunction(_variableController.UpdateValueExplicit));
            _functionExecutionController.AddFunction(
                FunctionTemplateTypes.OpenUrlInNewContextFilter,
                new OpenUrlInNewContextFunction(this, controllerEventSink));

            // установка начального статуса
            SystemFlags initialFlags = isWriteAllowed ? SystemFlags.Writable : SystemFlags.Unset;
            // This goes through SetSystemState. If Unloaded and these flags already equal the
            // field defaults, nothing changes and no controller is notified. Write permission
            // lives only in the flags, and later state changes pass the current flags on.
            SetSystemState(SystemState.Unloaded, initialFlags);
        }

        #endregion

        /// <summary>
        /// Gets the session identifier
        /// </summary>
        public string SessionId
        {
            get { return _sessionId; }
        }

        #region Методы контроллеров

        /// <summary>
        /// Gets the view controller
        /// </summary>
        public IViewController ViewController
        {
            get { return _viewController; }
        }

        /// <summary>
        /// Gets the variable controller
        /// </summary>
        public IVariableController VariableController
        {
            get { return _variableController; }
        }

        /// <summary>
        /// Gets the controller of functions execution
        /// </summary>
        public IFunctionExecutionController FunctionExecutionController
        {
            get { return _functionExecutionController; }
        }

        /// <summary>
        /// Gets the controller of color palettes
        /// </summary>
        public IColorPaletteController ColorPaletteController
        {
            get { return _colorPaletteController; }
        }

        /// <summary>
        /// Gets the controller of font lists
        /// </summary>
        public IFontListController FontListController
        {
            get { return _fontListController; }
        }

        /// <summary>
        /// Gets the controller of language files
        /// </summary>
        public ILanguageFileController LanguageFileController
        {
            get { return _languageFileController; }
        }

        /// <summary>
        /// Gets the controller of user management
        /// </summary>
        public IUserManagementController UserManagementController
        {
            get { return _userManagementController; }
        }

        /// <summary>
        /// Gets the controller of event messages
        /// </summary>
        public IEventMessageController EventMessageController
        {
            get { return _eventMessageController; }
        }

        #endregion

        /// <summary>
        /// Takes SCADA-system status
        /// </summary>
        public SystemState SystemState
        {
            get { return _systemState; }
        }

        /// <summary>
        /// Takes SCADA-system flags
        /// </summary>
        public SystemFlags SystemFlags
        {
            get { return _systemFlags; }
        }

        /// <summary>
        /// Sets SCADA-system status with notification all involved controllers
        /// </summary>
        private void SetSystemState(SystemState systemState, SystemFlags systemFlags)
        {
            // Equal state and flags is a no-op, with no log and no notifications.
            if (_systemState != systemState || _systemFlags != systemFlags)
            {
                Logger.Info(
                    "Changing system status from '{0}' to '{1}' (Flags from '{2}' to '{3}')",
                    _systemState,
                    systemState,
                    _systemFlags,
                    systemFlags);

                // Any controller returning false vetoes the change. State and flags stay as they
                // were, later controllers are not asked, and no controller receives
                // OnSystemStatusChanged. The change has still been logged above.
                if (!_variableController.OnSystemStatusChanging(_systemState, _systemFlags, systemState, systemFlags))
                    return;

                if (!_eventMessageController.OnSystemStatusChanging(_systemState, _systemFlags, systemState, systemFlags))
                    return;

                if (!_functionExecutionController.OnSystemStatusChanging(_systemState, _systemFlags, systemState, systemFlags))
                    return;

                // Fields are updated before the Changed notifications, so a controller reading
                // SystemState or SystemFlags back sees the new values.
                _systemState = systemState;
                _systemFlags = systemFlags;

                _variableController.OnSystemStatusChanged(_systemState, _systemFlags);
                _eventMessageController.OnSystemStatusChanged(_systemState, _systemFlags);
                _functionExecutionController.OnSystemStatusChanged(_systemState, _systemFlags);
            }
        }

        /// <summary>
        /// Restarts the SCADA application: closes and opens again
        /// </summary>
        private void Restart()
        {
            Unload();
            LoadProject();
            Start(_startupFunctionName);
        }

        #region Загрузка проекта

        /// <summary>
        /// Loads metadata of project from ModelContext
        /// </summary>
        private void LoadProject()
        {
            // Reloads workspace metadata on every call. The first project flagged as start project
            // is used.
            _workspaceContext.Load();

            _project = _workspaceContext.Projects.FirstOrDefault(x => x.IsStartProject);
            // The exception reaches the caller. Controllers are not notified and the state stays
            // as it was.
            if (_project == null)
                throw new WebSessionException(Resources.WebLogic_Exception_NoStartProject);

            // Every controller receives the project before the change to Offline is announced.
            _languageFileController.OnProjectLoaded(_project);
            _functionExecutionController.OnProjectLoaded(_project);
            _fontListController.OnProjectLoaded(_project);
            _colorPaletteController.OnProjectLoaded(_project);
            _variableController.OnProjectLoaded(_project);
            _viewController.OnProjectLoaded(_project);

            // действия всех контроллеров по завершению загрузки проекта
            SetSystemState(SystemState.Offline, SystemFlags);
        }

        #endregion

        /// <summary>
        /// Loads API context into ScadaWebLogic components and activates them
        /// </summary>
        private void LoadApiContextInAllControllers()
        {
            // Controllers receive the connection before the state becomes Authenticated.
            _variableController.OnApiLoaded(_application);
            _eventMessageController.OnApiLoaded(_application);
            _functionExecutionController.OnApiLoaded(_application);
            // A close from the runtime side runs LogOut through this handler.
            _application.Closing += _application_Closing;

            // активация запросов значений
            SetSystemState(SystemState.Authenticated, SystemFlags);
        }

        #region Штатная работа с SCADA

        /// <summary>
        /// Opens the SCADA application: loads and activate starts screen
        /// </summary>
        /// <returns>Server salt for authentication</returns>
        public string Start(string startupFunctionName)
        {
            // стандартный порядок запуска SCADA-приложения
            LoadProject();
            // Stored only after LoadProject succeeds, so a failed load keeps the previous name.
            _startupFunctionName = startupFunctionName;
            // The start screen opens first. The fixed autostart script then runs before the
            // caller's startup function.
            _viewController.SwitchScreen(_project.StartScreen, null, null);
            // WORKAROUND запуск скрипта с зашитым именем
            _functionExecutionController.ExecuteScript(null, null, "AUTOSTART_HTML_WEBCLIENT", null);
            // Null or empty means no startup function is run.
            if (!string.IsNullOrEmpty(startupFunctionName))
                _functionExecutionController.ExecuteStartUrlFunction(startupFunctionName, null);

            // Returned to the client for its later LogIn call.
            return _userManagementController.CurrentServerSalt;
        }

        /// <summary>
        /// Closes the SCADA application
        /// </summary>
        public void Stop()
        {
            Unload();
        }

        /// <summary>
        /// Performs authentication for SCADA runtime service
        /// </summary>
        public void LogIn(string username, string encrpytedPassword, ulong clientSalt, ulong serverSalt)
        {
            // Any existing connection is torn down first, so a session holds at most one. Requires
            // a loaded project, because _project.Name is read.
            LogOut();

            _application = new APIRuntimeConnector.RuntimeApplication(
                username, encrpytedPassword, clientSalt, serverSalt, _project.Name, _connectorServerAddress);

            if (_application != null)
                LoadApiContextInAllControllers();
        }

        /// <summary>
        /// Performs authentication for SCADA runtime service
        /// </summary>
        public void LogIn(string username, string encrpytedPassword, string clientSalt, string serverSalt)
        {
            // Salts arrive as hex text without a "0x" prefix; for example "1F" becomes 31. More
            // than 16 hex digits throws OverflowException, non-hex text throws FormatException,
            // and null throws ArgumentNullException.
            ulong clientSaltUL = UInt64.Parse(clientSalt, NumberStyles.HexNumber);
            ulong serverSaltUL = UInt64.Parse(serverSalt, NumberStyles.HexNumber);
            this.LogIn(username, encrpytedPassword, clientSaltUL, serverSaltUL);
        }

        /// <summary>
        /// Logs out SCADA application, deletes information about authentication.
        /// Sets the appropriate status for all objects, dependent of authentication.
        /// </summary>
        private void LogOut()
        {
            // Without a connection this does nothing, so it can be called repeatedly.
            if (_application != null)
            {
                // отключение контроллеров
                _functionExecutionController.OnApiUnloading();
                _variableController.OnApiUnloading();
                _eventMessageController.OnApiUnloading();

                // закрытие соединения и отвязка обработчика
                IRuntimeApplication application = _application;
                // Cleared before Disconnect, so that if Closing fires during Disconnect, the
                // handler's LogOut sees null and returns instead of tearing down a second time.
                _application = null;
                application.Disconnect();
                application.Closing -= _application_Closing;

                // Unloaded notifications are sent only after the connection has been closed and
                // the handler removed.
                _functionExecutionController.OnApiUnloaded();
                _variableController.OnApiUnloaded();
                _eventMessageController.OnApiUnloaded();

                // активация состояния "не аутентифицирован"
                SetSystemState(SystemState.Offline, SystemFlags);
            }
        }

        /// <summary>
        /// Raised by the runtime connection. It ends this session's login and keeps the project
        /// loaded.
        /// </summary>
        private void _application_Closing(object sender, EventArgs e)
        {
            LogOut();
        }

        /// <summary>
        /// Closes the opened SCADA application: 
        /// unloads components, logout, deletes the project metadata
        /// </summary>
        private void Unload()
        {
            // Errors are logged and swallowed, so Stop never throws. Steps after the failing one
            // are skipped.
            try
            {
                lock (_syncObject)
                {
                    // выход из учетной записи
                    LogOut();

                    // Logout always happens. Unload notifications and the move to Unloaded happen
                    // only when a project is loaded. _project is already null when the Unloaded
                    // handlers run.
                    if (_project != null)
                    {
                        // нотификация контроллеров о предстоящем отключении приложения
                        _viewController.OnProjectUnloading();
                        _variableController.OnProjectUnloading();
                        _colorPaletteController.OnProjectUnloading();
                        _fontListController.OnProjectUnloading();
                        _functionExecutionController.OnProjectUnloading();
                        _languageFileController.OnProjectUnloading();

                        // закрытие приложения
                        _project = null;

                        // нотификация контроллеров об отключении приложения
                        _viewController.OnProjectUnloaded();
                        _variableController.OnProjectUnloaded();
                        _colorPaletteController.OnProjectUnloaded();
                        _fontListController.OnProjectUnloaded();
                        _functionExecutionController.OnProjectUnloaded();
                        _languageFileController.OnProjectUnloaded();

                        // установка начального статуса
                        SetSystemState(SystemState.Unloaded, SystemFlags);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Закрывает все соединения динамических библиотек
        /// </summary>
        public static void CloseFinally()
        {
            // Static, so it acts on the runtime connector as a whole rather than on this session's
            // connection.
            APIRuntimeConnector.RuntimeApplication.CloseFinally();
        }

        #endregion
    }
}
