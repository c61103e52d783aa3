/*
 * Paints each noisy region in the global collection as a translucent grey band across the view's
 * full height, but only once the file is analysed, mapping sample indices to horizontal pixels.
 */
using System.Windows;
using System.Windows.Media;
using VALLEVEX.Data;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Viewers.ST.Controls
{
    public static class DDDNoisyRegionsRenderFor
    {
        #region DrawOnFor(time tool)

        public static void RenderNR(DrawingContext dc, Size size)
        {
            if (FileData.IsAnalised && Collections.GlobalNoisyRegionCollection.Count > 0)
            {
                // Samples per pixel. For example, 10000 samples over 500 pixels gives 20, so a
                // region from sample 2000 to 4000 spans x 100 to 200.
                double zoomfactor = FileData.ChannelLength / size.Width;

                double x0 = 0;
                double x1 = 0;

                foreach (var nr in Collections.GlobalNoisyRegionCollection)
                {
                    x0 = nr.StartSample / zoomfactor;
                    x1 = nr.EndSample / zoomfactor;

                    Rect rect = new Rect(x0, 0, x1 - x0, size.Height);
                    dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x7f, 0xcc, 0xcc, 0xcc)), null, rect);
                }
            }
        }
        #endregion
    }
}
