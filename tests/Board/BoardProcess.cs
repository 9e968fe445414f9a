using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace comlanmenotelvonia.Tests.Board
{
    /// <summary>
    /// The stand-in board started by stubs/start-board.sh on its own port name; Dispose stops the
    /// script, which stops socat and the board. The runner needs LD_PRELOAD of the pty library.
    /// </summary>
    public class BoardProcess : IDisposable
    {
        private readonly Process _script;

        public string PortName { get; }

        public BoardProcess(string portName, params string[] boardArgs)
        {
            PortName = portName;
            var args = new[] { Path.Combine(RepoRoot, "stubs", "start-board.sh"), "--port", portName }.Concat(boardArgs);
            _script = Process.Start(new ProcessStartInfo("bash", string.Join(" ", args.Select(a => $"\"{a}\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });

            string line;
            while ((line = _script.StandardOutput.ReadLine()) != null && !line.StartsWith("Board ready"))
            {
            }

            if (line == null)
            {
                throw new InvalidOperationException("The stand-in board did not start.");
            }
        }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "stubs", "start-board.sh")))
                {
                    dir = dir.Parent;
                }

                return dir.FullName;
            }
        }

        public void Dispose()
        {
            // The script's trap then stops socat and the board too.
            Terminate(_script);
        }

        /// <summary>
        /// Sends SIGTERM (Process.Kill sends SIGKILL, which leaves socat's links behind).
        /// </summary>
        public static void Terminate(Process process)
        {
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            process.WaitForExit(5000);
        }
    }

    /// <summary>
    /// Test classes that start a board run one after the other.
    /// </summary>
    [CollectionDefinition("Board", DisableParallelization = true)]
    public class BoardCollection
    {
    }
}
