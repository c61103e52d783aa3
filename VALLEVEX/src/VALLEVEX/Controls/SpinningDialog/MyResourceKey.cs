using System.Windows;

namespace VALLEVEX.Controls.SpinningDialog
{
    /// <summary>
    /// Keys of the brushes a theme may give the wait dialog.
    /// </summary>
    public static class MyResourceKey
    {
        public static readonly ComponentResourceKey DialogBorderBackground = new ComponentResourceKey(typeof(MyResourceKey), "DialogBorderBackground");

        public static readonly ComponentResourceKey DialogViewBackground = new ComponentResourceKey(typeof(MyResourceKey), "DialogViewBackground");
    }
}
