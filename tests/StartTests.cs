/*
 * Checks that without the agent executable under PATROL_HOME the program exits with code 0 and
 * writes nothing.
 */
namespace cmdlet.Tests
{
    using Xunit;

    public class StartTests
    {
        [Fact]
        public void WithoutTheAgentExecutableItExitsAtOnceAndPrintsNothing()
        {
            var (exitCode, output) = Agent.Run(Agent.NewHome(withAgent: false), "", "2010", "1", "0", "Get-Date");

            Assert.Equal(0, exitCode);
            Assert.Equal("", output);
        }
    }
}
