/*
 * Keeps one display frame of a session in step with the screen shown in it. ViewItem builds
 * instance trees for the frame and the screen by visiting their templates with a
 * JsonElementVisitor fed by registries made per screen. It adds those registries to the session
 * controllers and removes them on unload, and SetScreen unloads first, so one frame holds at most
 * one set. The ControllerBaseEventSink base forwards loaded, unloading and property-changed
 * notifications, with the session, to an optional outer sink. ControllerChangedEventPrevention
 * mutes property-changed ones for a using block, and GetSetPointDescription uses the current
 * variable registry to describe how a bound element may write its variable.
 */
using System;
using NLog;
using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Registries;

namespace Scada.WebEngine.WebLogic.Controllers
{
	/// <summary>
	/// A null outer sink turns every notification into a no-op, and each forwarded call carries the
	/// session given at construction.
	/// </summary>
	internal abstract class ControllerBaseEventSink : IControllerBaseEventSink, IPropertyObjectChangedHandler
	{
		private readonly ISession _session;
		private readonly IControllerEventSink _controllerEventSink;

		protected ControllerBaseEventSink(ISession session, IControllerEventSink controllerEventSink)
		{
			_session = session;
			_controllerEventSink = controllerEventSink;
			// Property-changed forwarding starts enabled, and the prevention scope below toggles
			// it.
			IsChangedEventEnabled = true;
		}

		public void OnElementPropertyChanged(PropertyObject propertyObject, string propertyName)
		{
			// Only property changes can be muted; loaded and unloading notifications pass through
			// whatever the flag says.
			if (IsChangedEventEnabled && _controllerEventSink != null)
				_controllerEventSink.OnElementPropertyChanged(_session, propertyObject, propertyName);
		}

		public bool IsChangedEventEnabled { get; set; }

		public void OnElementLoaded(PropertyObject propertyObject)
		{
			if (_controllerEventSink != null) _controllerEventSink.OnElementLoaded(_session, propertyObject);
		}

		public void OnElementUnloading(PropertyObject propertyObject)
		{
			if (_controllerEventSink != null) _controllerEventSink.OnElementUnloading(_session, propertyObject);
		}
	}

	/// <summary>
	/// A scoped mute: construction saves the sink's flag and clears it, and disposal restores the
	/// saved value. Because it restores rather than sets true, nested scopes work. An inner scope
	/// opened while muted saves false, so events stay muted until the outer scope ends.
	/// </summary>
	internal class ControllerChangedEventPrevention : IDisposable
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly bool _areEventsEnabled;
		private IControllerBaseEventSink _controllerBaseEventSink;
		/// <summary>
		/// Filled with the calling member's name through CallerMemberName unless passed, and used
		/// only to tag the debug log lines.
		/// </summary>
		private readonly string _callingMember;
		private bool _isDisposed;

