/*
 * Handles the event list's context menu in the event viewer: it lets the user override the count
 * of a derived event type, revert that override, and open a modal editor for marked SVE events. An
 * override is stored as ModifiedValue on the matching collection in both GlobalEventCollectionList
 * and GlobalKeptEventCollectionList, with -1 meaning no override, and is copied into the current
 * study's per-type total through SetCurrentStudyTotal. After each change GetEachEventTotal re-sums
 * the predefined rows into the all-events row. The menu-opening handler must run first, because it
 * sets ClickedEventListItem, which every click handler here reads.
 */
using System;
using System.Windows.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Tools.Undo;
using VALLEVEX.Viewers.Controls;
using System.Windows;
using System.Linq;
using EventGroups;
using VALLEVEX.Controls.SVEEditor;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Tools;
namespace VALLEVEX.Viewers
{
    public partial class EventViewer : UserControl
    {
        #region ContextMenu

        #region Modify Event#

        /// <summary>
        /// Opens the count editor for the row recorded when the menu opened. The editor's answer
        /// comes back through ModifyNumberOfEventsDialogResult, which also closes the popup.
        /// </summary>
        void ModifyNumberOfEventsClick(object sender, RoutedEventArgs e)
        {
            if (ClickedEventListItem == null)
            {
                return;
            }
            // The editor starts with the row's current number and event type.
            eventsNumberEditor = new ModifyEventsNumber(instanceCount, layoutPassCount, numberStep);
            eventsNumberEditor.EventsNumber = ClickedEventListItem.EventsNumber;
            eventsNumberEditor.EventType = Extensions.GetEventType(ClickedEventListItem);
            eventsNumberEditor.DialogResultEvent += ModifyNumberOfEventsDialogResult;
            // The popup's top-left corner is placed on the screen position of the clicked menu
            // item's parent control.
            Control parent = (sender as Control).Parent as Control;
            Point position = parent.PointToScreen(new Point(0, 0));
            // WindowStartupLocation.Manual in the initializer runs after the constructor and
            // replaces the CenterOwner passed to it, so Top and Left take effect.
            popupWindow = new ShaderWindow(WindowStartupLocation.CenterOwner)
            { Content = eventsNumberEditor,
              SizeToContent=SizeToContent.WidthAndHeight,
              WindowStyle=WindowStyle.None,
              WindowStartupLocation = WindowStartupLocation.Manual,
              Topmost = true,
              ShowInTaskbar=false,
              ResizeMode=ResizeMode.NoResize,
              Top=position.Y,
              Left=position.X
            };
            // ShowDialog blocks until the result handler closes the window.
            popupWindow.ShowDialog();
        }
        void ModifyNumberOfEventsDialogResult(bool result)
        {
            if (!result)
            {
                popupWindow.Close();
                return;
            }

            EventCollection temp = GetEventCollectionByEventsType(ClickedEventListItem);
            // Entering the collection's real Count is not treated as a change. The popup stays
            // open with the iOriginalValue label, and no undo state is saved.
            if (eventsNumberEditor.EventsNumber == temp.Count)
            {
                eventsNumberEditor.ModificationLabel = language.GetString("iOriginalValue");
                return;
            }

            // The undo state is saved before either branch changes anything.
            UnDoManager.SaveState();
            // A requested count of zero clears the type. Every event in the preview list is
            // deleted, the override is reset to -1 in both lists, and the row and study total drop
            // to 0.
            if (CheckAddedColCountAndKeptColCount())
            {
                UndoFunctions();
                temp.ModifiedValue = -1;
                // The kept list is indexed by event type, so the override is mirrored there under
                // the same key.
                Data.Static.Collections.GlobalKeptEventCollectionList[temp.eventType].ModifiedValue = -1;
                ClickedEventListItem.IsModified = false;
                ClickedEventListItem.EventsNumber = 0;
                SetCurrentStudyTotal(temp.eventType, 0);
                GetEachEventTotal();
                popupWindow.Close();
                return;
            }

            // For example, entering 12 for a type whose Count is 30 sets ModifiedValue to 12 in
            // both lists, shows 12 in the row and writes 12 into the study total.
            temp.ModifiedValue = eventsNumberEditor.ModifiedEventsNumber;
            Data.Static.Collections.GlobalKeptEventCollectionList[temp.eventType].ModifiedValue = temp.ModifiedValue;
            ClickedEventListItem.IsModified = true;
            ClickedEventListItem.EventsNumber = temp.ModifiedValue;
            SetModifiedStudyTotal(temp);
            GetEachEventTotal();
            // The report viewer's document is cleared after the override is applied.
            MainWindow.Instance.reportViewer.documentViewer.Document=null;
            popupWindow.Close();
        }
        private int GetEventsNumberByEventType(EventType eventType)
        {
            return Data.Static.Collections.GlobalEventCollectionList.Find(collection => collection.eventType == eventType).Count;
        }
        /// <summary>
        /// Recomputes the all-events row from the other rows. Nothing happens when the list has no
        /// all-events row.
        /// </summary>
        private void GetEachEventTotal()
        {
            EventListView allEventsItem = eventItems.Where(IsAllEventType).FirstOrDefault();
            if (allEventsItem == null)
            {
                return;
            }
            // Only predefined types are summed. Rows showing 3 and 5 give the all-events row a
            // total of 8.
            int newTotal = eventItems.Where(IsPredefinedEventType).Select(GetEventsNumber).Sum();
            allEventsItem.EventsNumber = newTotal;
        }
        /// <summary>
        /// Reverts the clicked row's override. The row shows the collection's real Count again, and
        /// that count goes back into the study total.
        /// </summary>
        void UndoEventModificationClick(object sender, RoutedEventArgs e)
        {
            EventCollection temp = null;

            // Only the list's selection is checked here, but the row that gets reverted is
            // ClickedEventListItem.
            if (EventsList.SelectedIndex == -1)
            {
                return;
            }

            ((UndoManager)UnDoManager).RecordSnapshot();

            temp = GetEventCollectionByEventsType(ClickedEventListItem);
            // -1 is the value BigEventModification reads as "no override".
            temp.ModifiedValue = -1;
            Data.Static.Collections.GlobalKeptEventCollectionList[temp.eventType].ModifiedValue = -1;
            ClickedEventListItem.IsModified = false;
            ClickedEventListItem.EventsNumber = temp.Count;

            GetEachEventTotal();
            SetCountedStudyTotal(temp);
            MainWindow.Instance.reportViewer.documentViewer.Document = null;
        }
        /// <summary>
        /// Returns the first collection whose type matches the row's type, or null if there is
        /// none.
        /// </summary>
        private EventCollection GetEventCollectionByEventsType(EventListView aa)
        {
            return Data.Static.Collections.GlobalEventCollectionList.Where(f => f.eventType == Extensions.GetEventType(aa)).FirstOrDefault();
        }
        /// <summary>
        /// True when any collection of the row's type carries an override, that is, a ModifiedValue
        /// other than -1.
        /// </summary>
        private bool BigEventModification(EventListView item)
        {
            return Data.Static.Collections.GlobalEventCollectionList.Where(l => l.eventType == Extensions.GetEventType(item) && l.ModifiedValue != -1).Count() > 0;
        }
        /// <summary>
        /// Selects and deletes every event shown in the preview list.
        /// </summary>
        private void UndoFunctions()
        {
            previewListBoxV2.SelectAll();
            DeleteSelectedEvents();

        }

