// The start runs an input script to its end.
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void InputScriptRunsToItsEnd()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "# frame path value\n2 <Keyboard>/space 1\n3 <Keyboard>/space 0\n");
            Assert.Equal(0, Start.Program.Main(new[] { file }));
            Assert.True(UnityEngine.StandIn.Engine.Frame > 3);
        }
    }
}
