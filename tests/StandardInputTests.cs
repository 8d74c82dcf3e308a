namespace cmdlet.Tests
{
    using Xunit;

    /// <summary>
    /// One command a line from standard input. The end of input ends the program with an
    /// exception, so only standard output is read.
    /// </summary>
    public class StandardInputTests
    {
        static string[] Answers(string input)
        {
            return Agent.Run(Agent.NewHome(withAgent: true), input, "2010", "0").Output.Split("<---#--->\n");
        }

        [Fact]
        public void EachAnswerEndsWithTheSeparatorAndStateStaysForTheNextLine()
        {
            string[] answers = Answers("0 $a = 2+3\n0 $a\n");

            Assert.Equal(3, answers.Length);
            Assert.Equal("", answers[2]);
            Assert.Equal("5", answers[1].Trim());
        }

        [Fact]
        public void AnErrorIsAnsweredWithItsText()
        {
            string[] answers = Answers("0 Get-Item /nonexistent\n");

            Assert.StartsWith("Error: Cannot find path '/nonexistent'", answers[0]);
        }

        [Fact]
        public void ALineWithoutADigitIsAnsweredAsAScriptErrorAndItsCommandStillRuns()
        {
            string[] answers = Answers("x $b = 7\n0 $b\n");

            Assert.Equal(4, answers.Length);
            Assert.StartsWith("\r\nError in script : ", answers[0]);
            Assert.Equal("7", answers[2].Trim());
        }
    }
}
