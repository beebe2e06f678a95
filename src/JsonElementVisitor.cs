/*
 * Builds a tree of runtime instance objects from a tree of page templates, with one override per
 * template kind. Element visits create the matching instance, attach it to the parent instance
 * (usually its "Elements" list) and pass the new instance, not the parent, on to the base-class
 * method. Simple property visits copy template values onto the current instance and register them
 * with the language file registry. Colour references, fonts, variable bindings, functions and list
 * controls are registered with the injected registries and controller. Throughout, the top of the
 * parent stack is the template that owns whatever is being visited.
 */
namespace Scada.WebEngine.WebLogic
{
    using System;
    using System.Collections.Generic;
    using Registries;
    using Scada.Common;
    using Scada.WebEngine.Data;
    using Scada.WebEngine.Data.InstanceModel;
    using Scada.WebEngine.Data.TemplateModel;
    using Controllers;
    using Bindings;

    /// <summary>
    /// Methods used to visit components of a JSON-element.
    /// </summary>
    /// <remarks>
    /// This class is used to collect project variable, function and other information from a page collection.
    /// </remarks>
    internal class JsonElementVisitor : TemplateModelVisitHandler<IInstance>
    {
        /// <summary>
        /// Used only to note a bound property for which neither binding table has an entry.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly IColorPaletteRegistry _colorPaletteRegistry;
        private readonly IFunctionRegistry _functionRegistry;
        private readonly IEventMessageRegistry _eventMessageRegistry;
        /// <summary>
        /// Shares its interface with the event registry below; both receive every list control
        /// instance, so swapping the two constructor arguments would swap their roles without any
        /// error.
        /// </summary>
        private readonly IEventMessageRegistry _alarmMessageRegistry;
        /// <summary>
        /// Only asked whether a bound variable name is known; an unknown name hides the element
        /// instead of registering it.
        /// </summary>
        private readonly IVariableController _variableController;
        private readonly IFontRegistry _fontRegistry;
        private readonly ILanguageFileRegistry _languageFileRegistry;

        /// <summary>
        /// Read only by the HTML control visit, through an "as" cast, so a null or non-HTML filter
        /// simply leaves the URL unset.
        /// </summary>
        private readonly ScreenFilterInstance _screenFilter;
        private readonly IPropertyObjectChangedHandler _propertyObjectChangedHandler;
        /// <summary>
        /// Optional; when null, variable and function names are taken exactly as written in the
        /// templates.
        /// </summary>
        private readonly SubstitutionParameter _substiVarParameter;

        private readonly IVariableRegistry _variableRegistry;

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonElementVisitor"/> class.
        /// </summary>
        /// <param name="variableRegistry">The variable registry.</param>
        /// <param name="fontRegistry">The font registry.</param>
        /// <param name="languageFileRegistry">The language file registry.</param>
        /// <param name="colorPaletteRegistry">The color palette registry.</param>
        /// <param name="functionRegistry">The function registry.</param>
        ///  <param name="alarmMessageRegistry">The alarm message registry.</param>
        /// <param name="eventMessageRegistry">The event message registry.</param>
        /// <param name="variableController">The variable controller.</param>
        /// <param name="screenFilter">The screen filter instance.</param>
        internal JsonElementVisitor(
            IVariableRegistry variableRegistry, IFontRegistry fontRegistry,
            ILanguageFileRegistry languageFileRegistry, IColorPaletteRegistry colorPaletteRegistry,
            IFunctionRegistry functionRegistry,
            IEventMessageRegistry alarmMessageRegistry,
            IEventMessageRegistry eventMessageRegistry,
            IVariableController variableController,
            ScreenFilterInstance screenFilter, IPropertyObjectChangedHandler propertyObjectChangedHandler,
            SubstitutionParameter substiVarParameter = null)
        {
            // Only these six dependencies are checked; the alarm and event registries, the
            // variable controller, the screen filter and the substitution parameter are stored as
            // given.
            ArgumentValidation.Validate("variableRegistry", variableRegistry);
            ArgumentValidation.Validate("fontRegistry", fontRegistry);
            ArgumentValidation.Validate("languageFileRegistry", languageFileRegistry);
            ArgumentValidation.Validate("functionRegistry", functionRegistry);
            ArgumentValidation.Validate("colorPaletteRegistry", colorPaletteRegistry);
            ArgumentValidation.Validate("propertyObjectChangedHandler", propertyObjectChangedHandler);

            _variableRegistry = variableRegistry;
            _fontRegistry = fontRegistry;
            _languageFileRegistry = languageFileRegistry;
            _colorPaletteRegistry = colorPaletteRegistry;
            _functionRegistry = functionRegistry;
            // The alarm and event registries have the same type, so only the parameter order tells
            // them apart.
            _alarmMessageRegistry = alarmMessageRegistry;
            _eventMessageRegistry = eventMessageRegistry;
            _variableController = variableController;
            _screenFilter = screenFilter;
            _propertyObjectChangedHandler = propertyObjectChangedHandler;
            _substiVarParameter = substiVarParameter;
        }

