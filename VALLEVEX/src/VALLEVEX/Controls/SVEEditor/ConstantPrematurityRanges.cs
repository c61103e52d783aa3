/*
 * Supplies the fixed prematurity bounds, -50 to 100, used by the histogram and the percentage
 * converter.
 */
using System.Windows;

namespace VALLEVEX.Controls.SVEEditor
{
    public class ConstantPrematurityRanges
    {        
        public static int Minimum_Range
        {
            get { return -50; }
        }

        public static int Maximum_Range
        {
            get { return 100; }
        }

    }

}
