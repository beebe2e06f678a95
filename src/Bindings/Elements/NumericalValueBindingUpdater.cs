/*
 * Formats a numeric element's variable value. The steps are an optional limit color, an optional
 * percentage conversion against the variable's range, an optional absolute value, and digit
 * formatting. The result, the unit, and the set-value and blinking flags are then written to the
 * instance.
 */
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Bindings.Elements
{
    internal class NumericalValueBindingUpdater : BindingUpdater
    {
        public override bool IsPrimaryBinding
        {
            get { return true; }
        }

        protected override void InternalUpdate(IUpdateArguments updateArguments)
        {
            ArgumentValidation.Validate("updateArguments", updateArguments);

            var elementTemplate = (NumericalValueElementTemplate) updateArguments.ElementTemplate;
            VariableTemplate variableElement = updateArguments.VariableTemplate;

            LimitTemplate limit = CalculateLimit(updateArguments.Variable, variableElement);

            if (elementTemplate.LimitColor)
            {
                // Falls back to the template's text color when no limit matches, so a color is
                // registered on every update while LimitColor is set.
                ColorRefTemplate colorRef = limit != null ? limit.Color : elementTemplate.TextColor;
                this.UpdateTextColor(updateArguments, colorRef);
            }
            
            
            var value = updateArguments.Variable.Value;
            var setPointUnit = variableElement.Unit;

             // Null and non-numeric values skip every conversion and are written as they are.
             if (value != null)
            {
                double doubleValue;
                if (double.TryParse(value.ToString(), out doubleValue))
                {
                    if (elementTemplate.Percentage)
                    {
                        // The range is used only when both RangeMin and RangeMax are set. With min
                        // 0, max 200 and value 50, the result is 50 / (200/100) = 25 and the unit
                        // becomes "%". A zero or missing range leaves both the value and the unit
                        // unchanged.
                        double range = 0,rangeMin=0;
                        if (variableElement.RangeMin != null)
                        {
                            if (variableElement.RangeMax != null)
                            {
                                rangeMin = variableElement.RangeMin.Value;
                                range = variableElement.RangeMax.Value - rangeMin;
                            }
                        }

                        if (range != 0)
                        {
                            doubleValue = (doubleValue - rangeMin)/(range/100);
                            setPointUnit = "%";
                        }
                    }
                    
                    // Applied after the percentage step, so a negative percentage is shown as
                    // positive too.
                    if (elementTemplate.Absolute)
                    {
                        doubleValue = System.Math.Abs(doubleValue);
                    }
                    
                    if (variableElement.Digits.HasValue)
                    {
                        value = doubleValue.ToString(string.Format("n{0}", variableElement.Digits), CustomInvariantCulture);
                    }
                    else
                    {
                        value = doubleValue.ToString(CustomInvariantCulture);
                    }
                }
            }
            var setValueEnabled = updateArguments.ElementState == ElementState.Authenticated &&
                      updateArguments.ElementFlags.HasFlag(ElementFlags.Writable)
                      && elementTemplate.IsSetValue &&
                      variableElement.InOut.GetValueOrDefault();


             updateArguments.SetValue("IsSetValueEnabled", setValueEnabled);

             updateArguments.SetValue("Value", value);

            // Without ShowUnit, "UnitValue" keeps its previous value rather than being cleared.
            if (elementTemplate.ShowUnit)
            {
                updateArguments.SetValue("UnitValue", setPointUnit);
            }

            updateArguments.SetValue("TextBlinking",limit != null && limit.Blinking);
           

        }

        private void UpdateTextColor(IUpdateArguments updateArguments, ColorRefTemplate colorRef)
        {
            updateArguments.RegisterColorProperty("TextColor", colorRef);
        }
    }
}
