using System.Collections.Generic;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.Data.MetadataFormat
{
    /// <summary>
    /// What the workspace tells of a project: its name, start screen, and the names of its parts,
    /// with its colour palettes, font lists and language files.
    /// </summary>
    public class Project
    {
        public string Name { get; set; }
        public bool IsStartProject { get; set; }
        public string StartScreen { get; set; }
        public List<ScriptMetadata> Scripts { get; } = new List<ScriptMetadata>();
        public List<FunctionMetadata> Functions { get; } = new List<FunctionMetadata>();
        public List<VariableMetadata> Variables { get; } = new List<VariableMetadata>();
        public List<VariableTypeMetadata> VariableTypes { get; } = new List<VariableTypeMetadata>();
        public List<ScreenMetadata> Screens { get; } = new List<ScreenMetadata>();
        public List<FrameMetadata> Frames { get; } = new List<FrameMetadata>();
        public List<ColorPalette> ColorPalettes { get; } = new List<ColorPalette>();
        public List<FontList> FontLists { get; } = new List<FontList>();
        public List<LanguageFile> LanguageFiles { get; } = new List<LanguageFile>();
    }

    public class ScriptMetadata
    {
        public string Name { get; set; }
    }

    public class FunctionMetadata
    {
        public string Name { get; set; }
    }

    public class ScreenMetadata
    {
        public string Name { get; set; }
    }

    public class VariableMetadata
    {
        public string Name { get; set; }
        public int TypeId { get; set; }
    }

    public class VariableTypeMetadata
    {
        public int TypeId { get; set; }
    }

    public class FrameMetadata
    {
        public string FrameId { get; set; }
        public string FrameName { get; set; }
    }

    /// <summary>
    /// Colours as "#RRGGBB", by palette index.
    /// </summary>
    public class ColorPalette
    {
        public string Name { get; set; }
        public List<string> Colors { get; } = new List<string>();
    }

    /// <summary>
    /// Fonts by index, for the font references of the elements.
    /// </summary>
    public class FontList
    {
        public string Name { get; set; }
        public List<FontBaseTemplate> Fonts { get; } = new List<FontBaseTemplate>();
    }

    /// <summary>
    /// The texts of one language by keyword.
    /// </summary>
    public class LanguageFile
    {
        public string FileName { get; set; }
        public Dictionary<string, string> Texts { get; } = new Dictionary<string, string>();
    }
}
