/*
 * Declares a callback type with no parameters and no result, usable only inside this assembly.
 */
namespace Scada.WebEngine.WebLogic
{
    internal delegate void ReloadDelegate();
}
