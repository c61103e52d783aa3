/*
 * Shared viewer types: a change handler for selected events, show positions, sort orders, and view
 * modes that combine strip, page and events.
 */
using System.Collections.Generic;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Viewers
{
    public interface IChangeHandler
    {
        /// <summary>
        /// With the defaults, the call asks for the event type change and marks the events as not
        /// newly created.
        /// </summary>
        void DoChange(List<EventObj> selectedEvents, bool shallChangeEventType = true, bool isEventNewlyCreated = false);
    }

    public enum ShowModes
    {
        ShowStart = 0,
        ShowPOI = 1,
        ShowEnd = 2
    }

    public enum SortModes
    {
        [DisplayString("Chronological", ResourceKey = "SortModesChronological")]
        Chronological = 0,

        [DisplayString("Heart rate", ResourceKey = "SortModesHeartRate")]
        HeartRate = 1,

        [DisplayString("Duration", ResourceKey = "SortModesDuration")]
        Duration = 2,

        [DisplayString("RR", ResourceKey = "SortModesRR")]
        RR = 3,

        [DisplayString("Prematurity", ResourceKey = "SortModesPrematurity")]
        Prematurity = 4
    }

    /// <summary>
    /// This ViewModes shares its name with the one in VALLEVEX.Viewers.TemplatesViewer, so code
    /// importing both namespaces must qualify it; StripPageEvents is shown as All.
    /// </summary>
    public enum ViewModes
    {
        [DisplayString("Strip", ResourceKey = "ViewModesStrip")]
        Strip = 0,

        [DisplayString("Events", ResourceKey = "ViewModesEvents")]
        Events = 1,

        [DisplayString("Events & Strip", ResourceKey = "ViewModesEventsStrip")]
        EventsStrip = 2,

        [DisplayString("Page", ResourceKey = "ViewModesPage")]
        Page = 3,

        [DisplayString("Events & Page", ResourceKey = "ViewModesEventsPage")]
        EventsPage = 4,

        [DisplayString("Strip & Page", ResourceKey = "ViewModesStripPage")]
        StripPage = 5,

        [DisplayString("All", ResourceKey = "ViewModesAll")]
        StripPageEvents = 6
    }
}
