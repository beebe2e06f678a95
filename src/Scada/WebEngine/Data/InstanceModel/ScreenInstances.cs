/*
 * Defines the instances for screens, frames, list columns and screen filters. Most of them declare
 * their properties in the constructor with the same default that their typed accessors fall back
 * to when reading. A screen keeps its elements in a declared list and a frame keeps its four edge
 * positions. ScreenFilterInstance is the shared base of three filter kinds: the standard one with
 * no properties of its own, the HTML one with a URL, and the alarm and event list filter, which
 * carries a ColumnFilterInstance to pick and title its columns. ColumnInstance declares nothing
 * and relies on its accessors' fallbacks.
 */
using System;
using Scada.WebEngine.Data.ScadaAPI;

namespace Scada.WebEngine.Data.InstanceModel
{
    /// <summary>
    /// A screen shown in a frame; its elements are in the list property "Elements".
    /// </summary>
    public class ScreenInstance : Instance
    {
        public ScreenInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
            DeclareProperty<string>("ScreenId", null);
            // Width and Height are declared as doubles starting at 0, whereas element instances
            // declare theirs as untyped objects starting at null.
            DeclareProperty(nameof(Width), 0d);
            DeclareProperty(nameof(Height), 0d);
            // Elements is declared as a list rather than a single value, under the same name a
            // CombinedElementInstance uses for its children.
            DeclareList("Elements");
        }

