using System;
using System.Collections;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Xunit;

namespace MailExport.Tests
{
    [Collection("Outlook")]
    public class OutlookClientTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test points OUTLOOK_STORE at a store
        /// of its own before its first client is built and sees no items left by other tests.
        /// </summary>
        private readonly string _store = Outlook.NewStore();

        [Fact]
        public void ConnectStartsOutlookWhenItIsNotRunning()
        {
            // With every outlook process killed first, AppRunning can only be true if constructing
            // the client started it.
            Outlook.Stop();
            OutlookClient client = new OutlookClient();

            Assert.True(client.AppRunning());
            Assert.Equal("outlook", client.Name);
            Assert.True(File.Exists(client.InstallPath + "outlook.exe"));
            Assert.Null(client.Error);
        }

        [Fact]
        public void ConnectFailsWhenOutlookIsNotInstalled()
        {
            // Deleting this key under HKEY_LOCAL_MACHINE needs administrator rights; the
            // registered Path is kept so the finally block can recreate the key, or later tests
            // that look Outlook up would fail.
            string path = Registry.LocalMachine.OpenSubKey(Outlook.AppPaths).GetValue("Path").ToString();
            Registry.LocalMachine.DeleteSubKey(Outlook.AppPaths);
            try
            {
                NullReferenceException e = Assert.Throws<NullReferenceException>(() => new OutlookClient());
                Assert.Equal("Cannot find the specified application", e.Message);
            }
            finally
            {
                Registry.LocalMachine.CreateSubKey(Outlook.AppPaths).SetValue("Path", path);
            }
        }

        [Fact]
        public void ConnectToARunningOutlookThatCannotOpenItsStoreSetsError()
        {
            new OutlookClient();
            string file = Path.Combine(_store, "not a folder");
            File.WriteAllText(file, "");
            Environment.SetEnvironmentVariable("OUTLOOK_STORE", file);

            OutlookClient client = new OutlookClient();

            Assert.StartsWith("Error communicating to Microsoft Outlook.", client.Error);
        }

        [Fact]
        public void SendTestMessageSendsAFixedMail()
        {
            new OutlookClient().SendTestMessage("someone@example.com");

            string mail = Assert.Single(Outlook.Items(_store, "Outbox"));
            Assert.Contains("Subject: Automated Test Message\nTo: someone@example.com\n", mail);
            Assert.Contains("This is a test message sent from MailExport DLL", mail);
        }

        [Fact]
        public void SendSingleMessageSendsTextWithCopiesAndTheAttachmentsThatExist()
        {
            OutlookClient client = new OutlookClient();
            string file = Path.Combine(_store, "statement.pdf");
            File.WriteAllText(file, "pdf");
            // The empty copy address and the missing attachment are expected to be skipped: the
            // mail gets one CC and one attachment line, whose display name is the full path and
            // whose size is the 3 bytes of "pdf".
            Hashtable cc = new Hashtable { { "a", "copy@example.com" }, { "b", "" } };
            Hashtable attachments = new Hashtable { { "a", file }, { "b", Path.Combine(_store, "missing.pdf") } };

            client.SendSingleMessage("Hello", "Plain text", "to@example.com", false, cc, attachments);

            string mail = Assert.Single(Outlook.Items(_store, "Outbox"));
            Assert.Contains("Subject: Hello\nTo: to@example.com\nCC: copy@example.com\n", mail);
            Assert.Contains("\nAttachment: " + file + " <- " + file + " (3 bytes)\nBody:\nPlain text\n", mail);
            Assert.Empty(Outlook.Items(_store, "Drafts"));
        }

        [Fact]
        public void AMessageWithNoRecipientIsOnlySaved()
        {
            OutlookClient client = new OutlookClient();
            // An empty, a null and another empty recipient: all three mails are saved to Drafts,
            // none is sent, and no error is set.
            client.SendSingleMessage("Plain", "text", "", false);
            client.SendHTMLMessage("Html", "<b>text</b>", null, false);
            client.SendTableMessage("", "Table", "text", "<table></table>", false);

            Assert.Equal(3, Outlook.Items(_store, "Drafts").Length);
            Assert.Empty(Outlook.Items(_store, "Outbox"));
            Assert.Null(client.Error);
        }

        [Fact]
        public void SendHTMLMessageSendsAnHtmlBody()
        {
            new OutlookClient().SendHTMLMessage("Html", "<b>Hello</b>", "to@example.com", false, new Hashtable { { 1, "copy@example.com" } });

            string mail = Assert.Single(Outlook.Items(_store, "Outbox"));
            Assert.Contains("Subject: Html\nTo: to@example.com\nCC: copy@example.com\n", mail);
            Assert.Contains("\nHTMLBody:\n<b>Hello</b>\n", mail);
        }

        [Fact]
        public void SendHTMLMessageFromSendsThroughTheChosenAccount()
        {
            new OutlookClient();
            File.WriteAllText(Path.Combine(_store, "accounts.txt"), "first@example.com\nsecond@example.com\n");

            new OutlookClient().SendHTMLMessageFrom("From", "<b>Hello</b>", "to@example.com", false, "second@example.com");

            string mail = Assert.Single(Outlook.Items(_store, "Outbox"));
            Assert.Contains("\nFrom: second@example.com\n", mail);
            Assert.Contains("\nHTMLBody:\n<b>Hello</b>\n", mail);
        }

        [Fact]
        public void SendTableMessageSendsTheParagraphAndTheTable()
        {
            new OutlookClient().SendTableMessage("to@example.com", "Table", "Totals", "<table><tr><td>1</td></tr></table>", false);

            string mail = Assert.Single(Outlook.Items(_store, "Outbox"));
            Assert.Contains("\nHTMLBody:\n<p>Totals</p><table><tr><td>1</td></tr></table>\n", mail);
        }

        [Fact]
        public void AFailedSendIsReportedInErrorAndTheCallerMayClearIt()
        {
            OutlookClient client = new OutlookClient();
            client.SendSingleMessage("Bad", "text", "not an address", false);

            Assert.NotNull(client.Error);
            Assert.Empty(Outlook.Items(_store, "Outbox"));
            Assert.Single(Outlook.Items(_store, "Drafts"));
            client.Error = null;
            Assert.Null(client.Error);
        }

        [Fact]
        public void SendAndReceiveMovesTheOutboxToSentItems()
        {
            OutlookClient client = new OutlookClient();
            client.SendTestMessage("someone@example.com");

            client.SendAndReceive(false);

            Assert.Empty(Outlook.Items(_store, "Outbox"));
            Assert.Single(Outlook.Items(_store, "Sent Items"));
        }

        [Fact]
        public void CreateNoteSavesANoteAtItsPosition()
        {
            new OutlookClient().CreateNote("Call back", 100, 200);

            Assert.Equal("Left: 100\nTop: 200\nBody:\nCall back", Assert.Single(Outlook.Items(_store, "Notes")));
        }

        [Fact]
        public void ReturnAllNotesReturnsTheSavedNotes()
        {
            OutlookClient client = new OutlookClient();
            client.CreateNote("First", 1, 2);
            client.CreateNote("Second", 3, 4);

            NoteItem[] notes = ((object[])client.ReturnAllNotes()).Cast<NoteItem>().ToArray();

            Assert.Equal(new[] { "First 1 2", "Second 3 4" }, notes.Select(n => n.Body + " " + n.Left + " " + n.Top));
        }
    }
}
