/*
 * Exercises the life cycle of one web session through the `DemoSession` helper. Starting loads the
 * frame and start screen and leaves the session `Offline`. Logging in with the server salt moves
 * it to `Authenticated` and delivers values. Logging out or closing the connection returns it to
 * `Offline`, and `Stop` drops it to `Unloaded`. Each test reads the session's emitted event lines
 * with `Take`, and calls it before an action so the next `Take` shows what that action caused.
 */
using System;
using System.IO;
using Scada.Common;
using Scada.WebEngine.Example;
using Scada.WebEngine.WebLogic.Controllers;
using Xunit;

namespace Scada.WebEngine.WebLogic.Tests
{
    public class SessionTests
    {
        [Fact]
        public void Start_LoadsTheStartScreenIntoItsFrame()
        {
            using (var demo = new DemoSession())
            {
                // The first `Take` holds the lines from start-up, so the frame `F1` and the
                // `Overview` screen with its eight elements appear here.
                var lines = demo.Take();
                Assert.Contains("loaded F1", lines);
                Assert.Contains("loaded Overview: [NV_Level, DT_Level, RC_Tank, ST_Title, BT_Details, BT_Manual, BT_Startup, BT_Fill]", lines);
                // The server salt is expected to be exactly 16 lowercase hex characters.
                Assert.Matches("^[0-9a-f]{16}$", demo.ServerSalt);
                // Start-up alone does not authenticate, so the state stops at `Offline`.
                Assert.Equal(SystemState.Offline, demo.Session.SystemState);
            }
        }

        [Fact]
        public void Start_RunsTheStartupFunctionOnlyWhenItIsMarkedAsOne()
        {
            // Both functions name a startup function, but only the one marked as such runs:
            // `OpenManual` opens a url, while `OpenDetailsHelp` produces no `open url` line.
            using (var marked = new DemoSession(startupFunctionName: "OpenManual"))
                Assert.Contains("open url manual.html", marked.Take());
            using (var unmarked = new DemoSession(startupFunctionName: "OpenDetailsHelp"))
                Assert.DoesNotContain(unmarked.Take(), line => line.StartsWith("open url"));
        }

        [Fact]
        public void Start_WithoutStartProject_Throws()
        {
            // `EmptyWorkspace` supplies no start project, so `Start(null)` must fail and the
            // session must not leave `Unloaded`.
            var session = new WebSessionContext(new EmptyWorkspace(), new ConsoleEventSink(TextWriter.Null), "test", "localhost", true);
            Assert.Throws<WebSessionException>(() => session.Start(null));
            Assert.Equal(SystemState.Unloaded, session.SystemState);
        }

        [Fact]
        public void LogIn_WithTheEncryptedPassword_AuthenticatesAndDeliversTheValues()
        {
            using (var demo = new DemoSession())
            {
                demo.Take();
                demo.LogIn("operator", "op123");
                var lines = demo.Take();
                Assert.Equal(SystemState.Authenticated, demo.Session.SystemState);
                Assert.Contains("changed NV_Level State = ReadOnlyAuthenticated", lines);
                Assert.Contains("changed NV_Level Value = 42.5", lines);
                Assert.Contains("changed NV_Level IsSetValueEnabled = True", lines);
            }
        }

        [Fact]
        public void LogIn_WithAWrongPasswordOrSalt_IsRefusedAndStaysOffline()
        {
            using (var demo = new DemoSession())
            {
                Assert.Throws<AuthorizationFailedException>(() => demo.LogIn("operator", "wrong"));
                // A third argument that is not hex makes the controller's `LogIn` throw
                // `FormatException`, and the state stays `Offline`.
                Assert.Throws<FormatException>(() => demo.Session.UserManagementController.LogIn("operator", "00", "no hex"));
                Assert.Equal(SystemState.Offline, demo.Session.SystemState);
            }
        }

        [Fact]
        public void LogOut_SetsTheValuesToNullAndGoesOffline()
        {
            using (var demo = new DemoSession())
            {
                demo.LogIn("operator", "op123");
                demo.Take();
                demo.Session.UserManagementController.LogOut();
                var lines = demo.Take();
                Assert.Contains("changed NV_Level Value = null", lines);
                Assert.Contains("changed NV_Level State = ReadOnlyNoAuthentication", lines);
                Assert.Equal(SystemState.Offline, demo.Session.SystemState);
            }
        }

        [Fact]
        public void Stop_UnloadsTheProject()
        {
            using (var demo = new DemoSession())
            {
                demo.Take();
                demo.Session.Stop();
                // Unloading runs in reverse of loading, with the screen before its frame.
                Assert.Equal(new[] { "unloading Overview", "unloading F1" }, demo.Take());
                Assert.Equal(SystemState.Unloaded, demo.Session.SystemState);
                // Once unloaded, screen switching is refused with `ProjectNotLoadedException`.
                Assert.Throws<ProjectNotLoadedException>(() => demo.Session.ViewController.SwitchScreen("Details"));
            }
        }

        [Fact]
        public void ClosingConnection_LogsTheSessionOut()
        {
            using (var demo = new DemoSession())
            {
                demo.LogIn("operator", "op123");
                // `CloseFinally` is static and logs this session out, taking it back to `Offline`
                // but not to `Unloaded`.
                WebSessionContext.CloseFinally();
                Assert.Equal(SystemState.Offline, demo.Session.SystemState);
            }
        }
    }
}
