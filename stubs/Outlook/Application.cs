/*
 * Stand-in for Outlook and its interop assembly, to build and run MailExport here. It does
 * Outlook's work plainly on disk: the store is the folder named by the environment variable
 * OUTLOOK_STORE (default: outlook-store in the temp folder), holding the folders Drafts, Outbox,
 * Sent Items and Notes, and accounts.txt with one SMTP address a line. Items are saved as readable
 * text files; Send moves a mail to Outbox and SendAndReceive moves Outbox to Sent Items. Items, the
 * namespace and the Notes folder are handed out as COM wrappers, as Outlook's are.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// CreateItem: any item type other than olNoteItem gives a mail in this stub, while Outlook
    /// creates an item of the type asked for, such as a contact or a task.
    /// </summary>
    public class Application
    {
        private readonly string _root;

        /// <summary>
        /// Opens the store, creating its folders; fails with a COMException when that cannot be
        /// done, as Outlook does when it cannot open its data file.
        /// </summary>
        public Application()
        {
            _root = Environment.GetEnvironmentVariable("OUTLOOK_STORE") ?? Path.Combine(Path.GetTempPath(), "outlook-store");
            try
            {
                foreach (string folder in new[] { "Drafts", "Outbox", "Sent Items", "Notes" })
                {
                    Directory.CreateDirectory(Path.Combine(_root, folder));
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new COMException("Cannot open the Outlook store " + _root + ": " + e.Message);
            }
        }

        public NameSpace Session
        {
            get { return GetNamespace("MAPI"); }
        }

        public object CreateItem(OlItemType ItemType)
        {
            return ComWrapper.Wrap(ItemType == OlItemType.olNoteItem ? (object)new Note(_root, null) : new Mail(_root));
        }

        public NameSpace GetNamespace(string Type)
        {
            return (NameSpace)ComWrapper.Wrap(new Store(_root));
        }
    }

    abstract class Item
    {
        protected readonly string Root;
        protected string FileName;

        protected Item(string root, string fileName)
        {
            Root = root;
            FileName = fileName;
        }

        protected abstract string Folder { get; }

        protected abstract string Text();

        public void Save()
        {
            if (FileName == null)
            {
                FileName = DateTime.UtcNow.Ticks.ToString("D19") + "-" + Guid.NewGuid().ToString("N") + ".txt";
            }
            File.WriteAllText(Path.Combine(Root, Folder, FileName), Text());
        }

        public void Close(OlInspectorClose SaveMode)
        {
            if (SaveMode == OlInspectorClose.olSave)
            {
                Save();
            }
        }
    }

    class Mail : Item, MailItem, Recipients, Attachments
    {
        private readonly List<Person> _recipients = new List<Person>();
        private readonly List<string> _attachments = new List<string>();

        public Mail(string root) : base(root, null)
        {
        }

        public string Subject { get; set; } = "";
        public string Body { get; set; } = "";
        public string HTMLBody { get; set; } = "";
        public string To { get; set; } = "";
        public Account SendUsingAccount { get; set; }
        public Recipients Recipients { get { return this; } }
        public Attachments Attachments { get { return this; } }

        protected override string Folder
        {
            get { return "Drafts"; }
        }

        public Recipient Add(string Name)
        {
            Person person = new Person { Name = Name, Type = (int)OlMailRecipientType.olTo };
            _recipients.Add(person);
            return person;
        }

        /// <summary>
        /// Type and Position are ignored in this stub, which only records a line of text per
        /// attachment; Outlook uses them for the kind of attachment and its place in the body.
        /// </summary>
        public void Add(object Source, object Type, object Position, object DisplayName)
        {
            string source = Source.ToString();
            if (!File.Exists(source))
            {
                throw new COMException("Cannot find the attachment " + source + ".");
            }
            _attachments.Add(DisplayName + " <- " + source + " (" + File.ReadAllBytes(source).Length + " bytes)");
        }

        /// <summary>
        /// Does nothing in this stub, whereas Outlook opens the item in an inspector window.
        /// </summary>
        public void Display(object Modal)
        {
        }

        /// <summary>
        /// Moves the saved mail to Outbox; fails with a COMException when it has no recipient or one
        /// that is not an e-mail address.
        /// </summary>
        public void Send()
        {
            List<string> names = Names(OlMailRecipientType.olTo).Concat(Names(OlMailRecipientType.olCC)).ToList();
            if (names.Count == 0)
            {
                throw new COMException("The mail has no recipient.");
            }
            // Here each recipient must look like an address; Outlook instead resolves each name
            // against its address books, so a display name it can resolve would still send there.
            string notAnAddress = names.FirstOrDefault(n => !Regex.IsMatch(n, @"^[^@\s]+@[^@\s]+$"));
            if (notAnAddress != null)
            {
                throw new COMException("'" + notAnAddress + "' is not an e-mail address.");
            }
            Save();
            File.Move(Path.Combine(Root, Folder, FileName), Path.Combine(Root, "Outbox", FileName));
        }

        private IEnumerable<string> Names(OlMailRecipientType type)
        {
            IEnumerable<string> to = type == OlMailRecipientType.olTo ? (To ?? "").Split(';') : new string[0];
            return to.Concat(_recipients.Where(r => r.Type == (int)type).Select(r => r.Name)).Select(n => n.Trim()).Where(n => n != "");
        }

        protected override string Text()
        {
            return "Subject: " + Subject + "\nTo: " + string.Join("; ", Names(OlMailRecipientType.olTo)) + "\nCC: " + string.Join("; ", Names(OlMailRecipientType.olCC))
                + "\nFrom: " + (SendUsingAccount == null ? "" : SendUsingAccount.SmtpAddress)
                + string.Concat(_attachments.Select(a => "\nAttachment: " + a))
                + "\nBody:\n" + Body + "\nHTMLBody:\n" + HTMLBody + "\n";
        }
    }

    class Person : Recipient
    {
        public string Name;
        public int Type { get; set; }
    }

    class Note : Item, NoteItem
    {
        public Note(string root, string fileName) : base(root, fileName)
        {
        }

        public string Body { get; set; } = "";
        public int Left { get; set; }
        public int Top { get; set; }

        protected override string Folder
        {
            get { return "Notes"; }
        }

        protected override string Text()
        {
            return "Left: " + Left + "\nTop: " + Top + "\nBody:\n" + Body;
        }

        public static Note Load(string root, string path)
        {
            string[] lines = File.ReadAllText(path).Split(new[] { '\n' }, 4);
            return new Note(root, Path.GetFileName(path)) { Left = int.Parse(lines[0].Substring(6)), Top = int.Parse(lines[1].Substring(5)), Body = lines[3] };
        }
    }

    class Store : NameSpace
    {
        private readonly string _root;

        public Store(string root)
        {
            _root = root;
        }

        /// <summary>
        /// The argument is ignored and nothing leaves the machine: Outbox files are only moved to
        /// Sent Items, while Outlook transmits them and shows its progress dialog when asked to.
        /// </summary>
        public void SendAndReceive(bool showProgressDialog)
        {
            foreach (string file in Directory.GetFiles(Path.Combine(_root, "Outbox")))
            {
                File.Move(file, Path.Combine(_root, "Sent Items", Path.GetFileName(file)));
            }
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            // FolderType is ignored: each call returns a fresh Notes folder read from disk, while
            // Outlook returns the default folder of the type given.
            return new NotesFolder(_root);
        }

        public Accounts Accounts
        {
            get { return new AccountList(Path.Combine(_root, "accounts.txt")); }
        }
    }

    class NotesFolder : MAPIFolder, Items
    {
        private readonly List<Note> _notes;

        public NotesFolder(string root)
        {
            _notes = Directory.GetFiles(Path.Combine(root, "Notes")).OrderBy(f => f).Select(f => Note.Load(root, f)).ToList();
        }

        public Items Items { get { return this; } }
        public int Count { get { return _notes.Count; } }
        public object this[object Index] { get { return _notes[(int)Index - 1]; } }
    }

    class AccountList : Accounts
    {
        private readonly string _file;

        public AccountList(string file)
        {
            _file = file;
        }

        public IEnumerator GetEnumerator()
        {
            string[] lines = File.Exists(_file) ? File.ReadAllLines(_file) : new string[0];
            return lines.Select(l => l.Trim()).Where(l => l != "").Select(l => (Account)new SmtpAccount(l)).GetEnumerator();
        }
    }

    class SmtpAccount : Account
    {
        public SmtpAccount(string smtpAddress)
        {
            SmtpAddress = smtpAddress;
        }

        public string SmtpAddress { get; }
    }

    [ComImport, Guid("8a26968c-c4ee-4281-ae63-960e86aa4fd3")]
    class ComObject
    {
    }

    /// <summary>
    /// Hands out a managed object as a COM wrapper, which Marshal.FinalReleaseComObject accepts;
    /// as a custom marshaler it does the same for the folder that GetDefaultFolder returns.
    /// </summary>
    class ComWrapper : ICustomMarshaler
    {
        public static ICustomMarshaler GetInstance(string cookie)
        {
            return new ComWrapper();
        }

        public static object Wrap(object managed)
        {
            return Marshal.GetTypedObjectForIUnknown(Marshal.GetIUnknownForObject(managed), typeof(ComObject));
        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            return (MAPIFolder)Marshal.GetTypedObjectForIUnknown(pNativeData, typeof(ComObject));
        }

        public IntPtr MarshalManagedToNative(object ManagedObj)
        {
            return Marshal.GetIUnknownForObject(ManagedObj);
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
        }

        public void CleanUpManagedData(object ManagedObj)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }
    }
}
