/*
 * Keeps, for each instance property, the latest integer delta from each updater id. This lets
 * several updaters shift the same coordinate while their sum can still be read back.
 */
using System.Collections.Generic;
using System.Linq;

namespace Scada.WebEngine.WebLogic.Bindings
{
    internal class UpdateCache : IUpdateCache
    {
        private readonly Dictionary<string, Dictionary<string, int>> _deltaValues;

        internal UpdateCache()
        {
            _deltaValues = new Dictionary<string, Dictionary<string, int>>();
        }

        /// <summary>
        /// A repeated id overwrites its earlier delta instead of adding to it.
        /// </summary>
        public void SetValue(string bindingUpdaterId, string propertyName, int deltaValue)
        {
            if (!_deltaValues.ContainsKey(propertyName))
            {
                _deltaValues.Add(propertyName, new Dictionary<string, int>());
            }

            if (!_deltaValues[propertyName].ContainsKey(bindingUpdaterId))
            {
                _deltaValues[propertyName].Add(bindingUpdaterId, 0);
            }

            _deltaValues[propertyName][bindingUpdaterId] = deltaValue;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a property that was never passed to SetValue. A value
        /// must therefore be set first, as AddAndCacheDeltaValue does.
        /// </summary>
        public int GetSumOfValue(string propertyName)
        {
            return _deltaValues[propertyName].Sum(x => x.Value);
        }
    }
}