        /// <summary>
        /// Visits the instance of <see cref="ISimpleValueProperty"/>.
        /// </summary>
        public override IInstance VisitSimpleProperty(Stack<ITemplate> parentObjectStack, string propertyName,
            IInstance elementInstance)
        {
            // The top of the stack is the template that declares this property; its value is read
            // from there and written onto the instance.
            var element = parentObjectStack.Peek();

            // Font instances are passed straight to the base method, so no property is copied onto
            // them and nothing is registered with the language registry here.
            if (elementInstance is FontInstance)
            {
                return base.VisitSimpleProperty(parentObjectStack, propertyName, elementInstance);
            }

            // nothing to do here because colorRef simple value is already replaced by ColorRefInstance
            if (element is ColorRefTemplate)
            {
                return base.VisitSimpleProperty(parentObjectStack, propertyName, elementInstance);
            }

            // The value is read as object, so any property type is passed to SetPropertyValue
            // without conversion.
            var propertyValue = element.GetProperty<object>(propertyName);

            // Four template names map to different instance property names. For example, a
            // template StartX of 120 sets the instance's X to 120. These mapped values are not
            // registered with the language file registry.
            switch (propertyName)
            {
                case "IsSystemVisible": // overwrite the default visibility
                    elementInstance.SetPropertyValue("IsVisible", propertyValue);
                    break;
                case "IsSystemEnabled": // overwrite the default enabled
                    elementInstance.SetPropertyValue("IsEnabled", propertyValue);
                    break;
                case "StartX":
                    elementInstance.SetPropertyValue("X", propertyValue);
                    break;
                case "StartY":
                    elementInstance.SetPropertyValue("Y", propertyValue);
                    break;
                default:
                    // Template properties that the instance does not declare are dropped silently
                    // rather than raising an error.
                    if (elementInstance.HasProperty(propertyName))
                    {
                        elementInstance.SetPropertyValue(propertyName, propertyValue);

                        // Every copied property is registered, not only text ones; the registry
                        // receives the instance and the property name.
                        _languageFileRegistry.Register(elementInstance, propertyName);
                    }
                    break;
            }

            // The base method is called in every branch, with the same instance that was passed
            // in.
            return base.VisitSimpleProperty(parentObjectStack, propertyName, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="ColorRefTemplate"/> class
        /// </summary>
        public override IInstance VisitColorRefTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            ColorRefTemplate colorRef, IInstance jsonElement)
        {
            // The instance and the property name are stored together with the reference, so the
            // palette registry knows which property on which instance the colour belongs to.
            _colorPaletteRegistry.Register(jsonElement, propertyName, colorRef);
            return base.VisitColorRefTemplate(parentObjectStack, propertyName, colorRef, jsonElement);
        }

        /// <summary>
        /// Visits the instance of <see cref="ScreenTemplate"/> class
        /// </summary>
        public override IInstance VisitScreenTemplate(Stack<ITemplate> parentObjectStack, string propertyName, ScreenTemplate element,
            IInstance parameter)
        {
            // The screen is not attached to the parameter and the base method is not called; the
            // new screen is the visit's result.
            var screen = new ScreenInstance(_propertyObjectChangedHandler);
            return screen;
        }

        /// <summary>
        /// Visits the instance of <see cref="StaticTextElementTemplate"/> class
        /// </summary>
        public override IInstance VisitStaticTextElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            StaticTextElementTemplate element, IInstance parameter)
        {
            // The same three steps follow for each element kind: create its instance, append it to
            // the parent's "Elements" list, then call the base method with the new instance as the
            // current parameter.
            var elementInstance = new StaticTextElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitStaticTextElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="ArcOfCircleElementTemplate"/> class
        /// </summary>
        public override IInstance VisitArcOfCircleElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            ArcOfCircleElementTemplate element, IInstance parameter)
        {
            var elementInstance = new ArcOfCircleElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitArcOfCircleElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="BarGraphElementTemplate"/> class
        /// </summary>
        public override IInstance VisitBarGraphElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            BarGraphElementTemplate element, IInstance parameter)
        {
            var elementInstance = new BarGraphElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitBarGraphElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="ButtonElementTemplate"/> class
        /// </summary>
        public override IInstance VisitButtonElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            ButtonElementTemplate element, IInstance parameter)
        {
            var elementInstance = new ButtonElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitButtonElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="CircleElementTemplate"/> class
        /// </summary>
        public override IInstance VisitCircleElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            CircleElementTemplate element, IInstance parameter)
        {
            var elementInstance = new CircleElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitCircleElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="ClockElementTemplate"/> class
        /// </summary>
        public override IInstance VisitClockElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            ClockElementTemplate element, IInstance parameter)
        {
            var elementInstance = new ClockElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitClockElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="CombinedElementTemplate"/> class
        /// </summary>
        public override IInstance VisitCombinedElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            CombinedElementTemplate element, IInstance parameter)
        {
            // A combined element is attached like any single element, in the parent's "Elements"
            // list.
            var elementInstance = new CombinedElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitCombinedElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="DynamicTextElementTemplate"/> class
        /// </summary>
        public override IInstance VisitDynamicTextElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            DynamicTextElementTemplate element, IInstance parameter)
        {
            var elementInstance = new DynamicTextElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitDynamicTextElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="LineElementTemplate"/> class
        /// </summary>
        public override IInstance VisitLineElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            LineElementTemplate element, IInstance parameter)
        {
            var elementInstance = new LineElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitLineElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="NumericalValueElementTemplate"/> class
        /// </summary>
        public override IInstance VisitNumericalValueElementTemplate(Stack<ITemplate> parentObjectStack,
            string propertyName, NumericalValueElementTemplate element, IInstance parameter)
        {
            var elementInstance = new NumericalValueElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitNumericalValueElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="PipeElementTemplate"/> class
        /// </summary>
        public override IInstance VisitPipeElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            PipeElementTemplate element, IInstance parameter)
        {
            var elementInstance = new PipeElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitPipeElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="PolygonElementTemplate"/> class
        /// </summary>
        public override IInstance VisitPolygonElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            PolygonElementTemplate element, IInstance parameter)
        {
            var elementInstance = new PolygonElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitPolygonElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="PolylineElementTemplate"/> class
        /// </summary>
        public override IInstance VisitPolylineElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            PolylineElementTemplate element, IInstance parameter)
        {
            var elementInstance = new PolylineElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitPolylineElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="RectangleElementTemplate"/> class
        /// </summary>
        public override IInstance VisitRectangleElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            RectangleElementTemplate element, IInstance parameter)
        {
            var elementInstance = new RectangleElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitRectangleElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="SegOfCircleElementTemplate"/> class
        /// </summary>
        public override IInstance VisitSegOfCircleElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            SegOfCircleElementTemplate element, IInstance parameter)
        {
            var elementInstance = new SegOfCircleElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitSegOfCircleElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="EmbeddedElementTemplate"/> class
        /// </summary>
        public override IInstance VisitEmbeddedElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            EmbeddedElementTemplate element, IInstance parameter)
        {
            // Unlike the other elements, an embedded element goes into the named property of the
            // parent instead of "Elements". With a null or empty property name, it is created but
            // attached nowhere.
            var elementInstance = new EmbeddedElementInstance(_propertyObjectChangedHandler);
            if (!string.IsNullOrEmpty(propertyName))
            {
                if (parameter.HasProperty(propertyName))
                {
                    // A single-value property receives the instance by assignment; any other
                    // property kind has it appended as a list entry.
                    if (parameter.Properties[propertyName] is ISimpleValueProperty)
                    {
                        parameter.SetPropertyValue(propertyName, elementInstance);
                    }
                    else
                    {
                        parameter.AddPropertyListValue(propertyName, elementInstance);
                    }
                }
                else
                {
                    // An unknown property name stops the visit with an exception instead of
                    // dropping the embedded element.
                    throw new InvalidOperationException(string.Format("Property '{0}' does not exist", propertyName));
                }
            }
            return base.VisitEmbeddedElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="UniversalSliderElementTemplate"/> class
        /// </summary>
        public override IInstance VisitUniversalSliderElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            UniversalSliderElementTemplate element, IInstance parameter)
        {
            var elementInstance = new UniversalSliderElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitUniversalSliderElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="TextBoxElementTemplate"/> class
        /// </summary>
        public override IInstance VisitTextBoxElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            TextBoxElementTemplate element, IInstance parameter)
        {
            var elementInstance = new TextBoxElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitTextBoxElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="PasswordBoxElementTemplate"/> class
        /// </summary>
        public override IInstance VisitPasswordBoxElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            PasswordBoxElementTemplate element, IInstance parameter)
        {
            // A password box is attached like a text box; nothing is registered for it here.
            var elementInstance = new PasswordBoxElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            return base.VisitPasswordBoxElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="ListControlElementTemplate"/> class
        /// </summary>
        public override IInstance VisitListControlElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            ListControlElementTemplate element, IInstance parameter)
        {
            var elementInstance = new ListControlElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            // The same instance and template go to both registries; here the list control is
            // neither filtered nor configured further.
            _alarmMessageRegistry.Register(elementInstance, element);
            _eventMessageRegistry.Register(elementInstance, element);

            return base.VisitListControlElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="HtmlControlElementTemplate"/> class
        /// </summary>
        public override IInstance VisitHtmlControlElementTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            HtmlControlElementTemplate element, IInstance parameter)
        {
            var elementInstance = new HtmlControlElementInstance(_propertyObjectChangedHandler);
            parameter.AddPropertyListValue("Elements", elementInstance);

            // add the url information from the screen filter instance
            var htmlScreenFilter = _screenFilter as HtmlScreenFilterInstance;
            if (htmlScreenFilter != null)
            {
                elementInstance.URLBrowse = htmlScreenFilter.URLBrowse;
            }

            return base.VisitHtmlControlElementTemplate(parentObjectStack, propertyName, element, elementInstance);
        }

        /// <summary>
        /// Visits the instance of <see cref="StateTemplate"/> class
        /// </summary>
        public override IInstance VisitStateTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            StateTemplate element, IInstance parameter)
        {
            // The cast throws if the parameter is not an Instance, so states must be visited under
            // an element instance.
            var elementParameter = (Instance)parameter;
            var stateInstance = new StateInstance(_propertyObjectChangedHandler);

            // States are collected in the owner's "States" list, separate from its "Elements".
            elementParameter.AddPropertyListValue("States", stateInstance);

            // The new state is returned directly, without calling the base method.
            return stateInstance;
        }

