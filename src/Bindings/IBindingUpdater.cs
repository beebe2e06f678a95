/*
 * Contract for applying one variable binding to an element, together with a primary flag and an
 * execution order number.
 */
namespace Scada.WebEngine.WebLogic.Bindings
{
    public interface IBindingUpdater
    {
        void UpdateValue(IUpdateArguments updateArguments);
        bool IsPrimaryBinding { get; }
        int ExecutionOrder { get; }
    }
}
