namespace Scada.WebEngine.Data.TemplateModel
{
    /// <summary>
    /// One member for each element template.
    /// </summary>
    public enum ElementTypes
    {
        StaticText, ArcOfCircle, BarGraph, Button, Circle, Clock, Combined, DynamicText, Line, NumericalValue, Pipe,
        Polygon, Polyline, Rectangle, SegOfCircle, Embedded, UniversalSlider, TextBox, PasswordBox, ListControl, HtmlControl
    }

    public enum TextSources
    {
        DynamicText, VariableSetpointUnit, VariableLabeltext, VariableTagname, VariableLongname, VariableValue
    }

    /// <summary>
    /// Off is None: the limit colours switch automatic colouring off with Off.
    /// </summary>
    public enum AutomaticColorTypes
    {
        None = 0,
        Off = None,
        Lighten = 1,
        Darken = 2
    }

    /// <summary>
    /// AmlCelWebScreen is the chronological event list screen.
    /// </summary>
    public enum ScreenTypes
    {
        StandardWebScreen, AmlCelWebScreen, AllAlarmsWebScreen
    }

    public enum MdiControlIds
    {
        ChronologicEventList, AlarmList
    }

    public enum FunctionTemplateTypes
    {
        OpenScreenFilter, CloseFrameFilter, ScriptExecuteOnlineFilter, LanguageSwitchFilter, ColorSchemeSwitchFilter,
        LogoutFilter, SetValueFilter, OpenUrlInNewContextFilter
    }

    public static class TemplateModelExtensions
    {
        public const ScreenTypes ALL_ALARMS_SCREEN_TYPE = ScreenTypes.AllAlarmsWebScreen;
        public const MdiControlIds ALARM_LIST_CONTROL_ID = MdiControlIds.AlarmList;
    }
}
