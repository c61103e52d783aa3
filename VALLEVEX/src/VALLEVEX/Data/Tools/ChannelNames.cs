/*
 * Produces localized display names for recording channels and keeps them in two public lists, one
 * with short names and one with long names. InitializeNames first loads localized prefixes and
 * twelve lead labels. BuildNames or BuildNamesForAmount then clear both lists and refill them,
 * either with numbered prefixes for small channel counts or with the lead labels. The lists are
 * rebuilt whenever a new file starts loading, and on request when the culture changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using VALLEVEX.Data.Static;
using VALLEVEX.IO;
using VALLEVEX.IO.NVECGWrapper;

namespace VALLEVEX.Data.Tools
{
    public partial class ChannelNames
    {
        private string shortPrefix;
        private string longPrefix;
        /// <summary>
        /// Twelve localized lead labels in a fixed order (I, II, III, aVR, aVL, aVF, V1 to V6),
        /// read by position when building names.
        /// </summary>
        private string[] leadNames;
        public readonly List<string> ShortNames;
        public readonly List<string> LongNames;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChannelNames()
        {
            // Both lists start with twelve empty entries, so readers see a full-size list before
            // any file has set the real names.
            ShortNames = new List<string>(Enumerable.Repeat(string.Empty, 12).ToArray());
            LongNames = new List<string>(Enumerable.Repeat(string.Empty, 12).ToArray());
            gdb(this);
            InitializeNames();
            // Removing the handler before adding it keeps this instance from being subscribed
            // twice to the static event.
            Nerves.NewFileLoading -= OnNewFileLoading;
            Nerves.NewFileLoading += OnNewFileLoading;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNewFileLoading(object sender, EventArgs e)
        {
            // The labels are reloaded before rebuilding, so the new names use the current
            // culture's text.
            InitializeNames();
            RebuildNames();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildNames()
        {
            BuildNames(FileData.Channels);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildNames(int visibleChanns)
        {
            ShortNames.Clear();
            LongNames.Clear();
            // The branch depends on FileData.Channels, not on the argument. Below four channels
            // each name is a prefix plus a one-based number: with prefix "Ch" and 3 visible
            // channels the short list is Ch1, Ch2, Ch3.
            if (FileData.Channels < 4)
            {
                for (var i = 1; i <= visibleChanns; i++)
                {
                    ShortNames.Add(string.Format("{0}{1}", shortPrefix, i));
                    LongNames.Add(string.Format("{0}{1}", longPrefix, i));
                }
            }
            else
            {
                // Lead mode takes the first visibleChanns labels in order, so visibleChanns must
                // not exceed twelve, the length of leadNames.
                int num = 0;
                while (num < visibleChanns)
                {
                    ShortNames.Add(string.Format("{0}", leadNames[num]));
                    LongNames.Add(string.Format("{0}", leadNames[num]));
                    num++;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildNamesForAmount(ChannelsAmount channelCount)
        {
            ShortNames.Clear();
            LongNames.Clear();
            // Any other amount leaves both lists empty after the clears above.
            switch (channelCount)
            {
                case ChannelsAmount.Three:
                    // The loop bound is the enum's numeric value, so the number of names follows
                    // that value.
                    for (var i = 1; i <= (int)channelCount; i++)
                    {
                        ShortNames.Add(string.Format("{0}{1}", shortPrefix, i));
                        LongNames.Add(string.Format("{0}{1}", longPrefix, i));
                    }
                    break;
                case ChannelsAmount.Twelve:
                    {
                        int num = 0;
                        while (num < (int)channelCount)
                        {
                            ShortNames.Add(string.Format("{0}", leadNames[num]));
                            LongNames.Add(string.Format("{0}", leadNames[num]));
                            num++;
                        }
                        break;
                    }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeCurrentCultureChannelNames()
        {
            InitializeNames();
            // Without loaded file data only the cached labels change, and the lists keep their
            // previous contents until the next rebuild.
            if (FileData.IsInitialized)
            {
                RebuildNames();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeNames()
        {
            shortPrefix = (string)LocalizationHelper.GetLocalizedValue("MISC_CH_SHORT", "Ch");
            longPrefix = (string)LocalizationHelper.GetLocalizedValue("MISC_CH_LONG", "CH");
            leadNames = new string[]
            {
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_I", "I"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_II", "II"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_III", "III"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_AVR", "aVR"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_AVL", "aVL"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_AVF", "aVF"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_V1", "V1"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_V2", "V2"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_V3", "V3"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_V4", "V4"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_V5", "V5"),
                (string)LocalizationHelper.GetLocalizedValue("MISC_CH_V6", "V6")
            };
        }
    }
}
