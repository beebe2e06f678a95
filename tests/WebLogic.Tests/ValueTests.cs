/*
 * Checks how values move between the runtime and screen elements.
 * `RuntimeApplication.ChangeProcessValue` pushes a process value, and the bound elements report
 * changed properties such as value, colour, position, angle, blinking and visibility. Limits
 * choose the text and colour for a value. Writes through `VariableController` come back to the
 * element. Writes are refused by the session's write mode, the user's rights or an unknown
 * variable. Set-point descriptions exist only for settable elements.
 */
using System.Collections.Generic;
using System.Linq;
using Scada.Common;
using Scada.WebEngine.APIRuntimeConnector;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;
using Scada.WebEngine.WebLogic.Registries;
using Xunit;

namespace Scada.WebEngine.WebLogic.Tests
{
    public class ValueTests
    {
        [Fact]
        public void ProcessChange_ReachesTheBoundElements()
        {
            using (var demo = new DemoSession())
            {
                demo.LogIn("operator", "op123");
                demo.Take();
                // At 88 the level is above the high limit, so the number turns `#FF0000`, the text
                // reads `High`, and the tank element moves to 276/-38, turns to 317 and blinks.
                RuntimeApplication.ChangeProcessValue("Tank.Level", 88.0);
                var lines = demo.Take();
                Assert.Contains("changed NV_Level Value = 88.0", lines);
                Assert.Contains("changed NV_Level TextColor = #FF0000 (1)", lines);
                Assert.Contains("changed DT_Level Value = High", lines);
                Assert.Contains("changed RC_Tank X = 276", lines);
                Assert.Contains("changed RC_Tank Y = -38", lines);
                Assert.Contains("changed RC_Tank Angle = 317", lines);
                Assert.Contains("changed RC_Tank Blinking = True", lines);

                RuntimeApplication.ChangeProcessValue("Tank.Level", 97.0);
                // At 97 the tank element is hidden.
                Assert.Contains("changed RC_Tank IsVisible = False", demo.Take());

                // A range whose bounds are equal maps its one value onto the low view bound.
                var overview = demo.Workspace.GetScreen(null, new ScreenMetadata { Name = "Overview" });
                // The element template is changed in place in the workspace, and the next process
                // change is evaluated with the new range.
                var tank = overview.GetProperty<List<object>>("Elements").Cast<ElementTemplate>().Single(x => x.ElementId == "RC_Tank");
                tank.SetPropertyValue("XVarMin", 50d);
                tank.SetPropertyValue("XVarMax", 50d);
                // The value 50 equals both bounds of the now zero-width range.
                RuntimeApplication.ChangeProcessValue("Tank.Level", 50.0);
                Assert.Contains("changed RC_Tank X = 100", demo.Take());
            }
        }

        [Fact]
        public void Limits_PickTheTextAndColourOfTheValue()
        {
            using (var demo = new DemoSession())
            {
                demo.LogIn("operator", "op123");
                // No `Take` comes before this change, so these lines also hold the log-in lines,
                // which the `Contains` checks tolerate.
                RuntimeApplication.ChangeProcessValue("Tank.Level", 5.0);
                var lines = demo.Take();
                Assert.Contains("changed DT_Level Value = Low", lines);
                // Limits map 5 to `Low` with `#FFCC00`, 50 to `Normal` with `#3366CC`, and 88 to
                // `High` with `#FF0000`.
                Assert.Contains("changed NV_Level TextColor = #FFCC00 (1)", lines);

                RuntimeApplication.ChangeProcessValue("Tank.Level", 50.0);
                lines = demo.Take();
                Assert.Contains("changed DT_Level Value = Normal", lines);
                Assert.Contains("changed NV_Level TextColor = #3366CC (1)", lines);
            }
        }