        /// <summary>
        /// Visits the instance of <see cref="VarBindingTemplate"/> class
        /// </summary>
        public override IInstance VisitVarBindingTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            VarBindingTemplate bindingElement, IInstance parameter)
        {
            // A binding with no variable name is skipped, and nothing is registered for it.
            if (String.IsNullOrEmpty(bindingElement.ProjectVar))
            {
                return base.VisitVarBindingTemplate(parentObjectStack, propertyName, bindingElement, parameter);
            }

            // The top of the stack is the element template that owns the binding; it supplies the
            // enabled flag, the element type and the registration template.
            var currentTemplateElement = parentObjectStack.Peek() as ElementTemplate;
            var elementInstance = parameter as IElementInstance;
            
            // Bindings on a disabled element are not registered, and its instance visibility is
            // left unchanged.
            if (!currentTemplateElement.IsSystemEnabled)
            {
                return base.VisitVarBindingTemplate(parentObjectStack, propertyName, bindingElement, parameter);
            }
            var screenProjectVarName = bindingElement.ProjectVar;
            // When a substitution parameter is present, Execute receives the whole binding
            // template, and its result replaces ProjectVar as the name that is looked up and
            // registered.
            if (_substiVarParameter != null)
            {
                screenProjectVarName = _substiVarParameter.Execute(bindingElement);
            }

            // The lookup key pairs the element type with the property name, so the same property
            // name can use a different updater on different element types.
            var elementAndPropertyName = new Tuple<ElementTypes, string>(currentTemplateElement.ElementTypeId, propertyName);

            IBindingUpdater eleBindingUpdater = null;
            // The element-specific table is tried first and the value table second: for element
            // type T and property P, the key (T, P) wins over P alone.
            if (BindingDefinitions.ElementBindingMapping.ContainsKey(elementAndPropertyName))
            {
                eleBindingUpdater = BindingDefinitions.ElementBindingMapping[elementAndPropertyName];
            }
            else if (BindingDefinitions.ValueBindingMapping.ContainsKey(propertyName))
            {
                eleBindingUpdater = BindingDefinitions.ValueBindingMapping[propertyName];
            }
            else
            {
                // Having no updater means nothing to register, so the binding is logged and
                // skipped instead of failing the page.
                Logger.Info("Binding information for property '{0}' is not configured!", propertyName);
                return base.VisitVarBindingTemplate(parentObjectStack, propertyName, bindingElement, parameter);
            }

            // A variable name that the controller does not know hides the element (IsVisible
            // false) rather than registering an updater for it.
            if (!_variableController.TryGetVariableTemplate(screenProjectVarName, out _))
            {
                elementInstance.IsVisible = false;
            }
            else
            {
                // The registry stores the name, the chosen updater, the template and the instance
                // together, so a change to that variable can reach this instance.
                _variableRegistry.Register(screenProjectVarName, eleBindingUpdater, currentTemplateElement, elementInstance);
            }

            return base.VisitVarBindingTemplate(parentObjectStack, propertyName, bindingElement, parameter);
        }

