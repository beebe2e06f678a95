/*
 * Sets an element's blinking flag from the limit its bound variable currently reaches. When the
 * element opts in to limit-based background color and that limit blinks, it also registers the
 * limit's color as the background. The three property names are fixed once at construction.
 */
using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Bindings
{
	/// <summary>
	/// Determines whether the flashing behavior has to be disabled or enabled in instance model.
	/// </summary>
	internal class FlashingBindingUpdater : BindingUpdater
	{
		private readonly string _backgroundColorFromLimitPropertyName;
		private readonly string _backgroundColorPropertyName;
		private readonly string _blinkingValuePropertyName;

		public FlashingBindingUpdater(string blinkingValuePropertyName, string backgroundColorFromLimitPropertyName, string backgroundColorPropertyName)
		{
			_blinkingValuePropertyName = blinkingValuePropertyName;
			_backgroundColorFromLimitPropertyName = backgroundColorFromLimitPropertyName;
			_backgroundColorPropertyName = backgroundColorPropertyName;
		}

		#region Overrides of BindingUpdater

		protected override void InternalUpdate(IUpdateArguments updateArguments)
		{
			ArgumentValidation.Validate(nameof(updateArguments), updateArguments);

			// The default is false, and the check below compares with true, so both a missing and
			// a null value leave the background alone.
			var changeBackgroundBasedOnLimit = updateArguments.ElementTemplate.GetProperty<bool?>(_backgroundColorFromLimitPropertyName, false);

			LimitTemplate updatedLimit = CalculateLimit(updateArguments.Variable, updateArguments.VariableTemplate);
			// With no active limit, blinking is switched off and the background color is not
			// registered at all.
			if (updatedLimit == null)
			{
				updateArguments.SetValue(_blinkingValuePropertyName, false);
				return;
			}
			// The flag is always written from the limit, even when the background is not
			// recolored.
			updateArguments.SetValue(_blinkingValuePropertyName, updatedLimit.Blinking);
			// if updated limit is valid and flash/blinking is activated for the current limit
			if (changeBackgroundBasedOnLimit == true && updatedLimit.Blinking == true)
			{
				// This overrides the background with the limit color only while that limit blinks.
				updateArguments.RegisterColorProperty(_backgroundColorPropertyName, updatedLimit.Color);
			}
		}

		#endregion
	}
}
