/*
 * Lists three system states with fixed values, from Unloaded at zero to Authenticated at two.
 */
namespace Scada.WebEngine.WebLogic
{
    public enum SystemState
    {
        Unloaded = 0,
        Offline = 1,
        Authenticated = 2,
    }
}
