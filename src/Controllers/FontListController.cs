using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Registries;

namespace Scada.WebEngine.WebLogic.Controllers
{
    public delegate void SwitchToFontListDelegate(string fontListName);

    public interface IFontListController : IProjectController
    {
        void SwitchToFontList(string fontListName);
        IFontInstance GetFont(FontBaseTemplate webFontElement);
        void AddRegistry(IFontRegistry registry);
        void RemoveRegistry(IFontRegistry registry);
    }
}
