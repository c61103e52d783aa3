using VALLEVEX.Data.Tools.Undo;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: the undo stack gives back the last step first and forgets the oldest beyond its limit.</summary>
    public class UndoStackTests
    {
        [Fact]
        public void LastStepComesBackFirst()
        {
            var stack = new LimitedStack<string>(5);
            stack.Push("a");
            stack.Push("b");

            Assert.Equal("b", stack.Pop());
            Assert.Equal("a", stack.Pop());
            Assert.Null(stack.Pop());
        }

        [Fact]
        public void OldestStepIsForgottenBeyondTheLimit()
        {
            var stack = new LimitedStack<string>(2);
            stack.Push("a");
            stack.Push("b");
            stack.Push("c");

            Assert.Equal(2, stack.Count);
            Assert.Equal(new[] { "b", "c" }, stack.ToArray());
        }
    }
}
