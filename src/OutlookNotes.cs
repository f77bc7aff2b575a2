/*
 * Reads every note from the default Outlook Notes folder of the Application passed to the
 * constructor. GetAllNotes opens the MAPI namespace, copies each item into a list and releases the
 * namespace and folder COM objects. The note items themselves are returned to the caller and are
 * not released here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.InteropServices;

namespace MailExport
{
	class OutlookNotes
	{
		//######################################################################################################################
		//############################################                   #######################################################
		//############################################    Constructors   #######################################################
		//############################################                   #######################################################
		//######################################################################################################################
		#region Constructors
		Microsoft.Office.Interop.Outlook.Application objOutlookRef;

		/// <summary>
		/// Keeps the caller's Outlook Application, which every later GetAllNotes call uses.
		/// </summary>
		public OutlookNotes(Microsoft.Office.Interop.Outlook.Application objOutlook)
		{
			objOutlookRef = objOutlook;
		}

		
		public List<NoteItem> GetAllNotes()
		{
			NameSpace oNS = objOutlookRef.GetNamespace("MAPI");

			// Get the Notes folder.
			MAPIFolder myNotesFolder = oNS.GetDefaultFolder(
			   Microsoft.Office.Interop.Outlook.
				OlDefaultFolders.olFolderNotes);
			List<NoteItem> listOfnote = new List<NoteItem>();
			// Items.Count is read on every pass, so the folder's item count is fetched from
			// Outlook each time round the loop.
			for (int i = 0; i < myNotesFolder.Items.Count; i++)
			{
				// Outlook collections are 1-based, so index i+1 maps the 0-based loop onto items
				// 1..Count; for three notes the loop reads Items[1], Items[2] and Items[3].
				listOfnote.Add((NoteItem)myNotesFolder.Items[i+1]);
			}

			//return an empty collection if notes not found	
			try
			{
				// Only the namespace and folder are force-released, because the note items in the
				// list still belong to the caller.
				Marshal.FinalReleaseComObject(oNS);
				Marshal.FinalReleaseComObject(myNotesFolder);
			}
			catch (COMException comExcep)
			{
				Console.WriteLine(comExcep.Message);
			}
			finally
			{
				oNS = null;
				myNotesFolder = null;
			}
			// An empty Notes folder gives a list with no entries, not null.
			return listOfnote;
		}
		#endregion

		//######################################################################################################################
		//############################################                   #######################################################
		//############################################    Destructors    #######################################################
		//############################################                   #######################################################
		//######################################################################################################################
		#region Destructors

		~OutlookNotes()
		{
			// Only drops this object's reference; the Application was supplied by the caller and
			// is not released here.
			objOutlookRef = null;
		}

		#endregion
	}
}
