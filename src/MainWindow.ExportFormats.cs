/*
 * Decides whether a MAPI message passes the search filters chosen on the form, and runs one export
 * pass per output format over the selected source files. Each ExportFormatN method walks
 * srcMboxFiles and reads srchItemDB at the same index. For each file it works out a destination
 * folder or a relative path, then hands both to ReadFolderStructure with its own format number;
 * that number is the only difference between these methods. They share form state: cancelRequested
 * stops the loop between files, any per-file failure sets ShowSummaryMessage, and
 * RelativeFolderPath is cleared and refilled for every file. After the loop each method logs the
 * outcome, calls ResetControlState and shows the completion dialogs, then starts a process on the
 * error file and on the output folder if they exist.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

using Aspose.Email.Mapi;
using System.Linq;
using App.Strings;

namespace WelneLix
{
	public partial class MainWindow : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns true when every enabled filter matches, or when none is enabled. Each enabled
		/// check raises criteriaItems before testing and raises criteriaSuccess only on a match.
		/// For example, with the subject and date filters on, a subject hit and a date miss give 2
		/// items and 1 success, so the message is rejected. The content argument is searched as
		/// given; the message itself supplies only the subject, DisplayTo and, as a fallback, its
		/// delivery date.
		/// </summary>
		private bool MessageMatchesFilters(MapiMessage eml, string content, DateTime deliverytime)
		{
			string strSubject = eml.Subject;
			string strContent = string.Empty;
			try
			{
				strContent = content;
			}
			catch { }

			string strFrom = string.Empty;
			try
			{
				strFrom = eml.DisplayTo;
			}
			catch { }

			DateTime strDelivery = deliverytime;
			// The passed time is used unless its ToString() text equals the cached string, in
			// which case the date part of the message's own DeliveryTime is used. The test
			// compares text, and DateTime.ToString() follows the current culture's format.
			if (deliverytime.ToString() != StringTable.GetCachedString1072())
				strDelivery = deliverytime;
			else
				strDelivery = eml.DeliveryTime.Date;

			// criteriaItems counts the filters that are switched on and criteriaSuccess the ones
			// that matched; only the comparison of the two at the end decides the result.
			int criteriaItems = 0;
			int criteriaSuccess = 0;
			try
			{
				try
				{
					// Whatever the control names suggest, this check box and text box drive a
					// search in the message subject.
					if (this.fromFilterCheck.Checked == true)
					{

						// The count is raised before any test. An enabled filter whose text box is
						// empty, or whose block throws later, therefore counts as unmatched and
						// makes the whole result false.
						criteriaItems++;
						if (strSubject.Length > 0)
						{
							// Each of : * ? > < | " \ / tab and newline becomes an underscore
							// before searching. The search term is not changed the same way, so a
							// term holding one of these characters, such as "re:", is never found
							// in the subject.
							strSubject = strSubject.Replace(':', '_');
							strSubject = strSubject.Replace('*', '_');
							strSubject = strSubject.Replace('?', '_');
							strSubject = strSubject.Replace('>', '_');
							strSubject = strSubject.Replace('<', '_');
							strSubject = strSubject.Replace('|', '_');
							strSubject = strSubject.Replace('"', '_');
							strSubject = strSubject.Replace('\\', '_');
							strSubject = strSubject.Replace('/', '_');
							strSubject = strSubject.Replace('\t', '_');
							strSubject = strSubject.Replace('\n', '_');
						}

						string strtoSearch = this.fromFilterBox.Text.ToString();
						if (strSubject.Length > 0 && strtoSearch.Length > 0)
						{
							// Case is ignored by lower-casing both sides, and a hit anywhere
							// counts. IndexOf with a string argument compares using the current
							// culture. Example: "invoice" matches the subject "Re_ Invoice 42".
							if (strSubject.ToLower().IndexOf(strtoSearch.ToLower(), 0) != -1)
							{
								criteriaSuccess++;
							}
						}
					}
				}
				catch { }

				try
				{
					// This block searches the content argument from the caller, after the same
					// character replacement as the subject.
					if (this.senderFilterCheck.Checked == true)
					{

						criteriaItems++;
						if (strContent.Length > 0)
						{
							strContent = strContent.Replace(':', '_');
							strContent = strContent.Replace('*', '_');
							strContent = strContent.Replace('?', '_');
							strContent = strContent.Replace('>', '_');
							strContent = strContent.Replace('<', '_');
							strContent = strContent.Replace('|', '_');
							strContent = strContent.Replace('"', '_');
							strContent = strContent.Replace('\\', '_');
							strContent = strContent.Replace('/', '_');
							strContent = strContent.Replace('\t', '_');
							strContent = strContent.Replace('\n', '_');
						}

						string strtoSearch = this.senderFilterBox.Text.ToString();
						// An empty content string or an empty search box leaves criteriaSuccess
						// unchanged, so this filter fails whenever it is enabled.
						if (strContent.Length > 0 && strtoSearch.Length > 0)
						{
							if (strContent.ToLower().IndexOf(strtoSearch.ToLower(), 0) != -1)
							{
								criteriaSuccess++;
							}
						}
					}
				}
				catch { }

				try
				{
					// This block searches the DisplayTo text read into strFrom at the top; if that
					// read threw, strFrom stays empty and the filter cannot match.
					if (this.ccFilterCheck.Checked == true)
					{
						criteriaItems++;
						if (strFrom.Length > 0)
						{
							strFrom = strFrom.Replace(':', '_');
							strFrom = strFrom.Replace('*', '_');
							strFrom = strFrom.Replace('?', '_');
							strFrom = strFrom.Replace('>', '_');
							strFrom = strFrom.Replace('<', '_');
							strFrom = strFrom.Replace('|', '_');
							strFrom = strFrom.Replace('"', '_');
							strFrom = strFrom.Replace('\\', '_');
							strFrom = strFrom.Replace('/', '_');
							strFrom = strFrom.Replace('\t', '_');
							strFrom = strFrom.Replace('\n', '_');
						}

						string strtoSearch = this.ccFilterBox.Text.ToString();
						if (strFrom.Length > 0 && strtoSearch.Length > 0)
						{
							if (strFrom.ToLower().IndexOf(strtoSearch.ToLower(), 0) != -1)
							{
								criteriaSuccess++;
							}
						}
					}
				}
				catch { }

				try
				{
					// Date filter: both picker values and the delivery date are cut down to their
					// date parts, so the time of day never affects the result.
					if (this.dateFilterCheck2.Checked == true)
					{
						criteriaItems++;
						System.DateTime from = this.fromDatePicker.Value;
						System.DateTime to = this.toDatePicker.Value;

						// Example: with the start picker at 1 March 14:00 and a message delivered
						// 1 March 09:00, both become 1 March 00:00, Compare returns 0 and the
						// lower bound passes.
						System.DateTime x1 = new System.DateTime(from.Year, from.Month, from.Day);
						System.DateTime msgDate = new System.DateTime(strDelivery.Year, strDelivery.Month, strDelivery.Day);

						int result1 = System.DateTime.Compare(msgDate, x1);
						if (result1 >= 0)
						{
							System.DateTime x2 = new System.DateTime(to.Year, to.Month, to.Day);
							result1 = System.DateTime.Compare(msgDate, x2);
							// The upper bound is inclusive too: with from = 1 March and to = 3 March,
							// messages on 1, 2 and 3 March match.
							if (result1 <= 0)
							{
								criteriaSuccess++;
							}
						}
					}
				}
				catch { }
			}
			catch { }
			// With no filter enabled there is nothing to reject, so the message passes.
			if (criteriaItems == 0)
				return (true);
			else
			{
				// All enabled filters must match: 3 enabled and 3 matched returns true, while 3
				// enabled and 2 matched falls through to false.
				if (criteriaSuccess > 0)
				{
					if (criteriaItems == criteriaSuccess)
						return (true);
				}
			}

			return (false);
		}

		/// <summary>
		/// Exports each file in srcMboxFiles with format number 16 passed to ReadFolderStructure.
		/// srcMboxFiles and srchItemDB are read with the same counter; an index past the end of
		/// srchItemDB throws and is logged as a failure for that file.
		/// </summary>
		private void ExportFormat16()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						// In this loop the flag is read only here, between files; break leaves the
						// loop without raising nCount.
						if (cancelRequested == true)
						{
							break;
						}

						// The file name is the text after the last backslash; a path with no
						// backslash leaves it empty.
						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						// Cleared for each file so a value from the previous file is never passed
						// on; it stays empty on the folder-per-file branch below.
						RelativeFolderPath = string.Empty;
						// A file takes this branch when IncludeAllFiles is set, or when its name
						// starts with the StringAt574 text, ignoring case. IndexOf(...) == 0
						// accepts a match only at the very start.
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								// The relative path is what follows strSourceDirectory and one
								// separator character. Example: source directory C:\in (length 5)
								// and file C:\in\a\b.mbox give Substring(6), that is a\b.mbox.
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								// When the file path is not longer than strSourceDirectory plus
								// one character, Substring throws and the file is skipped here,
								// without a log entry and without setting ShowSummaryMessage.
								nCount++;
								continue;
							}
						}
						else
						{
							// Other files go straight into the output folder when
							// ImpersonateUsersCheckBox is checked; otherwise each file gets its
							// own subfolder, named after the file and joined to the output path
							// with the aO() text.
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								// CreateDirectory also succeeds when the folder already exists, so
								// running again into the same output path does not fail at this
								// step.
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						// If this call throws, the catch below logs the error and the loop
						// moves on to the next file.
						ReadFolderStructure(16, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					// This is the only increment on the normal path. It also runs after a
					// logged exception, so one bad file never stalls the loop.
					nCount++;
				}

				// The completion text is chosen by whether the run was cancelled, and then the
				// trimmed output path is appended.
				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				// The log writes are wrapped so that a failure there cannot stop the dialogs and
				// process starts that follow.
				try
				{
					string logEntry = StringTable.StringAt583() + outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				// The output path is read before ResetControlState runs; the folder check at the
				// end uses this copy.
				string error_path = outputPathBox.Text;
				ResetControlState();

				// The second dialog appears only if ShowSummaryMessage is set, which the per-file
				// catch above does on any logged failure.
				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);

				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				// The error file path is OutputDirectory joined with the BG() text. The
				// StringAt587 program is started on it and then on the output folder, each only if
				// it exists on disk.
				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				// Anything thrown outside the per-file try ends here as a plain message box,
				// including from ResetControlState, the dialogs or Process.Start. If the throw
				// happens before ResetControlState, that call is skipped.
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Runs the ExportFormat16 steps unchanged, except that ReadFolderStructure receives 17 as
		/// its first argument.
		/// </summary>
		private void ExportFormat17()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						// Prefix match: a file whose name begins with the StringAt574 text, in any
						// case, gets a relative path even when IncludeAllFiles is off; a file with
						// that text later in its name does not.
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								// Every path through the loop body raises nCount by exactly one,
								// breaks, or leaves through the outer catch, and this bounds the
								// loop by srcMboxFiles.Count.
								nCount++;
								continue;
							}
						}
						else
						{
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						ReadFolderStructure(17, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				ResetControlState();

				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Format-18 pass; everything except the number handed to ReadFolderStructure matches
		/// ExportFormat16.
		/// </summary>
		private void ExportFormat18()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						// On this branch saveTo stays the output root, and the file's place under
						// the source tree travels in RelativeFolderPath instead.
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								nCount++;
								continue;
							}
						}
						else
						{
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						ReadFolderStructure(18, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + this.outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				ResetControlState();

				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Format-19 pass built from the same steps as ExportFormat16.
		/// </summary>
		private void ExportFormat19()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								nCount++;
								continue;
							}
						}
						else
						{
							// With ImpersonateUsersCheckBox checked no per-file subfolder is
							// created, so the files that take this branch all get the output root
							// as saveTo.
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						ReadFolderStructure(19, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + this.outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				// ResetControlState is called before any dialog is shown and before the process
				// starts below.
				ResetControlState();

				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Format-20 pass, following the same steps as ExportFormat16.
		/// </summary>
		private void ExportFormat20()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						// Only a backslash counts as a separator here, so a path written with
						// forward slashes yields an empty file name.
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								nCount++;
								continue;
							}
						}
						else
						{
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						// The null arguments and the aj() text are the same for every format;
						// srchItemDB[nCount] pairs this file with its entry by position.
						ReadFolderStructure(20, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				ResetControlState();

				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Format-2 pass following the ExportFormat16 steps.
		/// </summary>
		private void ExportFormat2()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								nCount++;
								continue;
							}
						}
						else
						{
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								// Example: output path D:\out and file x.mbox give D:\out, then
								// the aO() text, then x.mbox as the folder that receives this
								// file's output.
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						ReadFolderStructure(2, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				ResetControlState();

				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Format-5 pass following the ExportFormat16 steps.
		/// </summary>
		private void ExportFormat5()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						// The prefix test reads only the file name, never the folder part of the
						// path.
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								nCount++;
								continue;
							}
						}
						else
						{
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						// Any exception from this call or from the steps above is logged with the
						// full source path from srcMboxFiles[nCount] and the exception message,
						// not with the short file name.
						ReadFolderStructure(5, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				ResetControlState();

				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Format-6 pass following the ExportFormat16 steps.
		/// </summary>
		private void ExportFormat6()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						// A request made while the last file is being processed is still reported,
						// because cancelRequested is read again after the loop to choose the
						// message.
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								nCount++;
								continue;
							}
						}
						else
						{
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						ReadFolderStructure(6, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + this.outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				ResetControlState();

				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Format-7 pass following the ExportFormat16 steps.
		/// </summary>
		private void ExportFormat7()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								nCount++;
								continue;
							}
						}
						else
						{
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						ReadFolderStructure(7, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + this.outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				ResetControlState();

				// The completion dialog is called before the summary dialog, and both come before
				// any process is started.
				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}


		/// <summary>
		/// Format-8 pass following the ExportFormat16 steps.
		/// </summary>
		private void ExportFormat8()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								nCount++;
								continue;
							}
						}
						else
						{
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						// saveTo and RelativeFolderPath reach this call already set by one of the
						// two branches above: the output root with a relative path, or a
						// destination folder with an empty relative path.
						ReadFolderStructure(8, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + this.outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				ResetControlState();

				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				// The two existence checks are independent, so the output folder is opened even
				// when no error file was written.
				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}


		/// <summary>
		/// Format-1 pass following the ExportFormat16 steps.
		/// </summary>
		private void ExportFormat1()
		{
			try
			{
				int nCount = 0;
				while (nCount < srcMboxFiles.Count)
				{
					try
					{
						if (cancelRequested == true)
						{
							break;
						}

						string strFileName = string.Empty;
						int nIndex = srcMboxFiles[nCount].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							strFileName = srcMboxFiles[nCount].ToString().Substring(nIndex + 1);
						}

						string saveTo = outputPathBox.Text;
						RelativeFolderPath = string.Empty;
						if (IncludeAllFiles == true || strFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
							try
							{
								int nStrIndex = strSourceDirectory.Length;
								string strWork = srcMboxFiles[nCount].ToString();
								RelativeFolderPath = strWork.Substring(nStrIndex + 1);
							}
							catch (System.Exception)
							{
								nCount++;
								continue;
							}
						}
						else
						{
							if (ImpersonateUsersCheckBox.Checked)
								saveTo = outputPathBox.Text;
							else
							{
								saveTo = outputPathBox.Text + StringTable.aO() + strFileName;
								DirectoryInfo folder = Directory.CreateDirectory(saveTo);
							}
						}

						// Format number 1 is the only argument that differs from the other
						// ExportFormatN calls to ReadFolderStructure.
						ReadFolderStructure(1, null, saveTo, srcMboxFiles[nCount].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[nCount]);
					}
					catch (Exception ex) { AppendLogEntry(srcMboxFiles[nCount] + ": " + ex.Message); ShowSummaryMessage = true; }
					nCount++;
				}

				string completionMessage;
				if (cancelRequested)
					completionMessage = StringTable.StringAt580();
				else
					completionMessage = StringTable.StringAt581();

				completionMessage = completionMessage + StringTable.StringAt582() + outputPathBox.Text.Trim();
				try
				{
					string logEntry = StringTable.StringAt583() + this.outputPathBox.Text.Trim();
					AppendLogEntry(logEntry);
					if (cancelRequested)
						AppendLogEntry(StringTable.StringAt584());
					else
						AppendLogEntry(StringTable.StringAt585());
				}
				catch { }

				string error_path = outputPathBox.Text;
				ResetControlState();

				TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				if (ShowSummaryMessage)
				{
					completionMessage = StringTable.StringAt586();
					TopMostMessageBox.Show(completionMessage, MessageBoxTitle);
				}

				string sErrorFile = OutputDirectory + StringTable.BG();
				if (File.Exists(sErrorFile))
					Process.Start(StringTable.StringAt587(), sErrorFile);
				// The output folder is opened only if the path captured before ResetControlState
				// names an existing directory.
				if (Directory.Exists(error_path))
					Process.Start(StringTable.StringAt587(), error_path);
			}
			catch (Exception ex)
			{
				// The message box shows only the exception text, and no log entry is written for
				// failures that reach this catch.
				MessageBox.Show(ex.Message);
			}
		}
	}
}
