// Stand-in for the obfuscator's run-time start-up call of ECGalgProc (Bootstrap.Bootstrapper):
// the calls it left in the code have nothing to prepare.
namespace Bootstrap
{
    public static class Bootstrapper
    {
        public static void Warmup()
        {
        }
    }
}
