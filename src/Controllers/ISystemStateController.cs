/*
 * Callbacks around a system state change; the first gets current and next state and flags and
 * returns a bool.
 */
namespace Scada.WebEngine.WebLogic.Controllers
{
    public interface ISystemStateController
    {
        bool OnSystemStatusChanging(SystemState currentSystemState, SystemFlags currentSystemFlags,
            SystemState nextSystemState, SystemFlags nextSystemFlags);
        void OnSystemStatusChanged(SystemState systemState, SystemFlags systemFlags);
    }
}
