using System;
using System.Collections.Generic;
using System.Linq;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.TemplateModel;
using NLog;
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.WebLogic.Registries;

namespace Scada.WebEngine.WebLogic.Controllers
{
	/// <summary>
	/// Controller of the diagrams
	/// </summary>
	internal class ViewController : IViewController, IProjectController
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Keyed by frame ID; filled once per loaded project and emptied on unloading, so an empty
		/// dictionary means no frames are open.
		/// </summary>
		protected readonly Dictionary<string, IViewItem> CurrentViewListDictionary;
		private readonly IWebSessionContext _webSessionContext;
		private readonly IControllerEventSink _controllerBaseEventSink;
		private readonly ITemplateModelContext _workspaceContext;

		/// <summary>
		/// Current project
		/// </summary>
		private Project _project;

		/// <summary>
		/// Creates a new instance of View controller.
		/// </summary>
		/// <param name="workspaceContext">Workspace context.</param>
		/// <param name="webSessionContext">Web session context.</param>
		/// <param name="controllerBaseEventSink">Controller base JSON data event sink.</param>
		internal ViewController(
			ITemplateModelContext workspaceContext,
			IWebSessionContext webSessionContext,
			IControllerEventSink controllerBaseEventSink)
		{
			ArgumentValidation.Validate(nameof(workspaceContext), workspaceContext);
			ArgumentValidation.Validate(nameof(webSessionContext), webSessionContext);

			_workspaceContext = workspaceContext;
			_webSessionContext = webSessionContext;
			_controllerBaseEventSink = controllerBaseEventSink;
			CurrentViewListDictionary = new Dictionary<string, IViewItem>();
		}
		
		/// <summary>
		/// Switch screen in frame.
		/// </summary>
		/// <param name="screenName">Name of screen.</param>
		/// <param name="screenFilter">Filter of the screen.</param>
		/// <param name="substiVarParameter">Substitution parameter of the screen.</param>
		public void SwitchScreen(string screenName, ScreenFilterTemplate screenFilter = null, SubstitutionParameter substiVarParameter = null)
		{
			ArgumentValidation.ValidateString(nameof(screenName), screenName);
			if (_project == null) throw new ProjectNotLoadedException();

			// Screen names match case-insensitively; with duplicate names only the first screen in
			// project order is used.
			var screenMeta = _project.Screens.FirstOrDefault(x => string.Compare(screenName, x.Name, StringComparison.OrdinalIgnoreCase) == 0);
			if (screenMeta == null)
			{
				Logger.Error("Screen '{0}' hasn't been found in metadata.", screenName);
				return;
			}
			var currentPicture = _workspaceContext.GetScreen(_project, screenMeta);
			if (currentPicture == null)
			{
				Logger.Error("Screen '{0}' can't be loaded.", screenName);
				return;
			}
			// The screen decides its own target frame, so a switch can only replace what sits in
			// the frame the screen was built for.
			var currentFrameId = currentPicture.FrameId;
			if (!CurrentViewListDictionary.ContainsKey(currentFrameId))
			{
				Logger.Error("Frame '{0}' is not loaded.", currentFrameId);
				return;
			}

			// The old screen's end function must run before SetScreen, because SetScreen unloads
			// the frame and clears its ScreenTemplate, after which the end function can no longer
			// be found.
			ClosePicture(currentFrameId);
			CurrentViewListDictionary[currentFrameId].SetScreen(currentPicture, screenFilter, substiVarParameter);
			// The start function runs only after SetScreen has registered the new registries, so
			// it sees the new screen's variables and functions.
			if (!string.IsNullOrEmpty(currentPicture.StartFunction))
			{
				_webSessionContext.FunctionExecutionController.ExecuteFunction(currentFrameId, null, currentPicture.StartFunction, null);
			}
		}

		/// <summary>
		/// Close frames with a given name.
		/// </summary>
		/// <param name="frameName">Frame name</param>
		public void CloseFramesByName(string frameName)
		{
			ArgumentValidation.ValidateString(nameof(frameName), frameName);
			if (_project == null) throw new ProjectNotLoadedException();
			// Several loaded frames may share one name; every match is closed. The query is lazy
			// and is enumerated twice, by Any and by the loop.
			var pairs = CurrentViewListDictionary.Where(x => string.Compare(x.Value.FrameMetadata.FrameName, frameName, StringComparison.OrdinalIgnoreCase) == 0);
			if (!pairs.Any())
			{
				Logger.Error("Frame '{0}' hasn't been found.", frameName);
				return;
			}
			foreach (var pair in pairs)
			{
				CloseFramesById(pair.Key);
			}
		}

		/// <summary>
		/// Close frame with a given ID.
		/// </summary>
		/// <param name="frameId">Frame ID</param>
		public void CloseFramesById(string frameId)
		{
			ArgumentValidation.ValidateString(nameof(frameId), frameId);
			if (_project == null) throw new ProjectNotLoadedException();
			if (!CurrentViewListDictionary.ContainsKey(frameId))
			{
				Logger.Error("Frame '{0}' hasn't been found.", frameId);
				return;
			}
			// End function first, then unload, for the same reason as in SwitchScreen.
			ClosePicture(frameId);
			CurrentViewListDictionary[frameId].UnloadFrame();
		}
		
		/// <summary>
		/// Get all values needed for a set point of a variable
		/// </summary>
		/// <param name="frameId"></param>
		/// <param name="elementId">ID of the element which is to be set</param>
		/// <returns></returns>
		public SetPointDescription GetSetPointDescription(string frameId, string elementId)
		{
			ArgumentValidation.ValidateString("frameId", frameId);
			ArgumentValidation.ValidateString("elementId", elementId);
			// No project or frame check here: an unknown frameId throws KeyNotFoundException from
			// the dictionary indexer.
			return CurrentViewListDictionary[frameId].GetSetPointDescription(elementId);
		}
		
		/// <summary>
		/// Execution of a picture cleanup function, e.g. when picture is closed.
		/// </summary>
		private void ClosePicture(string frameId)
		{
			//close old picture if not empty
			if (CurrentViewListDictionary[frameId].ScreenTemplate != null)
			{
				//execution of end function of old picture by picture closing
				var funcName = CurrentViewListDictionary[frameId].ScreenTemplate.EndFunction;
				if (!string.IsNullOrEmpty(funcName)) _webSessionContext.FunctionExecutionController.ExecuteFunction(frameId, null, funcName, null);
			}
		}

		/// <summary>
		/// Handle project loaded event.
		/// </summary>
		public void OnProjectLoaded(Project project)
		{
			ArgumentValidation.Validate(nameof(project), project);
			// A second project may only be loaded after OnProjectUnloading has run, otherwise
			// frame IDs would collide in the dictionary.
			if (_project != null) throw new NotUnloadedException();
			_project = project;
			foreach (var frame in project.Frames)
			{
				CurrentViewListDictionary.Add(frame.FrameId, new ViewItem(_workspaceContext, _project, _webSessionContext, _controllerBaseEventSink, frame));
			}
		}

		/// <summary>
		/// Handle the event before unloading of the current project.
		/// </summary>
		public void OnProjectUnloading()
		{
			if (_project == null) throw new ProjectNotLoadedException();

			// Frames are unloaded without running screen end functions; only SwitchScreen and the
			// close methods run them.
			foreach (var pair in CurrentViewListDictionary)
			{
				pair.Value.UnloadFrame();
			}
			CurrentViewListDictionary.Clear();
			_project = null;
		}

		/// <summary>
		/// Handle the event after unloading of the current project.
		/// </summary>
		public void OnProjectUnloaded() { }
	}
}
