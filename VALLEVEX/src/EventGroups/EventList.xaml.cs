/*
 * Holds a ListView whose enabled state and visibility follow the global event collection for one
 * event type. The constructor stores the type and then sets EventsNumber. That change runs the
 * static callback, which finds the collection with the matching eventType and sets IsEnabled and
 * Visibility from its count, the new number and IsModified. SubGroup picks the localized header
 * that SubGroupString returns. EventDescription reads the stored type's display attribute through
 * one EnumDisplayer shared by all instances.
 */
namespace EventGroups
{
    using VALLEVEX.Data;
    using VALLEVEX.Data.Collections;
    using VALLEVEX.Data.Objects;
    using VALLEVEX.Data.Static;
    using VALLEVEX.Data.Tools;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Effects;

    internal class EventListView : ListView
    {
        public static readonly DependencyProperty IsModifiedProperty;
        public static readonly DependencyProperty EventsNumberProperty;
        private bool subGroup;
        private string subGroupString = string.Empty;
        private static EnumDisplayer enDisplayer;
        private EventType eventTypeValue;

        public bool IsModified
        {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get
            {
                return (bool)GetValue(IsModifiedProperty);
            }
            set
            {
                SetValue(IsModifiedProperty, value);
            }
        }

        public string EventDescription
        {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get
		    {
			    // Looks up the enum field named by the value's ToString text and reads its
			    // DisplayStringAttribute entries, including inherited ones, for the shared
			    // displayer.
			    DisplayStringAttribute[] attrs = (DisplayStringAttribute[])typeof(EventType).GetField(eventTypeValue.ToString()).GetCustomAttributes(typeof(DisplayStringAttribute), true);
			    return enDisplayer.GetDisplayString(attrs);
		    }
	    }

	    public EventType EventTypeValue
	    {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get
            {
                return eventTypeValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                eventTypeValue = value;
            }
        }

        public int EventsNumber
        {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get
            {
                return (int)GetValue(EventsNumberProperty);
            }
            set
            {
                SetValue(EventsNumberProperty, value);
            }
        }

		public bool SubGroup {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get { return subGroup; }
            set { subGroup = value; }
        }

		public string SubGroupString {

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get
            {
                // When SubGroup is false the header is the localized AllEvents entry; otherwise
                // the lookup key is the event type's name, e.g. UserDefined.
                if (SubGroup == false)
                    return LocalizationHelper.GetLocalizedValue("EventlBoxHeader", "AllEvents");
                else
                    return LocalizationHelper.GetLocalizedValue("EventSubGroup", EventTypeValue.ToString());
            }
            set
            {
                subGroupString = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventListView(EventType eventType, int eventNum)
        {
            // EventTypeValue is set before EventsNumber, so its change callback looks up this
            // type's collection.
            EventTypeValue = eventType;
            EventsNumber = eventNum;
            // Only UserDefined, All and Selected mark the view as a sub-group; every other type
            // leaves SubGroup false.
            if (eventType != EventType.UserDefined && eventType != EventType.All && eventType != EventType.Selected)
            {
                SubGroup = false;
                return;
            }
            SubGroup = true;
            return;
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    static EventListView()
        {
            IsModifiedProperty = DependencyProperty.Register("IsModified", typeof(bool), typeof(EventListView), new PropertyMetadata(false));
            enDisplayer = new EnumDisplayer(typeof(EventType));
            // With a default of -1, the callback runs only when a value other than -1 is set,
            // because dependency properties notify only on actual changes.
            EventsNumberProperty = DependencyProperty.Register("EventsNumber", typeof(int), typeof(EventListView), new UIPropertyMetadata(-1, onPropertyChanged));
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
        private static void onPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventCollection ec;
            EventListView item;
            item = d as EventListView;
            // First needs a collection with this event type in the global list; with none, it
            // throws InvalidOperationException.
            ec = Collections.GlobalEventCollectionList.Where(p => p.eventType == item.EventTypeValue).First();
            // && binds tighter than ||, so a non-empty collection always enables the view; an
            // empty one enables it only when the new number is above zero and IsModified is false,
            // e.g. count 0, number 3, unmodified gives enabled.
            item.IsEnabled = ec.Count > 0 || (int)e.NewValue > 0 && !item.IsModified;
            // Empty collections are collapsed only when the current setup hides empty events;
            // otherwise the view stays visible even if it is disabled.
            if (ec.Count == 0 && ProgramData.CurrentSetup.HideEmptyEvents)
            {
                item.Visibility = Visibility.Collapsed;
            }
            else
            {
                item.Visibility = Visibility.Visible;
            }
        }
    }
}
