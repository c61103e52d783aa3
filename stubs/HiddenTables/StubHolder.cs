// Stand-in for the obfuscator's run-time placeholder call of VALLEVEX (Platform.StubHolder):
// the calls it left in the code do nothing.
namespace Platform
{
    public static class StubHolder
    {
        public static void DoNothing()
        {
        }
    }
}
