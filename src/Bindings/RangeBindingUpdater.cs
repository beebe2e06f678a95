using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Bindings
{
	/// <summary>
	/// Calculates the position for an element in a given range.
	/// </summary>
	internal abstract class RangeBindingUpdater : BindingUpdater
	{
		private readonly string _maxValuePropertyName;
		private readonly string _maxViewPropertyName;

		private readonly int _executionOrderNumber;

		private readonly string _minValuePropertyName;
		private readonly string _minViewPropertyName;

		protected RangeBindingUpdater(string minValuePropertyName, string maxValuePropertyName, string minViewPropertyName, string maxViewPropertyName, int executionOrderNumber)
		{
			ArgumentValidation.ValidateString(nameof(minValuePropertyName), minValuePropertyName);
			ArgumentValidation.ValidateString(nameof(maxValuePropertyName), maxValuePropertyName);
			ArgumentValidation.ValidateString(nameof(minViewPropertyName), minViewPropertyName);
			ArgumentValidation.ValidateString(nameof(maxViewPropertyName), maxViewPropertyName);

			_minValuePropertyName = minValuePropertyName;
			_maxValuePropertyName = maxValuePropertyName;
			_minViewPropertyName = minViewPropertyName;
			_maxViewPropertyName = maxViewPropertyName;
			_executionOrderNumber = executionOrderNumber;
		}

		/// <summary>
		/// Maps the value in a given range into the defined view area.
		/// </summary>
		/// <param name="element">Element template.</param>
		/// <param name="value">Value to map.</param>
		/// <returns>Mapped value in the view area.</returns>
		protected double ToViewCoordinate(ElementTemplate element, double value)
		{
			ArgumentValidation.Validate(nameof(element), element);

			// All four bounds default to 0 when missing.
			var minValue = element.GetProperty(_minValuePropertyName, 0d);
			var maxValue = element.GetProperty(_maxValuePropertyName, 0d);

			var minView = element.GetProperty(_minViewPropertyName, 0d);
			var maxView = element.GetProperty(_maxViewPropertyName, 0d);

			// value dont fit into the value range
			if (minValue > value)
				return minView;
			if (maxValue < value)
				return maxView;

			// Linear map. Example: values 0..200 onto view 50..450 give scale 2, so value 50 maps
			// to 150. Equal min and max leave one value, which maps to minView.
			var valueRange = maxValue - minValue;
			var scaleFactor = valueRange == 0 ? 0 : (maxView - minView) / valueRange;

			return ((value - minValue) * scaleFactor) + minView;
		}

		/// <summary>
		/// Execution order of this updater.
		/// </summary>
		public override int ExecutionOrder
		{
			// Order is fixed at construction so subclasses can be run in a set sequence relative
			// to other updaters.
			get
			{
				return _executionOrderNumber;
			}
		}
	}
}
