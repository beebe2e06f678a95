/*
 * Declares the event-message source of one screen, identified by ScreenId. It registers elements
 * with their templates, follows system state together with the runtime application, and holds a
 * data source filter that can be read and replaced. It also serves pages of messages by skip and
 * take, alongside a total count.
 */
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using System.Collections.Generic;

namespace Scada.WebEngine.WebLogic.Registries {
    public interface IEventMessageRegistry {
        string ScreenId { get; }
        bool IsValidScreen { get; }
        void Register(IElementInstance elementInstance, IElementTemplate elementTemplate);
        void UpdateState(IRuntimeApplication application, SystemState systemState, SystemFlags systemFlags);
        ScreenFilterInstance GetDataSourceFilter();
        void UpdateDataSourceFilter(ScreenFilterInstance filter);
        IEnumerable<IEventMessage> SetEventMessagePage(int skip, int take);
        int GetTotalCount();
    }
}
