/*
 * Checks what the trace file records when tracing is on, both in one-command mode and in line
 * mode.
 */
namespace cmdlet.Tests
{
    using System.IO;
    using Xunit;

    /// <summary>The trace flag 1 appends to bin\MSEXCHCmdlet.txt under PATROL_HOME.</summary>
    public class TraceTests
    {
        [Fact]
        public void AOneShotRunTracesItsInputAndResult()
        {
            string home = Agent.NewHome(withAgent: true);

            // The second 1 is the trace flag; the one-shot form logs the command, its success and
            // its results.
            Agent.Run(home, "", "2010", "1", "1", "Get-Date");

            string trace = File.ReadAllText(home + "bin\\MSEXCHCmdlet.txt");
            Assert.Contains("Input Argument command :  Get-Date", trace);
            Assert.Contains("Command successfully executed", trace);
            Assert.Contains("Input Command Results: ", trace);
        }

        [Fact]
        public void LineModeWritesTheHeaderOnceForTwoTracedLines()
        {
            string home = Agent.NewHome(withAgent: true);

            // In line mode the leading digit of each line is its trace flag, and the whole line,
            // digit included, is logged.
            Agent.Run(home, "1 Get-Date\n1 $c = 1\n", "2010", "0");

            string[] trace = File.ReadAllLines(home + "bin\\MSEXCHCmdlet.txt");
            Assert.Single(trace, line => line.Contains("Start of Cmdlet Trace"));
            Assert.Contains("Input command : 1 Get-Date", trace);
            Assert.Contains("Input command : 1 $c = 1", trace);
        }
    }
}
