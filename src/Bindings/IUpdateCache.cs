/*
 * Declares a cache that records a delta per binding updater and property, and sums those deltas
 * per property.
 */
namespace Scada.WebEngine.WebLogic.Bindings
{
    public interface IUpdateCache
    {
        void SetValue(string bindingUpdaterId, string propertyName, int deltaValue);
        int GetSumOfValue(string propertyName);
    }
}
