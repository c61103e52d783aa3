// Stand-in for the Shimmer wearable-sensor link the main window stops when the records tab is
// shown. It talks to no sensor: nothing in VALLEVEX starts a stream, so StopStream has no stream to
// stop and returns at once. Only the member VALLEVEX calls (MainWindow.ArchiveExport.xaml.cs).
// Compiled into VALLEVEX.exe (VALLEVEX.csproj links this file), in the namespace VALLEVEX calls it by.

namespace VALLEVEX.Data.Static.Device
{
    internal static class Shimmer
    {
        internal static void StopStream()
        {
        }
    }
}
