// Stand-in for the Shimmer wearable-sensor link the main window stops when the records tab is
// shown. It talks to no sensor: nothing in 005 starts a stream, so StopStream has no stream to
// stop and returns at once. Only the member 005 calls (MainWindow.ArchiveExport.xaml.cs).
// Compiled into VALLEVEX.dll (VALLEVEX.csproj links this file), in the namespace 005 calls it by.

namespace VALLEVEX.Data.Static.Device
{
    internal static class Shimmer
    {
        internal static void StopStream()
        {
        }
    }
}