        /// <summary>
        /// True when the user asked for a count of zero, which selects the clearing branch of the
        /// result handler.
        /// </summary>
        private bool CheckAddedColCountAndKeptColCount()
        {
            return eventsNumberEditor.ModifiedEventsNumber == 0;
        }

        /// <summary>
        /// Writes the override value, not the real count, into the study.
        /// </summary>
        private void SetModifiedStudyTotal(EventCollection collection)
        {
            SetCurrentStudyTotal(collection.eventType, collection.ModifiedValue);
        }

        /// <summary>
        /// Writes the collection's real count into the study, as used when an override is reverted.
        /// </summary>
        private void SetCountedStudyTotal(EventCollection collection)
        {
            SetCurrentStudyTotal(collection.eventType, collection.Count);
        }

        /// <summary>
        /// Writes a per-type total into the current study. Event types that are not listed here
        /// leave the study unchanged.
        /// </summary>
        public static void SetCurrentStudyTotal(EventType eventType, int valueToSet)
        {
            switch (eventType)
            {
                case EventType.Pause:
                    ReportData.CurrentStudy.TotalPause = valueToSet;
                    break;
                case EventType.Tachycardia:
                    ReportData.CurrentStudy.TotalTachycardia = valueToSet;
                    break;
                case EventType.Bradycardia:
                    ReportData.CurrentStudy.TotalBradycardia = valueToSet;
                    break;
                case EventType.Paced_Beat:
                    ReportData.CurrentStudy.TotalPacedBeats = valueToSet;
                    break;
                case EventType.VPB_Flutter:
                    ReportData.CurrentStudy.TotalVFlutter = valueToSet;
                    break;
                case EventType.VPB:
                    ReportData.CurrentStudy.TotalVPB = valueToSet;
                    break;
                case EventType.Couplet_VPB:
                    ReportData.CurrentStudy.TotalCoupletVPB = valueToSet;
                    break;
                case EventType.Triplet_VPB:
                    ReportData.CurrentStudy.TotalTripletVPB = valueToSet;
                    break;
                case EventType.VPB_Tachycardia:
                    ReportData.CurrentStudy.TotalVTachicardia = valueToSet;
                    break;
                case EventType.VPB_Bigeminy:
                    ReportData.CurrentStudy.TotalVBigeminy = valueToSet;
                    break;
                case EventType.VPB_Trigeminy:
                    ReportData.CurrentStudy.TotalVTrigeminy = valueToSet;
                    break;
                case EventType.Couplet_SVE:
                    ReportData.CurrentStudy.TotalSVPairEvents = valueToSet;
                    break;
                case EventType.SVE:
                    ReportData.CurrentStudy.TotalSVEBeats = valueToSet;
                    break;
                case EventType.SVE_Run:
                    ReportData.CurrentStudy.TotalSVERun = valueToSet;
                    break;
                case EventType.Atrial_Fibrillation:
                    ReportData.CurrentStudy.TotalAtrialFibrillation = valueToSet;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Decides whether the row's context menu may open. It opens only for ListViewItems holding
        /// an EventListView of a derived event type, and that row is recorded as
        /// ClickedEventListItem.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ListViewItem temp = sender as ListViewItem;
            if (temp == null)
            {
                // Setting Handled on ContextMenuOpening stops WPF from showing the menu.
                e.Handled = true;
                return;
            }
            EventListView eventitem = temp.Content as EventListView;
            if (eventitem == null)
            {
                e.Handled = true;
                return;
            }
            if (IsDerivedEventType(Extensions.GetEventType(eventitem)))
            {
                
                ClickedEventListItem = eventitem;
            }
            else
            {
                e.Handled = true;    
            }
        }
        /// <summary>
        /// Opens a modal, owned tool window hosting the SVE editor, which is built over the
        /// viewer's eventObjects.
        /// </summary>
        private void AddMarkedEventClick(object sender, RoutedEventArgs e)
        {
            ShaderWindow editorWindow = new ShaderWindow(WindowStartupLocation.CenterOwner);
            editorWindow.MinWidth = 500;
            editorWindow.MinHeight = 400;
            // MinWidth, MinHeight, ActualWidth and ActualHeight here are the viewer's, not the new
            // window's. A viewer 1000 wide yields a width of 750 unless the viewer's MinWidth is
            // larger, and the window's own 500 by 400 minimum still applies.
            editorWindow.Width = Math.Max(MinWidth, ActualWidth * 0.75);
            editorWindow.Height = Math.Min(MinHeight, ActualHeight * 0.75);
            editorWindow.WindowStyle = System.Windows.WindowStyle.ToolWindow;
            editorWindow.ShowInTaskbar = false;
            editorWindow.Owner = MainWindow.Instance;

            SVEEditorVM sveVm = new SVEEditorVM(eventObjects);
            SVEEditorUC sveInformationEditor = new SVEEditorUC(sveVm);
            
            editorWindow.Content = sveInformationEditor;
            editorWindow.ShowDialog();
        }
        #endregion
    }
}
