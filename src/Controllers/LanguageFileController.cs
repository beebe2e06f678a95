using System.Collections.Generic;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Registries;

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// The parameter name reads like the font delegate's, but this delegate selects a language
    /// file.
    /// </summary>
    public delegate void SwitchToLanguageFileDelegate(string fontListName);

    public interface ILanguageFileController : IProjectController
    {
        void SwitchToLanguageFile(string fileName);

        /// <summary>
        /// Replaces the string in place only on success, so on failure the caller keeps its
        /// original text.
        /// </summary>
        bool TryTranslate(ref string stringValue);
        void AddRegistry(ILanguageFileRegistry registry);
        void RemoveRegistry(ILanguageFileRegistry registry);
    }

    /// <summary>
    /// Keeps the current language file of the loaded project and translates the '@' keywords.
    /// </summary>
    internal class LanguageFileController : ProjectItemSwitchController<LanguageFile, ILanguageFileRegistry>, ILanguageFileController
    {
        internal LanguageFileController(ITemplateModelContext workspaceContext)
            : base(workspaceContext, "Language file")
        {
        }

        public void SwitchToLanguageFile(string fileName)
        {
            SwitchTo(fileName);
        }

        /// <summary>
        /// A text that starts with '@' is a keyword: it becomes the current file's text for it, or
        /// the keyword itself where the file has none.
        /// </summary>
        public bool TryTranslate(ref string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue) || stringValue[0] != '@')
                return false;

            var keyword = stringValue.Substring(1);
            string text;
            stringValue = Current != null && Current.Texts.TryGetValue(keyword, out text) ? text : keyword;
            return true;
        }

        /// <summary>
        /// No language file is current until one is switched to.
        /// </summary>
        protected override LanguageFile GetInitialItem(Project project) => null;

        protected override IEnumerable<LanguageFile> GetItems(Project project) => project.LanguageFiles;
        protected override string GetName(LanguageFile item) => item.FileName;
        protected override void UpdateRegistry(ILanguageFileRegistry registry) => registry.UpdateValue();
    }
}
