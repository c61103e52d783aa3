/*
 * Data kinds Sex, OrderID and Undefined, numbered from 0.
 */
namespace VALLEVEX.IO.NR_Recorder
{
    public enum DataType
    {
        Sex = 0,
        OrderID = 1,
        Undefined = 2
    }
}
