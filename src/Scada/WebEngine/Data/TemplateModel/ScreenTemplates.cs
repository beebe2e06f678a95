namespace Scada.WebEngine.Data.TemplateModel
{
    /// <summary>
    /// A screen; its elements are in the list property "Elements".
    /// </summary>
    public class ScreenTemplate : PropertyObject, ITemplate
    {
        public string ScreenId { get => GetProperty<string>(nameof(ScreenId), null); set => SetPropertyValue(nameof(ScreenId), value); }
        public string FrameId { get => GetProperty<string>(nameof(FrameId), null); set => SetPropertyValue(nameof(FrameId), value); }
        public string StartFunction { get => GetProperty<string>(nameof(StartFunction), null); set => SetPropertyValue(nameof(StartFunction), value); }
        public string EndFunction { get => GetProperty<string>(nameof(EndFunction), null); set => SetPropertyValue(nameof(EndFunction), value); }
        public ScreenTypes Type { get => GetProperty(nameof(Type), ScreenTypes.StandardWebScreen); set => SetPropertyValue(nameof(Type), value); }
    }

    /// <summary>
    /// A frame of the browser window, which shows one screen at a time.
    /// </summary>
    public class FrameTemplate : PropertyObject, ITemplate
    {
    }

    public abstract class ScreenFilterTemplate : PropertyObject, ITemplate
    {
    }

    public class StandardScreenFilterTemplate : ScreenFilterTemplate
    {
    }

    /// <summary>
    /// The filter of an alarm or event list screen; its columns are in the property "Columns".
    /// </summary>
    public class AmlCelScreenFilterTemplate : ScreenFilterTemplate
    {
        public ColorRefTemplate RowColor1 { get => GetProperty<ColorRefTemplate>(nameof(RowColor1), null); set => SetPropertyValue(nameof(RowColor1), value); }
        public ColorRefTemplate RowColor2 { get => GetProperty<ColorRefTemplate>(nameof(RowColor2), null); set => SetPropertyValue(nameof(RowColor2), value); }
    }

    public class HtmlScreenFilterTemplate : ScreenFilterTemplate
    {
    }

    public class ColumnFilterTemplate : PropertyObject, ITemplate
    {
    }
}
