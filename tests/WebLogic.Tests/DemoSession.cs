/*
 * Builds a WebSessionContext on DemoWorkspace for the tests. The constructor closes every runtime
 * connection left by earlier tests, refills the static runtime tables with users, values, alarms
 * and events, then starts the session and keeps the server salt that Start returns.
 * ConsoleEventSink writes the browser notifications into a StringWriter, which Take drains. The
 * runtime tables are static, so the assembly attribute turns off parallel test runs to keep
 * sessions from sharing data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Scada.WebEngine.APIRuntimeConnector;
using Scada.WebEngine.CryptShared;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.Example;
using Scada.WebEngine.WebLogic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scada.WebEngine.WebLogic.Tests
{
    /// <summary>
    /// A session on the example's workspace, as the web server makes it, with the runtime filled
    /// anew and the browser's notifications kept as the example prints them.
    /// </summary>
    internal sealed class DemoSession : IDisposable
    {
        /// <summary>
        /// Buffer for every printed notification until Take clears it.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();

        internal DemoSession(bool isWriteAllowed = true, string startupFunctionName = null)
        {
            // Disconnects earlier sessions first, so they stop receiving process value changes
            // meant for this one.
            RuntimeApplication.CloseFinally();
            // Operator has level 1 and viewer level 0; FunctionTests relies on viewer being
            // refused FillTank.
            RuntimeApplication.AddUser("operator", "op123", 1);
            RuntimeApplication.AddUser("viewer", "view", 0);
            // Clearing values prevents writes from an earlier test, such as FillTank's 75, from
            // carrying over.
            RuntimeApplication.Values.Clear();
            RuntimeApplication.Values["Tank.Level"] = 42.5;
            RuntimeApplication.Values["Boiler.Level"] = 61.0;
            RuntimeApplication.Values["Pump.Speed"] = 1200.0;
            RuntimeApplication.Alarms.Clear();
            // Tank high is active and unacknowledged, Overspeed is cleared and acknowledged, and
            // Boiler high is active but acknowledged. They are added out of time order, so list
            // order comes from sorting.
            RuntimeApplication.Alarms.Add(new RuntimeAlarm { TimeReceivedDt = new DateTime(2026, 1, 1, 10, 0, 0), Variable = "Tank.Level", VisualText = "Tank high" });
            RuntimeApplication.Alarms.Add(new RuntimeAlarm { TimeReceivedDt = new DateTime(2026, 1, 1, 8, 0, 0), Variable = "Pump.Speed", VisualText = "Overspeed", TimeCleared = "08:05", TimeAcknowledged = "08:06" });
            RuntimeApplication.Alarms.Add(new RuntimeAlarm { TimeReceivedDt = new DateTime(2026, 1, 1, 9, 0, 0), Variable = "Boiler.Level", VisualText = "Boiler high", TimeAcknowledged = "09:01" });
            RuntimeApplication.Events.Clear();
            // Added newest first; EventListTests expects them back oldest first.
            RuntimeApplication.Events.Add(new RuntimeEvent { TimeReceivedDt = new DateTime(2026, 1, 1, 12, 0, 0), Variable = "Tank.Level", VisualText = "Set point changed" });
            RuntimeApplication.Events.Add(new RuntimeEvent { TimeReceivedDt = new DateTime(2026, 1, 1, 11, 0, 0), Variable = "Pump.Speed", VisualText = "Pump started" });

            Session = new WebSessionContext(Workspace, new ConsoleEventSink(_output), "test", "localhost", isWriteAllowed);
            // A null startupFunctionName is the default, so most tests start without a startup
            // function.
            ServerSalt = Session.Start(startupFunctionName);
        }

        internal DemoWorkspace Workspace { get; } = new DemoWorkspace();
        internal WebSessionContext Session { get; }
        internal string ServerSalt { get; }

        /// <summary>
        /// Logs in as the browser does: the password encrypted with the server salt and its own.
        /// </summary>
        internal void LogIn(string username, string password)
        {
            // Fixed client salt; it is sent to the session as 16 lowercase hex digits.
            const ulong clientSalt = 0x0123456789abcdef;
            // ServerSalt is hex text. The argument order matches RuntimeApplication's own
            // EncryptPasswort check, so the right password compares equal.
            var encryptedPassword = PasswordCrypt.EncryptPasswort(password, ulong.Parse(ServerSalt, NumberStyles.HexNumber), clientSalt);
            Session.UserManagementController.LogIn(username, encryptedPassword, clientSalt.ToString("x16"));
        }

        /// <summary>
        /// The lines printed since the last call.
        /// </summary>
        internal string[] Take()
        {
            // Empty entries are removed, so the result holds only printed lines.
            var lines = _output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            // Clearing the builder makes the next Take return only new lines.
            _output.GetStringBuilder().Clear();
            return lines;
        }

        internal ExecuteFunctionResultValue Run(string elementId, string functionName)
        {
            var result = new ExecuteFunctionResultValue();
            // Every function runs as from an element of frame F1.
            Session.FunctionExecutionController.ExecuteFunction("F1", elementId, functionName, result);
            return result;
        }

        public void Dispose()
        {
            Session.Stop();
        }
    }

    /// <summary>
    /// A workspace without a start project.
    /// </summary>
    internal sealed class EmptyWorkspace : ITemplateModelContext
    {
        /// <summary>
        /// Offers one project, named Other. Every getter throws NotSupportedException, so any
        /// attempt to read a screen, frame, function, script or variable fails.
        /// </summary>
        public IEnumerable<Project> Projects => new[] { new Project { Name = "Other" } };
        public void Load() { }
        public ScreenTemplate GetScreen(Project project, ScreenMetadata screen) => throw new NotSupportedException();
        public FrameTemplate GetFrameById(Project project, FrameMetadata frame) => throw new NotSupportedException();
        public FunctionTemplate GetFunction(Project project, FunctionMetadata function) => throw new NotSupportedException();
        public ScriptTemplate GetScript(Project project, ScriptMetadata script) => throw new NotSupportedException();
        public VariableTemplate GetVariable(Project project, VariableMetadata variable) => throw new NotSupportedException();
        public VariableTypeTemplate GetVariableType(Project project, VariableTypeMetadata variableType) => throw new NotSupportedException();
    }
}