		/// <summary>
		/// Creates a new instance of this class and disables change events while it lives.
		/// </summary>
		/// <param name="controllerBaseEventSink">Controller base event sink</param>
		/// <param name="callingMember"></param>
		internal ControllerChangedEventPrevention(IControllerBaseEventSink controllerBaseEventSink, [System.Runtime.CompilerServices.CallerMemberName] string callingMember = "undefined")
		{
			_controllerBaseEventSink = controllerBaseEventSink;
			_callingMember = callingMember;
			_areEventsEnabled = _controllerBaseEventSink.IsChangedEventEnabled;
			_controllerBaseEventSink.IsChangedEventEnabled = false;
			Logger.Debug("({0}): Prevention started", _callingMember);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
			// The guard makes repeated Dispose calls harmless; the sink reference is dropped after
			// the first call.
			if (!_isDisposed)
			{
				if (disposing)
				{
					// The flag is restored only on the disposing path.
					_controllerBaseEventSink.IsChangedEventEnabled = _areEventsEnabled;
				}
				Logger.Debug("({0}): Prevention stopped", _callingMember);
				_controllerBaseEventSink = null;
				_isDisposed = true;
			}
		}
	}

	/// <summary>
	/// Per-frame state: the current screen template, its two instance trees and the registries
	/// built for that screen. All are null before the first successful SetScreen and again after
	/// UnloadFrame.
	/// </summary>
	internal class ViewItem : ControllerBaseEventSink, IViewItem
	{
		private readonly FrameMetadata _frameMetadata;
		private readonly ITemplateModelContext _workspaceContext;
		private readonly Project _project;
		private ScreenTemplate _screenTemplate;
		private readonly IWebSessionContext _webSessionContext;

		/// <summary>
		/// These registries are created in SetScreen for one screen and registered with the
		/// matching session controllers. UnloadFrame unregisters and nulls each one.
		/// </summary>
		private ColorPaletteRegistry _currentColorPaletteRegistry;
		private FontRegistry _currentFontRegistry;
		private LanguageFileRegistry _currentLanguageFileRegistry;
		private IFunctionRegistry _currentFunctionRegistry;
		private IVariableRegistry _currentVariableRegistry;
		private IEventMessageRegistry _currentAlarmRegistry;
		private IEventMessageRegistry _currentEventRegistry;

		/// <summary>
		/// Current instance of the JSON class for a frame holds all information (incl. picture info).
		/// </summary>
		private FrameInstance _jsonFrameInstance;

		/// <summary>
		/// Current instance of the JSON class for a picture.
		/// </summary>
		private ScreenInstance _jsonPictureInstance;

		/// <param name="workspaceContext">Workspace context</param>
		/// <param name="project">Current web project</param>
		/// <param name="webSessionContext"></param>
		/// <param name="controllerEventSink"></param>
		/// <param name="frameMetadata">The frame metadata containing the current file name (path) of the frame.</param>
		internal ViewItem(ITemplateModelContext workspaceContext, Project project, IWebSessionContext webSessionContext, IControllerEventSink controllerEventSink, FrameMetadata frameMetadata)
			: base(webSessionContext, controllerEventSink)
		{
			ArgumentValidation.Validate(nameof(workspaceContext), webSessionContext);
			ArgumentValidation.Validate(nameof(project), project);
			ArgumentValidation.Validate(nameof(webSessionContext), webSessionContext);
			ArgumentValidation.Validate(nameof(frameMetadata), frameMetadata);

			_frameMetadata = frameMetadata;
			_workspaceContext = workspaceContext;
			_project = project;
			_webSessionContext = webSessionContext;
		}

		/// <summary>
		/// Metadata of the frame corresponding to the frame item.
		/// </summary>
		public FrameMetadata FrameMetadata
		{
			get
			{
				return _frameMetadata;
			}
		}

		/// <summary>
		/// Gets the current screen template.
		/// </summary>
		public ScreenTemplate ScreenTemplate
		{
			get
			{
				return _screenTemplate;
			}
		}

		/// <summary>
		/// Gets the current instance of the JSON class for a frame (incl. picture info).
		/// </summary>
		public FrameInstance Frame
		{
			get
			{
				return _jsonFrameInstance;
			}
		}

		/// <summary>
		/// Gets the current instance of the screen info.
		/// </summary>
		public ScreenInstance Instance
		{
			get
			{
				return _jsonPictureInstance;
			}
		}

		/// <summary>
		/// Set current picture for frame.
		/// </summary>
		/// <param name="screenTemplate">Current picture.</param>
		/// <param name="screenFilter">Filter of the screen.</param>
		/// <param name="substiVarParameter">Substitution parameter of the screen.</param> 
		public void SetScreen(ScreenTemplate screenTemplate, ScreenFilterTemplate screenFilter = null, SubstitutionParameter substiVarParameter = null)
		{
			ArgumentValidation.Validate(nameof(screenTemplate), screenTemplate);
			// Unloading first sends unloading notifications for the old instances and removes the
			// old registries before new ones are added.
			UnloadFrame();

			// Prevent controller base changed events during variable initialization.
			using (new ControllerChangedEventPrevention(this, "SetScreen"))
			{
				_currentColorPaletteRegistry = new ColorPaletteRegistry(_webSessionContext.ColorPaletteController);
				_currentFunctionRegistry = new FunctionRegistry(_webSessionContext.FunctionExecutionController, _frameMetadata.FrameId);
				_currentLanguageFileRegistry = new LanguageFileRegistry(_webSessionContext.LanguageFileController);
				// The variable registry takes the color palette and language registries, so those
				// two must be built before it.
				_currentVariableRegistry = new VariableRegistry(_currentColorPaletteRegistry, _currentLanguageFileRegistry, _frameMetadata.FrameId);
				_currentFontRegistry = new FontRegistry(_webSessionContext.FontListController);
				// A null filter stays null; otherwise it is converted to its instance form. The
				// alarm and event registries and the visitor get this form, and the two registries
				// also get the template filter.
				var visibleScreenFilter = this.ConvertScreenFilter(screenFilter);
				_currentAlarmRegistry = new AlarmEventRegistry(_webSessionContext.EventMessageController, _currentLanguageFileRegistry, this, screenTemplate, visibleScreenFilter, screenFilter, _currentColorPaletteRegistry);
				_currentEventRegistry = new ChronologicEventRegistry(_webSessionContext.EventMessageController, _currentLanguageFileRegistry, this, screenTemplate, visibleScreenFilter, screenFilter, _currentColorPaletteRegistry);

				// One visitor converts both the frame and the screen template, so elements of both
				// resolve against the same registries.
				var elementVisitor = new ObjectGraphVisitor<ITemplate, IInstance>(
					new JsonElementVisitor(
						   _currentVariableRegistry,
						   _currentFontRegistry,
						   _currentLanguageFileRegistry,
						   _currentColorPaletteRegistry,
						   _currentFunctionRegistry,
						   _currentAlarmRegistry,
						   _currentEventRegistry,
						   _webSessionContext.VariableController,
						   visibleScreenFilter,
						   this,
				  substiVarParameter));

				var frame = _workspaceContext.GetFrameById(_project, _frameMetadata);
				_jsonFrameInstance = (FrameInstance)elementVisitor.Visit(frame);
				_jsonPictureInstance = (ScreenInstance)elementVisitor.Visit(screenTemplate);

				// Picture visible area set to frame visible area.
				_jsonPictureInstance.Width = _jsonFrameInstance.PosRight - _jsonFrameInstance.PosLeft;
				// For example, a frame from PosTop 100 to PosBottom 700 gives the screen a height
				// of 600. Width comes from the left and right edges the same way.
				_jsonPictureInstance.Height = _jsonFrameInstance.PosBottom - _jsonFrameInstance.PosTop;

				// If visiting throws, nothing below runs: the new registries are not added to the
				// controllers and ScreenTemplate stays null.
				_screenTemplate = screenTemplate;
				_webSessionContext.FunctionExecutionController.AddRegistry(_currentFunctionRegistry);
				_webSessionContext.VariableController.AddRegistry(_currentVariableRegistry);
				_webSessionContext.FontListController.AddRegistry(_currentFontRegistry);
				_webSessionContext.LanguageFileController.AddRegistry(_currentLanguageFileRegistry);
				_webSessionContext.ColorPaletteController.AddRegistry(_currentColorPaletteRegistry);
				_webSessionContext.EventMessageController.AddRegistry(_currentAlarmRegistry);
				_webSessionContext.EventMessageController.AddRegistry(_currentEventRegistry);
				// Loaded notifications go out after all registries are added. They still reach the
				// outer sink inside the muted scope, since only property changes are muted.
				OnElementLoaded(_jsonFrameInstance);
				OnElementLoaded(_jsonPictureInstance);
			}
		}

		/// <summary>
		/// Execute all unloading registries and set current picture to <c>null</c>.
		/// </summary>
		public void UnloadFrame()
		{
			// Prevent controller base changed events during variable deinitialization.
			using (new ControllerChangedEventPrevention(this, "UnloadFrame"))
			{
				// The screen is unloaded before the frame, the reverse of SetScreen. Every
				// reference is null-checked, so calling this on a frame with no screen, or twice,
				// only clears fields that are already null.
				if (_jsonPictureInstance != null) OnElementUnloading(_jsonPictureInstance);
				_jsonPictureInstance = null;
				if (_jsonFrameInstance != null) OnElementUnloading(_jsonFrameInstance);
				_jsonFrameInstance = null;
				if (_currentAlarmRegistry != null) _webSessionContext.EventMessageController.RemoveRegistry(_currentAlarmRegistry);
				_currentAlarmRegistry = null;
				if (_currentEventRegistry != null) _webSessionContext.EventMessageController.RemoveRegistry(_currentEventRegistry);
				_currentEventRegistry = null;
				if (_currentVariableRegistry != null) _webSessionContext.VariableController.RemoveRegistry(_currentVariableRegistry);
				_currentVariableRegistry = null;
				if (_currentFunctionRegistry != null) _webSessionContext.FunctionExecutionController.RemoveRegistry(_currentFunctionRegistry);
				_currentFunctionRegistry = null;
				if (_currentFontRegistry != null) _webSessionContext.FontListController.RemoveRegistry(_currentFontRegistry);
				_currentFontRegistry = null;
				if (_currentLanguageFileRegistry != null) _webSessionContext.LanguageFileController.RemoveRegistry(_currentLanguageFileRegistry);
				_currentLanguageFileRegistry = null;
				if (_currentColorPaletteRegistry != null) _webSessionContext.ColorPaletteController.RemoveRegistry(_currentColorPaletteRegistry);
				_currentColorPaletteRegistry = null;
				_screenTemplate = null;
			}
		}
		
		/// <summary>
		/// Get all values needed for a set point of a variable defined in a picture
		/// </summary>
		/// <param name="elementId">ID of the element which is to be set</param>
		/// <returns></returns>
		public SetPointDescription GetSetPointDescription(string elementId)
		{
			// The description is built in stages. Lookups and permission checks throw
			// SetPointDescriptionException, then come the bounds, the step, the current value and
			// the value to propose.
			ArgumentValidation.ValidateString("elementId", elementId);

			// Item1 serves as the variable key; Item2 is the bound element, read for its system
			// flags and set-point properties.
			var variableInfo = _currentVariableRegistry.GetPrimaryBindingElementInfo(elementId);

			if (!variableInfo.Item2.IsSystemEnabled || !variableInfo.Item2.IsSystemVisible)
			{
				throw new SetPointDescriptionException(string.Format("Element '{0}': Element is system invisible or system disabled.", elementId));
			}

			VariableTemplate varTmpl;

			if (!_webSessionContext.VariableController.TryGetVariableTemplate(variableInfo.Item1, out varTmpl))
			{
				throw new SetPointDescriptionException(string.Format("Element '{0}': Variable '{1}' not found.", elementId, variableInfo.Item1));
			}

			VariableTypeTemplate varTypeTmpl;

			if (!_webSessionContext.VariableController.TryGetVariableTypeTemplate(varTmpl.TypeID, out varTypeTmpl))
			{
				throw new SetPointDescriptionException(string.Format("Element '{0}': Variable type of '{1}' not found.", elementId, variableInfo.Item1));
			}

			double? min, max;

			// Writing needs both the element's IsSetValue flag and a variable whose InOut is true;
			// a null InOut counts as read-only.
			if (!variableInfo.Item2.GetProperty<bool>("IsSetValue") || varTmpl.InOut == null || !varTmpl.InOut.Value)
			{
				throw new SetPointDescriptionException(string.Format("Element '{0}' does not allow to set a value.", elementId));
			}

			min = variableInfo.Item2.GetProperty<double?>("Min");
			max = variableInfo.Item2.GetProperty<double?>("Max");

			bool useLimitFromVar = variableInfo.Item2.GetProperty<bool>("LimitFromVar");
			bool isPreset = variableInfo.Item2.GetProperty<bool>("Preset");

			// With LimitFromVar set, the variable's value limits replace the element's Min and
			// Max, even when those limits are null.
			if (useLimitFromVar)
			{
				min = varTmpl.ValueMin;
				max = varTmpl.ValueMax;
			}

			// Bounds are then clamped into the variable's range. A lifted comparison with null is
			// false, so a null bound or range leaves the bound unchanged. For example, Min -50
			// with RangeMin 0 becomes 0.
			if (min < varTmpl.RangeMin)
			{
				min = varTmpl.RangeMin;
			}

			if (max > varTmpl.RangeMax)
			{
				max = varTmpl.RangeMax;
			}

			var retVal = new SetPointDescription(variableInfo.Item1)
			{
				DataType = varTypeTmpl.Datatype,
				Min = min,
				Max = max,
				MaxLength = varTmpl.StringLength,
				Digits = varTmpl.Digits
			};

			if (min.HasValue && max.HasValue)
			{
				var digits = varTmpl.Digits ?? 0;
				// The step is one hundredth of the span, rounded to the variable's digits, with 0
				// used when Digits is null. For example, min 0, max 250 and Digits 1 give 2.5; max
				// 10 with Digits 0 gives 0.1, which rounds to 0.
				retVal.Step = Math.Round(Math.Abs(max.Value - min.Value) / 100, digits);
			}

			object varValue;

			// If the current value cannot be read, numbers and booleans fall back to 0 and strings
			// to null; other data types are not changed here.
			if (!_webSessionContext.VariableController.TryGetVariableValue(varTmpl.Name, out varValue))
			{
				switch (retVal.DataType)
				{
					case SetPointDataType.Number:
					case SetPointDataType.Boolean:
						varValue = 0;
						break;
					case SetPointDataType.String:
						varValue = null;
						break;
				}
			}

			// Preset mode adds the element's SetValue to the current number, so current 20 and
			// SetValue 5 give 25. Other types keep the current value.
			if (isPreset)
			{
				switch (retVal.DataType)
				{
					case SetPointDataType.Number:
						var presetNumberValue = variableInfo.Item2.GetProperty<double>("SetValue");
						varValue = Convert.ToDouble(varValue) + presetNumberValue;
						break;
				}
			}
			else
			{
				switch (retVal.DataType)
				{
					case SetPointDataType.Boolean:
						var boolSetValue = variableInfo.Item2.GetProperty<double>("SetValue");
						// SetValue 3 toggles: a current 0 becomes 1 and anything else becomes 0.
						// SetValue 0 or 1 is proposed as given, and any other SetValue gives 0.
						if (boolSetValue == 3)
						{
							varValue = Convert.ToDouble(varValue) == 0 ? 1d : 0d;
						}
						else if (boolSetValue == 0 || boolSetValue == 1)
						{
							varValue = boolSetValue;
						}
						else
						{
							varValue = 0d;
						}
						break;
					case SetPointDataType.Number:
						// Outside preset mode, the element's SetValue replaces the current number
						// outright.
						varValue = variableInfo.Item2.GetProperty<double>("SetValue");
						break;
					case SetPointDataType.String:
						// Strings take their proposed value from the separate SetValueText
						// property.
						varValue = variableInfo.Item2.GetProperty<string>("SetValueText");
						break;
				}
			}

			retVal.Value = varValue;

			return retVal;
		}
		#region private methods

		/// <summary>
		/// Convert screen filter to the instance screen filter.
		/// </summary>
		/// <param name="screenFilter"></param>
		/// <returns></returns>
		private ScreenFilterInstance ConvertScreenFilter(ScreenFilterTemplate screenFilter)
		{
			// The filter template is converted with its own visitor built on FilterElementVisitor,
			// separate from the element visitor in SetScreen.
			if (screenFilter != null)
			{
				return (ScreenFilterInstance)new ObjectGraphVisitor<ITemplate, IInstance>(new FilterElementVisitor()).Visit(screenFilter);
			}
			else
			{
				return null;
			}
		}
		#endregion
	}
}
