/*
 * Runs the demo project's functions through FunctionExecutionController, as from elements of frame
 * F1. The tests check the printed notifications, the result object and the runtime's values. They
 * cover screen switches with substitution, frame closing, scripts, language and palette switches,
 * logout and value writes. They also cover URLs, preconditions and user levels, and show that
 * screen end and start functions run in order around loading and unloading.
 */
using System;
using Scada.WebEngine.APIRuntimeConnector;
using Scada.WebEngine.WebLogic.Controllers;
using Xunit;

namespace Scada.WebEngine.WebLogic.Tests
{
    public class FunctionTests
    {
        [Fact]
        public void ScreenSwitchFunction_SubstitutesTheVariablesOfTheNewScreen()
        {
            using (var demo = new DemoSession())
            {
                demo.LogIn("operator", "op123");
                demo.Run("BT_Details", "GoDetails");
                Assert.Contains("loaded Details: [NV_Detail, NV_Speed, TB_Note]", demo.Take());

                // After substitution NV_Detail shows Boiler.Level, so a change there reaches the
                // browser.
                RuntimeApplication.ChangeProcessValue("Boiler.Level", 70.0);
                Assert.Contains("changed NV_Detail Value = 70.0", demo.Take());
                // Tank.Level is no longer advised because BulkAdviseVariables replaced the advised
                // set, so no line is printed.
                RuntimeApplication.ChangeProcessValue("Tank.Level", 20.0);
                Assert.Empty(demo.Take());
            }
        }

        [Fact]
        public void CloseFrameFunction_ClosesTheFramesOfItsName()
        {
            using (var demo = new DemoSession())
            {
                demo.Take();
                demo.Run("BT_Details", "CloseMain");
                // The screen is unloaded before its frame.
                Assert.Equal(new[] { "unloading Overview", "unloading F1" }, demo.Take());
            }
        }

        [Fact]
        public void ScriptFunction_RunsEachFunctionOfTheScript()
        {
            using (var demo = new DemoSession())
            {
                demo.Take();
                // One script run both fills the URL result and repaints NV_Level, as the
                // NightPalette test does alone.
                var result = demo.Run("BT_Startup", "RunStartup");
                Assert.Equal(new[] { "manual.html" }, result.OpenUrlInNewContext);
                Assert.Contains("changed NV_Level TextColor = #FFDD55 (1)", demo.Take());
            }
        }

        [Fact]
        public void LanguageSwitchFunction_SwitchesLanguageFileAndFontList()
        {
            using (var demo = new DemoSession())
            {
                demo.Take();
                demo.Run("BT_Details", "German");
                var lines = demo.Take();
                // A single function changes the text through the language file and the font
                // through the font list.
                Assert.Contains("changed ST_Title Text = Tankübersicht", lines);
                Assert.Contains("changed ST_Title Font = Arial 18", lines);
            }
        }

        [Fact]
        public void PaletteSwitchFunction_SwitchesThePalette()
        {
            using (var demo = new DemoSession())
            {
                demo.Take();
                demo.Run("BT_Details", "NightPalette");
                Assert.Contains("changed NV_Level TextColor = #FFDD55 (1)", demo.Take());
            }
        }

        [Fact]
        public void LogoutFunction_LogsOut()
        {
            using (var demo = new DemoSession())
            {
                demo.LogIn("operator", "op123");
                demo.Run("BT_Details", "Logout");
                Assert.Equal(SystemState.Offline, demo.Session.SystemState);
            }
        }

        [Fact]
        public void SetValueFunction_WritesItsValue()
        {
            // With isWriteAllowed false, FillTank leaves the runtime value at 42.5.
            using (var readOnly = new DemoSession(isWriteAllowed: false))
            {
                readOnly.LogIn("operator", "op123");
                readOnly.Run("BT_Fill", "FillTank");
                Assert.Equal(42.5, RuntimeApplication.Values["Tank.Level"]);
            }

            using (var demo = new DemoSession())
            {
                demo.LogIn("operator", "op123");
                demo.Take();
                demo.Run("BT_Fill", "FillTank");
                // The written 75 returns as a process change to the advised NV_Level.
                Assert.Contains("changed NV_Level Value = 75.0", demo.Take());
            }
        }

        [Fact]
        public void OpenUrlFunction_GoesIntoTheResultOrToTheBrowser()
        {
            using (var demo = new DemoSession())
            {
                // With a result object, the URL is collected there.
                Assert.Equal(new[] { "manual.html" }, demo.Run("BT_Manual", "OpenManual").OpenUrlInNewContext);
                demo.Take();
                // Without one, the URL is sent to the browser as a printed line.
                demo.Session.FunctionExecutionController.ExecuteFunction("F1", null, "OpenManual");
                Assert.Equal(new[] { "open url manual.html" }, demo.Take());
            }
        }

        [Fact]
        public void Preconditions_CountTheWindowsThatAFunctionOpens()
        {
            using (var demo = new DemoSession())
            {
                var functions = demo.Session.FunctionExecutionController;
                // Each of these functions opens one window, so each precondition counts 1;
                // GoDetails opens none and has no precondition.
                Assert.Equal(1, functions.GetFunctionPrecondition("F1", "BT_Manual", "OpenManual").WindowContextCount);
                Assert.Equal(1, functions.GetFunctionPrecondition("F1", "BT_Startup", "RunStartup").WindowContextCount);
                Assert.Null(functions.GetFunctionPrecondition("F1", "BT_Details", "GoDetails"));
            }
        }

        [Fact]
        public void Functions_AreRefusedAboveTheUsersLevel()
        {
            using (var demo = new DemoSession())
            {
                // Offline, FillTank has no precondition.
                Assert.Null(demo.Session.FunctionExecutionController.GetFunctionPrecondition("F1", "BT_Fill", "FillTank"));
                demo.LogIn("viewer", "view");
                // Viewer's level 0 is below the level FillTank needs, so it throws and the value
                // stays 42.5.
                Assert.Throws<AuthorizationFailedException>(() => demo.Run("BT_Fill", "FillTank"));
                Assert.Equal(42.5, RuntimeApplication.Values["Tank.Level"]);
            }
        }

        [Fact]
        public void ScreenSwitchAndClosingFrames_RunTheEndAndStartFunctions()
        {
            using (var demo = new DemoSession())
            {
                demo.Take();
                demo.Session.ViewController.SwitchScreen("Details");
                var lines = demo.Take();
                // The new screen loads before its start function opens its URL.
                Assert.True(Array.IndexOf(lines, "loaded Details: [NV_Detail, NV_Speed, TB_Note]") < Array.IndexOf(lines, "open url help/details.html"));

                demo.Session.ViewController.SwitchScreen("Overview");
                lines = demo.Take();
                // The old screen's end function runs before the screen unloads.
                Assert.Equal("open url help/details-closed.html", lines[0]);
                Assert.Equal("unloading Details", lines[1]);

                demo.Session.ViewController.SwitchScreen("Details");
                demo.Take();
                demo.Session.ViewController.CloseFramesByName("Main");
                // Closing the frame runs the screen's end function, unloads the screen and then
                // unloads F1.
                Assert.Equal(new[] { "open url help/details-closed.html", "unloading Details", "unloading F1" }, demo.Take());
            }
        }
    }
}
