/*
 * The library's example, written as a caller would write it: it mails the batch that a
 * description file sets out, with the export report, then runs Outlook's send and receive.
 * Usage: Example.exe <description file, absolute path> [saveonly]
 */
using System;

namespace MailExport.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            OutlookClient outlook = new OutlookClient();
            if (outlook.Error != null)
            {
                Console.WriteLine("Error: " + outlook.Error);
            }
            outlook.SendAllMessages(args[0], args.Length > 1 && args[1] == "saveonly", true, "Example");
            outlook.SendAndReceive(false);
            if (outlook.Error != null)
            {
                Console.WriteLine("Error: " + outlook.Error);
            }
        }
    }
}
