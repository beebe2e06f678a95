/*
 * Drives the alarm and event lists through EventMessageController on a DemoSession. It checks
 * paging, filtering and the resent column list, as well as behaviour while offline and for screens
 * that are not lists.
 */
using System.Linq;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.WebLogic.Registries;
using Xunit;

namespace Scada.WebEngine.WebLogic.Tests
{
    public class EventListTests
    {
        [Fact]
        public void AlarmList_PagesAndFiltersTheAlarms()
        {
            using (var demo = new DemoSession())
            {
                var messages = demo.Session.EventMessageController;
                // Logs in first; offline the list stays empty, as the third test shows.
                demo.LogIn("operator", "op123");
                demo.Run("BT_Details", "ShowAlarms");
                int totalCount;
                // Sorted oldest first, the alarms are Overspeed, Boiler high and Tank high.
                // Starting at 1 and taking 2 gives the last two, while totalCount still counts all
                // three.
                var page = messages.SetEventMessagePage("Alarms", 1, 2, out totalCount);
                Assert.Equal(new[] { "Boiler high", "Tank high" }, page.Select(x => x.VisualText));
                Assert.Equal(3, totalCount);

                var filter = (AmlCelScreenFilterInstance)messages.GetDataSourceFilter("Alarms");
                Assert.Equal("3402", filter.Columns.VisibleColumnHeader);
                // Drains the output so the column line below comes from the filter update alone.
                demo.Take();
                filter.VarNames = new[] { "Tank.Level" };
                // Returns the matching count: only Tank high belongs to Tank.Level.
                Assert.Equal(1, messages.UpdateDataSourceFilter("Alarms", filter));
                Assert.Contains("changed LC_Alarms Columns = [Comes, Goes, @Variable, Text]", demo.Take());
                // Null VarNames matches every variable again.
                filter.VarNames = null;
                filter.OnlyActive = true;
                // OnlyActive keeps the alarms without a cleared time, Tank high and Boiler high,
                // so the count is 2.
                Assert.Equal(2, messages.UpdateDataSourceFilter("Alarms", filter));
            }
        }

        [Fact]
        public void EventList_PagesTheEventsOldestFirst()
        {
            using (var demo = new DemoSession())
            {
                demo.LogIn("operator", "op123");
                demo.Run("BT_Details", "ShowEvents");
                int totalCount;
                // The events were added newest first but come back oldest first.
                var page = demo.Session.EventMessageController.SetEventMessagePage("Events", 0, 10, out totalCount);
                Assert.Equal(new[] { "Pump started", "Set point changed" }, page.Select(x => x.VisualText));
                Assert.Equal(2, totalCount);
            }
        }

        [Fact]
        public void EventList_IsEmptyOfflineAndUnknownForOtherScreens()
        {
            using (var demo = new DemoSession())
            {
                demo.Run("BT_Details", "ShowAlarms");
                int totalCount;
                // Offline, the list has no entries and the count is 0.
                Assert.Empty(demo.Session.EventMessageController.SetEventMessagePage("Alarms", 0, 10, out totalCount));
                Assert.Equal(0, totalCount);
                // Overview is not a list screen, so asking for its filter throws.
                Assert.Throws<DataSourceException>(() => demo.Session.EventMessageController.GetDataSourceFilter("Overview"));

                // Opened without a filter, the list screen loads with an empty list.
                demo.LogIn("operator", "op123");
                demo.Session.ViewController.SwitchScreen("Alarms");
                Assert.Contains("loaded Alarms: [LC_Alarms]", demo.Take());
                Assert.Empty(demo.Session.EventMessageController.SetEventMessagePage("Alarms", 0, 10, out totalCount));
            }
        }
    }
}
