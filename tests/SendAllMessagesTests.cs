using System.Collections;
using System.IO;
using System.Linq;
using Xunit;

namespace MailExport.Tests
{
    [Collection("Outlook")]
    public class SendAllMessagesTests
    {
        private readonly string _store = Outlook.NewStore();
        /// <summary>
        /// The report path does not depend on the store, so each test reads whatever the last
        /// SendAllMessages that wrote a report left there.
        /// </summary>
        private readonly string _report = Path.GetTempPath() + "Temp.htm";

        /// <summary>
        /// Writes a description file with the given recipient nodes into a folder of its own, with
        /// the files a.pdf and extra.txt beside it, and returns its path written with backslashes.
        /// </summary>
        private string Batch(string name, params string[] recipients)
        {
            string folder = Path.Combine(_store, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.pdf"), "statement");
            File.WriteAllText(Path.Combine(folder, "extra.txt"), "extra");
            File.WriteAllText(Path.Combine(folder, "info.xml"), "<Export><Header /><Statements><Recipients>" + string.Concat(recipients) + "</Recipients></Statements></Export>");
            return Path.Combine(folder, "info.xml").Replace('/', '\\');
        }

        private static string Recipient(string code, string to, string extras, bool mainDocRequired, bool exported)
        {
            // The booleans are written with ToString, so the attributes read True or False; a
            // failure message is set only for a failed export, e.g. code Failed gives 'Export of
            // Failed failed', which reappears in the report.
            return "<Recipient RecipientCode='" + code + "' Subject='' BodyMessage='' FileName='a.pdf' ToAddress='" + to + "' SingleMsgAttachments='" + extras
                + "' MainDocRequired='" + mainDocRequired + "' ExportSuccess='" + exported + "' FailureMessage='" + (exported ? "" : "Export of " + code + " failed") + "' />";
        }

        private string[] ReportRows()
        {
            // Splitting on <tr> leaves the text before the table and the header row as the first
            // two pieces, which are skipped; each remaining piece is one recipient's row, and the
            // last one also carries the closing table and page markup.
            return File.ReadAllText(_report).Split(new[] { "<tr>" }, System.StringSplitOptions.None).Skip(2).ToArray();
        }

        [Fact]
        public void EachRecipientIsMailedByItsRules()
        {
            string global = Path.Combine(_store, "terms.txt");
            Directory.CreateDirectory(_store);
            File.WriteAllText(global, "terms");
            // The five recipients cover the rules: a statement with extras (the missing one
            // dropped), extras whose required statement failed, extras with no statement needed,
            // nothing to send, and no address.
            string info = Batch("batch",
                Recipient("Statement", "a@example.com", "extra.txt,missing.txt", true, true),
                Recipient("ExtraWithoutStatement", "b@example.com", "extra.txt", true, false),
                Recipient("ExtraOnly", "c@example.com", "extra.txt", false, false),
                Recipient("Nothing", "d@example.com", "", false, false),
                Recipient("NoAddress", "", "", true, true));

            // The values of this Hashtable are files added to every mail that is sent, after the
            // recipient's own extras.
            new OutlookClient().SendAllMessages(info, false, false, "", new Hashtable { { 1, global } });

            string[] sent = Outlook.Items(_store, "Outbox");
            // Outbox files sort by their tick-prefixed names, so sent[0] and sent[1] follow the
            // order in which they were sent.
            Assert.Equal(2, sent.Length);
            Assert.Contains("Subject: Monthly Statement\nTo: a@example.com\n", sent[0]);
            Assert.Contains("\nAttachment: a.pdf <- ", sent[0]);
            Assert.Contains("extra.txt (5 bytes)\nAttachment: " + global + " <- " + global + " (5 bytes)\nBody:\nPlease find your monthly statement", sent[0]);
            Assert.Contains("To: c@example.com\n", sent[1]);
            Assert.DoesNotContain("a.pdf", sent[1]);
            Assert.Contains("extra.txt (5 bytes)\nAttachment: " + global, sent[1]);
            // Only the recipient without an address leaves a draft; recipients with nothing to
            // send are not saved at all.
            Assert.Contains("To: \n", Assert.Single(Outlook.Items(_store, "Drafts")));
        }

        [Fact]
        public void TheReportHasARowForEachRecipient()
        {
            string info = Batch("batch",
                Recipient("Statement", "a@example.com", "", true, true),
                Recipient("Failed", "b@example.com", "", true, false),
                Recipient("NoAddress", "", "", true, true));

            new OutlookClient().SendAllMessages(info, false, true, "June");

            Assert.Contains("<h1>June Export Report</h1>", File.ReadAllText(_report));
            Assert.Equal(new[]
            {
                "\n<td>Statement</td>\n<td><p class='success'>Yes</p></td><td><p class='success'>-</td><td><p class='success'>Yes</p></td><td><p class='success'>-</p></td></tr>\n",
                "\n<td>Failed</td>\n<td><p class='failure'>No</p></td><td>Export of Failed failed</td><td><p class='failure'>No</p></td><td>No Documents to email</td></tr>\n",
                "\n<td>NoAddress</td>\n<td><p class='success'>Yes</p></td><td><p class='success'>-</td><td><p class='failure'>No</p></td><td>Invalid Email Address</td></tr>\n</table><br /><br />\n</body>\n</html>\n",
            }, ReportRows());
        }

        [Fact]
        public void SaveOnlySendsNothing()
        {
            string info = Batch("batch", Recipient("Statement", "a@example.com", "", true, true));

            new OutlookClient().SendAllMessages(info, true, true, "");

            Assert.Single(Outlook.Items(_store, "Drafts"));
            Assert.Empty(Outlook.Items(_store, "Outbox"));
            // An empty title falls back to Monthly Statement Report in the heading.
            Assert.Contains("<h1>Monthly Statement Report Export Report</h1>", File.ReadAllText(_report));
            Assert.EndsWith("<td>Save Only Operation</td></tr>\n</table><br /><br />\n</body>\n</html>\n", Assert.Single(ReportRows()));
        }

        [Fact]
        public void ASecondBatchReportsOnlyItsOwnRecipients()
        {
            OutlookClient client = new OutlookClient();
            client.SendAllMessages(Batch("first", Recipient("First", "a@example.com", "", true, true)), true, true, "First");

            client.SendAllMessages(Batch("second", Recipient("Second", "b@example.com", "", true, true)), false, true, "Second");

            // The first batch's row is gone, so the recipients of one call do not carry into the
            // next call on the same client.
            Assert.StartsWith("\n<td>Second</td>", Assert.Single(ReportRows()));
        }
    }
}
