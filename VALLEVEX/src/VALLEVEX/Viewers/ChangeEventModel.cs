/*
 * Keeps the list of event types offered for reclassifying the selected events, and fills it from
 * CompatibilityMatrix rows. UpdateSelection stores the selection and picks which list to show: a
 * disabled row for mixed or unmatched selections, the UserDefined row for user-sourced events, or
 * the row of the shared type. When an offered type raises AllowableEventType.selectedEvent,
 * ChangeEventMarker narrows the list to that type's row. It then records an undo snapshot and
 * applies that type's change handler to the stored selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Tools.Undo;

namespace VALLEVEX.Viewers
{
    public class ChangeEventModel
    {
        public ObservableCollection<AllowableEventType> EventTypesAllowed { get; private set; }

        public ChangeEventModel()
        {
            EventTypesAllowed = new ObservableCollection<AllowableEventType>();

            // The event is static, so a selection of any AllowableEventType reaches this
            // instance's ChangeEventMarker.
            AllowableEventType.selectedEvent += new AllowableEventType.SelectEventHandler(ChangeEventMarker);

            UpdatePanelToShowAllTypes();
        }

        private void ChangeEventMarker(AllowableEventType allowableEvent)
        {
            UpdatePanelToShowCoherentTypes(allowableEvent.EventType);
            // The snapshot is taken before DoChange, so undoing restores the events as they were
            // before reclassification.
            UndoManager.Instance.RecordSnapshot();
            // Uses the list stored by the last UpdateSelection call; if no selection has been set
            // yet, an empty list is passed instead.
            allowableEvent.ChangeHandler.DoChange(selectedEvents ?? new List<EventObj>(), false, false);
        }

        //build appropriate panel of classifications
        private void UpdatePanelToShowAllTypes()
        {
            UpdatePanelToShowCoherentTypes(EventType.VPB_Tachycardia);
        }

        private void UpdatePanelToShowCoherentTypes(EventType selectedType)
        {
            List<AllowableEventType> coherentTypes;

            coherentTypes = CompatibilityMatrix.Instance.GetMatrixRow(selectedType);

            // The same ObservableCollection is cleared and refilled, never replaced, so the
            // collection the view model exposes stays current.
            EventTypesAllowed.Clear();

            foreach (AllowableEventType allowableType in coherentTypes)
            {
                EventTypesAllowed.Add(allowableType);
            }
        }

        private void UpdatePanelToShowDisabledTypes()
        {
            List<AllowableEventType> disabledTypes = CompatibilityMatrix.Instance.GetAllDisabledRow();

            EventTypesAllowed.Clear();

            foreach (AllowableEventType allowableType in disabledTypes)
            {
                EventTypesAllowed.Add(allowableType);
            }
        }

        private List<EventObj> selectedEvents;
        internal void UpdateSelection(List<EventObj> selectedEvents)
        {
            // This is stored first because SelectionIsHomogenousUserDefined and
            // SelectionIsOptionalEvent read this field, not the parameter.
            this.selectedEvents = selectedEvents;
            // When lines are highlighted, update the change event dialog menu options.
            if (!SelectionIsHomogenous(selectedEvents))
            {
                UpdatePanelToShowDisabledTypes();
            }
            else if (SelectionIsHomogenousUserDefined())
            {
                //sets all valid types to user selectable:
                UpdatePanelToShowCoherentTypes(EventType.UserDefined);
            }
            else if (SelectionIsOptionalEvent())
            {//Take appropriate choice to fill the menu...
                UpdatePanelToShowCoherentTypes(selectedEvents.First().eventTypeValue);
            }
            else
            {
                UpdatePanelToShowDisabledTypes();
            }
        }

        private bool SelectionIsOptionalEvent()
        {
            return CompatibilityMatrix.Instance.ContainsRow(selectedEvents.First().eventTypeValue);
        }

        private bool SelectionIsHomogenousUserDefined()
        {
            // Only the first event's source is checked, because the branches before this one
            // establish that the selection shares a type but not that it shares a source.
            return selectedEvents.First().eventSource == EventSources.User;
        }

        private bool SelectionIsHomogenous(List<EventObj> events)
        {
            //Get all event types
            var etypes = events.GroupBy(s => s.eventTypeValue)
                .Select(s => new { EventType = s.Key, Count = s.Count() });

            // Exactly one distinct eventTypeValue passes. For example, types {A, A, B} form 2
            // groups and return false, and an empty list forms 0 groups, so UpdateSelection shows
            // the disabled row and never calls First() on it.
            return etypes.Count() == 1;
        }
    }
}
