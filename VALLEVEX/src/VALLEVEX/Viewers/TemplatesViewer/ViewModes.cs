/*
 * Templates viewer modes; Templates is 0 and default.
 */
namespace VALLEVEX.Viewers.TemplatesViewer
{
    public enum ViewModes
    {
        Templates = 0,
        Editor = 1
    }
}
