/*
 * Returns the short channel names for a twelve-channel or three-channel setup, after ChannelNames
 * builds them for that amount; any other amount throws.
 */
using System;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.IO.NVECGWrapper
{
    public class ChannelNamesGenerator
    {
        public string[] GetChannelNames(ChannelsAmount channelsAmount)
        {
            string[] channels;
            ChannelNames names = new ChannelNames();
            names.BuildNamesForAmount(channelsAmount);
            // Copies the first twelve short names into a new array, so callers do not get the
            // ShortNames collection itself.
            if (channelsAmount == ChannelsAmount.Twelve)
            {
                string[] shortNames = new string[12];
                shortNames[0] = names.ShortNames[0];
                shortNames[1] = names.ShortNames[1];
                shortNames[2] = names.ShortNames[2];
                shortNames[3] = names.ShortNames[3];
                shortNames[4] = names.ShortNames[4];
                shortNames[5] = names.ShortNames[5];
                shortNames[6] = names.ShortNames[6];
                shortNames[7] = names.ShortNames[7];
                shortNames[8] = names.ShortNames[8];
                shortNames[9] = names.ShortNames[9];
                shortNames[10] = names.ShortNames[10];
                shortNames[11] = names.ShortNames[11];
                channels = shortNames;
            }
            else if (channelsAmount == ChannelsAmount.Three)
            {
                channels = new string[3]
                {
                    names.ShortNames[0],
                    names.ShortNames[1],
                    names.ShortNames[2]
                };
            }
            else
            {
                // Reached for any amount other than Twelve or Three, so a new ChannelsAmount value
                // needs its own branch here.
                throw new Exception("Количество каналов не определено!");
            }
            return channels;
        }
    }
}
