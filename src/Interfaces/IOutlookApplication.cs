/*
 * Declares the late-bound COM contract that OutlookClient exposes. InterfaceIsIDispatch makes
 * callers reach members through IDispatch, and each DispId fixes the dispatch number a script
 * uses, so renumbering or reusing one breaks existing callers. InstallPath, Name and AppRunning
 * are repeated here so that callers using only this interface can reach them.
 */
using System.Runtime.InteropServices;
using System.Collections;


namespace MailExport.Interfaces
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOutlookApplication
    {
        
        /// <summary>
        /// Ids 1 to 13 must stay unique within this interface, and a new member needs an unused id.
        /// </summary>
        [DispId(1)]
        void SendTestMessage(string ToAddress);
        
        [DispId(2)]
        void SendSingleMessage(string subject, string message, string toAddress, bool saveOnly, Hashtable ccAddresses = null, Hashtable attachments = null);

        [DispId(3)]
        void SendAllMessages(string fileInfoPath, bool saveOnly, bool generateReport, string reportHeader, System.Collections.Hashtable globalAttachments = null);
        
        [DispId(4)]
        string Error
        {
            set;
            get;
        }
        
        [DispId(5)]
        void SendAndReceive(bool forceDialogDisplay);

        [DispId(6)]
        void CreateNote(string noteText, int left, int top);

        [DispId(7)]
        object ReturnAllNotes();

        /// <summary>
        /// Read-only in this contract, although IWindowsApplication declares a setter for the same
        /// property.
        /// </summary>
        [DispId(8)]
        string InstallPath
        {
            get;
        }

        [DispId(9)]
        string Name
        {
            get;
        }

        [DispId(10)]
        bool AppRunning();

        [DispId(11)]
        void SendTableMessage(string toAddress, string subject, string messageText, string htmlTable, bool saveOnly);

        [DispId(12)]
        void SendHTMLMessage(string subject, string message, string toAddress, bool saveOnly, Hashtable ccAddresses = null, Hashtable attachments = null);

        [DispId(13)]
        void SendHTMLMessageFrom(string subject, string message, string toAddress, bool saveOnly, string fromAddress, Hashtable ccAddresses = null, Hashtable attachments = null);




    }
}
