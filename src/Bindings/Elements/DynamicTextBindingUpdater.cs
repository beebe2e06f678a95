/*
 * Fills a dynamic text element from its variable. A limit is chosen from the current value, then
 * the text source setting decides what goes into "Value": the limit text, a variable attribute, or
 * the formatted value itself. After that, the set-value switch, the translation registration and
 * the blinking flag are written on every update, whatever the text source.
 */
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Bindings.Elements
{
    internal class DynamicTextBindingUpdater : BindingUpdater
    {
        public override bool IsPrimaryBinding
        {
            get { return true; }
        }

        protected override void InternalUpdate(IUpdateArguments updateArguments)
        {
            ArgumentValidation.Validate("updateArguments", updateArguments);

            // The cast throws for any other template type, so this updater must only be given
            // DynamicText element templates.
            var elementTemplate = (DynamicTextElementTemplate) updateArguments.ElementTemplate;

            VariableTemplate variableElement = updateArguments.VariableTemplate;

            // Computed once and reused for the text, the optional text color and the blinking
            // flag.
            LimitTemplate limit = CalculateLimit(updateArguments.Variable, variableElement);

            // A text source not listed below leaves "Value" untouched.
            switch (elementTemplate.TextSource)
            {
                case TextSources.DynamicText:
                    string text;
                    // With no matching limit, the template's fixed text and text color apply
                    // instead of the limit's.
                    if (limit == null)
                    {
                        text = elementTemplate.DynText;
                        if (elementTemplate.LimitColor)
                        {
                            this.UpdateTextColor(updateArguments, elementTemplate.TextColor);
                        }
                    }
                    else
                    {
                        text = limit.Text;
                        if (elementTemplate.LimitColor)
                        {
                            this.UpdateTextColor(updateArguments, limit.Color);
                        }
                    }

                    updateArguments.SetValue("Value", text);
                    break;
                case TextSources.VariableSetpointUnit:
                    updateArguments.SetValue("Value", variableElement.Unit);
                    break;
                case TextSources.VariableLabeltext:
                    updateArguments.SetValue("Value", variableElement.Recourceslabel);
                    break;
                case TextSources.VariableTagname:
                    updateArguments.SetValue("Value", variableElement.Tagname);
                    break;
                case TextSources.VariableLongname:
                    updateArguments.SetValue("Value", variableElement.Name);
                    break;
                case TextSources.VariableValue:

                    var value = updateArguments.Variable.Value;
                    // A value that parses as a number is reformatted with the shared culture, so
                    // Digits 2 turns 1234.5 into "1234.50". A non-numeric value is written
                    // unchanged, and null stays null. Parsing uses the current culture, while
                    // output uses the invariant one.
                    if (value != null)
                    {
                        double doubleValue;
                        if (double.TryParse(value.ToString(), out doubleValue))
                        {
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

                    updateArguments.SetValue("Value", value);
                    break;
            }

            // Set-value input is enabled only when the element is authenticated and writable, the
            // template allows set values, and the variable is marked InOut. A missing InOut counts
            // as false.
            var setValueEnabled = updateArguments.ElementState == ElementState.Authenticated &&
                      updateArguments.ElementFlags.HasFlag(ElementFlags.Writable)
                      && elementTemplate.IsSetValue &&
                      variableElement.InOut.GetValueOrDefault();
            updateArguments.SetValue("IsSetValueEnabled", setValueEnabled);

            // text translation
            if (elementTemplate.TranslateText)
            {
                updateArguments.RegisterTextProperty("Value");
            }

            // False whenever no limit matched.
            updateArguments.SetValue("TextBlinking",limit != null && limit.Blinking);
        }

        private void UpdateTextColor(IUpdateArguments updateArguments, ColorRefTemplate colorRef)
        {
            updateArguments.RegisterColorProperty("TextColor", colorRef);
        }
    }
}