        [Fact]
        public void WrittenValues_ComeBackToTheElement()
        {
            using (var demo = new DemoSession())
            {
                demo.LogIn("operator", "op123");
                demo.Take();
                demo.Session.VariableController.UpdateValue("F1", "NV_Level", "Tank.Level", 33.0);
                Assert.Contains("changed NV_Level Value = 33.0", demo.Take());
                // For the numeric `Tank.Level` the number argument 12 is used and the text `not a
                // number` is ignored, giving 12.0.
                demo.Session.VariableController.UpdateValueExplicit("F1", "NV_Level", "Tank.Level", 12, "not a number");
                Assert.Contains("changed NV_Level Value = 12.0", demo.Take());

                demo.Session.ViewController.SwitchScreen("Details");
                demo.Take();
                // For the text variable `Operator.Note` the text argument is used and the number 0
                // is ignored.
                demo.Session.VariableController.UpdateValueExplicit("F1", "TB_Note", "Operator.Note", 0, "Shift note");
                Assert.Contains("changed TB_Note Value = Shift note", demo.Take());
            }
        }

        [Fact]
        public void Writing_IsRefusedWhereTheSessionOrTheUserMayNot()
        {
            using (var readOnly = new DemoSession(isWriteAllowed: false))
            {
                // With writing disallowed, a write before log-in throws `ApiNotLoadedException`,
                // and after log-in it throws `SystemReadOnlyException`.
                Assert.Throws<ApiNotLoadedException>(() => readOnly.Session.VariableController.UpdateValue("F1", "NV_Level", "Tank.Level", 33.0));
                readOnly.LogIn("operator", "op123");
                Assert.Throws<SystemReadOnlyException>(() => readOnly.Session.VariableController.UpdateValue("F1", "NV_Level", "Tank.Level", 33.0));
            }

            using (var demo = new DemoSession())
            {
                // The `viewer` user may not write, so both writes below are refused with
                // `AuthorizationFailedException`, even the one aimed at the `ST_Title` element.
                demo.LogIn("viewer", "view");
                var variables = demo.Session.VariableController;
                Assert.Throws<AuthorizationFailedException>(() => variables.UpdateValue("F1", "NV_Level", "Tank.Level", 33.0));
                Assert.Throws<AuthorizationFailedException>(() => variables.UpdateValue("F1", "ST_Title", "Tank.Level", 33.0));
                // A variable name with no metadata throws `MissingMetadataException`.
                Assert.Throws<MissingMetadataException>(() => variables.UpdateValue("F1", "NV_Level", "Tank.Volume", 33.0));
                // None of the refused writes reached the runtime, which still holds 42.5.
                Assert.Equal(42.5, RuntimeApplication.Values["Tank.Level"]);
            }
        }

        [Fact]
        public void SetPointDescription_OfSettableElements()
        {
            using (var demo = new DemoSession())
            {
                // No log-in precedes this call, so describing a set point needs no authentication.
                var setPoint = demo.Session.ViewController.GetSetPointDescription("F1", "NV_Level");
                Assert.Equal("Tank.Level", setPoint.VariableName);
                Assert.Equal(SetPointDataType.Number, setPoint.DataType);
                Assert.Equal(0d, setPoint.Min);
                Assert.Equal(100d, setPoint.Max);
                Assert.Equal(1d, setPoint.Step);
                // The described value is 50, not the runtime's 42.5.
                Assert.Equal(50d, setPoint.Value);

                demo.Session.ViewController.SwitchScreen("Details");
                setPoint = demo.Session.ViewController.GetSetPointDescription("F1", "TB_Note");
                Assert.Equal(SetPointDataType.String, setPoint.DataType);
                Assert.Equal(40, setPoint.MaxLength);
                // A string set point has a maximum length of 40 and no step.
                Assert.Null(setPoint.Step);
                Assert.Equal("Shift note", setPoint.Value);
            }
        }

        [Fact]
        public void SetPointDescription_OfAnElementThatIsNotSettable_Throws()
        {
            using (var demo = new DemoSession())
            {
                // `DT_Level` fails with `SetPointDescriptionException`, while `RC_Tank` fails
                // earlier with `ElementBindingInfoException`, a different exception type.
                Assert.Throws<SetPointDescriptionException>(() => demo.Session.ViewController.GetSetPointDescription("F1", "DT_Level"));
                Assert.Throws<ElementBindingInfoException>(() => demo.Session.ViewController.GetSetPointDescription("F1", "RC_Tank"));
            }
        }
    }
}
