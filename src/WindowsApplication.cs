/*
 * Finds the folder holding a named executable and can report whether it is running and start it.
 * The constructor taking a name, or InitializeClass after the parameterless constructor, sets Name
 * and then resolves InstallPath. It throws when nothing is found. Lookup tries the App Paths
 * registry key first, then searches the program folders on ready fixed drives. LaunchApp builds
 * the full file name as InstallPath + Name + ".exe", so the name is kept without its extension.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using MailExport.Interfaces;
namespace MailExport
{
    /// <summary>
    /// Exposes no class interface to COM, so COM clients reach this class only through
    /// IWindowsApplication.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class WindowsApplication : IWindowsApplication
    {
        const string windowsSoftware = @"SOFTWARE\Microsoft\Windows\CurrentVersion";

        private string _installPath;
        private string _name;
        public WindowsApplication()
        {

        }

        /// <summary>
        /// Name must be set before GetInstallPath runs, because the lookup reads _name.
        /// </summary>
        public WindowsApplication(string exeName)
        {
            Name = exeName;
            InstallPath = GetInstallPath();
            if (InstallPath == "")
            {
                throw new NullReferenceException("The application " + exeName + ".exe could not be found");
            }
        }

        /// <summary>
        /// Gives an instance built with the parameterless constructor the same setup and failure
        /// rule as the named constructor.
        /// </summary>
        public void InitializeClass(string exeName)
        {
            Name = exeName;
            InstallPath = GetInstallPath();
            if (InstallPath == "")
            {
                throw new NullReferenceException("The application " + exeName + ".exe could not be found");
            }
        }

        protected string GetInstallPath()
        {
            string installPath = "";
            string appspath;
            string[] exePath;
            RegistryKey rk;
            // The key is HKLM\...\App Paths\<name>.EXE; a missing key returns null and leaves
            // installPath empty.
            rk = Registry.LocalMachine.OpenSubKey(windowsSoftware + "\\App Paths\\" + _name + ".EXE");
            if (!(rk == null))
            {
                 installPath = rk.GetValue("Path", "").ToString();
                 // The Path value is usually written without a trailing backslash, and LaunchApp
                 // appends the file name directly.
                 if (installPath != "" && !installPath.EndsWith(@"\"))
                 {
                     installPath += @"\";
                 }
                 rk.Close();
            }
            if (installPath == "")
            {
                // Starts empty so the Length check below is valid on drives where no search ran.
                exePath = new string[] { };
                foreach (DriveInfo currentDrive in DriveInfo.GetDrives())
                {
                    if (currentDrive.IsReady == true && currentDrive.DriveType == DriveType.Fixed)
                    {
                        if (Directory.Exists(currentDrive.RootDirectory.ToString() + "Program Files\\"))
                        {
                            appspath = currentDrive.RootDirectory.ToString() + "Program Files\\";
                            // The recursive search covers every folder under Program Files and can
                            // take a long time on a large drive.
                            exePath = FindFiles(appspath, _name + ".exe");
                            // Program Files (x86) is searched only when Program Files held no
                            // match.
                            if (exePath.Length == 0)
                            {
                                if (Directory.Exists(currentDrive.RootDirectory.ToString() + "Program Files (x86)\\"))
                                {
                                    appspath = currentDrive.RootDirectory.ToString() + "Program Files (x86)\\";
                                    exePath = FindFiles(appspath, _name + ".exe");
                                }
                            }
                        }
                        if (exePath.Length > 0)
                        {
                            installPath = exePath[0];
                            // Keeps the folder with its trailing backslash, e.g. "C:\Program
                            // Files\Foo\foo.exe" becomes "C:\Program Files\Foo\", so LaunchApp can
                            // append the file name directly.
                            installPath = installPath.Substring(0, installPath.LastIndexOf(@"\")+1);
                            // The first drive with a match wins, and later drives are not
                            // searched.
                            break;
                        }
                    }
                }
            }
            return installPath;
        }

        /// <summary>
        /// Finds fileName in folder and all its subfolders, as Directory.GetFiles with
        /// AllDirectories does, but skips a subfolder the user cannot read instead of failing the
        /// whole search.
        /// </summary>
        private static string[] FindFiles(string folder, string fileName)
        {
            List<string> found = new List<string>();
            try
            {
                found.AddRange(Directory.GetFiles(folder, fileName));
                foreach (string subFolder in Directory.GetDirectories(folder))
                {
                    found.AddRange(FindFiles(subFolder, fileName));
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            return found.ToArray();
        }

        public bool AppRunning()
        {
            // GetProcessesByName expects the process name without ".exe", which is the form Name
            // is stored in.
            if (Process.GetProcessesByName(Name).Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual bool LaunchApp(bool minimized)
        {

            ProcessStartInfo pi = new ProcessStartInfo();
            // Requires a non-empty path and an existing file; otherwise it returns false without
            // starting anything.
            if (InstallPath != "" && InstallPath != null && (File.Exists(InstallPath + _name + ".exe" )) == true)
            {
                pi.FileName = InstallPath + _name + ".exe";
                if (minimized == true)
                {
                  pi.WindowStyle =  ProcessWindowStyle.Minimized;
                  Process processTemp = Process.Start(pi);
                  // Blocks until the new process is idle and waiting for input; the normal-window
                  // branch returns as soon as the process has started.
                  processTemp.WaitForInputIdle();
                }
                else
                {
                    Process.Start(pi);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string InstallPath
        {
            get
            {
                return _installPath;
            }
            set
            {
                _installPath = value;
            }
        }
    }
}
