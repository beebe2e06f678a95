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
}
