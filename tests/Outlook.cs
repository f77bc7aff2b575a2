using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace MailExport.Tests
{
    /// <summary>
    /// All tests share the App Paths key, the outlook process and Temp.htm, so they run in one
    /// collection, one after another; the outlook processes they start are stopped at the end.
    /// </summary>
    [CollectionDefinition("Outlook")]
    public class Outlook : ICollectionFixture<Outlook>, IDisposable
    {
        public const string AppPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\outlook.EXE";

        public static void Stop()
        {
            foreach (Process process in Process.GetProcessesByName("outlook"))
            {
                process.Kill();
                process.WaitForExit();
            }
            // WaitForExit returns at once for a program that this process did not start, such as
            // one an earlier run left behind; it stays listed for a while after it is killed.
            for (int i = 0; i < 200 && Process.GetProcessesByName("outlook").Length > 0; i++)
            {
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Points the Outlook stand-in at a new, empty store.
        /// </summary>
        public static string NewStore()
        {
            string store = Path.Combine(Path.GetTempPath(), "mailexport-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("OUTLOOK_STORE", store);
            return store;
        }

        /// <summary>
        /// The items of one store folder, oldest first.
        /// </summary>
        public static string[] Items(string store, string folder)
        {
            return Directory.GetFiles(Path.Combine(store, folder)).OrderBy(f => f).Select(File.ReadAllText).ToArray();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
