/*
 * Maps a cable's wire count to a channel count: four wires give three channels, ten give twelve,
 * and anything else throws CableException.
 */
using VALLEVEX.Data.Tools;

namespace VALLEVEX.IO.NVECGWrapper
{
    public sealed class ChannelsAmountConverter
    {
        public ChannelsAmount Convert(CableWiresAmount wiresAmount)
        {
            ChannelsAmount channelsAmount;

            // The localized message is looked up on every call, even when the wire count is valid.
            string wires_CountString = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue(
                "Helpers_NVECGWrapper", "i_CyvarioCable_Wires_Count");
            if (wiresAmount == CableWiresAmount.Four)
            {
                channelsAmount = ChannelsAmount.Three;
            }
            else if (wiresAmount == CableWiresAmount.Ten)
            {
                channelsAmount = ChannelsAmount.Twelve;
            }
            else
            {
                throw new CableException(wires_CountString);
            }

            return channelsAmount;
        }
    }
}
