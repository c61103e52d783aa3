/*
 * Dialog for choosing the type of a new event. Window_Loaded fills comboBox with the display names
 * of the EventType values that are not skipped, and adds each value to eventTypes in the same
 * step. When the user picks an item, ComboBox_SelectionChanged maps the selected index back to an
 * enum value and copies the name into eventTxt. SelectedEventTypeValue holds the result and starts
 * at the type passed to the constructor. The OK and Cancel buttons set DialogResult and close the
 * window.
 */
using VALLEVEX.Data;
using VALLEVEX.Data.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace VALLEVEX.Viewers.PageView
{
	public partial class NewEventWindow : ShaderWindow
	{
		private string infoMessage;
		/// <summary>
		/// Runs parallel to comboBox.Items, so entry i is the enum value whose display text sits at
		/// combo index i.
		/// </summary>
		private List<EventType> eventTypes;
		/// <summary>
		/// Shared by every window and built once, in the static constructor, for the EventType
		/// enum.
		/// </summary>
		private static EnumDisplayer enumDisplayer;

		/// <summary>
		/// infoMessage is shown above the label box; selectedEventType is preselected in the list.
		/// </summary>
		public NewEventWindow(string infoMessage, EventType selectedEventType)
		{
			InitializeComponent();
			this.infoMessage = infoMessage;
			eventTypes = new List<EventType>();
			// Until the user picks an item, this passed-in value stays the result, even when the
			// type is one the list leaves out.
			SelectedEventTypeValue = selectedEventType;
		}

		public EventType SelectedEventTypeValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Reacts only when an item is added, so clearing the selection keeps the last chosen
			// type.
			if (e.AddedItems.Count > 0)
			{
				eventTxt.IsEnabled = false;
				eventTxt.Text = comboBox.SelectedValue.ToString();
				// SelectedIndex can index eventTypes directly because Window_Loaded adds to both
				// lists together.
				SelectedEventTypeValue = eventTypes[comboBox.SelectedIndex];
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			eventTxt.IsEnabled = false;
			infoText.Text = infoMessage;

			// The combo shows the types in Enum.GetValues order, minus the values skipped below.
			foreach (EventType eventType in Enum.GetValues(typeof(EventType)))
			{
				if (eventType == EventType.Selected)
					continue;
				if (eventType == EventType.All || eventType == EventType.Not_Event || eventType == EventType.Symptoms_Button)
					continue;
				if (eventType == EventType.Max_HR)
					continue;
				if (eventType == EventType.Max_RR)
					continue;
				if (eventType == EventType.Min_HR)
					continue;
				if (eventType == EventType.Min_RR)
					continue;
				if (eventType == EventType.VPB || eventType == EventType.Paced_Beat)
					continue;
				if (eventType == EventType.SVE)
					continue;
				if (eventType == EventType.UserDefined)
					continue;

				eventTypes.Add(eventType);

				// Finds the enum field by its name and reads its DisplayStringAttribute, which
				// supplies the text shown for that type.
				DisplayStringAttribute[] attributes = (DisplayStringAttribute[])(typeof(EventType).GetField(eventType.ToString())
					.GetCustomAttributes(typeof(DisplayStringAttribute), true));
				string displayText = (string)enumDisplayer.GetDisplayString(attributes);
				comboBox.Items.Add(displayText);

				if (eventType == SelectedEventTypeValue)
					comboBox.SelectedItem = displayText;
			}

			// Fallback used when no listed type matched the preselected value: select Custom's
			// display text and open the drop-down. This relies on Custom being one of the listed
			// types.
			if (comboBox.SelectedItem == null && comboBox.Items.Count > 0)
			{
				DisplayStringAttribute[] customAttributes = (DisplayStringAttribute[])(typeof(EventType).GetField(EventType.Custom.ToString())
					.GetCustomAttributes(typeof(DisplayStringAttribute), true));
				string customText = (string)enumDisplayer.GetDisplayString(customAttributes);
				comboBox.SelectedItem = customText;
				comboBox.IsDropDownOpen = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static NewEventWindow()
		{
			Initialize();
			enumDisplayer = new EnumDisplayer(typeof(EventType));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
			Platform.StubHolder.DoNothing();
		}
	}
}
