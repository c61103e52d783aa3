/*
 * Waits a given number of ticks by looping on DateTime.Now and, on each pass, pumping the WPF
 * dispatcher at Background priority, so pending UI work keeps running during the wait.
 */
using System;
using System.Windows;

namespace VALLEVEX
{
    public class Delay
    {
        public static void Yield(long ticks)
        {
            var until = DateTime.Now.AddTicks(ticks).Ticks;
            while (true)
            {
                var now = DateTime.Now;
                if (now.Ticks >= until)
                    break;
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Windows.Threading.DispatcherOperationCallback(delegate {return null;}), null);
            }
        }
    }
}
