using System.Collections.Generic;
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Bindings
{
	/// <summary>
	/// Determines whether the color depending of the limit has to be enabled and set in instance model.
	/// </summary>
	internal class LimitColorBindingUpdater : BindingUpdater
	{
		private readonly string _colorPropertyName;

		private readonly IEnumerable<string> _dependentColorProperties;

		private readonly string _baseColorProperty;

		internal LimitColorBindingUpdater(string colorPropertyName, IEnumerable<string> dependentColorProperties = null, string baseColorProperty = null)
		{
			ArgumentValidation.ValidateString(nameof(colorPropertyName), colorPropertyName);
			_colorPropertyName = colorPropertyName;
			_dependentColorProperties = dependentColorProperties;
			_baseColorProperty = baseColorProperty;
		}

		#region Overrides of BindingUpdater

		protected override void InternalUpdate(IUpdateArguments updateArguments)
		{
			ArgumentValidation.Validate(nameof(updateArguments), updateArguments);

			var updatedLimit = CalculateLimit(updateArguments.Variable, updateArguments.VariableTemplate);

			ColorRefTemplate colorRef;

			// Dependent colours follow the limit only when their automatic colour mode is on; each
			// keeps its own opacity and mode.
			if (_dependentColorProperties != null)
			{
				foreach (var dependentColorProperty in _dependentColorProperties)
				{
					if (!string.IsNullOrEmpty(dependentColorProperty) &&
						updateArguments.ElementTemplate.TryGetPropertyWithType(dependentColorProperty, out colorRef) && //if the current template contains a dependent color property
						        colorRef.AutomaticColor != AutomaticColorTypes.Off) //Automatic color setting is activated
					{
						if (updatedLimit == null) //if limit is not active, use the default colors
						{
							UpdateColor(updateArguments, dependentColorProperty, colorRef);
						}
						else
						{
							UpdateColor(updateArguments, dependentColorProperty, updatedLimit.Color.Clone(colorRef.Opacity, colorRef.AutomaticColor));
						}
					}
				}
			}

			// Elements without the main colour property get only the dependent colours updated.
			if (!updateArguments.ElementTemplate.TryGetPropertyWithType(_colorPropertyName, out colorRef))
				return;
			if (updatedLimit == null)
			{
				ColorInstance baseColorInstance;
				// With no active limit and automatic colour on, the main colour falls back to the
				// live base colour instance, if one has been registered, keeping the template's
				// opacity.
				if (!string.IsNullOrEmpty(_baseColorProperty)
					&& colorRef.AutomaticColor != AutomaticColorTypes.Off
					&& updateArguments.TryGetValue(_baseColorProperty, out baseColorInstance))
					colorRef = new ColorRefTemplate {AutomaticColor = colorRef.AutomaticColor, Color = baseColorInstance.Color, Opacity = colorRef.Opacity};
				UpdateColor(updateArguments, _colorPropertyName, colorRef);
			} else
			{
				// A limit colour is registered with automatic mode off, unlike the dependent
				// colours, which keep their own mode.
				UpdateColor(updateArguments, _colorPropertyName, updatedLimit.Color.Clone(colorRef.Opacity, AutomaticColorTypes.Off));
			}
		}

		/// <summary>
		/// Updates color in json tree.
		/// </summary>
		/// <param name="updateArguments"></param>
		/// <param name="propertyName">JSON property name to change.</param>
		/// <param name="colorRef">ColorRefTemplate to register.</param>
		private void UpdateColor(IUpdateArguments updateArguments, string propertyName, ColorRefTemplate colorRef)
		{
			updateArguments.RegisterColorProperty(propertyName, colorRef);
		}

		#endregion
	}
}
