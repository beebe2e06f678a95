/*
 * Turns a tree of templates into instances by walking it depth first and handing each template to
 * the matching method of a TemplateModelVisitHandler, which builds and returns the instance. The
 * instance made for a template is passed as the parameter when its child templates are visited, so
 * each handler call receives the instance of its parent. A shared stack of the enclosing templates
 * travels with every call. Property values that are neither templates nor lists of them go to
 * VisitSimpleProperty together with the current instance.
 */
using System.Collections.Generic;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.Data
{
    /// <summary>
    /// Walks a template graph and lets a handler build the instances for it. The top of the stack
    /// is always the template that owns the property in hand.
    /// </summary>
    public class ObjectGraphVisitor<TTemplate, TInstance> where TTemplate : ITemplate
    {
        private readonly TemplateModelVisitHandler<TInstance> _handler;

        public ObjectGraphVisitor(TemplateModelVisitHandler<TInstance> handler)
        {
            // A null handler is rejected here with an ArgumentNullException naming handler,
            // instead of failing later during the walk.
            Scada.Common.ArgumentValidation.Validate(nameof(handler), handler);
            _handler = handler;
        }

        public TInstance Visit(TTemplate root)
        {
            var parentObjectStack = new Stack<ITemplate>();
            // The root is visited with no property name and default(TInstance) as its parent. If
            // the root is of no known kind, default(TInstance) comes back and the walk carries on
            // with it.
            var instance = VisitTemplate(parentObjectStack, null, root, default(TInstance));
            // Example: take a screen whose Elements list holds a text and a button. The screen's
            // instance S is made first. Each element is then visited with Elements as the property
            // name, the screen on the stack and S as the parameter, and its own properties are
            // walked with the instance it returned.
            Walk(parentObjectStack, root, instance);
            return instance;
        }

        private void Walk(Stack<ITemplate> parentObjectStack, ITemplate template, TInstance instance)
        {
            // The template is pushed before its properties are read and popped after them. So
            // during a child's VisitTemplate call the parent is still on top, and a simple
            // property sees its owner on top.
            parentObjectStack.Push(template);
            // This cast requires every template to also be a PropertyObject; otherwise an
            // InvalidCastException is thrown.
            foreach (var property in ((PropertyObject)template).Properties)
            {
                var value = template.GetProperty<object>(property.Key);
                // A null value matches neither test and goes to VisitSimpleProperty, as does a
                // list of any type other than List<object>.
                if (value is ITemplate child)
                {
                    // The child's instance is built before the child's properties are walked, so
                    // its own children receive that instance as their parent.
                    Walk(parentObjectStack, child, VisitTemplate(parentObjectStack, property.Key, child, instance));
                }
                else if (value is List<object> list)
                {
                    foreach (var item in list)
                    {
                        // List items that are not templates are skipped without any call to the
                        // handler.
                        if (item is ITemplate listChild)
                            Walk(parentObjectStack, listChild, VisitTemplate(parentObjectStack, property.Key, listChild, instance));
                    }
                }
                else
                {
                    _handler.VisitSimpleProperty(parentObjectStack, property.Key, instance);
                }
            }
            parentObjectStack.Pop();
        }

        private TInstance VisitTemplate(Stack<ITemplate> stack, string propertyName, ITemplate template, TInstance parameter)
        {
            // The first matching case wins, so a template type that derives from a listed one must
            // appear above it to reach its own method.
            switch (template)
            {
                case StandardScreenFilterTemplate t: return _handler.VisitStandardScreenFilterTemplate(stack, propertyName, t, parameter);
                case AmlCelScreenFilterTemplate t: return _handler.VisitAmlCelScreenFilterTemplate(stack, propertyName, t, parameter);
                case HtmlScreenFilterTemplate t: return _handler.VisitHtmlScreenFilterTemplate(stack, propertyName, t, parameter);
                case ColumnFilterTemplate t: return _handler.VisitColumnFilterTemplate(stack, propertyName, t, parameter);
                case ColorRefTemplate t: return _handler.VisitColorRefTemplate(stack, propertyName, t, parameter);
                case ScreenTemplate t: return _handler.VisitScreenTemplate(stack, propertyName, t, parameter);
                case FrameTemplate t: return _handler.VisitFrameTemplate(stack, propertyName, t, parameter);
                case StaticTextElementTemplate t: return _handler.VisitStaticTextElementTemplate(stack, propertyName, t, parameter);
                case ArcOfCircleElementTemplate t: return _handler.VisitArcOfCircleElementTemplate(stack, propertyName, t, parameter);
                case BarGraphElementTemplate t: return _handler.VisitBarGraphElementTemplate(stack, propertyName, t, parameter);
                case ButtonElementTemplate t: return _handler.VisitButtonElementTemplate(stack, propertyName, t, parameter);
                case CircleElementTemplate t: return _handler.VisitCircleElementTemplate(stack, propertyName, t, parameter);
                case ClockElementTemplate t: return _handler.VisitClockElementTemplate(stack, propertyName, t, parameter);
                case CombinedElementTemplate t: return _handler.VisitCombinedElementTemplate(stack, propertyName, t, parameter);
                case DynamicTextElementTemplate t: return _handler.VisitDynamicTextElementTemplate(stack, propertyName, t, parameter);
                case LineElementTemplate t: return _handler.VisitLineElementTemplate(stack, propertyName, t, parameter);
                case NumericalValueElementTemplate t: return _handler.VisitNumericalValueElementTemplate(stack, propertyName, t, parameter);
                case PipeElementTemplate t: return _handler.VisitPipeElementTemplate(stack, propertyName, t, parameter);
                case PolygonElementTemplate t: return _handler.VisitPolygonElementTemplate(stack, propertyName, t, parameter);
                case PolylineElementTemplate t: return _handler.VisitPolylineElementTemplate(stack, propertyName, t, parameter);
                case RectangleElementTemplate t: return _handler.VisitRectangleElementTemplate(stack, propertyName, t, parameter);
                case SegOfCircleElementTemplate t: return _handler.VisitSegOfCircleElementTemplate(stack, propertyName, t, parameter);
                case EmbeddedElementTemplate t: return _handler.VisitEmbeddedElementTemplate(stack, propertyName, t, parameter);
                case UniversalSliderElementTemplate t: return _handler.VisitUniversalSliderElementTemplate(stack, propertyName, t, parameter);
                case TextBoxElementTemplate t: return _handler.VisitTextBoxElementTemplate(stack, propertyName, t, parameter);
                case PasswordBoxElementTemplate t: return _handler.VisitPasswordBoxElementTemplate(stack, propertyName, t, parameter);
                case ListControlElementTemplate t: return _handler.VisitListControlElementTemplate(stack, propertyName, t, parameter);
                case HtmlControlElementTemplate t: return _handler.VisitHtmlControlElementTemplate(stack, propertyName, t, parameter);
                case StateTemplate t: return _handler.VisitStateTemplate(stack, propertyName, t, parameter);
                case VarBindingTemplate t: return _handler.VisitVarBindingTemplate(stack, propertyName, t, parameter);
                case DynEleFktTemplate t: return _handler.VisitDynEleFktTemplate(stack, propertyName, t, parameter);
                case FontBaseTemplate t: return _handler.VisitFontBaseTemplate(stack, propertyName, t, parameter);
                // Templates of any other kind create nothing. The parent's instance is returned,
                // so their children are visited with that parent's instance.
                default: return parameter;
            }
        }
    }
}
