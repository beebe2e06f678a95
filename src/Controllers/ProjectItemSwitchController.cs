using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Scada.Common;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// Keeps one item of a list that the loaded project carries (a colour palette, a font list, a
    /// language file) current, and updates every added registry when another one is switched to.
    /// </summary>
    internal abstract class ProjectItemSwitchController<TItem, TRegistry> where TItem : class
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly List<TRegistry> _registrationList = new List<TRegistry>();
        private readonly string _itemKind;
        private Project _project;

        /// <param name="workspaceContext">The workspace.</param>
        /// <param name="itemKind">What an item is called in the log, e.g. "Color palette".</param>
        protected ProjectItemSwitchController(ITemplateModelContext workspaceContext, string itemKind)
        {
            ArgumentValidation.Validate("workspaceContext", workspaceContext);
            _itemKind = itemKind;
        }

        /// <summary>
        /// The current item; null while no project is loaded or none is current.
        /// </summary>
        protected TItem Current { get; private set; }

        public void AddRegistry(TRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);
            _registrationList.Add(registry);
        }

        public void RemoveRegistry(TRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);
            _registrationList.Remove(registry);
        }

        public void OnProjectLoaded(Project project)
        {
            ArgumentValidation.Validate("project", project);
            if (_project != null)
                throw new NotUnloadedException();

            _project = project;
            Current = GetInitialItem(project);
        }

        public void OnProjectUnloading()
        {
            if (_project == null)
                throw new ProjectNotLoadedException();
            _project = null;
            Current = null;
            _registrationList.Clear();
        }

        public void OnProjectUnloaded() { }

        /// <summary>
        /// Makes the item of that name current and updates every registry; an unknown name is
        /// logged and changes nothing.
        /// </summary>
        protected void SwitchTo(string name)
        {
            if (_project == null)
                throw new ProjectNotLoadedException();
            var item = GetItems(_project).FirstOrDefault(x => string.Compare(GetName(x), name, StringComparison.OrdinalIgnoreCase) == 0);
            if (item == null)
            {
                Logger.Error("{0} '{1}' hasn't been found.", _itemKind, name);
                return;
            }

            Current = item;
            foreach (var registry in _registrationList.ToArray())
                UpdateRegistry(registry);
        }

        /// <summary>
        /// The item that is current once the project is loaded: the first.
        /// </summary>
        protected virtual TItem GetInitialItem(Project project)
        {
            return GetItems(project).FirstOrDefault();
        }

        protected abstract IEnumerable<TItem> GetItems(Project project);
        protected abstract string GetName(TItem item);
        protected abstract void UpdateRegistry(TRegistry registry);
    }
}
