using System;
using System.IO;
using Microsoft.Win32;
using SOLNOTIX.Harmony.OpenPluginCommon.R24;
using Xunit;

// The registry, the log and the stand-in's documents are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLNOTIX.Harmony.Tests
{
    /// <summary>
    /// Points SolutionVariables at a test folder before anything logs, and gives each test a fresh folder.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        /// <summary>
        /// Fixed across runs; only the per-test folders under it are deleted.
        /// </summary>
        protected static readonly string Root = Path.Combine(Path.GetTempPath(), "solnotix-tests");

        /// <summary>
        /// Logger reads the log path only once, so it must be set before any test logs.
        /// </summary>
        static HostTest()
        {
            SolutionVariables.HARMONY_AUTODESK_PLUGINS_LOGFILE = Path.Combine(Root, "harmony.log");
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        protected readonly string Folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));

        protected HostTest() => Directory.CreateDirectory(Folder);

        /// <summary>
        /// Deletes recursively; Root and the log stay.
        /// </summary>
        public virtual void Dispose() => Directory.Delete(Folder, true);

        /// <summary>Marks Harmony desktop installed as the given version, or not installed for null.</summary>
        protected static void MarkHarmony(string version)
        {
            const string update = @"Software\Pencil 9\Harmony\Update";
            if (version == null)
                Registry.CurrentUser.DeleteSubKeyTree(update, false);
            else
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(update))
                    key.SetValue("CurrentVersion", version);
        }

        /// <summary>Runs an action with the given answers on standard input and returns what it printed.</summary>
        protected static string Run(Action action, string input = "")
        {
            // Saved so the finally can restore the real console even when the action throws.
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
            }
            return output.ToString();
        }
    }
}
