/*
 * A WPF panel whose Start and End toggle buttons act as a mutually exclusive choice, stored in the
 * AnalayzeSelection dependency property. Checking a button sets the property, and the change
 * callback unchecks the other button. The constructor hides the options group and the detection
 * button. It also subscribes so that the channel selector is rebound whenever a new file loads.
 */
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using VALLEVEX.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Static;
using VALLEVEX.Test;
using QUADEBEX;

namespace VALLEVEX.Viewers.AnalyzePropertiesVewer
{
	public partial class AnalyzePropertiesView:UserControl
	{
		public AnalyzePropertiesView()
		{
			InitializeComponent();
			optionsGroup.Visibility=Visibility.Collapsed;
			// Rebinding on each load points the selector at the current study's channel list.
			// Because the binding is two-way, edits made in the selector flow back to that list.
			Data.Nerves.NewFileLoaded+=delegate
			{
				var channelBinding=new Binding("CurrentStudy.ChannelsList");
				channelBinding.Source=ReportData.CurrentAnalysisData;
				channelBinding.Mode=BindingMode.TwoWay;
				channelsSelector.SetBinding(ChannelsSelectorControl.ChannelsListProperty,channelBinding);
			};
			AlgParametersDetectionButton.Visibility=Visibility.Collapsed;
		}

		public static readonly DependencyProperty AnalayzeSelectionProperty=
			DependencyProperty.Register("AnalayzeSelection",typeof(AnalayzeSelections),typeof(AnalyzePropertiesView),
										new UIPropertyMetadata(AnalayzeSelections.None,OnAnalayzeSelectionChanged));

		public AnalayzeSelections AnalayzeSelection
		{
			get { return (AnalayzeSelections)GetValue(AnalayzeSelectionProperty); }
			set { SetValue(AnalayzeSelectionProperty,value); }
		}

		/// <summary>
		/// Start unchecks End, End unchecks Start, and None unchecks both, so at most one button
		/// stays checked.
		/// </summary>
		static void OnAnalayzeSelectionChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			var analyzeProperties=d as AnalyzePropertiesView;
			var analaysisChanged=(AnalayzeSelections)e.NewValue;
			switch (analaysisChanged)
			{
				case AnalayzeSelections.Start:
					analyzeProperties.btnEndSelection.IsChecked=false;
					break;
				case AnalayzeSelections.End:
					analyzeProperties.btnStartSelection.IsChecked=false;
					break;
				case AnalayzeSelections.None:
					analyzeProperties.btnStartSelection.IsChecked=false;
					analyzeProperties.btnEndSelection.IsChecked=false;
					break;
				default:
					break;
			}
		}

		void TextInputWindowButton_Click(object sender,RoutedEventArgs e)
		{
			var textInput=new TextInputWindow();
			textInput.ShowDialog();
		}

		void StartButton_Checked(object sender,RoutedEventArgs e)
		{
			AnalayzeSelection=AnalayzeSelections.Start;
		}

		/// <summary>
		/// Checking End sets the selection to End, and the callback then unchecks Start, which runs
		/// this handler. The guard keeps that End instead of resetting it to None.
		/// </summary>
		void StartButton_Unchecked(object sender,RoutedEventArgs e)
		{
			if (AnalayzeSelection!=AnalayzeSelections.End)
				AnalayzeSelection=AnalayzeSelections.None;
		}

		void EndButton_Checked(object sender,RoutedEventArgs e)
		{
			AnalayzeSelection=AnalayzeSelections.End;
		}

		void EndButton_Unchecked(object sender,RoutedEventArgs e)
		{
			if (AnalayzeSelection!=AnalayzeSelections.Start)
				AnalayzeSelection=AnalayzeSelections.None;
		}

		/// <summary>
		/// The handler only disables the clicked button.
		/// </summary>
		void Reset_Click(object sender,RoutedEventArgs e)
		{
			(sender as Button).IsEnabled=false;
		}
	}
}
