/*
 * Nested helpers for the event viewer. ListRefresher gathers events whose print flag is set into
 * selectedEventsCollection, then rebuilds the viewer's preview list from the Selected collection.
 * The small sealed classes each hold one captured value and expose a predicate that compares event
 * types, or tests membership in a delete list, for use with collection searches.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VALLEVEX;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using EventGroups;

namespace VALLEVEX.Viewers
{
	public partial class EventViewer : UserControl
	{
		private sealed partial class ListRefresher
		{
			public void CollectPrintedEvents(EventCollection evColl)
			{
				// Collections of type Selected, All or UserDefined are skipped; every other
				// collection adds its printed events.
				if (evColl.eventType != EventType.Selected && evColl.eventType != EventType.All && evColl.eventType != EventType.UserDefined)
				{
					evColl.ForEach(AddIfPrinted);
				}
			}

			public void RefreshPreviewList(EventCollection evColl)
			{
				if (evColl.eventType != EventType.Selected)
				{
					return;
				}

				// The delegate is created on first use and then reused on later refreshes.
				if (unprintedFilter == null)
				{
					unprintedFilter = IsNotPrinted;
				}
				evColl.FindAll(unprintedFilter);

				// remove the segments that are not to be printed - this resets SelectedIndex to -1!
				if (unprintedRemovePredicate == null)
				{
					unprintedRemovePredicate = ShouldRemove;
				}
				// Drops every event whose print flag is false from the Selected collection.
				evColl.RemoveAll(unprintedRemovePredicate);

				// The saved index is later clamped to the new item count, so index 5 with 3 items
				// becomes 2, while -1 stays -1.
				int currentSelectedIndex = viewer.previewListBoxV2.SelectedIndex;

				viewer.previewListBoxV2.SelectedItems.Clear();
				viewer.eventObjects.Clear();

				// BeginInit and EndInit bracket the additions so the list box handles them as one
				// batch.
				viewer.previewListBoxV2.BeginInit();
				foreach (var ev in selectedEventsCollection)
				{
					viewer.eventObjects.Add(ev);
				}
				viewer.previewListBoxV2.EndInit();

				// restore selection, if possible
				viewer.previewListBoxV2.SelectedIndex = currentSelectedIndex < viewer.previewListBoxV2.Items.Count ? currentSelectedIndex : viewer.previewListBoxV2.Items.Count - 1;
			}

			public void AddIfPrinted(EventObj eventObj)
			{
				if (eventObj.print)
				{
					selectedEventsCollection.Add(eventObj);
				}
			}

			private static bool IsNotPrinted(EventObj eventObj)
			{
				return !eventObj.print;
			}

			private static bool ShouldRemove(EventObj eventObj)
			{
				return !eventObj.print;
			}
		}

		private sealed class EventCountItem
		{
			public EventListView item;

			public bool MatchesListItemType(EventCollection evcoll)
			{
				return evcoll.eventType == item.EventTypeValue;
			}
		}

		private sealed class ListItemFilter
		{
			public EventListView eventListItem;

			public bool MatchesEventType(EventCollection p)
			{
				return p.eventType == eventListItem.EventTypeValue;
			}
		}

		private sealed class DeleteBatch
		{
			public List<EventObj> listToDelete;

			/// <summary>
			/// BinarySearch needs listToDelete sorted by EventObj's default comparer; a negative
			/// result means the item is absent, so it is kept.
			/// </summary>
			public bool IsNotInDeleteList(EventObj x)
			{
				return listToDelete.BinarySearch(x) < 0;
			}
		}

		private sealed class EventTypeFilter
		{
			public EventType eventType;

			public bool MatchesEventType(EventListView p)
			{
				return p.EventTypeValue == eventType;
			}
		}

		private sealed class CollectionTypeMatcher
		{
			public EventType eventType;

			public bool MatchesEventType(EventCollection evcoll)
			{
				return evcoll.eventType == eventType;
			}
		}

		private sealed class ElementFilter
		{
			public EventListView element;

			public bool MatchesElementType(EventCollection p)
			{
				return p.eventType == element.EventTypeValue;
			}
		}

		private sealed class ItemFilter
		{
			public EventListView item;

			public bool MatchesListItemAndModified(EventCollection p)
			{
				// Also requires ModifiedValue to differ from -1.
				return p.eventType == item.EventTypeValue && p.ModifiedValue != -1;
			}
		}

		private enum MarkAction
		{
			Mark = 0,
			UnMark = 1,
			Toggle = 2,
		}
	}
}