        /// <summary>
        /// Visits the instance of <see cref="DynEleFktTemplate"/> class
        /// </summary>
        public override IInstance VisitDynEleFktTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            DynEleFktTemplate dynEleFktElement, IInstance parameter)
        {
            // no automatic binding if function is empty
            if (String.IsNullOrEmpty(dynEleFktElement.ProjectFunction))
            {
                return base.VisitDynEleFktTemplate(parentObjectStack, propertyName, dynEleFktElement, parameter);
            }

            // The function is registered against this instance and its properties are set on it,
            // so the parameter is expected to be an element instance.
            var elementInstance = parameter as IElementInstance;

            // fetch project function from template
            var functionName = dynEleFktElement.ProjectFunction;

            // As with variable bindings, the substitution parameter gets the whole function
            // template and its result replaces ProjectFunction.
            if (_substiVarParameter != null)
            {
                functionName = _substiVarParameter.Execute(dynEleFktElement);
            }

            // A function name that the registry does not know is ignored: nothing is registered
            // and no property is set.
            if (_functionRegistry.IsFunctionExisting(functionName))
            {
                // Registration uses the element template on top of the stack, together with this
                // instance.
                _functionRegistry.Register(functionName, (IElementTemplate) parentObjectStack.Peek(), elementInstance);

                // The resolved name is stored, so after substitution the instance holds the
                // substituted name, not the template's.
                elementInstance.SetPropertyValue("ExecFunctionName", functionName);

                // The precondition is looked up by the registry's FrameId, the element id and the
                // function name. When one exists, its WindowContextCount is copied to
                // OpenUrlInNewContext; otherwise that property keeps its current value.
                ExecutionPrecondition precondition = _functionRegistry.GetFunctionPrecondition(
                    _functionRegistry.FrameId, elementInstance.ElementId, functionName);
                if(precondition != null)
                    elementInstance.SetPropertyValue("OpenUrlInNewContext", precondition.WindowContextCount);
            }

            return base.VisitDynEleFktTemplate(parentObjectStack, propertyName, dynEleFktElement, parameter);
        }

        /// <summary>
        /// Visits the instance of <see cref="FontBaseTemplate"/> class
        /// </summary>
        public override IInstance VisitFontBaseTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            FontBaseTemplate element, IInstance parameter)
        {
            // The cast throws if the parameter is not an Instance.
            var instance = (Instance)parameter;
            // The registry receives the font template, the owning instance and the property name.
            _fontRegistry.Register(element, instance, propertyName);

            // The owner's "Font" property is returned, not the owner, and the base method is not
            // called.
            return instance.GetProperty<IFontInstance>("Font");
        }

        /// <summary>
        /// Visits the instance of <see cref="FrameTemplate"/> class
        /// </summary>
        public override IInstance VisitFrameTemplate(Stack<ITemplate> parentObjectStack, string propertyName,
            FrameTemplate element, IInstance parameter)
        {
            // Like the screen visit, a new frame is created without attaching it to the parameter
            // and returned as the result.
            var frame = new FrameInstance(_propertyObjectChangedHandler);

            return frame;
        }
    }
}
