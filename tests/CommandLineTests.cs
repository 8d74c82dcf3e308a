/*
 * Runs a single command given on the command line and checks that success prints 1 alone, while
 * any error prints 0 followed by the error text.
 */
namespace cmdlet.Tests
{
    using System.IO;
    using Xunit;

    /// <summary>One command from the command line: args[1] is 1, args[2] the trace flag.</summary>
    public class CommandLineTests
    {
        [Fact]
        public void ACommandThatSucceedsPrintsOneAndTheTraceFlagZeroWritesNoTrace()
        {
            string home = Agent.NewHome(withAgent: true);

            // The arguments are the version, 1 for one command, trace flag 0, then the command.
            var (_, output) = Agent.Run(home, "", "2010", "1", "0", "Get-Date");

            Assert.Equal("1\n", output);
            Assert.False(File.Exists(home + "bin\\MSEXCHCmdlet.txt"));
        }

        [Fact]
        public void ACommandThatWritesAnErrorPrintsZeroThenTheError()
        {
            // The words after the trace flag make up the command, so the path reaches Get-Item and
            // shows up in its error.
            var (_, output) = Agent.Run(Agent.NewHome(withAgent: true), "", "2010", "1", "0", "Get-Item", "/nonexistent");

            Assert.StartsWith("0\n", output);
            Assert.Contains("Cannot find path '/nonexistent'", output);
        }

        [Fact]
        public void ACommandThatDoesNotParsePrintsZeroThenTheScriptError()
        {
            var (_, output) = Agent.Run(Agent.NewHome(withAgent: true), "", "2010", "1", "0", "Get-Date", "(");

            Assert.StartsWith("0\n", output);
            Assert.Contains("Error in script : ", output);
        }
    }
}
