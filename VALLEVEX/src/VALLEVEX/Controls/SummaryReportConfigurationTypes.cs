/*
 * Three summary report layouts: with a table, textual, or custom.
 */
namespace VALLEVEX.Controls
{
    public enum SummaryReportConfigurationTypes { WithTable, Textual, Custom }
}
