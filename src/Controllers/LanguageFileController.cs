using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Scada.Common;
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
    internal class LanguageFileController : ILanguageFileController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly List<ILanguageFileRegistry> _registrationList = new List<ILanguageFileRegistry>();
        private Project _project;
        private LanguageFile _currentLanguageFile;

        internal LanguageFileController(ITemplateModelContext workspaceContext)
        {
            ArgumentValidation.Validate("workspaceContext", workspaceContext);
        }

        public void SwitchToLanguageFile(string fileName)
        {
            ValidateProjectLoaded();
            var languageFile = _project.LanguageFiles.FirstOrDefault(x => string.Compare(x.FileName, fileName, StringComparison.OrdinalIgnoreCase) == 0);
            if (languageFile == null)
            {
                Logger.Error("Language file '{0}' hasn't been found.", fileName);
                return;
            }

            _currentLanguageFile = languageFile;
            foreach (var registry in _registrationList.ToArray())
                registry.UpdateValue();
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
            stringValue = _currentLanguageFile != null && _currentLanguageFile.Texts.TryGetValue(keyword, out text) ? text : keyword;
            return true;
        }

        public void AddRegistry(ILanguageFileRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);
            _registrationList.Add(registry);
        }

        public void RemoveRegistry(ILanguageFileRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);
            _registrationList.Remove(registry);
        }

        public void OnProjectLoaded(Project project)
        {
            ArgumentValidation.Validate("project", project);
            if (_project != null)
                throw new NotUnloadedException();

            _project = project;
        }

        public void OnProjectUnloading()
        {
            ValidateProjectLoaded();
            _project = null;
            _currentLanguageFile = null;
            _registrationList.Clear();
        }

        public void OnProjectUnloaded() { }

        private void ValidateProjectLoaded()
        {
            if (_project == null)
                throw new ProjectNotLoadedException();
        }
    }
}
