using System;
using Scada.Common;

namespace Scada.WebEngine.WebLogic.Bindings
{
    internal class VisiblityBindingUpdater : BindingUpdater
    {
        private readonly string _visibilityFromLimitPropertyName;
        private readonly string _visibilityFromPropertyName;
        private readonly string _visibilityToPropertyName;
        private readonly string _visiblityPropertyName;
        private readonly string _visiblityDefaultPropertyName;

        internal VisiblityBindingUpdater(string visiblityPropertyName, string visiblityDefaultPropertyName, string visibilityFromPropertyName, string visibilityToPropertyName, string visibilityFromLimitPropertyName)
        {
            ArgumentValidation.ValidateString("visiblityPropertyName", visiblityPropertyName);
            ArgumentValidation.ValidateString("visiblityDefaultPropertyName", visiblityDefaultPropertyName);
            ArgumentValidation.ValidateString("visibilityFromPropertyName", visibilityFromPropertyName);
            ArgumentValidation.ValidateString("visibilityToPropertyName", visibilityToPropertyName);
            ArgumentValidation.ValidateString("visibilityFromLimitPropertyName", visibilityFromLimitPropertyName);

            _visiblityPropertyName = visiblityPropertyName;
            _visiblityDefaultPropertyName = visiblityDefaultPropertyName;
            _visibilityFromPropertyName = visibilityFromPropertyName;
            _visibilityToPropertyName = visibilityToPropertyName;
            _visibilityFromLimitPropertyName = visibilityFromLimitPropertyName;
        }

        protected override void InternalUpdate(IUpdateArguments updateArguments)
        {
            ArgumentValidation.Validate("updateArguments", updateArguments);

            if (updateArguments.Variable.Value == null)
            {
                updateArguments.SetValue(_visiblityPropertyName, true);
                return;
            }

            if (!updateArguments.ElementTemplate.GetProperty<bool>(_visiblityDefaultPropertyName))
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
                updateArguments.SetValue(_visiblityPropertyName, true);
                return;
            }
            if (updateArguments.ElementTemplate.GetProperty<bool>(_visibilityFromLimitPropertyName))
            {
                
                var limit = BindingUpdater.CalculateLimit(updateArguments.Variable, updateArguments.VariableTemplate);
                if (limit != null)
                {
                    updateArguments.SetValue(_visiblityPropertyName, !limit.Invisible);
                    return;
                }

                updateArguments.SetValue(_visiblityPropertyName, true);
                return;
            }

            var visibilityFromValue = updateArguments.ElementTemplate.GetProperty<double>(_visibilityFromPropertyName);
            var visiblityToValue = updateArguments.ElementTemplate.GetProperty<double>(_visibilityToPropertyName);

            var minvalue = Math.Min(visibilityFromValue, visiblityToValue);
            var maxvalue = Math.Max(visibilityFromValue, visiblityToValue);

            bool elementvisible = (variablevalue >= minvalue && variablevalue <= maxvalue);
            updateArguments.SetValue(_visiblityPropertyName, elementvisible);
        }
    }
}
