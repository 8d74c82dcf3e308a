/*
 * Checks that the version argument picks which snap-in module the runspace loads, by listing the
 * loaded module names.
 */
namespace cmdlet.Tests
{
    using Xunit;

    /// <summary>args[0] chooses the Exchange snap-in that the runspace loads.</summary>
    public class SnapInTests
    {
        [Theory]
        [InlineData("2007", "Microsoft.Exchange.Management.PowerShell.Admin")]
        [InlineData("2010", "Microsoft.Exchange.Management.PowerShell.E2010")]
        public void TheVersionLoadsItsSnapIn(string version, string snapIn)
        {
            var (_, output) = Agent.Run(Agent.NewHome(withAgent: true), "0 (Get-Module).Name\n", version, "0");

            // The expected output is the module name, a blank line, then the answer separator.
            Assert.Equal(snapIn + "\n\n<---#--->\n", output);
        }
    }
}
