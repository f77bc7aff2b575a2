/*
 * Checks that WindowsApplication finds a program through its App Paths registry entry and that it
 * can launch the program and see it running, with Outlook as the installed program.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace MailExport.Tests
{
    [Collection("Outlook")]
    public class WindowsApplicationTests
    {
        [Fact]
        public void InitializeClassFindsAnInstalledProgram()
        {
            WindowsApplication app = new WindowsApplication();
            app.InitializeClass("outlook");

            Assert.Equal("outlook", app.Name);
            Assert.True(File.Exists(app.InstallPath + "outlook.exe"));
        }

        [Fact]
        public void AProgramThatIsNotInstalledIsNotFound()
        {
            // A program with no App Paths entry throws a NullReferenceException whose message adds
            // .exe to the name.
            NullReferenceException e = Assert.Throws<NullReferenceException>(() => new WindowsApplication("nosuchprogram"));
            Assert.Equal("The application nosuchprogram.exe could not be found", e.Message);
        }

        [Fact]
        public void LaunchAppStartsTheProgramAndAppRunningSeesIt()
        {
            Outlook.Stop();
            WindowsApplication app = new WindowsApplication("outlook");
            Assert.False(app.AppRunning());

            Assert.True(app.LaunchApp(true));
            Assert.True(app.AppRunning());
        }

        [Fact]
        public void LaunchAppStartsAProgramRegisteredWithoutATrailingSeparator()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(Outlook.AppPaths, true);
            string path = key.GetValue("Path").ToString();
            // Removes a trailing '/' from the registered Path, which the finally block restores;
            // LaunchApp must still find the program.
            key.SetValue("Path", path.TrimEnd('/'));
            try
            {
                Outlook.Stop();
                WindowsApplication app = new WindowsApplication("outlook");
                Assert.True(app.LaunchApp(true));
                Assert.True(app.AppRunning());
            }
            finally
            {
                key.SetValue("Path", path);
            }
        }

        [Fact]
        public void LaunchAppWithNoFileStartsNothing()
        {
            // A folder name that does not exist, ending in a separator: LaunchApp reports false
            // instead of throwing.
            WindowsApplication app = new WindowsApplication { Name = "outlook", InstallPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/" };

            Assert.False(app.LaunchApp(false));
        }
    }
}
