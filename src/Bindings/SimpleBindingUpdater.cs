/*
 * Copies the variable's raw value unchanged into one instance property ("Value" in the
 * definitions) and reports itself as a primary binding.
 */
using Scada.Common;

namespace Scada.WebEngine.WebLogic.Bindings
{
    internal class SimpleBindingUpdater : BindingUpdater
    {
        private readonly string _valuePropertyName;

        public SimpleBindingUpdater(string valuePropertyName)
        {
            ArgumentValidation.ValidateString("valuePropertyName", valuePropertyName);

            _valuePropertyName = valuePropertyName;
        }

        protected override void InternalUpdate(IUpdateArguments updateArguments)
        {
            ArgumentValidation.Validate("updateArguments", updateArguments);
            // A null value is passed on as it is, and the change result from SetValue is not used.
            updateArguments.SetValue(_valuePropertyName, updateArguments.Variable.Value);
        }

        public override bool IsPrimaryBinding
        {
            get { return true; }
        }
    }
}
