/*
 * File format codes; None is 0 and the default value.
 */
namespace VALLEVEX.IO.DATRIX
{
    public enum DataFormat
    {
        None = 0,
        VX3 = 1,
        VNL = 2,
        VX3Plus = 3
    }
}
