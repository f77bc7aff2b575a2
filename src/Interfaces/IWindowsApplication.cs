/*
 * Declares the IDispatch contract for a desktop application wrapper: checking and launching the
 * process, its install path and its name, with fixed DispIds for late-bound callers.
 */
using System.Runtime.InteropServices;

namespace MailExport.Interfaces
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWindowsApplication
    {
        [DispId(1)]
        bool AppRunning();

        [DispId(2)]
        bool LaunchApp(bool minimized);

        [DispId(3)]
        string InstallPath
        {
            get;
            set;
        }

        [DispId(4)]
        string Name
        {
            get;
            set;
        }

        [DispId(5)]
        void InitializeClass(string exeName);
    }
}
