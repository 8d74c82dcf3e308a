/*
 * Runs commands one per line from standard input and checks how answers are separated, that
 * variables persist between lines, and that bad lines still get an answer.
 */
namespace cmdlet.Tests
{
    using Xunit;

    /// <summary>One command a line from standard input; the end of input ends the program.</summary>
    public class StandardInputTests
    {
        static string[] Answers(string input)
        {
            // Each answer ends with the separator, so splitting leaves an empty last element; for
            // example, two lines give three parts.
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
            // The leading x is not a digit, yet $b is still 7 on the next line, so the command ran
            // anyway.
            string[] answers = Answers("x $b = 7\n0 $b\n");

            Assert.Equal(3, answers.Length);
            Assert.StartsWith("\r\nError in script : ", answers[0]);
            Assert.Equal("7", answers[1].Trim());
        }

        [Fact]
        public void LinesShorterThanTwoCharactersAreAnsweredAndTheEndOfInputEndsTheProgram()
        {
            // An empty line and a lone 1 each get an answer, so four lines give five parts and the
            // value of $d is the fourth.
            var (exitCode, output) = Agent.Run(Agent.NewHome(withAgent: true), "\n1\n0 $d = 8\n0 $d\n", "2010", "0");

            string[] answers = output.Split("<---#--->\n");
            Assert.Equal(0, exitCode);
            Assert.Equal(5, answers.Length);
            Assert.StartsWith("\r\nError in script : ", answers[0]);
            Assert.Equal("8", answers[3].Trim());
        }
    }
}
