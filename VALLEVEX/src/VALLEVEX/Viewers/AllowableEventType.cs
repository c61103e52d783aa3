/*
 * Pairs one event type with an allowed flag and a change handler, for use as a selectable entry.
 * Selecting it through SelectCommand raises the static selectedEvent with this instance. ToString
 * shows the text of the enum field's DisplayStringAttribute and falls back to the enum name.
 */
using System.Windows.Input;
using VALLEVEX.Data;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Viewers
{
    public partial class AllowableEventType
    {
        private ICommand selectCommand;
        private EventType eventType;
        private bool isAllowed;
        private IChangeHandler changeHandler;

        /// <summary>
        /// Because the event is static, one subscription covers every instance, and the handler
        /// gets the clicked entry as its argument.
        /// </summary>
        public static event SelectEventHandler selectedEvent;

        public AllowableEventType(EventType eventType, IChangeHandler changeHandler)
        {
            jnh(this);
            ChangeHandler = changeHandler;
            IsAllowed = true;
            EventType = eventType;
        }

        public AllowableEventType(EventType eventType)
        {
            jnh(this);
            // With no handler given, a NullChangeHandler is created so that ChangeHandler is not
            // left null, and the entry starts out disallowed.
            ChangeHandler = new NullChangeHandler();
            IsAllowed = false;
            EventType = eventType;
        }

        public EventType EventType
        {
            get { return eventType; }
            private set { eventType = value; }
        }

        public bool IsAllowed
        {
            get { return isAllowed; }
            set { isAllowed = value; }
        }

        public IChangeHandler ChangeHandler
        {
            get { return changeHandler; }
            private set { changeHandler = value; }
        }

        public ICommand SelectCommand
        {
            get
            {
                // The command is built on first access and then reused. IsAllowed is a bool passed
                // by value, so later changes to IsAllowed do not reach a command that already
                // exists.
                return selectCommand ?? (selectCommand = new CommandHandler(OnMenuItemClick, IsAllowed));
            }
        }

        public void OnMenuItemClick()
        {
            if (selectedEvent != null)
            {
                selectedEvent(this);
            }
        }

        public override string ToString()
        {
            DisplayStringAttribute[] attributes = (DisplayStringAttribute[])typeof(EventType).GetField(EventType.ToString()).GetCustomAttributes(typeof(DisplayStringAttribute), true);
            if (attributes.Length > 0)
            {
                return attributes[0].Value;
            }
            return EventType.ToString();
        }

        public delegate void SelectEventHandler(AllowableEventType eventType);
    }
}
