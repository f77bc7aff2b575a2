/*
 * Drives Outlook through COM interop to build mail items, fill in subject, body, recipients and
 * attachments, and then either save or send them. The constructor sets up the Application handle
 * that every other method uses, so it must succeed before any mail or note call. SendAllMessages
 * reads one mail description per XML node and decides for each recipient whether enough files were
 * found to mail. It records each outcome as a ReportLine in a shared list and, when asked, passes
 * that list to GenerateExportReport, which writes an HTML table and opens it. Several send methods
 * catch COM failures into Error instead of throwing, so callers should read Error after each call.
 */
using Microsoft.Office.Interop.Outlook;
using MailExport.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;

namespace MailExport
{
    /// <summary>
    /// With ClassInterfaceType.None no automatic class interface is generated, so COM clients reach
    /// this object only through the interfaces it implements, such as IOutlookApplication.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutlookClient : WindowsApplication, IOutlookApplication
    {
        /// <summary>
        /// Subject used by SendAllMessages when a node's Subject attribute is an empty string.
        /// </summary>
        const string defaultSubject = "Monthly Statement";
        /// <summary>
        /// Plain-text body used by SendAllMessages when a node's BodyMessage attribute is an empty
        /// string.
        /// </summary>
        const string defaultBody = "Please find your monthly statement attached to this automated email";
        /// <summary>
        /// Heading used by GenerateExportReport when the caller passes an empty string; a null
        /// header is not replaced.
        /// </summary>
        const string defaultRptHeading = "Monthly Statement Report";
        //! contains the handle to Outlook
        private Application _objOutlook;
        //! holds the handle to the Outlook MAPI instance
        private NameSpace _objOutlookNs;
        //! holds the string that descibes any error the program had
        private string _errorMessage;


        //! a struct to hold a single report line, used when generating an email report
        private struct ReportLine
        {
            /// <summary>
            /// Copied from the node's RecipientCode attribute and printed in the report's first
            /// column.
            /// </summary>
            public string Code;
            /// <summary>
            /// True only when the node's ExportSuccess flag was true, which is also when the main
            /// statement file was attached.
            /// </summary>
            public bool Exported;
            /// <summary>
            /// Set only on rows where Exported is false, from the node's FailureMessage attribute.
            /// </summary>
            public string ExportErrorMessage;
            /// <summary>
            /// True when Send was called, and also for save-only rows, where MailErrorMessage
            /// explains that nothing was sent.
            /// </summary>
            public bool Mailed;
            /// <summary>
            /// Reason text for the email column; when it is null or empty on a mailed row, the
            /// report prints a dash instead.
            /// </summary>
            public string MailErrorMessage;
        }

        //! the list of report lines that have been accumulated in the SendAllMessages function
        private List<ReportLine> _objReportLines = new List<ReportLine>();

        /*! \brief constructor for the Outlook client
         * 
         * This constructor will launch Microsoft Outlook if it is not running and will do this in a hidden
         * state.  If the application is not found for any resason then this will thrown an exception and
         * MailExport can no longer function
         */
        public OutlookClient()
        {
            // Name and InstallPath are base-class members. A zero-length install path sends
            // control to the exception at the end of this constructor, so no object is created.
            this.Name = "outlook";
            this.InstallPath = GetInstallPath();
            if (this.InstallPath.Length > 0)
            {
                // If connecting to the running instance throws a COMException, the message is
                // stored in Error and _objOutlook stays null. Callers should check Error before
                // using the other methods.
                if (this.AppRunning())
                {
                    try
                    {
                        _objOutlook = new Microsoft.Office.Interop.Outlook.Application();
                    }
                    catch(System.Runtime.InteropServices.COMException e1)
                    {
                        this.Error = "Error communicating to Microsoft Outlook. It appears that Outlook is running at the incorrect user level. Either restart Microsoft Outlook as Administrator or close Microsoft Outlook completely and try the operation again.";
                        Console.WriteLine(e1.Message);
                    }
                }
                else
                {
                    // Starts the application through the base class, passing true to the parameter
                    // that the interface names minimized, and only then connects.
                    this.LaunchApp(true);
                    _objOutlook = new Microsoft.Office.Interop.Outlook.Application();
                    // Blocks for 3000 ms after connecting to a freshly launched instance; the
                    // branch for an already-running instance has no such wait.
                    System.Threading.Thread.Sleep(3000);
                }
            }
            else
                throw new System.NullReferenceException("Cannot find the specified application");
        }

        /*! \brief simple function to test if the code is working and the library can create a mailitem
         * 
         * \param [in] To address to send the test message to
         */
        public void SendTestMessage(string toAddress)
        {
            // The item is saved with olSave before Send is called, and afterwards
            // FinalReleaseComObject drops the runtime wrapper's reference count to zero.
            Microsoft.Office.Interop.Outlook._MailItem objMail = (_MailItem)_objOutlook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            objMail.Body = "This is a test message sent from MailExport DLL";
            objMail.Subject = "Automated Test Message";
            objMail.To = toAddress;
            objMail.Close(OlInspectorClose.olSave);
            objMail.Send();
            Marshal.FinalReleaseComObject(objMail);
            objMail = null;
        }

        /*! \brief simple function to send an HTML pre-formated table within an email
         * 
         * This will send a single HTML message entirely consisting of a pre-defined HTML table.  This table must
         * be preformatted with the correct HTML tag and class setup.
         * 
         * \param [in] toAddress the single email address to send this statement to
         * \param [in] subject the subject text of the message
         * \param [in] messageText just a message to sit above the actual table
         * \param [in] htmlTAble the pre-built table in HTML format
         * \param [in] saveOnly informs this function to create an email in Outlook, but not actually send it
         */

        public void SendTableMessage(string toAddress, string subject, string messageText, string htmlTable, bool saveOnly)
        {
            // The body is HTML made of the optional message wrapped in a paragraph element,
            // followed by the table markup exactly as passed.
            string strBodyMessage = "";
            Microsoft.Office.Interop.Outlook._MailItem objMail = (_MailItem)_objOutlook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            if ((subject != "") && (subject != null))
            {
                objMail.Subject = subject;
            }
            // Only the empty string is checked here. A null messageText passes the test and
            // concatenates as nothing, which leaves an empty paragraph at the top of the body.
            if (messageText != "")
            {
                strBodyMessage = "<p>" + messageText + "</p>";
            }

            if ((htmlTable != "") && (htmlTable != null))
            {
                strBodyMessage += htmlTable;
            }
            objMail.HTMLBody = strBodyMessage;
            // Without a recipient the item is only saved, whatever saveOnly says, so Send is never
            // tried with no To address.
            if ((toAddress != "") && (toAddress != null))
            {
                objMail.To = toAddress;
                if (saveOnly != true)
                {
                    try
                    {
                        objMail.Send();
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        // Send failures are stored in Error and not rethrown; the item is still
                        // released below in either case.
                        this.Error = ex.Message;
                    }
                }
                else
                    objMail.Save();
            }
            else
            {
                objMail.Save();
            }
            Marshal.FinalReleaseComObject(objMail);
            objMail = null;
        }








         /*! \brief function to send a single email message
          * 
          * Called to send a single plain format message with a text body and optional attachments.
          * 
          * \param [in] Subject of the outlook message
         * \param [in] Message the text of the message to email that is to appear in the body of the message
         * \param [in] ToAddress the single email address to send this message to
         * \param [in] saveOnly a simple flag to instruct the library to simply create this message and save it to the Outlook outbox without sending it
         * \param [in] ccAddresses an optional set of email addresses to send a copy of this message to
         * \param [in] attachments an optional set of attachments to include with this message
         */
        public void SendSingleMessage(string subject, string message, string toAddress, bool saveOnly, Hashtable ccAddresses = null, Hashtable attachments = null)
        {
            // Unlike the HTML variants, this sets the plain-text Body and never opens an
            // inspector.
            Microsoft.Office.Interop.Outlook._MailItem objMail = (_MailItem)_objOutlook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            Recipient objRecipient = null;
            objMail.Subject = subject;
            objMail.Body = message;
            objMail.To = toAddress;
            // An empty or null recipient forces save-only, so Send is never tried without a To
            // address.
            if ((toAddress == "") || (toAddress == null))
            {
                saveOnly = true;
            }
            if (ccAddresses != null)
            {
                // Only the Hashtable values are used and the keys are ignored. Each non-empty
                // value becomes a CC recipient, and a null value makes ToString throw. Hashtable
                // enumeration order is undefined, so the CC order may differ from the order the
                // entries were inserted.
                foreach (DictionaryEntry de1 in ccAddresses)
                {
                    if (de1.Value.ToString() != "")
                    {
                        objRecipient = objMail.Recipients.Add(de1.Value.ToString());
                        // Recipient.Type takes an int in the interop API, so the enum value is
                        // cast.
                        objRecipient.Type = (int)OlMailRecipientType.olCC;
                    }
                }
            }
            if(attachments != null)
            {
                foreach(DictionaryEntry de1 in attachments)
                {
                    // Empty values and paths that do not name an existing file are skipped without
                    // any error. Position Body.Length + 1 places the attachment after the body
                    // text, and the full path is also used as the display name.
                    if((de1.Value.ToString() != "") && System.IO.File.Exists(de1.Value.ToString()))
                        objMail.Attachments.Add(de1.Value.ToString(), OlAttachmentType.olByValue, (objMail.Body.Length + 1), de1.Value.ToString());
                }
            }
            // The item is saved before the send decision, so a save-only call still leaves a
            // stored item behind.
            objMail.Close(OlInspectorClose.olSave);
            // A sent item is released in the finally block and a save-only item in the else
            // branch.
            if (saveOnly != true)
            {
                try
                {
                    objMail.Send();
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    this.Error = ex.Message;
                }
                finally
                {
                    Marshal.FinalReleaseComObject(objMail);
                    objMail = null;
                }
            }
            else
            {
                Marshal.FinalReleaseComObject(objMail);
                objMail = null;
            }
        }

         /*! \brief function to send a single email message
          * 
          * Called to send a single HTML formatted message with a formatted body and optional attachments.
          * 
          * \param [in] Subject of the outlook message
         * \param [in] Message the text of the message to email that is to appear in the body of the message
         * \param [in] ToAddress the single email address to send this message to
         * \param [in] saveOnly a simple flag to instruct the library to simply create this message and save it to the Outlook outbox without sending it
         * \param [in] ccAddresses an optional set of email addresses to send a copy of this message to
         * \param [in] attachments an optional set of attachments to include with this message
         */
        public void SendHTMLMessage(string subject, string message, string toAddress, bool saveOnly, Hashtable ccAddresses = null, Hashtable attachments = null)
        {
            Microsoft.Office.Interop.Outlook._MailItem objMail = (_MailItem)_objOutlook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            Recipient objRecipient = null;
            objMail.Subject = subject;
            // Display opens an inspector for the item. The caller's HTML is then put in front of
            // whatever HTMLBody the item holds at that point, so the existing content comes after
            // the message.
            objMail.Display(objMail);
            objMail.HTMLBody = message + objMail.HTMLBody;
            objMail.To = toAddress;
            if ((toAddress == "") || (toAddress == null))
            {
                saveOnly = true;
            }
            if (ccAddresses != null)
            {
                foreach (DictionaryEntry de1 in ccAddresses)
                {
                    if (de1.Value.ToString() != "")
                    {
                        objRecipient = objMail.Recipients.Add(de1.Value.ToString());
                        objRecipient.Type = (int)OlMailRecipientType.olCC;
                    }
                }
            }
            if(attachments != null)
            {
                foreach(DictionaryEntry de1 in attachments)
                {
                    // Attachment handling is the same as in SendSingleMessage: missing or empty
                    // paths are skipped and the full path is used as the display name.
                    if((de1.Value.ToString() != "") && System.IO.File.Exists(de1.Value.ToString()))
                        objMail.Attachments.Add(de1.Value.ToString(), OlAttachmentType.olByValue, (objMail.Body.Length + 1), de1.Value.ToString());
                }
            }

            // Closing with olSave stores the item and closes the inspector that Display opened,
            // before any send happens.
            objMail.Close(OlInspectorClose.olSave);
            // As in SendSingleMessage, the item is released whether it is sent or only saved.
            if (saveOnly != true)
            {
                try
                {
                    objMail.Send();
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    this.Error = ex.Message;
                }
                finally
                {
                    Marshal.FinalReleaseComObject(objMail);
                    objMail = null;
                }
            }
            else
            {
                Marshal.FinalReleaseComObject(objMail);
                objMail = null;
            }
        }

         /*! \brief function to send a single email message using a specific Outbound email account
          * 
          * Called to send a single HTML formatted message with a formatted body and optional attachments.
          * 
          * \param [in] Subject of the outlook message
         * \param [in] Message the text of the message to email that is to appear in the body of the message
         * \param [in] ToAddress the single email address to send this message to
         * \param [in] saveOnly a simple flag to instruct the library to simply create this message and save it to the Outlook outbox without sending it
         * \param [in] fromAddress the specific account to send this email from
         * \param [in] ccAddresses an optional set of email addresses to send a copy of this message to
         * \param [in] attachments an optional set of attachments to include with this message
         */
        public void SendHTMLMessageFrom(string subject, string message, string toAddress, bool saveOnly, string fromAddress, Hashtable ccAddresses = null, Hashtable attachments = null)
        {
            Microsoft.Office.Interop.Outlook._MailItem objMail = (_MailItem)_objOutlook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            Recipient objRecipient = null;
            objMail.Subject = subject;
            objMail.Display(objMail);
            objMail.HTMLBody = message + objMail.HTMLBody;
            objMail.To = toAddress;
            // Takes the first session account whose SmtpAddress equals fromAddress by exact,
            // case-sensitive string comparison. When none match, SendUsingAccount is left as it
            // was and no error is recorded.
            foreach(Account objA in this._objOutlook.Session.Accounts)
            {
                if(objA.SmtpAddress == fromAddress)
                {
                    objMail.SendUsingAccount = objA;
                    break;
                }
            }

            // The account is chosen before this check, so save-only items still carry the chosen
            // sending account.
            if ((toAddress == "") || (toAddress == null))
            {
                saveOnly = true;
            }
            if (ccAddresses != null)
            {
                foreach (DictionaryEntry de1 in ccAddresses)
                {
                    if (de1.Value.ToString() != "")
                    {
                        objRecipient = objMail.Recipients.Add(de1.Value.ToString());
                        objRecipient.Type = (int)OlMailRecipientType.olCC;
                    }
                }
            }
            if(attachments != null)
            {
                foreach(DictionaryEntry de1 in attachments)
                {
                    if((de1.Value.ToString() != "") && System.IO.File.Exists(de1.Value.ToString()))
                        objMail.Attachments.Add(de1.Value.ToString(), OlAttachmentType.olByValue, (objMail.Body.Length + 1), de1.Value.ToString());
                }
            }
            objMail.Close(OlInspectorClose.olSave);
            if (saveOnly != true)
            {
                try
                {
                    objMail.Send();
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    this.Error = ex.Message;
                }
                finally
                {
                    Marshal.FinalReleaseComObject(objMail);
                    objMail = null;
                }
            }
            else
            {
                Marshal.FinalReleaseComObject(objMail);
                objMail = null;
            }
        }


        /*! \brief function to generate all the messages in the outbox.
         * 
         * This function is used to automatically generate all the emails based on flags set in the info.xml file.
         * 
         * \param [in] fileInfoPath Contains the full filename for the info xml file that is controlling the output for this process
         * \param [in] saveOnly if true, simply saves the Outlook message, if false saves the message and sends it
         * \param [in] generateReport if true, produces an html report showing which statements were exported and which were emailed successfully
         * \param [in] reportHeader the heading used for the generated report
         * \param [in] an optional Hashtable of file attachments to globally attach to all emails processed
         */

        public void SendAllMessages(string fileInfoPath, bool saveOnly, bool generateReport, string reportHeader, Hashtable globalAttachments = null)
        {
            _objReportLines.Clear();
            // A missing description file makes the method return without doing anything, writing a
            // report or setting Error.
            if (System.IO.File.Exists(fileInfoPath))
            {
                Microsoft.Office.Interop.Outlook._MailItem objMail = null;
                XmlDocument xmlD;
                XmlNode xmlN;
                XmlNodeList xmlNL;

                string strSubject, strBody, strAttachment, strToAddress, strExportFolder;
                string failMessage;
                string[] arrAttachments; //! array to hold all the single message attachments that need to be attached
                bool blnExport, blnMainDocRequired;
                bool blnMainFileAttachmentStatus, blnAttachmentStatus;
                bool  blnValidEmail;
                //need to find the actual path of the filename and the share
                strExportFolder = fileInfoPath.Substring(0, (fileInfoPath.LastIndexOf("\\")+1));
                       
                // strExportFolder holds the description file's folder including its trailing
                // backslash; for example, a\b\info.xml gives a\b\. Every FileName and
                // SingleMsgAttachments entry is resolved against this folder.
                xmlD = new XmlDocument();
                xmlD.Load(fileInfoPath);
                // Expected layout: take the root's second child node, then that node's first
                // child, whose children are the recipient nodes. A different shape throws or reads
                // the wrong nodes, and comment nodes count as children too.
                xmlN = xmlD.DocumentElement.ChildNodes.Item(1);
                xmlNL = xmlN.ChildNodes;
                xmlNL = xmlNL[0].ChildNodes;
                foreach(XmlNode xmlN1 in xmlNL)
                {
                    ReportLine objReportLine = new ReportLine();

                    // Every attribute read below must exist. A missing one makes the Attributes
                    // indexer return null, and the Value access then throws, which aborts the
                    // whole batch.
                    objReportLine.Code = xmlN1.Attributes["RecipientCode"].Value;
                    strSubject = xmlN1.Attributes["Subject"].Value;  //subject to appear for the single part of the message
                    strBody = xmlN1.Attributes["BodyMessage"].Value;  //message body for the single part of the mail with this recipient
                    strAttachment = strExportFolder + xmlN1.Attributes["FileName"].Value;  //attachment that needs to be attached to this message
                    strToAddress = xmlN1.Attributes["ToAddress"].Value;  //to address of this message
                    // Splits on commas; each entry is trimmed below, so "a.pdf, b.pdf" gives
                    // "b.pdf". An empty attribute gives one empty entry, which resolves to the
                    // folder itself and fails File.Exists.
                    arrAttachments = xmlN1.Attributes["SingleMsgAttachments"].Value.Split(',');  //a list of the single message attachments that are to be attached
                    // Convert.ToBoolean accepts "True" or "False" in any letter case; any other
                    // text throws a FormatException and stops the batch.
                    blnMainDocRequired = Convert.ToBoolean(xmlN1.Attributes["MainDocRequired"].Value);  //a flag to determine whether the main statement has to be attached before single message attachments will be added
                    blnExport = Convert.ToBoolean(xmlN1.Attributes["ExportSuccess"].Value);  //a flag to determine if there were any errors during the generation of the customer PDF file
                    failMessage = xmlN1.Attributes["FailureMessage"].Value;  //if the error flag is true the error message that accompanies it
                    blnMainFileAttachmentStatus = false;
                    blnAttachmentStatus = false;
                    objMail = (MailItem)_objOutlook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                    if (strSubject != "")
                    {
                        objMail.Subject = strSubject;
                    }
                    else
                    {
                        objMail.Subject = defaultSubject;
                    }
                    if (strBody != "")
                    {
                        objMail.Body = strBody;
                    }
                    else
                    {
                        objMail.Body = defaultBody;
                    }           
                    objMail.To = strToAddress;
                    // When the export succeeded, the main file is attached without first checking
                    // that it exists, and its display name is the bare FileName.
                    if (blnExport == true)
                    {
                        objMail.Attachments.Add(strAttachment, OlAttachmentType.olByValue, (objMail.Body.Length + 1), xmlN1.Attributes["FileName"].Value);
                        blnMainFileAttachmentStatus = true;
                        objReportLine.Exported = true;
                    }
                    else
                    {
                        blnMainFileAttachmentStatus = false;
                        objReportLine.Exported = false;
                        objReportLine.ExportErrorMessage = failMessage;
                    }

                    if(arrAttachments.Length > 0)
                    {
                        for(int i = 0;i < arrAttachments.Length;i++)
                        {
                            arrAttachments[i] = arrAttachments[i].Trim();
                            // Each entry is resolved against the export folder and skipped if the
                            // file is absent. Finding any one file sets blnAttachmentStatus, and
                            // the display name is the full path.
                            if(System.IO.File.Exists(strExportFolder + arrAttachments[i]))
                            {
                                objMail.Attachments.Add(strExportFolder + arrAttachments[i], OlAttachmentType.olByValue, (objMail.Body.Length + 1), (strExportFolder + arrAttachments[i]));
                                blnAttachmentStatus = true;
                            }
                        }
                    }
                    else
                        blnAttachmentStatus = false; //this only matters if there actually are attachments

                    // If MainDocRequired is true, the mail is valid only when the main file was
                    // attached. If it is false, either the main file or at least one extra file is
                    // enough. For example, with required=false, ExportSuccess=false and one of two
                    // extras found, the mail is valid and carries just that extra.
                    if(blnMainDocRequired == true && blnMainFileAttachmentStatus == true)
                        blnValidEmail = true;
                    else if(blnMainDocRequired == false && (blnAttachmentStatus == true || blnMainFileAttachmentStatus == true))
                        blnValidEmail = true;
                    else
                        blnValidEmail = false;
                    
                    if(blnValidEmail ==  true)  //we can sort out the email to send
                    {
                        // Global attachments are added only to mails already judged valid, so they
                        // never make an otherwise empty mail sendable.
                        if (globalAttachments != null)
                        {
                            foreach (DictionaryEntry de in globalAttachments)
                            {
                                if (de.Value != null && System.IO.File.Exists(de.Value.ToString()))
                                {
                                    objMail.Attachments.Add(de.Value.ToString(), OlAttachmentType.olByValue, (objMail.Body.Length + 1), de.Value.ToString());
                                }
                            }
                        }
                        // Saved before the send decision, so rows that end up unsent still leave a
                        // stored item in Outlook.
                        objMail.Close(OlInspectorClose.olSave);
                        if (saveOnly != true)
                        {
                            // An empty To property is reported as an invalid address and the saved
                            // item is not sent. A COMException from Send is reported on this row,
                            // and the batch goes on.
                            if (objMail.To == "")
                            {
                                objReportLine.Mailed = false;
                                objReportLine.MailErrorMessage = "Invalid Email Address";
                            }
                            else
                            {
                                try
                                {
                                    objMail.Send();
                                    objReportLine.Mailed = true;
                                }
                                catch (System.Runtime.InteropServices.COMException ex)
                                {
                                    objReportLine.Mailed = false;
                                    objReportLine.MailErrorMessage = ex.Message;
                                }
                            }
                        }
                        else
                        {
                            // Save-only rows count as mailed in the report, and their note
                            // explains that no send happened.
                            objReportLine.Mailed = true;
                            objReportLine.MailErrorMessage = "Save Only Operation";
                        }
                    }
                    else  //some of the required files for either the statement or an attachment are missing in this email,so skip this and send and error message
                    {
                        objReportLine.Mailed = false;
                        objReportLine.MailErrorMessage = "No Documents to email";
                    }
                    // The item is released for every node, sent or not. Any exception from the
                    // release is swallowed and a line is written to the console.
                    try
                    {
                        Marshal.FinalReleaseComObject(objMail);
                        objMail = null;
                    }
                    catch
                    {
                        Console.WriteLine("Bypass COM Final release, not a valid message object");
                    }

                    // _objReportLines is cleared at the start of each call, so each report lists
                    // only this batch's rows.
                    _objReportLines.Add(objReportLine);
                }
                // The report is built only after all nodes are processed, so it reflects the whole
                // list at that moment.
                if (generateReport == true)
                {
                    GenerateExportReport(reportHeader);
                }
            }

        

        }


        
        /*! \brief function to tell Outlook to send and receive messages
         * 
         * This will instruct outlook to perform a send and receive operation.  This may be a manual opeationn or an automatic op.
         * 
         * \param [in] forceDialogDisplay if true will ensure that the dialog box is cleared before Outlook will do a sent and receive
         *
         */
        public void SendAndReceive( bool forceDialogDisplay)
        {
            // Does nothing when the constructor failed to connect and left _objOutlook null.
            if (_objOutlook != null)
            {
                // The MAPI namespace is fetched fresh on every call and released after a
                // successful send and receive. On a COMException the message only goes to the
                // console, and _objOutlookNs keeps its reference until the next call overwrites
                // it.
                _objOutlookNs = _objOutlook.GetNamespace("MAPI");
                try
                {
                    _objOutlookNs.SendAndReceive(forceDialogDisplay);
                    Marshal.FinalReleaseComObject(_objOutlookNs);
                    _objOutlookNs = null;
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /*! \brief function to write an HTML report of which statements were exported and emailed and open it
         */
        private void GenerateExportReport(string reportHeader)
        {
            string strTempDir;
            System.IO.StreamWriter objWriter;
            // When no rows have accumulated, no file is written or opened.
            if (_objReportLines.Count > 0)
            {
                strTempDir = System.IO.Path.GetTempPath();
                string reportHeading = reportHeader;
                // Only an empty string is replaced; a null header leaves the heading null, so the
                // title and h1 text contain only " Export Report".
                if (reportHeading == "")
                    reportHeading = defaultRptHeading;
                // Writes Temp.htm in the user's temp folder and overwrites any earlier report
                // there. GetTempPath already ends with a separator, so this path contains a
                // doubled backslash, which Windows path handling accepts.
                objWriter = new System.IO.StreamWriter(strTempDir + "\\Temp.htm");
                objWriter.WriteLine("<html>");
                objWriter.WriteLine("<head><title>" + reportHeading + " Export Report</title></head>");
                objWriter.WriteLine("<style type='text/css'> td, th {width:200px; text-align:center;}");
                objWriter.WriteLine("h1 {text-align:center;} table{margin-left:auto; margin-right:auto;}");
                objWriter.WriteLine(".failure {color:red;} .success {color:green;}");
                objWriter.WriteLine("</style>");
                objWriter.WriteLine("<body>");
                objWriter.WriteLine("<h1>" + reportHeading + " Export Report</h1>");
                objWriter.WriteLine("<table border='1'>");
                objWriter.WriteLine("<tr><th>Code</th><th>Statement Exported</th><th>Export Description</th><th>Email Processed</th><th>Email Description</th></tr>");
                // Each ReportLine becomes one table row with five cells: code, export yes or no,
                // export reason, email yes or no, and email reason.
                foreach (var objReportLine in _objReportLines)
                {
                    objWriter.WriteLine("<tr>");
                    objWriter.WriteLine("<td>" + objReportLine.Code + "</td>");
                    // Exported rows show a green Yes and a dash; failed exports show a red No and
                    // the FailureMessage text.
                    if (objReportLine.Exported == true)
                    {
                        objWriter.Write("<td><p class='success'>Yes</p></td>");
                        objWriter.Write("<td><p class='success'>-</td>");
                    }
                    else
                    {
                        objWriter.Write("<td><p class='failure'>No</p></td>");
                        objWriter.Write("<td>" + objReportLine.ExportErrorMessage + "</td>");
                    }


                    if (objReportLine.Mailed == true)
                    {
                        objWriter.Write("<td><p class='success'>Yes</p></td>");

                        // Mailed rows show MailErrorMessage when it is set, which is how save-only
                        // rows display their note.
                        if (!string.IsNullOrEmpty(objReportLine.MailErrorMessage))
                        {
                            objWriter.Write("<td>" + objReportLine.MailErrorMessage + "</td>");
                        }
                        else
                        {
                            objWriter.Write("<td><p class='success'>-</p></td>");
                        }
                    }
                    else
                    {
                        objWriter.Write("<td><p class='failure'>No</p></td>");
                        objWriter.Write("<td>" + objReportLine.MailErrorMessage + "</td>");
                    }

                    objWriter.WriteLine("</tr>");
                }
                objWriter.WriteLine("</table><br /><br />");
                objWriter.WriteLine("</body>");
                objWriter.WriteLine("</html>");
                objWriter.Close();
                objWriter = null;
                // Opens the report through the shell with a file URL, so the default handler for
                // .htm files shows it.
                System.Diagnostics.Process.Start("file://" + strTempDir + "Temp.htm");
            }
        }

        /*! \brief function invoked by COM to create a note
         * 
         * This function will create a single noteitem within outlook at a specified location
         * 
         * \param [in] noteText the text for the inside of the note window
         * \param [in] left the Left setting for the location on the x axis of the screen [pixels]
         * \param [in] top the top setting for the location on the y axis of the screen [pixels]
         */
         public void CreateNote(string noteText, int left, int top )
        {
            // Left and Top set the note window's screen position in pixels. The note is saved with
            // olSave before its COM reference is released.
            Microsoft.Office.Interop.Outlook.NoteItem objNote = (NoteItem)_objOutlook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olNoteItem);
            objNote.Body = noteText;
            objNote.Left = left;
            objNote.Top = top;
            objNote.Close(OlInspectorClose.olSave);
            try
            {
                Marshal.FinalReleaseComObject(objNote);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                objNote = null;
            }
        }

        /*! \brief function invoked by COM to return a list of all notes
         * 
         * Returns the notes of the default Notes folder, as read by OutlookNotes.GetAllNotes, as an array
         * 
         */
        public object ReturnAllNotes()
        {
            // An array, since a COM caller cannot receive a generic List.
            return new List<object>(new OutlookNotes(_objOutlook).GetAllNotes()).ToArray();
        }
        /*! \brief simple function to return any errors generated by the DLL
         * 
         * \return Will return the current value of the errorMessage string
         */
        public string Error
        {
            // Set by the constructor and the send methods. Nothing in this class resets it, so an
            // old message remains after later calls that succeed.
            set { _errorMessage = value;}
            get { return _errorMessage;}
        }
    }
}
