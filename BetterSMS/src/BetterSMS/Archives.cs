/*
 * Exports one contact's conversation, both text messages and calls, to a file as either styled
 * HTML or plain text. ExportToFile asks before overwriting and shows a wait cursor. It walks
 * myContact.MocList, skips items rejected by MyContact.PassesFilter, and sends SMS items to
 * SMSItemDescription(HTML) and calls to CallItemDescription(HTML). Each helper returns one
 * finished text block that is written straight to the stream. The SMS helpers load the underlying
 * system message if it is not loaded yet, and dispose of it afterwards only in that case.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Globalization;

namespace BetterSMS
{
	/// <summary>
	/// conversation archive operations - export to file
	/// </summary>
	class Archives
	{
		/// <summary>
		/// HTML document pieces, written in this order: DOC_START1, DOC_START2, STYLE1 to STYLE7,
		/// DOC_START3, then one table per item, then DOC_END. The style classes give sent items a
		/// green side bar (csent) and received items a red one (creceived).
		/// </summary>
		private const string HTML_DOC_START1 =
							"<html><head><meta content=\"text/html; charset=UTF-8\" http-equiv=\"content-type\">" +
							"<title>SMS Archive</title>";
		private const string HTML_DOC_START2 = "<style  type=\"text/css\">\n";
		private const string HTML_STYLE1 =
							"table.cmesstable {width: 480px; border: dotted 1 #707070; margin:  0px 0px 0px 0px;}" +
							" td {padding: 3px 4px 3px 10px;}\n";
		private const string HTML_STYLE2 =
							".csent {background-color: rgb(0, 102, 0); width: 6px;}\n";
		private const string HTML_STYLE3 =
							".creceived {background-color: rgb(200, 0, 0); width: 6px;}\n";
		private const string HTML_STYLE4 =
							".cbody{color: black; font-family:Verdana; font-size:11px; font-weight:bold}\n";
		private const string HTML_STYLE5 =
							".chead{ color: #707070; font-family:Verdana; font-size:9px;}\n";
		private const string HTML_STYLE6 = ".ccallin {color: red; font-family:Verdana; font-size:9px;}\n";
		private const string HTML_STYLE7 = ".ccallout {color: green; font-family:Verdana; font-size:9px;}\n";
		private const string HTML_DOC_START3 = "</style></head><body>\n";

		/// <summary>
		/// A message table has one row that holds a side-bar cell with rowspan 2 and the header
		/// cell, and a second row that holds the body. Emit it as TABLE_START, then SENT or
		/// RECEIVED, then HEADER, then SMS_BODY, then TABLE_END.
		/// </summary>
		private const string HTML_MESS_TABLE_START =
						"<table cellspacing=\"0\" class=\"cmesstable\"><tbody><tr>";						
		private const string HTML_MESS_RECEIVED = "<td colspan=\"1\" rowspan=\"2\" class=\"creceived\"></td>";
		private const string HTML_MESS_SENT = "<td colspan=\"1\" rowspan=\"2\" class=\"csent\"></td>";
		private const string HTML_MESS_HEADER = "<td class=\"chead\">{0}</td></tr>";
		private const string HTML_SMS_BODY = "</tr><tr><td class=\"cbody\">{0}</td></tr>";
		private const string HTML_MESS_TABLE_END = "</tbody></table>\n";

		/// <summary>
		/// {0} takes the call's date and time and {1} the duration text with its direction
		/// appended.
		/// </summary>
		private const string HTML_CALLIN_TABLE =
		"<table class=\"cmesstable\" cellspacing=\"0\"><tbody><tr><td class=\"creceived\"></td>" +
		"<td class=\"ccallin\">{0}, {1}</td></tr></tbody></table>\n";
		private const string HTML_CALLOUT_TABLE =
		"<table class=\"cmesstable\" cellspacing=\"0\"><tbody><tr><td class=\"csent\"></td>" +
		"<td class=\"ccallout\">{0}, {1}</td></tr></tbody></table>\n";
		private const string HTML_DOC_END = "</body></html>";

		/// <summary>
		/// Plain-text block for an SMS: a line with the date and folder, an optional From part, the
		/// To list, the body, and a blank line.
		/// </summary>
		private static string SMSItemDescription(MessageOrCall moc)
		{
			bool call_disp = false;
			// If loading the system item throws, the message becomes "" and is silently left out
			// of the export. An item that was already loaded is left loaded.
			if (moc.SysObject==null)
			{
				call_disp = true;
				try { moc.PrepareSystemItem(); }
				catch { return ""; }
			}
			
			InTheHand.WindowsMobile.PocketOutlook.SmsMessage smsmsg =
				(InTheHand.WindowsMobile.PocketOutlook.SmsMessage)moc.SysObject;

			StringBuilder sb = new StringBuilder("");
			sb.Append(moc.DateAndTime.ToString());
			sb.Append("; Folder: \"" + 
				SysMessFolders.FolderTypeStr(moc.SysFolderType) + "\"\r\n");
			
			// Only received folders get a From part. Any exception while reading the sender is
			// swallowed so the rest of the block is still written.
			switch (moc.AppMessFolderType)
			{
				case AppMessType.RECEIVED:
				case AppMessType.NEW_RECEIVED:
					try
					{
						if (smsmsg.From !=null)
						{
							sb.Append("From:");
							sb.Append(" <" + smsmsg.From.Address + ">");
							// The name follows the address only when it is non-empty and differs
							// from it, giving for example <addr>"name".
							if (smsmsg.From.Name != "" && 
								smsmsg.From.Name != smsmsg.From.Address)
								sb.Append("\"" + smsmsg.From.Name + "\"");
							sb.Append(" ");
						}
					}
					catch { }
					break;
				default:
					break;
			}

			// prev_e is false before the first recipient, so "; " separators go only between
			// entries.
			if (smsmsg.To.Count > 0)
			{
				bool prev_e = false;
				sb.Append("To:");
				foreach (InTheHand.WindowsMobile.PocketOutlook.Recipient recip in smsmsg.To)
				{
					if (prev_e) sb.Append(";");
					sb.Append(" <" + recip.Address + ">");
					if (recip.Name != "" && recip.Name != recip.Address)
						sb.Append("\"" + recip.Name + "\"");
					prev_e = true;
				}
			}
			sb.Append("\r\n");
			sb.Append(smsmsg.Body);
			sb.Append("\r\n\r\n");

			// Dispose only what this method loaded itself.
			if (call_disp) moc.DisposeSysItem();
			
			return sb.ToString();
		}

		/// <summary>
		/// Plain-text call line: date and time, then the duration text from
		/// ConvItemHeaderTxt.PrepareDuration, then "(outgoing)" or "(incoming)", then a blank line.
		/// </summary>
		private static string CallItemDescription(MessageOrCall moc)
		{
			string desc = "";
			ConvItemHeaderTxt.PrepareDuration(moc, ref desc);

			StringBuilder sb = new StringBuilder("");
			sb.Append(moc.DateAndTime);
			sb.Append(", ");
			sb.Append(desc);
			if (moc.IsOutgoing)
				sb.Append(" (outgoing)");
			else
				sb.Append(" (incoming)");
			sb.Append("\r\n\r\n");
			return sb.ToString();
		}

		private static string CallItemDescriptionHTML(MessageOrCall moc)
		{
			string desc = "";
			ConvItemHeaderTxt.PrepareDuration(moc, ref desc);

			StringBuilder sb = new StringBuilder("");
			// CultureInfo("") is the invariant culture, so the date in HTML is formatted the same
			// on every device. The plain-text export uses the current culture instead.
			CultureInfo ci = new CultureInfo("");
			
			if (moc.IsOutgoing)
				desc += " (outgoing)";
			else
				desc += " (incoming)";

			if (moc.IsOutgoing)
				sb.AppendFormat(ci, HTML_CALLOUT_TABLE, moc.DateAndTime, desc);
			else
				sb.AppendFormat(ci, HTML_CALLIN_TABLE, moc.DateAndTime, desc);
			
			return sb.ToString();
		}

		/// <summary>
		/// HTML form of SMSItemDescription, with the same load and dispose rule. Literal brackets
		/// and quotes in the header are written as entities. Only the body goes through
		/// Utils.text2Html.
		/// </summary>
		private static string SMSItemDescriptionHTML(MessageOrCall moc)
		{
			bool call_disp = false;
			if (moc.SysObject==null)
			{
				call_disp = true;
				try { moc.PrepareSystemItem(); }
				catch { return ""; }
			}
			
			InTheHand.WindowsMobile.PocketOutlook.SmsMessage smsmsg =
				(InTheHand.WindowsMobile.PocketOutlook.SmsMessage)moc.SysObject;

			StringBuilder sb = new StringBuilder("");
			CultureInfo ci = new CultureInfo("");

			sb.Append(HTML_MESS_TABLE_START);
			if (moc.IsOutgoing)
				sb.Append(HTML_MESS_SENT);
			else
				sb.Append(HTML_MESS_RECEIVED);

			StringBuilder sb_hdr = new StringBuilder();
			sb_hdr.Append(moc.DateAndTime.ToString());
			sb_hdr.Append(", Folder: ");
			sb_hdr.Append(SysMessFolders.FolderTypeStr(moc.SysFolderType));
			sb_hdr.Append("<br>");
			
			switch (moc.AppMessFolderType)
			{
				case AppMessType.RECEIVED:
				case AppMessType.NEW_RECEIVED:
					try
					{
						if (smsmsg.From !=null)
						{
							sb_hdr.Append("From: ");
							sb_hdr.Append("&lt;" + smsmsg.From.Address + "&gt;");
							if (smsmsg.From.Name != "" && 
								smsmsg.From.Name != smsmsg.From.Address)
								sb_hdr.Append("&quot;" + smsmsg.From.Name + "&quot;");
							sb_hdr.Append("<br>");
						}
					}
					catch { }
					break;
				default:
					break;
			}

			if (smsmsg.To.Count > 0)
			{
				bool prev_e = false;
				sb_hdr.Append("To:");
				foreach (InTheHand.WindowsMobile.PocketOutlook.Recipient recip in smsmsg.To)
				{
					if (prev_e) sb_hdr.Append("; ");
					sb_hdr.Append("&lt;" + recip.Address + "&gt;");
					if (recip.Name != "" && recip.Name != recip.Address)
						sb_hdr.Append("&quot;" + recip.Name + "&quot;");
					prev_e = true;
				}
			}
			// sb_hdr is passed as an object, so AppendFormat inserts its ToString() into the
			// header cell.
			sb.AppendFormat(ci, HTML_MESS_HEADER, sb_hdr);

			sb.AppendFormat(ci, HTML_SMS_BODY, Utils.text2Html(smsmsg.Body));
			
			sb.Append(HTML_MESS_TABLE_END);

			if (call_disp) moc.DisposeSysItem();
			
			return sb.ToString();
		}
		
		
		/// <summary>
		/// Returns false when the user declines to overwrite or when writing fails (after showing
		/// two error boxes). Returns true once the whole file is written.
		/// </summary>
		public static bool ExportToFile(MyContact myContact, bool isHtml,
										bool includeTalks, int smsFilter, string file_name)
		{
			DialogResult res;
			if (File.Exists(file_name))
			{
				// The default button is No (Button2), so confirming without a choice keeps the
				// existing file.
				res = MessageBox.Show(
					"File: "+file_name+"\nalready exists. Overwrite?", "Export to file", 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if (res != DialogResult.Yes)
					return false;
			}
			
			// The previous cursor is saved so it can be restored on both the success path and the
			// error path.
			Cursor curs = Cursor.Current; Cursor.Current = Cursors.WaitCursor;
			
			try
			{
				if (isHtml)
				{
					// false means the file is truncated rather than appended to. UTF-8 matches the
					// charset declared in the meta tag.
					using (StreamWriter ws = new StreamWriter(file_name, false, UTF8Encoding.UTF8))
					{
						ws.Write(HTML_DOC_START1);
						ws.Write(HTML_DOC_START2);
						ws.Write(HTML_STYLE1); 
						ws.Write(HTML_STYLE2); 
						ws.Write(HTML_STYLE3);
						ws.Write(HTML_STYLE4);
						ws.Write(HTML_STYLE5);
						ws.Write(HTML_STYLE6);
						ws.Write(HTML_STYLE7);
						ws.Write(HTML_DOC_START3);
						foreach (MessageOrCall moc in myContact.MocList)
						{
							// Both formats use the same filter. MOC types other than SMS and CALL
							// are skipped without output.
							if (!MyContact.PassesFilter(moc, includeTalks, smsFilter))
								continue;
						
							switch (moc.MOCType)
							{
								case MessageOrCall.MOCEnum.SMS:
									ws.Write(SMSItemDescriptionHTML(moc));
									break;
								case MessageOrCall.MOCEnum.CALL:
									ws.Write(CallItemDescriptionHTML(moc));
									break;
								default:
									break;
							}
						}
						ws.Write(HTML_DOC_END);
						ws.Close();
					}
				}
				else
				{
					// Plain text is written with Encoding.Unicode, which is UTF-16 little-endian.
					using (StreamWriter ws = new StreamWriter(file_name, false, Encoding.Unicode))
					{
						foreach (MessageOrCall moc in myContact.MocList)
						{
							if (!MyContact.PassesFilter(moc, includeTalks, smsFilter))
								continue;
						
							switch (moc.MOCType)
							{
								case MessageOrCall.MOCEnum.SMS:
									ws.Write(SMSItemDescription(moc));
									break;
								case MessageOrCall.MOCEnum.CALL:
									ws.Write(CallItemDescription(moc));
									break;
								default:
									break;
							}
						}
						ws.Close();
					}
				}		
			}
			
			catch (Exception eX)
			{
				// The cursor is restored before the message boxes appear. The file name and the
				// exception text are shown in two separate boxes.
				Cursor.Current = curs;
				MessageBox.Show(
					"Error writting file: "+file_name, "Export to file",
					MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
				MessageBox.Show(
					eX.Message, "Export to file",
					MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
				return false;
			}
			Cursor.Current = curs;
			return true;
		}
	}
}
