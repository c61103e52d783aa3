/*
 * Builds the lead-state object that matches a ChannelsAmount value, twelve or three channels, and
 * returns it as AbstractLeadsState.
 */
using System;

namespace VALLEVEX.IO.NVECGWrapper
{
    public static class LeadsStateCreator
    {
        public static AbstractLeadsState Create(ChannelsAmount channelsAmount)
        {
            AbstractLeadsState leadsState = null;

            switch (channelsAmount)
            {
                case ChannelsAmount.Twelve:
                    leadsState = new LeadsState12Channels();
                    break;
                case ChannelsAmount.Three:
                    leadsState = new LeadsState3Channels();
                    break;
                // Any other value, including an undefined number cast to the enum, throws here, so
                // Create never returns null.
                default:
                    throw new Exception("NO CHANNELS AMOUNT SELECTED");
            }

            return leadsState;
        }
    }
}
