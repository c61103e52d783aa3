/*
 * Severity levels for GDTException; numbering starts at 1, so zero names neither.
 */
namespace QUADEBEX.Data {
    public enum GDTExceptionType { Critical = 1, Descriptive = 2};
}
