/*
 * Runs the collector's command-line entry point with the console output captured, and checks which
 * messages each combination of switches prints or leaves out.
 */
using System;
using System.IO;
using System.Reflection;
using MivaVex.SPDocKit.Collector;
using Xunit;

namespace Security.Tests.SPDocKit
{
    [Collection("SPDocKit")]
    public class ProgramTests
    {
        /// <summary>
        /// Runs the collector's Main as the command line would, and gives what it printed.
        /// </summary>
        private static string run(params string[] args)
        {
            // The static flag is reset before each run so that a value left by an earlier run does
            // not carry over.
            Program._additonalLogging = false;
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Main is non-public, so reflection finds it. The argument array is wrapped in an
                // object array to be passed as its single parameter, and any exception arrives
                // wrapped in a TargetInvocationException.
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void NoArguments_EndsWithoutActionOrOutput()
        {
            Assert.Equal("", run());
        }

        [Theory]
        [InlineData("/x", "Unknown argument: /x", "Supported arguments are")]
        [InlineData("/log /help", "Unknown argument: /help\nSupported arguments are: \n/rs - restart service\n/cs - create snapshot\n/log - log actions", "Collector is exiting")]
        [InlineData("/LOG", "Collector is exiting...", "Unknown argument")]
        [InlineData("/cs /rs /log", "Restarting service...", "Collector is initializing")]
        [InlineData("/cs", "Farm exists: False", "Restarting service")]
        public void Switches_ChooseWhatRuns(string commandLine, string printed, string notPrinted)
        {
            // Splitting on single spaces gives one argument per switch. "/LOG" runs without an
            // unknown-argument message, so switches are matched regardless of case.
            string output = run(commandLine.Split(' '));

            Assert.Contains(printed, output);
            Assert.DoesNotContain(notPrinted, output);
        }
    }
}
