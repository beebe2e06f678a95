/*
 * Sets an element's visibility from a variable value, checking in this order. A null value makes
 * the element visible, and a template whose default flag is false is left alone. A value that
 * cannot be converted to a number makes the element visible. Otherwise, either the matching limit
 * decides, or the value is tested against a from/to range read from the template.
 */
using System;
using Scada.Common;

namespace Scada.WebEngine.WebLogic.Bindings
{
    internal class VisibilityBindingUpdater : BindingUpdater
    {
        private readonly string _visibilityFromLimitPropertyName;
        private readonly string _visibilityFromPropertyName;
        private readonly string _visibilityToPropertyName;
        private readonly string _visibilityPropertyName;
        private readonly string _visibilityDefaultPropertyName;

        internal VisibilityBindingUpdater(string visibilityPropertyName, string visibilityDefaultPropertyName, string visibilityFromPropertyName, string visibilityToPropertyName, string visibilityFromLimitPropertyName)
        {
            ArgumentValidation.ValidateString("visibilityPropertyName", visibilityPropertyName);
            ArgumentValidation.ValidateString("visibilityDefaultPropertyName", visibilityDefaultPropertyName);
            ArgumentValidation.ValidateString("visibilityFromPropertyName", visibilityFromPropertyName);
            ArgumentValidation.ValidateString("visibilityToPropertyName", visibilityToPropertyName);
            ArgumentValidation.ValidateString("visibilityFromLimitPropertyName", visibilityFromLimitPropertyName);

            _visibilityPropertyName = visibilityPropertyName;
            _visibilityDefaultPropertyName = visibilityDefaultPropertyName;
            _visibilityFromPropertyName = visibilityFromPropertyName;
            _visibilityToPropertyName = visibilityToPropertyName;
            _visibilityFromLimitPropertyName = visibilityFromLimitPropertyName;
        }

        protected override void InternalUpdate(IUpdateArguments updateArguments)
        {
            ArgumentValidation.Validate("updateArguments", updateArguments);

            if (updateArguments.Variable.Value == null)
            {
                updateArguments.SetValue(_visibilityPropertyName, true);
                return;
            }

            // Returns without writing, so the instance keeps whatever visibility it already had.
            if (!updateArguments.ElementTemplate.GetProperty<bool>(_visibilityDefaultPropertyName))
            {
                return;
            }

            double variablevalue;
            try
            {
                variablevalue = Convert.ToDouble(updateArguments.Variable.Value);
            }
            catch (Exception)
            {
                // Any conversion failure, whether from an unparsable string or an unsupported
                // type, leaves the element shown.
                updateArguments.SetValue(_visibilityPropertyName, true);
                return;
            }
            // In limit mode the range properties are ignored. The element is hidden only when the
            // matching limit is marked Invisible, and it is shown when no limit matches.
            if (updateArguments.ElementTemplate.GetProperty<bool>(_visibilityFromLimitPropertyName))
            {
                
                var limit = BindingUpdater.CalculateLimit(updateArguments.Variable, updateArguments.VariableTemplate);
                if (limit != null)
                {
                    updateArguments.SetValue(_visibilityPropertyName, !limit.Invisible);
                    return;
                }

                updateArguments.SetValue(_visibilityPropertyName, true);
                return;
            }

            var visibilityFromValue = updateArguments.ElementTemplate.GetProperty<double>(_visibilityFromPropertyName);
            var visibilityToValue = updateArguments.ElementTemplate.GetProperty<double>(_visibilityToPropertyName);

            // The bounds are sorted, so from 10 and to 0 behave like 0 to 10. Both ends are
            // inclusive, so a value of 10 is visible and 10.5 is not.
            var minvalue = Math.Min(visibilityFromValue, visibilityToValue);
            var maxvalue = Math.Max(visibilityFromValue, visibilityToValue);

            bool elementvisible = (variablevalue >= minvalue && variablevalue <= maxvalue);
            updateArguments.SetValue(_visibilityPropertyName, elementvisible);
        }
    }
}
