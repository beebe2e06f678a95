/*
 * Scales an element's width or height by a variable value and shifts its position to match the
 * alignment. The base class maps the value to a view value, which is used here as a percentage of
 * the template size. The position shift is stored in the shared delta cache under "Percentage", so
 * it adds to any pixel shift on the same coordinate.
 */
using Scada.Common;

namespace Scada.WebEngine.WebLogic.Bindings
{
    internal class PercentageBindingUpdater : RangeBindingUpdater
    {
        private const string BINDING_ID = "Percentage";
        private readonly string _alignmentPropertyName;
        private readonly string _coordinatePropertyName;
        private readonly string _startCoordinatePropertyName;
        private readonly string _valuePropertyName;

        internal PercentageBindingUpdater(string valuePropertyName, string alignmentPropertyName, string startCoordinatePropertyName, string coordinatePropertyName, string minValuePropertyName, string maxValuePropertyName, string minPercentagePropertyName, string maxPercentagePropertyName, int executionOrderNumber)
            : base(minValuePropertyName, maxValuePropertyName, minPercentagePropertyName, maxPercentagePropertyName, executionOrderNumber)
        {
            ArgumentValidation.ValidateString("valuePropertyName", valuePropertyName);
            ArgumentValidation.ValidateString("alignmentPropertyName", alignmentPropertyName);
            ArgumentValidation.ValidateString("startCoordinatePropertyName", startCoordinatePropertyName);
            ArgumentValidation.ValidateString("coordinatePropertyName", coordinatePropertyName);

            _valuePropertyName = valuePropertyName;
            _alignmentPropertyName = alignmentPropertyName;
            _startCoordinatePropertyName = startCoordinatePropertyName;
            _coordinatePropertyName = coordinatePropertyName;
        }

        protected override void InternalUpdate(IUpdateArguments updateArguments)
        {
            ArgumentValidation.Validate("updateArguments", updateArguments);

            var variablevalue = System.Convert.ToDouble(updateArguments.Variable.Value);
            double viewvalue = this.ToViewCoordinate(updateArguments.ElementTemplate, variablevalue);
            int percentage = updateArguments.ElementTemplate.GetProperty<int>(_valuePropertyName);
            int alignment = updateArguments.ElementTemplate.GetProperty<int>(_alignmentPropertyName);

            // The size comes from the template, so results never compound. With a width of 200 and
            // a view value of 50, the instance width becomes 100.
            double savevalue = ((double) percentage)/100*viewvalue;
            updateArguments.SetValue(_valuePropertyName, savevalue);

            // Alignment 1 keeps the start fixed (delta 0). Alignment 2 centres the element (200/2
            // - 100/2 = 50), and alignment 3 keeps the far edge in place (200 - 100 = 100). Any
            // other value registers no delta and leaves the coordinate untouched.
            if (alignment == 1)
            {
                updateArguments.AddAndCacheDeltaValue(BINDING_ID, _startCoordinatePropertyName, _coordinatePropertyName,0);
            }
            else if (alignment == 2)
            {
                double delta = (((double)percentage) / 2) - ((savevalue / 2));
                // Convert.ToInt32 rounds halves to even, so a delta of 50.5 becomes 50.
                updateArguments.AddAndCacheDeltaValue(BINDING_ID, _startCoordinatePropertyName, _coordinatePropertyName, System.Convert.ToInt32(delta));
            }
            else if (alignment == 3)
            {
                double delta = percentage - savevalue;
                updateArguments.AddAndCacheDeltaValue(BINDING_ID, _startCoordinatePropertyName, _coordinatePropertyName, System.Convert.ToInt32(delta));
            }
        }
    }
}
