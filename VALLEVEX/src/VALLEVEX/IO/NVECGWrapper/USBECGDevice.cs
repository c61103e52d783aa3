
/*
 * Device subclass that passes 0 to the base constructor; Init hands channel count, rate and mode
 * to the native wrapper, which fills _mv_in_1_Num.
 */
namespace VALLEVEX.IO.NVECGWrapper
{
    public class USBECGDevice : AbstractECGDevice
    {
        public USBECGDevice(SampleRate sampleRate)
            : base(sampleRate, 0)
        {
        }

        protected override void Init()
        {
            NativeMethodsWrapper.Instance.InitDevice(this.ChannelsAmount, this.SampleRate, out _mv_in_1_Num, _mode);
        }
    }
}
