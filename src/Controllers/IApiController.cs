/*
 * Adds three runtime API callbacks to system-state handling: loaded with the application,
 * unloading, and unloaded.
 */
using Scada.WebEngine.Data.ScadaAPI;

namespace Scada.WebEngine.WebLogic.Controllers
{
    public interface IApiController : ISystemStateController {

        void OnApiLoaded(IRuntimeApplication application);
        void OnApiUnloading();
        void OnApiUnloaded();

    }
}
