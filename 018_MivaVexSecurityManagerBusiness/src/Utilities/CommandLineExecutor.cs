/*
 * Runs an external program without a window and captures its standard output, either synchronously
 * as a StreamReader or asynchronously as a string. Both methods read the whole output before they
 * wait for the process to exit.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class CommandLineExecutor
    {
        /// <summary>
        /// Runs the commands
        /// </summary>
        /// <returns>Returns a System.IO.StreamReader with the console output</returns>
        internal StreamReader Execute(string fileName, string arguments)
        {
            var pr = new Process
            {
                StartInfo = { FileName = fileName, Arguments = arguments, UseShellExecute = false, CreateNoWindow = true,
                    RedirectStandardOutput = true, RedirectStandardInput = true}
            };

            pr.Start(); // Start the process
            // Reading to the end before WaitForExit avoids a deadlock in which a child blocked on
            // a full output pipe never exits.
            string output = pr.StandardOutput.ReadToEnd();
            pr.WaitForExit(); //wait for process to exit
            var encoding = pr.StandardOutput.CurrentEncoding;
            // The captured text is re-encoded into an in-memory stream with the same encoding, so
            // the returned reader stays usable after Close.
            StreamReader str = new StreamReader(new MemoryStream(encoding.GetBytes(output)), encoding);
            pr.Close(); //close the process
            return str;
        }

        public static async Task<string> ExecuteAsync(string executable, string arguments = "")
        {
            var start = new ProcessStartInfo
            {
                FileName = executable,
                Arguments = arguments,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };

            var process = new Process
            {
                StartInfo = start
            };
            process.Start();

            // The full read completes before the synchronous WaitForExit that follows it.
            var output = await process.StandardOutput.ReadToEndAsync();
            process.WaitForExit();

            return output;
        }
    }
}
