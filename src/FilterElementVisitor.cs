/*
 * Builds filter instances from filter templates by overriding steps of a template-model visitor.
 * Each screen-filter template yields a new empty instance of the matching kind. A column-filter
 * template attaches a new column-filter instance to the surrounding AmlCel screen-filter instance,
 * then continues the base visit with it. Simple properties are copied from the template on top of
 * the parent stack into the current instance.
 */
namespace Scada.WebEngine.WebLogic {
    using System;
    using System.Collections.Generic;
    using Scada.WebEngine.Data;
    using Scada.WebEngine.Data.InstanceModel;
    using Scada.WebEngine.Data.TemplateModel;

    /// <summary>
    /// フィルタテンプレートからフィルタインスタンスを生成するクラス
    /// </summary>
    public class FilterElementVisitor : TemplateModelVisitHandler<IInstance> {
        /// <inheritDoc/>
        public override IInstance VisitSimpleProperty(Stack<ITemplate> parentObjectStack, String propertyName, IInstance elementInstance) {
            // Reads from the template at the top of the stack, with null as the fallback value.
            Object element = parentObjectStack.Peek().GetProperty<Object>(propertyName, null);

            // Only properties the instance declares are copied; any other template property is
            // skipped.
            if (elementInstance.HasProperty(propertyName)) {
                elementInstance.SetPropertyValue<Object>(propertyName, element);                
            }

            return base.VisitSimpleProperty(parentObjectStack, propertyName, elementInstance);
        }

        /// <inheritDoc/>
        public override IInstance VisitStandardScreenFilterTemplate(Stack<ITemplate> parentObjectStack, String propertyName, StandardScreenFilterTemplate element, IInstance parameter) {
            return new StandardScreenFilterInstance(null);
        }

        /// <inheritDoc/>
        public override IInstance VisitAmlCelScreenFilterTemplate(Stack<ITemplate> parentObjectStack, String propertyName, AmlCelScreenFilterTemplate element, IInstance parameter) {
            return new AmlCelScreenFilterInstance(null);
        }

        /// <inheritDoc/>
        public override IInstance VisitColumnFilterTemplate(Stack<ITemplate> parentObjectStack, String propertyName, ColumnFilterTemplate element, IInstance parameter) {
            // The parameter must be the AmlCel screen-filter instance built for the enclosing
            // template; validation rejects anything else.
            AmlCelScreenFilterInstance amlCelScreenFilterInstance = Scada.Common.ArgumentValidation.ValidateAndCastToObject<AmlCelScreenFilterInstance>("parameter", parameter);
            
            amlCelScreenFilterInstance.Columns = new ColumnFilterInstance(null);

            // Passes the new column instance rather than its parent, so nested properties are set
            // on it.
            return base.VisitColumnFilterTemplate(parentObjectStack, propertyName, element, amlCelScreenFilterInstance.Columns);
        }

        /// <inheritDoc/>
        public override IInstance VisitHtmlScreenFilterTemplate(Stack<ITemplate> parentObjectStack, String propertyName, HtmlScreenFilterTemplate element, IInstance parameter) {
            return new HtmlScreenFilterInstance(null);
        }
    }
}
