/*
 * Stand-in for Outlook and its interop assembly, to build and run MailExport here: the types and
 * members that MailExport calls, no more. The item, namespace and folder interfaces are COM
 * interfaces so that the wrappers handed out by Application can be released with
 * Marshal.FinalReleaseComObject, as MailExport does with Outlook's own objects.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Only the enum members in use are declared; Outlook's enums have more, such as olDiscard for
    /// closing and olBCC for recipients, with the same values for the members shown.
    /// </summary>
    public enum OlItemType { olMailItem = 0, olNoteItem = 5 }
    public enum OlInspectorClose { olSave = 0 }
    public enum OlMailRecipientType { olTo = 1, olCC = 2 }
    public enum OlAttachmentType { olByValue = 1 }
    public enum OlDefaultFolders { olFolderNotes = 12 }

    [ComImport, Guid("fcf0426e-4125-48c7-9345-15fb03fcce26"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface _MailItem
    {
        string Subject { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        string To { get; set; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        Account SendUsingAccount { get; set; }
        void Close(OlInspectorClose SaveMode);
        void Save();
        void Send();
        void Display(object Modal);
    }

    [ComImport, Guid("9894d8bb-29cd-41e1-8cf5-94a2ee73e7b8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface MailItem : _MailItem
    {
    }

    [ComImport, Guid("09753e51-5815-45dc-b356-1b8fb5f67ab6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface NoteItem
    {
        string Body { get; set; }
        int Left { get; set; }
        int Top { get; set; }
        void Close(OlInspectorClose SaveMode);
    }

    [ComImport, Guid("7089aeaa-2b68-4589-8690-c3147a005135"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface NameSpace
    {
        void SendAndReceive(bool showProgressDialog);
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(ComWrapper))]
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        Accounts Accounts { get; }
    }

    [ComImport, Guid("796ff252-06db-4156-9167-ab559d4c3abf"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface MAPIFolder
    {
        Items Items { get; }
    }

    public interface Items
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface Recipients
    {
        Recipient Add(string Name);
    }

    public interface Recipient
    {
        int Type { get; set; }
    }

    public interface Attachments
    {
        void Add(object Source, object Type, object Position, object DisplayName);
    }

    public interface Account
    {
        string SmtpAddress { get; }
    }

    public interface Accounts : IEnumerable
    {
    }
}
