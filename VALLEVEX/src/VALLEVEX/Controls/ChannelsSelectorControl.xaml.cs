/*
 * A WPF user control that shows channels as check boxes inside a combo box and keeps a per-channel
 * bool list in step with them. Assigning ChannelsList rebuilds the boxes through a
 * property-changed callback, labelling each by index from a localized name table and optionally
 * copying the first ticked name into Text. A click enforces at least one selection, an optional
 * single-selection mode and a data-dependent analysis rule, then writes a new list back, which
 * rebuilds the boxes again, and raises ChannelChangedEvent. Dependency property changes are also
 * re-raised as PropertyChanged by property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using VALLEVEX.Data.Static;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for ChannelsSelectorControl.xaml
    /// </summary>
    public partial class ChannelsSelectorControl : UserControl
    {
        /// <summary>
        /// Carries no arguments, so handlers read ChannelsList, which has already been replaced by
        /// the time the event fires.
        /// </summary>
        public delegate void ChannelChangedEventHandler();
        public event ChannelChangedEventHandler ChannelChangedEvent;

        /// <summary>
        /// Read only during a rebuild, so changing it alone does not update Text until ChannelsList
        /// is assigned again.
        /// </summary>
        public bool IsToShowChannelOnLabel { 
            get { return (bool)GetValue(IsToShowChannelOnLabelProperty); }
            set { SetValue(IsToShowChannelOnLabelProperty, value); }        
        }
        public static readonly DependencyProperty IsToShowChannelOnLabelProperty =
            DependencyProperty.Register("IsToShowChannelOnLabel", typeof(bool), typeof(ChannelsSelectorControl), new UIPropertyMetadata(false));            

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);                
            }
            set
            {
                SetValue(TextProperty, value); 
            }
        }
        /// <summary>
        /// Static fields initialize in textual order, so this must stay above ChannelsListProperty,
        /// whose metadata would otherwise receive a null callback.
        /// </summary>
        static PropertyChangedCallback OnChannelList = new PropertyChangedCallback(RedrawComboBox);
        private static void RedrawComboBox(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {            
            ChannelsSelectorControl chSelectorControl = d as ChannelsSelectorControl;

            // Clearing first keeps one box per list entry, so combo item i always matches
            // ChannelsList[i].
            if (chSelectorControl.chnnelsCombo.Items.Count != 0)  
                chSelectorControl.chnnelsCombo.Items.Clear();

            List<bool> channelsList = (List<bool>)e.NewValue;
            CheckBox checkBoxcombo;
            for (int ch = 0; ch < channelsList.Count; ch++)
            {
                checkBoxcombo = new CheckBox();
                
                // The name is looked up by position, so the list must not have more entries than
                // LongNames holds.
                checkBoxcombo.Content = ProgramData.LocalizedChnnelNames.LongNames[ch];
                
                checkBoxcombo.IsChecked = channelsList[ch];
                checkBoxcombo.Click -= chSelectorControl.chnnelsCombo_Click;
                checkBoxcombo.Click += chSelectorControl.chnnelsCombo_Click;
                chSelectorControl.chnnelsCombo.Items.Add(checkBoxcombo);                    
            }

            for (int i = 0; i < channelsList.Count; i++)
                ((CheckBox)chSelectorControl.chnnelsCombo.Items[i]).IsChecked = channelsList[i];

            if (!chSelectorControl.IsToShowChannelOnLabel || chSelectorControl.chnnelsCombo.Items.Count == 0)
                return;

            // Takes the first ticked box in list order; ticks [false, true, true] put the name at
            // index 1 into Text.
            chSelectorControl.Text = chSelectorControl.chnnelsCombo.Items.Cast<CheckBox>().
                    Where(a => (bool)a.IsChecked).Select(a => a.Content).FirstOrDefault().ToString();
        }

        /// <summary>
        /// Default text shown until label mode writes a channel name into it.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ChannelsSelectorControl), new UIPropertyMetadata("Báo cáo ECG"));


        /// <summary>
        /// When true, a click that leaves several boxes ticked unticks all but the clicked one, and
        /// the analysis rule is skipped.
        /// </summary>
        public bool SingleMode
        {
            get { return (bool)GetValue(SingleModeProperty); }
            set { SetValue(SingleModeProperty, value); }
        }
        public static readonly DependencyProperty SingleModeProperty =
            DependencyProperty.Register("SingleMode", typeof(bool), typeof(ChannelsSelectorControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Enables the analysis rule in the click handler; it still also needs more than five
        /// channels and no NR record loaded.
        /// </summary>
        public bool IsAnalizeSelectionMode
        {
            get { return (bool)GetValue(IsAnalizeSelectionModeProperty); }
            set { SetValue(IsAnalizeSelectionModeProperty, value); }
        }
        public static readonly DependencyProperty IsAnalizeSelectionModeProperty =
            DependencyProperty.Register("IsAnalizeSelectionMode", typeof(bool), typeof(ChannelsSelectorControl), new UIPropertyMetadata(false));
        
        

        public List<bool> ChannelsList
        {
            get { return (List<bool>)GetValue(ChannelsListProperty); }
            set { SetValue(ChannelsListProperty, value); }
        }
        /// <summary>
        /// The default is one empty list shared by every instance and does not trigger the
        /// callback, so no boxes exist until ChannelsList is assigned.
        /// </summary>
        public static readonly DependencyProperty ChannelsListProperty =
            DependencyProperty.Register("ChannelsList", typeof(List<bool>), typeof(ChannelsSelectorControl), new UIPropertyMetadata(new List<bool>(), OnChannelList));

        /// <summary>
        /// Counts the bound list rather than the combo items; the click handler sizes its array
        /// with it.
        /// </summary>
        public int Channels
        {
            get { return ChannelsList.Count; }
        }

        public ChannelsSelectorControl()
        {
            InitializeComponent();
            IsToShowChannelOnLabel = false;
        }

        private void chnnelsCombo_Click(object sender, RoutedEventArgs e)
        {
            int chChecked;
            bool[] selectedChannels = null;
            int checkedCount = ChannelsToShow();

            // A count of zero means this click unticked the last box, so it is ticked again.
            if (checkedCount == 0)
            {
                // at least one channel must stay selected
                ((CheckBox)sender).IsChecked = true;
            }
            else if (SingleMode && checkedCount > 1)
            {
                // Every box except the sender is unticked, leaving exactly the clicked one
                // selected.
                for (chChecked = 0; chChecked < chnnelsCombo.Items.Count; chChecked++)
                    if (chnnelsCombo.Items[chChecked] != sender)
                        (chnnelsCombo.Items[chChecked] as CheckBox).IsChecked = false;
            }

            // The loop runs over combo items while the array is sized from ChannelsList; the
            // rebuild keeps both counts equal.
            selectedChannels = new bool[Channels];
            for (chChecked = 0; chChecked < chnnelsCombo.Items.Cast<CheckBox>().Count(); chChecked++)
            {
                selectedChannels[chChecked] =
                (chnnelsCombo.Items[chChecked] as CheckBox).IsChecked == true;
            }

            // Analysis rule, only when no NR record is loaded, outside single mode, and with more
            // than five channels. With nine source channels, fewer than two of channels 0-2
            // clears channels 3-5. Otherwise, unless both 1 and 2 are ticked, channels 3, 4 and
            // 5 are cleared, and channel 0 too unless it would be the only one left.
            if (!FileData.IsNRRecordLoaded && !SingleMode && Channels > 5 && IsAnalizeSelectionMode)
            {
                bool[] Ch = FileData.ChannelsSource;
                var countPluginLoadCh = Ch.Count(a => a == true);
                if (countPluginLoadCh == 9)
                {
                    int ecgCount = 0;
                    for (int ch = 0; ch < 3; ch++)
                    {
                        if (selectedChannels[ch])
                            ++ecgCount;
                    }
                    if (ecgCount < 2)
                    {
                        selectedChannels[3] = selectedChannels[4] = selectedChannels[5] = false;
                    }
                }
                else if (!(selectedChannels[1] && selectedChannels[2]))
                {
                    // Example with fewer than nine source channels: ticks {0, 1, 3, 4} lack
                    // channel 2, so 3 and 4 are cleared, then 0 is cleared because 1 remains,
                    // leaving only channel 1.
                    selectedChannels[3] = selectedChannels[4] = selectedChannels[5] = false;
                    if (selectedChannels.Skip(1).Any(a => a))
                        selectedChannels[0] = false;
                }
            }
            // A new list instance always differs from the old one, so the callback fires and the
            // boxes are rebuilt to show channels the rule cleared.
            ChannelsList = new List<bool>(selectedChannels);

            if(ChannelChangedEvent!=null)
                ChannelChangedEvent();
        }

        /// <summary>
        /// Boxes whose IsChecked is null are counted as selected, since only false is skipped.
        /// </summary>
        private int ChannelsToShow()
        {
            int countChannels = 0;
            foreach (CheckBox comb in chnnelsCombo.Items)
            {
                if (comb.IsChecked == false)
                    continue;

                countChannels++;
            }
            return countChannels;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every dependency property change, inherited ones included, is forwarded under the
        /// property's registered name.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(e.Property.Name));
        }
    }
}
