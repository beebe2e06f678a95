/*
 * Fills RuntimeApplication with two users, four process values, three alarms and two events. It
 * then opens a WebSessionContext on a DemoWorkspace, whose notifications ConsoleEventSink prints
 * to the console. Each input line is split into words and dispatched on the first word; any
 * exception a command throws is printed, and the loop reads on. Start has to come before login,
 * because login needs the salt that start returns, and the session is stopped when input ends.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Scada.WebEngine.APIRuntimeConnector;
using Scada.WebEngine.CryptShared;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Example;
using Scada.WebEngine.WebLogic;
using NLog;

// The web server's part: one session on the demo workspace, driven by one command per line.
// What the session logs as a warning or error (an unknown palette, say) is printed too.
LogManager.Setup().LoadConfiguration(builder => builder.ForLogger().FilterMinLevel(LogLevel.Warn).WriteToConsole("log: ${message}"));
// The third argument is the user's level: operator gets 1, the level the demo's NumericalValue and
// Fill elements ask for, and viewer gets 0.
RuntimeApplication.AddUser("operator", "op123", 1);
RuntimeApplication.AddUser("viewer", "view", 0);
// The keys are the variable names that DemoWorkspace declares; 42.5 for Tank.Level lies between
// its limits at 10 and 80.
RuntimeApplication.Values["Tank.Level"] = 42.5;
RuntimeApplication.Values["Boiler.Level"] = 61.0;
RuntimeApplication.Values["Pump.Speed"] = 1200.0;
RuntimeApplication.Values["Operator.Note"] = "All quiet";
// Read once, so every time below is relative to the same instant. The three alarms cover the cases
// of neither cleared nor acknowledged, cleared and acknowledged, and acknowledged only. The clear
// and acknowledge times are strings in the current culture's long time pattern ("T").
var now = DateTime.Now;
RuntimeApplication.Alarms.Add(new RuntimeAlarm { TimeReceivedDt = now.AddMinutes(-30), Variable = "Tank.Level", Value = 85.0, Unit = "m", VisualText = "Tank level high", Computer = "SCADA1" });
RuntimeApplication.Alarms.Add(new RuntimeAlarm { TimeReceivedDt = now.AddMinutes(-20), Variable = "Pump.Speed", Value = 2950.0, Unit = "rpm", VisualText = "Pump overspeed", Computer = "SCADA1", TimeCleared = now.AddMinutes(-15).ToString("T"), TimeAcknowledged = now.AddMinutes(-10).ToString("T"), UserFullName = "Operator" });
RuntimeApplication.Alarms.Add(new RuntimeAlarm { TimeReceivedDt = now.AddMinutes(-5), Variable = "Boiler.Level", Value = 91.0, Unit = "m", VisualText = "Boiler level high", Computer = "SCADA2", TimeAcknowledged = now.AddMinutes(-2).ToString("T"), UserFullName = "Operator" });
RuntimeApplication.Events.Add(new RuntimeEvent { TimeReceivedDt = now.AddMinutes(-40), Variable = "Pump.Speed", Value = 1200.0, Unit = "rpm", VisualText = "Pump started", UserFullName = "Operator", Computer = "SCADA1" });
RuntimeApplication.Events.Add(new RuntimeEvent { TimeReceivedDt = now.AddMinutes(-12), Variable = "Tank.Level", Value = 50.0, Unit = "m", VisualText = "Set point changed", UserFullName = "Operator", Computer = "SCADA1" });

var session = new WebSessionContext(new DemoWorkspace(), new ConsoleEventSink(Console.Out), "session-1", "localhost", true);
// Stays null until start returns a salt; a login before start passes null to ulong.Parse, which
// throws and is reported as an error line.
string serverSalt = null;
string line;
while ((line = Console.ReadLine()) != null)
{
    // RemoveEmptyEntries lets words be separated by any number of spaces, and turns a blank line
    // into zero words, which is skipped.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    // A command with too few words fails on words[n] with IndexOutOfRangeException, which lands in
    // the catch below like any other failure.
    try
    {
        switch (words[0])
        {
            case "start":
                // The optional second word is passed through, and the returned salt is kept for
                // login.
                serverSalt = session.Start(words.Length > 1 ? words[1] : null);
                Console.WriteLine("started, server salt {0}", serverSalt);
                break;
            case "login":
                // As the browser does: the password is encrypted with the server salt and a salt of its own.
                var clientSalt = PasswordCrypt.GetNewSalt();
                // The server salt is parsed as hex, and the client salt is sent as 16 lowercase
                // zero-padded hex digits, so a client salt of 255 travels as 00000000000000ff.
                var encryptedPassword = PasswordCrypt.EncryptPasswort(words[2], ulong.Parse(serverSalt, NumberStyles.HexNumber), clientSalt);
                session.UserManagementController.LogIn(words[1], encryptedPassword, clientSalt.ToString("x16"));
                Console.WriteLine("logged in as {0}", words[1]);
                break;
            case "logout":
                session.UserManagementController.LogOut();
                Console.WriteLine("logged out");
                break;
            case "runtime":
                // Value turns the third word into a double where it can, so "runtime Tank.Level
                // 85" passes 85.0, while non-numeric text is passed as a string.
                RuntimeApplication.ChangeProcessValue(words[1], Value(words[2]));
                break;
            case "set":
                session.VariableController.UpdateValue(words[1], words[2], words[3], Value(words[4]));
                break;
            case "setpoint":
                var setPoint = session.ViewController.GetSetPointDescription(words[1], words[2]);
                Console.WriteLine("set point {0} {1}: min {2}, max {3}, step {4}, value {5}", setPoint.VariableName, setPoint.DataType,
                    ConsoleEventSink.Text(setPoint.Min), ConsoleEventSink.Text(setPoint.Max), ConsoleEventSink.Text(setPoint.Step), ConsoleEventSink.Text(setPoint.Value));
                break;
            case "function":
                // ExecuteFunction fills in the result object, and its OpenUrlInNewContext is
                // printed through Text, so a null list shows as null and a filled one as [a, b].
                var result = new ExecuteFunctionResultValue();
                session.FunctionExecutionController.ExecuteFunction(words[1], words[2], words[3], result);
                Console.WriteLine("function {0} done, urls to open: {1}", words[3], ConsoleEventSink.Text(result.OpenUrlInNewContext));
                break;
            case "script":
                // Only the script name is given; the other two arguments are null.
                session.FunctionExecutionController.ExecuteScript(null, null, words[1]);
                break;
            case "screen":
                session.ViewController.SwitchScreen(words[1]);
                break;
            case "close":
                session.ViewController.CloseFramesByName(words[1]);
                break;
            case "palette":
                // An unknown palette name doesn't throw here; it shows up as a log: line rather
                // than an error: line.
                session.ColorPaletteController.SwitchToColorPalette(words[1]);
                break;
            case "fontlist":
                session.FontListController.SwitchToFontList(words[1]);
                break;
            case "language":
                session.LanguageFileController.SwitchToLanguageFile(words[1]);
                break;
            case "page":
                int totalCount;
                // Both numbers go through int.Parse, so a non-numeric word throws FormatException
                // and is reported as an error.
                var page = session.EventMessageController.SetEventMessagePage(words[1], int.Parse(words[2]), int.Parse(words[3]), out totalCount);
                Console.WriteLine("page of {0} ({1} in all): {2}", words[1], totalCount, ConsoleEventSink.Text(page));
                break;
            case "filter":
                // The cast throws InvalidCastException if the data source's filter is of another
                // type.
                var filter = (AmlCelScreenFilterInstance)session.EventMessageController.GetDataSourceFilter(words[1]);
                // Every word after the source name may hold comma-separated names, so "filter
                // Alarms Tank.Level,Pump.Speed Boiler.Level" gives three names; with no such words
                // the array is empty.
                filter.VarNames = words.Skip(2).SelectMany(x => x.Split(',')).ToArray();
                Console.WriteLine("filtered {0}: {1} in all", words[1], session.EventMessageController.UpdateDataSourceFilter(words[1], filter));
                break;
            case "stop":
                session.Stop();
                Console.WriteLine("stopped");
                break;
            default:
                Console.WriteLine("unknown command '{0}'", words[0]);
                break;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine("error: {0}: {1}", ex.GetType().Name, ex.Message);
    }
}
// Reached when input ends, whether or not a stop command came earlier.
session.Stop();

static object Value(string text)
{
    double number;
    // Parsing uses the invariant culture and NumberStyles.Float, which allows a sign, a '.'
    // decimal point and an exponent but no thousands separator. So 42.5 and 1e3 become doubles,
    // while 1,5 stays the string "1,5".
    return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : text;
}
