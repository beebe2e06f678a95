using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.WebLogic.Registries;
using System.Collections.Generic;

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// A message list needs the runtime API, so this controller follows its load and unload and the
    /// system state.
    /// </summary>
    public interface IEventMessageController : IApiController {


        void AddRegistry(IEventMessageRegistry registry);
        void RemoveRegistry(IEventMessageRegistry registry);

        /// <summary>
        /// Retrieves the data source filter.
        /// </summary>
        /// <param name="screenId">The id of the frame to associate the filter with.</param>
        /// <returns><see cref="ScreenFilterInstance"/>.</returns>
        ScreenFilterInstance GetDataSourceFilter(string screenId);

        /// <summary>
        /// Updates the data source filter.
        /// </summary>
        /// <param name="screenId">The id of the frame to associate the filter with.</param>
        /// <param name="filter">Instance of <see cref="ScreenFilterInstance"/>.</param>
        int UpdateDataSourceFilter(string screenId, ScreenFilterInstance filter);

        /// <summary>
        /// Pages the list by skip and take; the total count is the full length before paging, which
        /// the client needs for scrolling.
        /// </summary>
        IEnumerable<IEventMessage> SetEventMessagePage(string screenId, int skip, int take, out int totalCount);

        /// <summary>
        /// The total count is sent with each change so the client's list length stays in step.
        /// </summary>
        void OnMessagesAdded(string screenId, IEnumerable<IEventMessage> eventMessages, int totalCount);
        void OnMessagesInserted(string screenId, int startIndex, IEnumerable<IEventMessage> eventMessages, int totalCount);
        void OnMessagesUpdated(string screenId, IDictionary<int, IEventMessage> eventMessages, int totalCount);
        void OnMessagesRemoved(string screenId, int startIndex, int count, int totalCount);
    }
}
