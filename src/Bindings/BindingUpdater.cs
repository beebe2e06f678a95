/*
 * Base class for the updaters here. UpdateValue checks its argument and hands off to the
 * subclass's InternalUpdate. The class also supplies defaults for the primary flag and the
 * execution order, plus a shared number culture and the limit lookup used by the element updaters.
 */
using System;
using System.Globalization;
using System.Linq;
using Scada.Common;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Bindings
{
    internal abstract class BindingUpdater : IBindingUpdater
    {
        private static CultureInfo _invariantCultureInfo;

        /// <summary>
        /// Built on first read as a copy of the invariant culture with an empty group separator, so
        /// "n2" turns 1234.5 into "1234.50" rather than "1,234.50".
        /// </summary>
        public static CultureInfo CustomInvariantCulture
        {
            get
            {
                if (_invariantCultureInfo == null)
                {
                    var cultureInfo = (CultureInfo)CultureInfo.InvariantCulture.Clone();
                    cultureInfo.NumberFormat.NumberGroupSeparator = string.Empty;
                    _invariantCultureInfo = cultureInfo;
                }

                return _invariantCultureInfo;
            }
        }

        public void UpdateValue(IUpdateArguments updateArguments)
        {
            ArgumentValidation.Validate("updateArguments", updateArguments);
            this.InternalUpdate(updateArguments);
        }

        protected abstract void InternalUpdate(IUpdateArguments updateArguments);

        public virtual bool IsPrimaryBinding
        {
            get { return false; }
        }

        public virtual int ExecutionOrder
        {
            get { return 0; }
        }

        /// <summary>
        /// Picks the highest IsMax limit at or below the value, otherwise the lowest non-max limit
        /// at or above it. With max limits 80 and 90 and a min limit 10, a value of 95 gives 90, a
        /// value of 5 gives 10, and a value of 50 gives null. A string that does not parse as a
        /// number also gives null.
        /// </summary>
        protected static LimitTemplate CalculateLimit(IVariable variable, VariableTemplate variableElement)
        {
            double variableValue;
            if (variable.Value is string text)
            {
                if (!double.TryParse(text, out variableValue)) return null;
            }
            else
            {
                 variableValue = Convert.ToDouble(variable.Value);
            }
            
            LimitTemplate limit =
                variableElement.Limits.OrderByDescending(x => x.LimitValue)
                    .FirstOrDefault(x => x.IsMax && x.LimitValue <= variableValue);
            if (limit == null)
            {
                limit = variableElement.Limits.OrderBy(x => x.LimitValue).FirstOrDefault(x => !x.IsMax && x.LimitValue >= variableValue);
            }
            return limit;
        }
    }
}
