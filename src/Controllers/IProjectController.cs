/*
 * Project life-cycle callbacks: unloading, unloaded, and loaded with the new Project.
 */
using Scada.WebEngine.Data.MetadataFormat;

namespace Scada.WebEngine.WebLogic.Controllers
{
    public interface IProjectController {
        void OnProjectUnloading();
        void OnProjectUnloaded();
        void OnProjectLoaded(Project project);
    }
}
