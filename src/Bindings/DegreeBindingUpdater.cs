/*
 * Turns a variable value into a rotation angle. The base class maps the value using the twist
 * range property names, and the result is added to the template's own angle.
 */
using System;
using Scada.Common;

namespace Scada.WebEngine.WebLogic.Bindings
{
    internal class DegreeBindingUpdater : RangeBindingUpdater
    {
        private readonly string _valuePropertyName;

        public DegreeBindingUpdater(string valuePropertyName, string minValuePropertyName, string maxValuePropertyName, string minDegreePropertyName, string maxDegreePropertyName, int executionOrderNumber)
            : base(minValuePropertyName, maxValuePropertyName, minDegreePropertyName, maxDegreePropertyName, executionOrderNumber)
        {
            ArgumentValidation.ValidateString("valuePropertyName", valuePropertyName);
            _valuePropertyName = valuePropertyName;
        }

        protected override void InternalUpdate(IUpdateArguments updateArguments)
        {
            ArgumentValidation.Validate("updateArguments", updateArguments);

            double variablevalue = Convert.ToDouble(updateArguments.Variable.Value);
            int angle = updateArguments.ElementTemplate.GetProperty<int>(_valuePropertyName);

            // The base angle comes from the template, not the instance, so repeated updates never
            // build on an earlier result. The sum is wrapped into the range 0 to 360: a mapped 300
            // plus a base of 90 gives 390, which is stored as 30, while exactly 360 stays 360.
            int viewValue = Convert.ToInt32(Math.Round(ToViewCoordinate(updateArguments.ElementTemplate, variablevalue))) + angle;
            while (viewValue > 360) viewValue -= 360;
            while (viewValue < 0) viewValue += 360;
            updateArguments.SetValue(_valuePropertyName, viewValue);
        }
    }
}