        /// <summary>
        /// The fallback 0 matches the declared default, so an unset width reads as 0.
        /// </summary>
        public double Width { get => GetProperty(nameof(Width), 0d); set => SetPropertyValue(nameof(Width), value); }
        public double Height { get => GetProperty(nameof(Height), 0d); set => SetPropertyValue(nameof(Height), value); }
    }

    /// <summary>
    /// A frame of the browser window, placed by its four edges.
    /// </summary>
    public class FrameInstance : Instance
    {
        public FrameInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
            DeclareProperty<string>("FrameId", null);
            // The four edges start at 0 and have only getters here, so this class itself offers no
            // way to move a frame.
            DeclareProperty(nameof(PosLeft), 0d);
            DeclareProperty(nameof(PosTop), 0d);
            DeclareProperty(nameof(PosRight), 0d);
            DeclareProperty(nameof(PosBottom), 0d);
        }

        public double PosLeft => GetProperty(nameof(PosLeft), 0d);
        public double PosTop => GetProperty(nameof(PosTop), 0d);
        public double PosRight => GetProperty(nameof(PosRight), 0d);
        public double PosBottom => GetProperty(nameof(PosBottom), 0d);
    }

    /// <summary>
    /// A column of an alarm or event list.
    /// </summary>
    public class ColumnInstance : Instance
    {
        /// <summary>
        /// Declares no properties in its constructor. Each accessor below reads with its own
        /// fallback: null for the strings, 0 for Width and '\0' for CodeLetter.
        /// </summary>
        public ColumnInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }

        public string ElementId { get => GetProperty<string>(nameof(ElementId), null); set => SetPropertyValue(nameof(ElementId), value); }
        public string AggregatedElementId { get => GetProperty<string>(nameof(AggregatedElementId), null); set => SetPropertyValue(nameof(AggregatedElementId), value); }
        public string Field { get => GetProperty<string>(nameof(Field), null); set => SetPropertyValue(nameof(Field), value); }
        public string Title { get => GetProperty<string>(nameof(Title), null); set => SetPropertyValue(nameof(Title), value); }
        /// <summary>
        /// Width is an int here, unlike the double widths of screens.
        /// </summary>
        public int Width { get => GetProperty(nameof(Width), 0); set => SetPropertyValue(nameof(Width), value); }
        public char CodeLetter { get => GetProperty(nameof(CodeLetter), '\0'); set => SetPropertyValue(nameof(CodeLetter), value); }
    }

    /// <summary>
    /// This abstract base adds nothing itself; it lets one property or variable hold any of the
    /// three filter kinds.
    /// </summary>
    public abstract class ScreenFilterInstance : Instance
    {
        protected ScreenFilterInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class StandardScreenFilterInstance : ScreenFilterInstance
    {
        /// <summary>
        /// The standard filter declares nothing beyond what Instance gives.
        /// </summary>
        public StandardScreenFilterInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class HtmlScreenFilterInstance : ScreenFilterInstance
    {
        public HtmlScreenFilterInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
            // Declared by nameof, so renaming the accessor also renames the stored property.
            DeclareProperty<string>(nameof(URLBrowse), null);
        }

        public string URLBrowse { get => GetProperty<string>(nameof(URLBrowse), null); set => SetPropertyValue(nameof(URLBrowse), value); }
    }

    /// <summary>
    /// What an alarm or event list shows: time window, narrowing criteria and columns.
    /// </summary>
    public class AmlCelScreenFilterInstance : ScreenFilterInstance
    {
        public AmlCelScreenFilterInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
            // TimeFormat starts at QueryFilter.eTimeFormat.All, the same value its getter falls
            // back to.
            DeclareProperty(nameof(TimeFormat), QueryFilter.eTimeFormat.All);
            // default(DateTime) is DateTime.MinValue, so both ends of the time window start at the
            // earliest date until they are set.
            DeclareProperty(nameof(StartTime), default(DateTime));
            DeclareProperty(nameof(EndTime), default(DateTime));
            // The six narrowing criteria are declared in one loop as string arrays starting at
            // null. Because nameof keeps each declared name equal to its accessor, adding a
            // criterion means adding it to this array and writing its accessor.
            foreach (var criterion in new[] { nameof(VarNames), nameof(VarIdentifications), nameof(Groups), nameof(Classes), nameof(Areas), nameof(Equipments) })
                DeclareProperty<string[]>(criterion, null);
            DeclareProperty(nameof(OnlyActive), false);
            DeclareProperty(nameof(OnlyCleared), false);
            DeclareProperty(nameof(OnlyUnacknowledged), false);
            // Columns holds a single ColumnFilterInstance rather than a list, and starts at null
            // until one is assigned.
            DeclareProperty<ColumnFilterInstance>(nameof(Columns), null);
        }

        public QueryFilter.eTimeFormat TimeFormat { get => GetProperty(nameof(TimeFormat), QueryFilter.eTimeFormat.All); set => SetPropertyValue(nameof(TimeFormat), value); }
        public DateTime StartTime { get => GetProperty(nameof(StartTime), default(DateTime)); set => SetPropertyValue(nameof(StartTime), value); }
        public DateTime EndTime { get => GetProperty(nameof(EndTime), default(DateTime)); set => SetPropertyValue(nameof(EndTime), value); }
        /// <summary>
        /// The getter's fallback is null, which is what a criterion reads as when it was never set.
        /// </summary>
        public string[] VarNames { get => GetProperty<string[]>(nameof(VarNames), null); set => SetPropertyValue(nameof(VarNames), value); }
        public string[] VarIdentifications { get => GetProperty<string[]>(nameof(VarIdentifications), null); set => SetPropertyValue(nameof(VarIdentifications), value); }
        public string[] Groups { get => GetProperty<string[]>(nameof(Groups), null); set => SetPropertyValue(nameof(Groups), value); }
        public string[] Classes { get => GetProperty<string[]>(nameof(Classes), null); set => SetPropertyValue(nameof(Classes), value); }
        public string[] Areas { get => GetProperty<string[]>(nameof(Areas), null); set => SetPropertyValue(nameof(Areas), value); }
        public string[] Equipments { get => GetProperty<string[]>(nameof(Equipments), null); set => SetPropertyValue(nameof(Equipments), value); }
        public bool OnlyActive { get => GetProperty(nameof(OnlyActive), false); set => SetPropertyValue(nameof(OnlyActive), value); }
        public bool OnlyCleared { get => GetProperty(nameof(OnlyCleared), false); set => SetPropertyValue(nameof(OnlyCleared), value); }
        public bool OnlyUnacknowledged { get => GetProperty(nameof(OnlyUnacknowledged), false); set => SetPropertyValue(nameof(OnlyUnacknowledged), value); }
        public ColumnFilterInstance Columns { get => GetProperty<ColumnFilterInstance>(nameof(Columns), null); set => SetPropertyValue(nameof(Columns), value); }
    }

    /// <summary>
    /// The visible columns of a list, by their code letters in display order, and their own headers.
    /// </summary>
    public class ColumnFilterInstance : Instance
    {
        public ColumnFilterInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
            // VisibleColumnHeader starts as the empty string rather than null, and its getter
            // falls back to the same, so an unset value reads as empty either way.
            DeclareProperty(nameof(VisibleColumnHeader), string.Empty);
            // The ten column headers are declared in one loop, each starting at null.
            foreach (var header in new[] { nameof(ComesHeader), nameof(GoesHeader), nameof(AcknowledgedHeader), nameof(VariableNameHeader),
                nameof(ValueHeader), nameof(UnitHeader), nameof(VisualTextHeader), nameof(UserNameHeader), nameof(ComputerHeader), nameof(CommentHeader) })
                DeclareProperty<string>(header, null);
        }

        public string VisibleColumnHeader { get => GetProperty(nameof(VisibleColumnHeader), string.Empty); set => SetPropertyValue(nameof(VisibleColumnHeader), value); }
        /// <summary>
        /// The header accessors have no setter, so this class only reads them; their values can be
        /// set only by name through SetPropertyValue.
        /// </summary>
        public string ComesHeader => GetProperty<string>(nameof(ComesHeader), null);
        public string GoesHeader => GetProperty<string>(nameof(GoesHeader), null);
        public string AcknowledgedHeader => GetProperty<string>(nameof(AcknowledgedHeader), null);
        public string VariableNameHeader => GetProperty<string>(nameof(VariableNameHeader), null);
        public string ValueHeader => GetProperty<string>(nameof(ValueHeader), null);
        public string UnitHeader => GetProperty<string>(nameof(UnitHeader), null);
        public string VisualTextHeader => GetProperty<string>(nameof(VisualTextHeader), null);
        public string UserNameHeader => GetProperty<string>(nameof(UserNameHeader), null);
        public string ComputerHeader => GetProperty<string>(nameof(ComputerHeader), null);
        public string CommentHeader => GetProperty<string>(nameof(CommentHeader), null);
    }
}
