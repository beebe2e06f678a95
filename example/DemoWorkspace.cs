/*
 * Serves an in-memory project to the web logic through ITemplateModelContext. Load clears six
 * dictionaries and rebuilds one start project. Each Add helper stores a template in its dictionary
 * under a key and adds a metadata entry with that same key to the project, so each item the
 * project lists has a matching template. The Get methods look the metadata's name or id up in
 * those dictionaries and ignore the project argument. Until Load has run, Projects is empty and
 * every dictionary is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic;

namespace Scada.WebEngine.Example
{
    /// <summary>
    /// The workspace that the web server hands to a session: one start project, held in memory.
    /// </summary>
    public class DemoWorkspace : ITemplateModelContext
    {
        /// <summary>
        /// Each dictionary is keyed by the same string that goes into the metadata: the screen
        /// name, frame id, or function, script or variable name. Dictionary.Add throws on a
        /// repeated key, so each name can be added only once per Load.
        /// </summary>
        private readonly Dictionary<string, ScreenTemplate> _screens = new Dictionary<string, ScreenTemplate>();
        private readonly Dictionary<string, FrameTemplate> _frames = new Dictionary<string, FrameTemplate>();
        private readonly Dictionary<string, FunctionTemplate> _functions = new Dictionary<string, FunctionTemplate>();
        private readonly Dictionary<string, ScriptTemplate> _scripts = new Dictionary<string, ScriptTemplate>();
        private readonly Dictionary<string, VariableTemplate> _variables = new Dictionary<string, VariableTemplate>();
        /// <summary>
        /// Keyed by the numeric type id that AddVariable's typeId refers to.
        /// </summary>
        private readonly Dictionary<int, VariableTypeTemplate> _variableTypes = new Dictionary<int, VariableTypeTemplate>();
        /// <summary>
        /// Replaced on each Load; it stays null until the first one.
        /// </summary>
        private Project _project;

        public IEnumerable<Project> Projects => _project == null ? Enumerable.Empty<Project>() : new[] { _project };

        /// <summary>
        /// Builds the project anew, as a workspace reads it from its files.
        /// </summary>
        public void Load()
        {
            // Clearing first lets Load run more than once; without it, the Add calls of a second
            // run would throw on keys left from the first.
            _screens.Clear();
            _frames.Clear();
            _functions.Clear();
            _scripts.Clear();
            _variables.Clear();
            _variableTypes.Clear();
            // StartScreen has to match the name of a screen added below, here Overview.
            _project = new Project { Name = "Demo", IsStartProject = true, StartScreen = "Overview" };

            // Types 1 (Number) and 2 (String) are the ids the variables below refer to:
            // Tank.Level, Boiler.Level and Pump.Speed use 1, and Operator.Note uses 2.
            AddVariableType(1, SetPointDataType.Number);
            AddVariableType(2, SetPointDataType.String);
            // Tank.Level gets two limits: a blinking maximum at 80 in palette colour 2, and a
            // minimum at 10 in colour 3 marked Invisible. A text starting with '@' names a
            // language-file entry, and High is one of them.
            var tankLevel = AddVariable("Tank.Level", 1, "m", 1, 0, 100);
            tankLevel.AddPropertyListValue("Limits", new LimitTemplate { LimitValue = 80, IsMax = true, Color = Palette(2), Blinking = true, Text = "@High" });
            tankLevel.AddPropertyListValue("Limits", new LimitTemplate { LimitValue = 10, IsMax = false, Color = Palette(3), Text = "@Low", Invisible = true });
            AddVariable("Boiler.Level", 1, "m", 1, 0, 100);
            AddVariable("Pump.Speed", 1, "rpm", 0, 0, 3000);
            // A string variable has no unit, digits or range, so those are null; its StringLength
            // is set to 40 on the returned template.
            AddVariable("Operator.Note", 2, null, null, null, null).StringLength = 40;

            // Screens refer to frames by the ids F1 and F2, while CloseFrameFunctionTemplate uses
            // the names Main and Popup. AddFrame puts the top-left corner at 0,0, so the width and
            // height become PosRight and PosBottom.
            AddFrame("F1", "Main", 800, 600);
            AddFrame("F2", "Popup", 300, 200);

            // Buttons name their functions as plain strings, so the functions they call
            // (GoDetails, OpenManual, RunStartup and FillTank) can be added later in Load.
            AddScreen("Overview", "F1", ScreenTypes.StandardWebScreen, null, null,
                NumericalValue("NV_Level", "Tank.Level"),
                DynamicText("DT_Level", "Tank.Level"),
                Tank("RC_Tank", "Tank.Level"),
                Title("ST_Title"),
                Button("BT_Details", "GoDetails"),
                Button("BT_Manual", "OpenManual"),
                Button("BT_Startup", "RunStartup"),
                Fill("BT_Fill", "FillTank", "Tank.Level"));
            // Details is the only screen given a start and an end function, and both of them open
            // a URL.
            AddScreen("Details", "F1", ScreenTypes.StandardWebScreen, "OpenDetailsHelp", "OpenDetailsLog",
                NumericalValue("NV_Detail", "Tank.Level"),
                NumericalValue("NV_Speed", "Pump.Speed"),
                TextBox("TB_Note", "Operator.Note"));
            // The two list screens differ in screen type and in the MdiControlIds value their
            // ListControl carries: the alarm list on Alarms, the chronologic event list on Events.
            AddScreen("Alarms", "F1", TemplateModelExtensions.ALL_ALARMS_SCREEN_TYPE, null, null, ListControl("LC_Alarms", MdiControlIds.AlarmList));
            AddScreen("Events", "F1", ScreenTypes.AmlCelWebScreen, null, null, ListControl("LC_Events", MdiControlIds.ChronologicEventList));
            AddScreen("Info", "F2", ScreenTypes.StandardWebScreen, null, null, Title("ST_Info"));

            // GoDetails carries a variable substitution with Source Tank and Destination Boiler.
            // The other screen switches name only the target screen and, for the list screens, a
            // filter.
            var details = new ScreenSwitchTemplate { Picture = "Details" };
            details.AddPropertyListValue("SubstiVarSources", new SubstituteTemplate { Source = "Tank", Destination = "Boiler" });
            AddFunction("GoDetails", new SwitchScreenFunctionTemplate { ScreenSwitch = details });
            AddFunction("GoOverview", new SwitchScreenFunctionTemplate { ScreenSwitch = new ScreenSwitchTemplate { Picture = "Overview" } });
            AddFunction("ShowInfo", new SwitchScreenFunctionTemplate { ScreenSwitch = new ScreenSwitchTemplate { Picture = "Info" } });
            // The column strings are handed to ListFilter unchanged and end up as its
            // VisibleColumnHeader.
            AddFunction("ShowAlarms", new SwitchScreenFunctionTemplate { ScreenSwitch = new ScreenSwitchTemplate { Picture = "Alarms", ScreenFilter = ListFilter("3402") } });
            AddFunction("ShowEvents", new SwitchScreenFunctionTemplate { ScreenSwitch = new ScreenSwitchTemplate { Picture = "Events", ScreenFilter = ListFilter("302") } });
            // CloseMain refers to the frame by its name, Main, not by its id, F1.
            AddFunction("CloseMain", new CloseFrameFunctionTemplate { FrameName = "Main" });
            // RunStartup uses a plain FunctionTemplate. Its TypeID selects script execution, and
            // its Script property names StartupScript, which is added below.
            var runStartup = new FunctionTemplate { TypeID = FunctionTemplateTypes.ScriptExecuteOnlineFilter };
            runStartup.SetPropertyValue("Script", "StartupScript");
            AddFunction("RunStartup", runStartup);
            // German switches to the language file german.lng and the font list Large, both of
            // which are added at the end of Load.
            AddFunction("German", new SwitchLanguageFunctionTemplate { FileName = "german.lng", FontList = "Large" });
            AddFunction("NightPalette", new SwitchColorPaletteFunctionTemplate { PaletteName = "Night" });
            AddFunction("Logout", new FunctionTemplate { TypeID = FunctionTemplateTypes.LogoutFilter });
            // FillTank writes 75 into Tank.Level; the BT_Fill button on Overview calls it and also
            // binds the same variable.
            AddFunction("FillTank", new SetValueFunctionTemplate { SetValues = new SetValuesTemplate { Variable = "Tank.Level", NumValue = 75 } });
            AddFunction("OpenManual", new OpenUrlInNewContextFunctionTemplate { Url = "manual.html", IsUrlStartWeb = true });
            AddFunction("OpenDetailsHelp", new OpenUrlInNewContextFunctionTemplate { Url = "help/details.html" });
            AddFunction("OpenDetailsLog", new OpenUrlInNewContextFunctionTemplate { Url = "help/details-closed.html" });
            // A script's Functions string lists function names separated by ';', and both names
            // here are functions added above.
            AddScript("StartupScript", "OpenManual;NightPalette");
            AddScript("AUTOSTART_HTML_WEBCLIENT", string.Empty);

            // Each palette has six colours, matching the palette indices 0 to 5 that the elements
            // and filters use. Day comes first, which is the item the switch controllers' default
            // GetInitialItem makes current.
            var day = new ColorPalette { Name = "Day" };
            day.Colors.AddRange(new[] { "#3366CC", "#808080", "#FF0000", "#FFCC00", "#FFFFFF", "#EEEEEE" });
            var night = new ColorPalette { Name = "Night" };
            night.Colors.AddRange(new[] { "#99BBFF", "#404040", "#FF6666", "#FFDD55", "#000000", "#111111" });
            _project.ColorPalettes.AddRange(new[] { day, night });

            // Standard comes first and Large, which German switches to, comes second; each holds
            // one Arial font, and they differ only in size.
            var standard = new FontList { Name = "Standard" };
            standard.Fonts.Add(Font("Arial", 12));
            var large = new FontList { Name = "Large" };
            large.Fonts.Add(Font("Arial", 18));
            _project.FontLists.AddRange(new[] { standard, large });

            // Both language files define the same three keys (Title, Normal and High), which the
            // '@Title', '@Normal' and '@High' texts above refer to; english.lng is listed first.
            var english = new LanguageFile { FileName = "english.lng" };
            english.Texts.Add("Title", "Tank overview");
            english.Texts.Add("Normal", "Level normal");
            english.Texts.Add("High", "Level high");
            var german = new LanguageFile { FileName = "german.lng" };
            german.Texts.Add("Title", "Tankübersicht");
            german.Texts.Add("Normal", "Füllstand normal");
            german.Texts.Add("High", "Füllstand hoch");
            _project.LanguageFiles.AddRange(new[] { english, german });
        }

        /// <summary>
        /// Each lookup indexes its dictionary directly, so a name that Load didn't add throws
        /// KeyNotFoundException.
        /// </summary>
        public ScreenTemplate GetScreen(Project project, ScreenMetadata screen) => _screens[screen.Name];
        public FrameTemplate GetFrameById(Project project, FrameMetadata frame) => _frames[frame.FrameId];
        public FunctionTemplate GetFunction(Project project, FunctionMetadata function) => _functions[function.Name];
        public ScriptTemplate GetScript(Project project, ScriptMetadata script) => _scripts[script.Name];
        public VariableTemplate GetVariable(Project project, VariableMetadata variable) => _variables[variable.Name];
        public VariableTypeTemplate GetVariableType(Project project, VariableTypeMetadata variableType) => _variableTypes[variableType.TypeId];

        /// <summary>
        /// A numerical value that the user may set between 0 and 100, from password level 1 on.
        /// </summary>
        private static ElementTemplate NumericalValue(string elementId, string variableName)
        {
            var element = new NumericalValueElementTemplate { ElementId = elementId, LimitColor = true, TextColor = Palette(0), IsSetValue = true, ShowUnit = true };
            // The casts and d suffixes fix each boxed value's type: (ushort)1 boxes a ushort and
            // 0d boxes a double, where a bare 1 or 0 would box an int. With LimitFromVar false,
            // the bounds come from Min and Max here rather than from the variable.
            SetAll(element, ("PasswordLevel", (ushort)1), ("Min", 0d), ("Max", 100d), ("LimitFromVar", false), ("Preset", false), ("SetValue", 50d),
                ("DynEleVar", Binding(variableName)));
            return element;
        }

        private static ElementTemplate DynamicText(string elementId, string variableName)
        {
            // DynText is the '@Normal' keyword, which both language files define.
            var element = new DynamicTextElementTemplate { ElementId = elementId, TextSource = TextSources.DynamicText, DynText = "@Normal", LimitColor = true, TextColor = Palette(0), TranslateText = true, IsSetValue = false };
            element.SetPropertyValue("DynEleVar", Binding(variableName));
            return element;
        }

        /// <summary>
        /// A rectangle that moves, turns, hides and changes colour with the level.
        /// </summary>
        private static ElementTemplate Tank(string elementId, string variableName)
        {
            var element = new RectangleElementTemplate { ElementId = elementId };
            // Every dynamic property binds the same variable. Each motion pairs a variable range
            // with a view range: X pairs 0–100 with 0–200, Y pairs 0–100 with 0 to -100, and twist
            // pairs 0–100 with 0–360. Visibility uses the fixed range 0 to 95, not the limits.
            // BackColor2 is colour 1 lightened, and the border is colour 0 darkened.
            SetAll(element, ("StartX", 100), ("StartY", 50), ("Angle", 0),
                ("BackColor", Palette(1)), ("BackColor2", Lightened(1)), ("BorderColor", new ColorRefTemplate { PaletteIndex = 0, AutomaticColor = AutomaticColorTypes.Darken }),
                ("XVarMin", 0d), ("XVarMax", 100d), ("XViewMin", 0d), ("XViewMax", 200d), ("XVar", Binding(variableName)),
                ("YVarMin", 0d), ("YVarMax", 100d), ("YViewMin", 0d), ("YViewMax", -100d), ("YVar", Binding(variableName)),
                ("TwistVarMin", 0d), ("TwistVarMax", 100d), ("TwistViewMin", 0d), ("TwistViewMax", 360d), ("TwistVar", Binding(variableName)),
                ("VisibilityFrom", 0d), ("VisibilityTo", 95d), ("VisibilityFromLimit", false), ("VisVariable", Binding(variableName)),
                ("BkClVariable", Binding(variableName)),
                ("UseBlinkColor", true), ("BlinkVar", Binding(variableName)));
            return element;
        }

        /// <summary>
        /// A static text with an '@' keyword and a font from the font list.
        /// </summary>
        private static ElementTemplate Title(string elementId)
        {
            var element = new StaticTextElementTemplate { ElementId = elementId };
            SetAll(element, ("Text", "@Title"), ("Font", new FontRefTemplate { FontIndex = 0 }));
            return element;
        }

        private static ElementTemplate Button(string elementId, string functionName)
        {
            var element = new ButtonElementTemplate { ElementId = elementId };
            // Level 0 is the lowest the demo uses; Fill raises it to 1.
            SetAll(element, ("PasswordLevel", (ushort)0), ("DynEleFkt", new DynEleFktTemplate { ProjectFunction = functionName }));
            return element;
        }

        /// <summary>
        /// A button that writes the variable it shows, from password level 1 on.
        /// </summary>
        private static ElementTemplate Fill(string elementId, string functionName, string variableName)
        {
            var element = Button(elementId, functionName);
            // This runs after Button's own SetAll, so this PasswordLevel 1 is set last. DynEleVar
            // binds the variable that FillTank writes.
            SetAll(element, ("PasswordLevel", (ushort)1), ("DynEleVar", Binding(variableName)));
            return element;
        }

        private static ElementTemplate TextBox(string elementId, string variableName)
        {
            var element = new TextBoxElementTemplate { ElementId = elementId };
            // Min and Max are null because the bound variable, Operator.Note, is a string rather
            // than a number.
            SetAll(element, ("PasswordLevel", (ushort)0), ("IsSetValue", true), ("Min", null), ("Max", null), ("LimitFromVar", false),
                ("Preset", false), ("SetValue", 0d), ("SetValueText", "Shift note"), ("DynEleVar", Binding(variableName)));
            return element;
        }

        private static ElementTemplate ListControl(string elementId, MdiControlIds mdiControlId)
        {
            var element = new ListControlElementTemplate { ElementId = elementId };
            // MdiControlId selects the list the control shows; Load passes either the alarm list
            // or the chronologic event list.
            element.SetPropertyValue("MdiControlId", mdiControlId);
            return element;
        }

        /// <summary>
        /// The filter of a list screen: every time, the columns by their code letters.
        /// </summary>
        private static ScreenFilterTemplate ListFilter(string visibleColumns)
        {
            var columns = new ColumnFilterTemplate();
            SetAll(columns, ("VisibleColumnHeader", visibleColumns), ("VariableNameHeader", "@Variable"));
            var filter = new AmlCelScreenFilterTemplate { RowColor1 = Palette(4), RowColor2 = Palette(5) };
            // RowColor1 and RowColor2 take palette colours 4 and 5, the last two in each palette.
            SetAll(filter, ("TimeFormat", QueryFilter.eTimeFormat.All), ("Columns", columns));
            return filter;
        }

        /// <summary>
        /// Each of these three factories builds a new template on every call, so no two elements
        /// share a binding or colour reference object.
        /// </summary>
        private static VarBindingTemplate Binding(string variableName) => new VarBindingTemplate { ProjectVar = variableName };
        private static ColorRefTemplate Palette(int index) => new ColorRefTemplate { PaletteIndex = index };
        private static ColorRefTemplate Lightened(int index) => new ColorRefTemplate { PaletteIndex = index, AutomaticColor = AutomaticColorTypes.Lighten };

        private static FontBaseTemplate Font(string family, double size)
        {
            var font = new FontBaseTemplate();
            SetAll(font, ("FontFamily", family), ("FontSize", size));
            return font;
        }

        private static void SetAll(Data.PropertyObject template, params (string Name, object Value)[] properties)
        {
            // Properties are set in array order, so a name repeated later in the list, or in a
            // later SetAll call, is set after the earlier value.
            foreach (var property in properties)
                template.SetPropertyValue(property.Name, property.Value);
        }

        private VariableTemplate AddVariable(string name, int typeId, string unit, int? digits, double? rangeMin, double? rangeMax)
        {
            // InOut is set for every variable, while Digits and the range stay null when they
            // aren't given, as for Operator.Note.
            var variable = new VariableTemplate { Name = name, TypeID = typeId, Unit = unit, Digits = digits, InOut = true, RangeMin = rangeMin, RangeMax = rangeMax };
            // The template goes in first, so on a repeated name Add throws before the metadata
            // entry is added, and the dictionary and the project list stay in step.
            _variables.Add(name, variable);
            _project.Variables.Add(new VariableMetadata { Name = name, TypeId = typeId });
            return variable;
        }

        private void AddVariableType(int typeId, SetPointDataType dataType)
        {
            // The template keeps only the data type; the id lives as the dictionary key and in the
            // metadata.
            _variableTypes.Add(typeId, new VariableTypeTemplate { Datatype = dataType });
            _project.VariableTypes.Add(new VariableTypeMetadata { TypeId = typeId });
        }

        private void AddFrame(string frameId, string frameName, double width, double height)
        {
            var frame = new FrameTemplate();
            SetAll(frame, ("FrameId", frameId), ("PosLeft", 0d), ("PosTop", 0d), ("PosRight", width), ("PosBottom", height));
            _frames.Add(frameId, frame);
            _project.Frames.Add(new FrameMetadata { FrameId = frameId, FrameName = frameName });
        }

        private void AddScreen(string name, string frameId, ScreenTypes type, string startFunction, string endFunction, params ElementTemplate[] elements)
        {
            // The screen name serves as the ScreenId and as the dictionary key that GetScreen
            // looks up.
            var screen = new ScreenTemplate { ScreenId = name, FrameId = frameId, Type = type, StartFunction = startFunction, EndFunction = endFunction };
            foreach (var element in elements)
                screen.AddPropertyListValue("Elements", element);
            _screens.Add(name, screen);
            _project.Screens.Add(new ScreenMetadata { Name = name });
        }

        private void AddFunction(string name, FunctionTemplate function)
        {
            // The name is written onto the template that was passed in, so the template, the
            // dictionary key and the metadata all carry the same name.
            function.Name = name;
            _functions.Add(name, function);
            _project.Functions.Add(new FunctionMetadata { Name = name });
        }

        private void AddScript(string name, string functions)
        {
            // Functions is stored as the raw string, and the names in it aren't checked against
            // the defined functions here.
            _scripts.Add(name, new ScriptTemplate { Functions = functions });
            _project.Scripts.Add(new ScriptMetadata { Name = name });
        }
    }
}
