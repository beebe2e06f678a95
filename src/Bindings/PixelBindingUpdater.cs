/*
 * Moves an element along one axis by a variable value. The base class maps the value to a view
 * coordinate, and the rounded result becomes this updater's delta in the shared cache. The
 * instance coordinate then equals the template start value plus every cached delta for that
 * property.
 */
using System;
using Scada.Common;

namespace Scada.WebEngine.WebLogic.Bindings
{
    internal class PixelBindingUpdater : RangeBindingUpdater
    {
        private const string BINDING_ID = "Pixel";
        private readonly string _startValuePropertyName;
        private readonly string _valuePropertyName;

        public PixelBindingUpdater(string valuePropertyName, string startValuePropertyName, string minValuePropertyName, string maxValuePropertyName, string minPixelPropertyName, string maxPixelPropertyName, int executionOrderNumber)
            : base(minValuePropertyName, maxValuePropertyName, minPixelPropertyName, maxPixelPropertyName, executionOrderNumber)
        {
            ArgumentValidation.ValidateString("valuePropertyName", valuePropertyName);
            ArgumentValidation.ValidateString("startValuePropertyName", startValuePropertyName);
            _valuePropertyName = valuePropertyName;
            _startValuePropertyName = startValuePropertyName;
        }

        protected override void InternalUpdate(IUpdateArguments updateArguments)
        {
            ArgumentValidation.Validate("updateArguments", updateArguments);
            double variablevalue = Convert.ToDouble(updateArguments.Variable.Value);
            // Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5 gives 4.
            int viewValue = Convert.ToInt32(Math.Round(ToViewCoordinate(updateArguments.ElementTemplate, variablevalue)));
            updateArguments.AddAndCacheDeltaValue(BINDING_ID, _startValuePropertyName, _valuePropertyName, viewValue);
        }
    }
}
