/*
 * Mask kinds Any, Integer or Decimal; the default value is Any.
 */
namespace VALLEVEX.Data.Masks
{
    public enum MaskType
    {
        Any = 0,
        Integer = 1,
        Decimal = 2
    }
}
