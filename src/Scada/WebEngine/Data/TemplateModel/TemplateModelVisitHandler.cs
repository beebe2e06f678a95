/*
 * Base class for visitors over the template graph, generic in the value T that each visit returns.
 * Every method is virtual and by default returns the parameter it received. A subclass can
 * therefore override only the template kinds it handles, while every other kind passes the current
 * value through. Each call receives a stack of templates, a property name, the visited template
 * (absent for simple values) and the incoming value.
 */
using System.Collections.Generic;

namespace Scada.WebEngine.Data.TemplateModel
{
    /// <summary>
    /// Builds a result while a template graph is walked: one method for each template type, and one
    /// for simple values. Each method returns what the properties of the visited template are walked
    /// against; the base methods return their parameter.
    /// </summary>
    public abstract class TemplateModelVisitHandler<T>
    {
        /// <summary>
        /// Simple values get neither a template argument nor the value itself, so an override sees
        /// only the stack and the property name. The stack is the caller's own mutable object, so
        /// an override that pushes or pops without restoring it changes the caller's stack.
        /// </summary>
        public virtual T VisitSimpleProperty(Stack<ITemplate> parentObjectStack, string propertyName, T parameter)
        {
            // Pass-through default: with T as int, a parameter of 2 comes back as 2, so a counter
            // or context value flows unchanged past every visit that is not overridden.
            return parameter;
        }

        /// <summary>
        /// Each concrete filter class has its own method, so overriding the standard filter visit
        /// does not catch AmlCel or Html filters.
        /// </summary>
        public virtual T VisitStandardScreenFilterTemplate(Stack<ITemplate> parentObjectStack, string propertyName, StandardScreenFilterTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitAmlCelScreenFilterTemplate(Stack<ITemplate> parentObjectStack, string propertyName, AmlCelScreenFilterTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitColumnFilterTemplate(Stack<ITemplate> parentObjectStack, string propertyName, ColumnFilterTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitHtmlScreenFilterTemplate(Stack<ITemplate> parentObjectStack, string propertyName, HtmlScreenFilterTemplate element, T parameter)
        {
            return parameter;
        }

        /// <summary>
        /// Called with a ColorRefTemplate, the type held by properties such as RowColor1 and
        /// RowColor2 on an AmlCel filter and TextColor on dynamic text and numerical value
        /// elements.
        /// </summary>
        public virtual T VisitColorRefTemplate(Stack<ITemplate> parentObjectStack, string propertyName, ColorRefTemplate element, T parameter)
        {
            return parameter;
        }

        /// <summary>
        /// Whatever an override returns here takes the place of the incoming value; the base
        /// returns that value as is.
        /// </summary>
        public virtual T VisitScreenTemplate(Stack<ITemplate> parentObjectStack, string propertyName, ScreenTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitFrameTemplate(Stack<ITemplate> parentObjectStack, string propertyName, FrameTemplate element, T parameter)
        {
            return parameter;
        }

        /// <summary>
        /// From here through HtmlControl there is one visit per ElementTypes member, 21 in all and
        /// in enum order. Adding an element type means adding its matching method here to keep the
        /// set complete.
        /// </summary>
        public virtual T VisitStaticTextElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, StaticTextElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitArcOfCircleElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, ArcOfCircleElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitBarGraphElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, BarGraphElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitButtonElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, ButtonElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitCircleElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, CircleElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitClockElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, ClockElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitCombinedElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, CombinedElementTemplate element, T parameter)
        {
            return parameter;
        }

        /// <summary>
        /// DynamicTextElementTemplate and NumericalValueElementTemplate are the only element
        /// classes with properties of their own beyond the base four.
        /// </summary>
        public virtual T VisitDynamicTextElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, DynamicTextElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitLineElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, LineElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitNumericalValueElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, NumericalValueElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitPipeElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, PipeElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitPolygonElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, PolygonElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitPolylineElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, PolylineElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitRectangleElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, RectangleElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitSegOfCircleElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, SegOfCircleElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitEmbeddedElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, EmbeddedElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitUniversalSliderElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, UniversalSliderElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitTextBoxElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, TextBoxElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitPasswordBoxElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, PasswordBoxElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitListControlElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, ListControlElementTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitHtmlControlElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName, HtmlControlElementTemplate element, T parameter)
        {
            return parameter;
        }

        /// <summary>
        /// The StateTemplate, VarBindingTemplate, DynEleFktTemplate and FontBaseTemplate visits
        /// close the set with the same default of returning the parameter unchanged.
        /// </summary>
        public virtual T VisitStateTemplate(Stack<ITemplate> parentObjectStack, string propertyName, StateTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitVarBindingTemplate(Stack<ITemplate> parentObjectStack, string propertyName, VarBindingTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitDynEleFktTemplate(Stack<ITemplate> parentObjectStack, string propertyName, DynEleFktTemplate element, T parameter)
        {
            return parameter;
        }

        public virtual T VisitFontBaseTemplate(Stack<ITemplate> parentObjectStack, string propertyName, FontBaseTemplate element, T parameter)
        {
            return parameter;
        }
    }
}
