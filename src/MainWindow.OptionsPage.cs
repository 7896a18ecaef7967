/*
 * Handles the events and the cross-thread status updates for the options and progress parts of the
 * main window form. RefreshOptionLayout turns formatComboBox.SelectedIndex into the conversionMode
 * field and decides which option controls show, the default output path, selectedFormat and, for
 * modes 18 and 19, canRun. ReportProgress, ReportStatusMessage and ReportStatusCode read
 * conversionMode later to pick their texts. The status methods check InvokeRequired and, when
 * called off the UI thread, call themselves again through Invoke with a delegate of matching
 * signature. At step 1, ReportProgress fills the report tab: one grid row per FolderNames entry,
 * one context-menu item per MailboxAddresses entry, and a first guess that pairs each folder with
 * an address.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.IO;
using App.Strings;
namespace WelneLix
{
	public partial class MainWindow : Form
	{
		/// <summary>
		/// Empty body, so clicking this link runs no code.
		/// </summary>
		private void OnFirstLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
		}

		private void OnSecondLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
		}

		private void OnThirdLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
		}

		/// <summary>
		/// On OK, the chosen path goes to sourcePathBox and strSourceDirectory, and
		/// ignoreFolderFilter is reset. RefreshOptionLayout later cuts strSourceDirectory when the
		/// source-folder output option is ticked.
		/// </summary>
		private void BrowseSourceFolder(object sender, EventArgs e)
		{
			try
			{
				// Cleared before the dialog opens, so the previous scan's nodes are dropped even
				// when the user cancels.
				this.scanningNodes.Clear();
				FolderSelect.FolderSelectDialog folderSelectDialog = new FolderSelect.FolderSelectDialog();
				if (folderSelectDialog.ShowDialog(this.Handle))
				{
					this.sourcePathBox.Text = folderSelectDialog.FileName;
					ignoreFolderFilter = false;
					strSourceDirectory = folderSelectDialog.FileName;
					// Searches every subfolder with the StringTable pattern. An unreadable
					// subfolder throws here, and the catch below then hides optionsGroup.
					string[] files = Directory.GetFiles(strSourceDirectory, StringTable.StringAt473(), SearchOption.AllDirectories);
				}
			}
			catch
			{
				// Any failure in the dialog or the folder walk lands here: optionsGroup is hidden
				// and the exception is dropped.
				this.optionsGroup.Visible = false;
			}
		}

		private void OnWizardTabClick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Expands the node's whole subtree, then copies the node's checked state to its direct
		/// children only. Deeper levels follow only if setting a child's Checked raises this
		/// handler again for that child.
		/// </summary>
		private void ExpandAndCascadeCheck(object sender, TreeViewEventArgs e)
		{
			e.Node.ExpandAll();
			// A leaf has no children to update, so only the expansion applies to it.
			if (e.Node.Nodes.Count != 0)
			{
				if (e.Node.Checked)
				{
					CheckChildNodes(e.Node);
				}
				else
				{
					UncheckChildNodes(e.Node);
				}
			}
		}

		/// <summary>
		/// Root nodes (Level 0) lose their check box through TreeViewExtensions.HideCheckBox.
		/// DrawDefault = true then lets the TreeView paint every node its standard way, so this
		/// handler changes only the check box and not the drawing.
		/// </summary>
		private void DrawTreeNodeHideCheckBox(object sender, DrawTreeNodeEventArgs e)
		{
			if (e.Node.Level == 0)
			{
				TreeViewExtensions.HideCheckBox(e.Node);
			}
			e.DrawDefault = true;
		}

		/// <summary>
		/// Each direct child takes parentNode.Checked. Grandchildren are not visited here.
		/// </summary>
		private void CheckChildNodes(TreeNode parentNode)
		{
			foreach (TreeNode childNode in parentNode.Nodes)
			{
				childNode.Checked = parentNode.Checked;
			}
		}

		/// <summary>
		/// Like CheckChildNodes, each direct child takes parentNode.Checked. When
		/// ExpandAndCascadeCheck calls this, that value is false.
		/// </summary>
		private void UncheckChildNodes(TreeNode parentNode)
		{
			foreach (TreeNode childNode in parentNode.Nodes)
			{
				childNode.Checked = parentNode.Checked;
			}
		}

		/// <summary>
		/// Switching tabs runs no code. reportTab is removed by RefreshOptionLayout and put back by
		/// ReportProgress.
		/// </summary>
		private void OnMainTabsSelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void OnMenuSeparator2Click(object sender, EventArgs e)
		{
		}

		private void OnMenuItem5Click(object sender, EventArgs e)
		{
		}

		private void OnNextRequested(object sender, EventArgs e)
		{
		}

		private void OnHelpRequested(object sender, EventArgs e)
		{
		}

		private void OnLegendLabel2Click(object sender, EventArgs e)
		{
		}

		private void OnLegendColor2Paint(object sender, PaintEventArgs e)
		{
		}

		private void OnMenuItem6Click(object sender, EventArgs e)
		{
		}

		private void OnSourceHintLabelClick(object sender, EventArgs e)
		{
		}

		private void OnLegendColor1Paint(object sender, PaintEventArgs e)
		{
		}

		private void OnLogPanelShown(object sender, EventArgs e)
		{
		}

		private void OnLegendPanelPaint(object sender, PaintEventArgs e)
		{
		}

		private void OnHeaderPanelPaint(object sender, PaintEventArgs e)
		{
		}

		private void OnLegendDividerPaint(object sender, PaintEventArgs e)
		{
		}

		private void OnLegendLabel3Click(object sender, EventArgs e)
		{
		}

		private void OnSourcePanelPaint(object sender, PaintEventArgs e)
		{
		}

		private void OnTreeContextMenuOpening(object sender, CancelEventArgs e)
		{
		}

		private void OnLegendLabel1Click(object sender, EventArgs e)
		{
		}

		private void OnMenuSeparator3Click(object sender, EventArgs e)
		{
		}

		private void OnInfoTextChanged(object sender, EventArgs e)
		{
		}

		private void OnMenuItem1Click(object sender, EventArgs e)
		{
		}

		private void OnMenuItem3Click(object sender, EventArgs e)
		{
		}

		private void OnLegendColor3Paint(object sender, PaintEventArgs e)
		{
		}

		private void OnMenuItem4Click(object sender, EventArgs e)
		{
		}

		private void OnMailboxChanged(object sender, EventArgs e)
		{
		}

		private void OnMenuSeparator1Click(object sender, EventArgs e)
		{
		}

		private void OnLegendTitleLabelClick(object sender, EventArgs e)
		{
		}

		private void OnPlaceholderLabelClick(object sender, EventArgs e)
		{
		}

		private void OnAboutTabClick(object sender, EventArgs e)
		{
		}

		private void OnMenuItem2Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Starts the target given by StringTable.Ek() with Process.Start. Nothing here catches a
		/// failure, so it goes back to the link-click caller.
		/// </summary>
		private void OpenProductSite(object sender, LinkLabelLinkClickedEventArgs e)
		{
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.Ek()));
		}

		private void OpenSupportSite(object sender, LinkLabelLinkClickedEventArgs e)
		{
				// Same pattern as OpenProductSite, with the target from StringAt474().
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.StringAt474()));
		}

		private void OpenPurchaseSite(object sender, LinkLabelLinkClickedEventArgs e)
		{
				// Same pattern again, with the target from StringTable.be().
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.be()));
		}

		private void OnAboutVersionLabelClick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Every call first puts the shared controls into one hidden, reset state. The mode then
		/// brings back what it needs: 0 and 15 target a single file on the Desktop, 22 to 34 use
		/// userNameBox in place of an output path, 18 and 19 look for a profile folder, and every
		/// other mode chooses an output folder.
		/// </summary>
		private void RefreshOptionLayout(object sender, EventArgs e)
		{
			// Unticked before the button's text is set: its CheckedChanged handler renames the button.
			this.ImpersonateUsersCheckBox.Checked = false;
			this.actionButton.Text = StringTable.ax();

			this.primaryValueLabel.Visible = false;
			this.primaryValueBox.Visible = false;
			this.secondaryValueLabel.Visible = false;
			this.secondaryValueBox.Visible = false;
			this.impersonationNoteLabel.Visible = false;
			this.ImpersonateUsersCheckBox.Visible = false;
			this.chxAdvanceSetting.Visible = false;

			// The path box is cleared to aj() here. Most branches below overwrite it, but mode 19
			// keeps this text when its folders are missing.
			this.outputPathBox.Text = StringTable.aj();
			this.statusLabel.Text = StringTable.ca();
			this.passwordBox.UseSystemPasswordChar = true;

			this.hideDetailsCheckBox.Visible = false;
			this.hideDetailsCheckBox.Checked = false;
			this.browseButton.Enabled = true;
			this.sourceFolderOption.Visible = false;
			this.sourceFolderOption.Checked = false;

			this.MergeIntoSingleFolderCheckBox.Visible = false;
			this.detailsCheckBox.Visible = false;
			this.encodingLabel.Visible = false;
			this.encodingComboBox.Visible = false;
			this.helpLinkLabel.Visible = false;

			// reportTab leaves mainTabs on every layout change. ReportProgress inserts it again at
			// index 2 when step 1 finishes.
			this.mainTabs.TabPages.Remove(reportTab);

			// Stored as a field: ReportProgress and ReportStatusCode read it later, so it keeps
			// this value until the next layout change.
			conversionMode = this.formatComboBox.SelectedIndex;

			// Mode 0 writes to a single file: the default target is Desktop\name-date plus the
			// extension. The fileNamingComboBox is enabled only while sanitizeNamesCheck is ticked.
			if (conversionMode == 0)
			{
				this.outputPathLabel.Visible = true;
				this.outputPathBox.Visible = true;
				this.browseButton.Visible = true;

				this.userNameLabel.Visible = false;
				this.userNameBox.Visible = false;
				this.statusLabel.Visible = false;
				this.passwordBox.Visible = false;
				this.primaryValueLabel.Visible = false;
				this.secondaryValueLabel.Visible = false;
				this.primaryValueBox.Visible = false;
				this.secondaryValueBox.Visible = false;
				this.sanitizeNamesCheck.Visible = true;
				this.fileNamingComboBox.Visible = true;
				this.sanitizeNamesCheck.Enabled = true;
				if (this.sanitizeNamesCheck.Checked)
				{
					this.fileNamingComboBox.Enabled = true;
				}
				else
				{
					this.fileNamingComboBox.Enabled = false;
				}
				this.folderComboBox.Enabled = false;
				this.folderComboBox.Visible = false;
				this.folderLabel.Visible = false;
				// The Desktop path is set first so SaveDialog opens there. The lines below then
				// append aO(), the file name and the StringAt475() extension to the same box.
				this.outputPathBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				this.SaveDialog.InitialDirectory = this.outputPathBox.Text;
				selectedFormat = StringTable.bc();
				this.SaveDialog.Filter = StringTable.StringAt457();
				// The name is exportName + Bz() + the current date in the Bg() format.
				// SaveDialog.FileName gets it without the extension, and outputPathBox gets the
				// full path with it.
				string format_date_str1 = DateTime.Now.ToString(StringTable.Bg());
				string new_filename1 = exportName + StringTable.Bz() + format_date_str1;
				this.SaveDialog.FileName = new_filename1;
				this.outputPathBox.Text = this.outputPathBox.Text + StringTable.aO() + new_filename1 + StringTable.StringAt475();
				this.CreatePstPerFileCheckBox.Visible = true;
				this.CreatePstPerFileCheckBox.Enabled = true;
				this.AppendSuffixCheckBox.Enabled = true;

				this.suffixComboBox.Enabled = true;

				// Mode 0 is the only mode that disables extraOptionCheck; the else branch enables
				// it for all others.
				this.extraOptionCheck.Enabled = false;
			}
			else
			{
				// Non-single-file modes hide the naming and per-file options. Modes 22, 25, 26, 27
				// and 28 show sanitizeNamesCheck again below.
				this.sanitizeNamesCheck.Visible = false;
				this.fileNamingComboBox.Visible = false;
				this.sanitizeNamesCheck.Enabled = false;
				this.fileNamingComboBox.Enabled = false;
				this.extraOptionCheck.Enabled = true;
				this.CreatePstPerFileCheckBox.Visible = false;
				this.CreatePstPerFileCheckBox.Enabled = false;
				this.AppendSuffixCheckBox.Enabled = false;
				this.suffixComboBox.Enabled = false;

				// This chain of equalities is the same as 22 <= conversionMode <= 34.
				if (conversionMode == 22 || conversionMode == 23 || conversionMode == 24 || conversionMode == 25 || conversionMode == 26 || conversionMode == 27 || conversionMode == 28 || conversionMode == 29 || conversionMode == 30 || conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
				{
					// hideDetailsCheckBox is ticked right here, so the test a few lines down
					// always holds for mode 22 and hides detailsCheckBox, statusLabel and
					// passwordBox.
					if (conversionMode == 22)
					{
						hideDetailsCheckBox.Visible = true;
						hideDetailsCheckBox.Checked = true;
						userNameLabel.Text = StringTable.StringAt476();
						this.MergeIntoSingleFolderCheckBox.Visible = true;
						helpLinkLabel.Visible = true;
						this.sanitizeNamesCheck.Visible = true;
						this.fileNamingComboBox.Visible = true;
						this.sanitizeNamesCheck.Enabled = true;
						if (this.sanitizeNamesCheck.Checked)
						{
							this.fileNamingComboBox.Enabled = true;
						}
						else
						{
							this.fileNamingComboBox.Enabled = false;
						}
						if (hideDetailsCheckBox.Checked)
						{
							this.detailsCheckBox.Visible = false;
							this.statusLabel.Visible = false;
							this.passwordBox.Visible = false;
						}
					}
					else if (conversionMode == 23)
					{
						userNameLabel.Text = StringTable.CZ();
						this.MergeIntoSingleFolderCheckBox.Visible = true;
						this.chxAdvanceSetting.Visible = true;
					}
					else if (conversionMode == 24)
					{
						userNameLabel.Text = StringTable.StringAt477();
						this.MergeIntoSingleFolderCheckBox.Visible = true;
					}
					else if (conversionMode == 25)
					{
						// Modes 25, 26 and 27 also retitle reportTab and reportGroupBox, and they
						// show ImpersonateUsersCheckBox with its note label. Only mode 25 also
						// shows chxAdvanceSetting.
						reportTab.Text = StringTable.StringAt478();
						reportGroupBox.Text = StringTable.StringAt479();
						userNameLabel.Text = StringTable.StringAt480();
						this.MergeIntoSingleFolderCheckBox.Visible = true;
						this.sanitizeNamesCheck.Visible = true;
						this.fileNamingComboBox.Visible = true;
						this.sanitizeNamesCheck.Enabled = true;
						if (this.sanitizeNamesCheck.Checked)
						{
							this.fileNamingComboBox.Enabled = true;
						}
						else
						{
							this.fileNamingComboBox.Enabled = false;
						}
						ImpersonateUsersCheckBox.Visible = true;
						this.chxAdvanceSetting.Visible = true;
						this.impersonationNoteLabel.Visible = true;
						impersonationNoteLabel.Text = StringTable.StringAt481();
						if (this.ImpersonateUsersCheckBox.Checked)
						{
							actionButton.Text = StringTable.aZ();
						}
					}
					else if (conversionMode == 26)
					{
						reportTab.Text = StringTable.StringAt478();
						reportGroupBox.Text = StringTable.StringAt479();
						userNameLabel.Text = StringTable.StringAt482();

						this.MergeIntoSingleFolderCheckBox.Visible = true;
						this.sanitizeNamesCheck.Visible = true;
						this.fileNamingComboBox.Visible = true;
						this.sanitizeNamesCheck.Enabled = true;
						if (this.sanitizeNamesCheck.Checked)
						{
							this.fileNamingComboBox.Enabled = true;
						}
						else
						{
							this.fileNamingComboBox.Enabled = false;
						}
						ImpersonateUsersCheckBox.Visible = true;
						this.impersonationNoteLabel.Visible = true;
						impersonationNoteLabel.Text = StringTable.by();
						if (this.ImpersonateUsersCheckBox.Checked)
						{
							actionButton.Text = StringTable.aZ();
						}
					}
					else if (conversionMode == 27)
					{
						reportTab.Text = StringTable.StringAt478();
						reportGroupBox.Text = StringTable.StringAt479();

						userNameLabel.Text = StringTable.StringAt483();

						this.MergeIntoSingleFolderCheckBox.Visible = true;
						this.sanitizeNamesCheck.Visible = true;
						this.fileNamingComboBox.Visible = true;
						this.sanitizeNamesCheck.Enabled = true;
						if (this.sanitizeNamesCheck.Checked)
						{
							this.fileNamingComboBox.Enabled = true;
						}
						else
						{
							this.fileNamingComboBox.Enabled = false;
						}
						ImpersonateUsersCheckBox.Visible = true;
						this.impersonationNoteLabel.Visible = true;
						impersonationNoteLabel.Text = StringTable.by();
						if (this.ImpersonateUsersCheckBox.Checked)
						{
							actionButton.Text = StringTable.aZ();
						}
					}
					else if (conversionMode == 28)
					{
						// Mode 28 repeats mode 22: ticking hideDetailsCheckBox here makes the next
						// test true, so the detail and password controls stay hidden.
						hideDetailsCheckBox.Visible = true;
						hideDetailsCheckBox.Checked = true;
						userNameLabel.Text = StringTable.StringAt484();
						this.MergeIntoSingleFolderCheckBox.Visible = true;
						this.sanitizeNamesCheck.Visible = true;
						this.fileNamingComboBox.Visible = true;
						this.sanitizeNamesCheck.Enabled = true;
						if (this.sanitizeNamesCheck.Checked)
						{
							this.fileNamingComboBox.Enabled = true;
						}
						else
						{
							this.fileNamingComboBox.Enabled = false;
						}
						if (hideDetailsCheckBox.Checked)
						{
							this.detailsCheckBox.Visible = false;
							this.statusLabel.Visible = false;
							this.passwordBox.Visible = false;
						}
						helpLinkLabel.Visible = true;
					}
					else if (conversionMode == 29)
					{
						userNameLabel.Text = StringTable.StringAt485();
						this.MergeIntoSingleFolderCheckBox.Visible = true;
					}
					else if (conversionMode == 30)
					{
						userNameLabel.Text = StringTable.StringAt486();
						this.MergeIntoSingleFolderCheckBox.Visible = true;
					}
					else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
					{
						// Modes 31 to 34 share one label text and, further down, both extra value
						// boxes.
						userNameLabel.Text = StringTable.StringAt487();
						this.MergeIntoSingleFolderCheckBox.Visible = true;
					}
					// Every mode from 22 to 34 leaves with the bA() format and with no folder
					// choice.
					selectedFormat = StringTable.bA();
					this.folderComboBox.Enabled = false;
					this.folderComboBox.Visible = false;
					this.folderLabel.Visible = false;
					// detailsCheckBox appears for 24 and 29–34 and is hidden for 23, 25, 26 and
					// 27. For 22 and 28, hideDetailsCheckBox is ticked, so neither branch acts and
					// their earlier hiding stands.
					if (conversionMode != 23 && conversionMode != 25 && conversionMode != 26 && conversionMode != 27)
					{
						if (!this.hideDetailsCheckBox.Checked)
							this.detailsCheckBox.Visible = true;
					}
					else
					{
						if (!this.hideDetailsCheckBox.Checked)
							this.detailsCheckBox.Visible = false;
					}
					this.outputPathLabel.Visible = false;
					this.outputPathBox.Visible = false;
					this.browseButton.Visible = false;
					this.userNameLabel.Visible = true;
					this.userNameBox.Visible = true;
					// statusLabel and passwordBox stay hidden for 23 and 25, and for 22 and 28
					// through hideDetailsCheckBox. Modes 24, 26, 27 and 29–34 show them.
					if (conversionMode == 23 || conversionMode == 25)
					{
						this.statusLabel.Visible = false;
						this.passwordBox.Visible = false;
					}
					else
					{
						if (!this.hideDetailsCheckBox.Checked)
						{
							this.statusLabel.Visible = true;
							this.passwordBox.Visible = true;
						}
					}
					// outputPathBox is hidden in these modes but still receives the date string,
					// which replaces the text set at the top.
					string format_date_str1 = DateTime.Now.ToString(StringTable.Bg());
					this.outputPathBox.Text = format_date_str1;
					// Extra value boxes per mode: 26 and 27 show only the primary one, 31 to 34
					// show both, and the rest keep them hidden as at the top.
					if (conversionMode == 25)
					{
						this.ImpersonateUsersCheckBox.Enabled = true;
					}
					else if (conversionMode == 26 || conversionMode == 27)
					{
						this.primaryValueLabel.Visible = true;
						this.primaryValueLabel.Text = StringTable.StringAt488();
						this.primaryValueBox.Visible = true;
						this.secondaryValueLabel.Visible = false;
						this.secondaryValueBox.Visible = false;
						this.ImpersonateUsersCheckBox.Enabled = true;
					}
					else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
					{
						this.primaryValueLabel.Visible = true;
						this.primaryValueLabel.Text = StringTable.StringAt489();
						this.secondaryValueLabel.Visible = true;
						this.primaryValueBox.Visible = true;
						this.secondaryValueBox.Visible = true;
					}
					else 
					{
						this.primaryValueLabel.Visible = false;
						this.secondaryValueLabel.Visible = false;
						this.primaryValueBox.Visible = false;
						this.secondaryValueBox.Visible = false;
					}
				}
				else
				{
					if (conversionMode == 15)
					{
						// Mode 15 follows the mode 0 layout for a single Desktop file, with its
						// own filter (StringAt490) and extension (StringAt491). It does not show
						// the naming options.
						this.outputPathLabel.Visible = true;
						this.outputPathBox.Visible = true;
						this.browseButton.Visible = true;
						this.userNameLabel.Visible = false;
						this.userNameBox.Visible = false;
						this.statusLabel.Visible = false;
						this.passwordBox.Visible = false;
						this.primaryValueLabel.Visible = false;
						this.secondaryValueLabel.Visible = false;
						this.primaryValueBox.Visible = false;
						this.secondaryValueBox.Visible = false;
						this.folderComboBox.Enabled = false;
						this.folderComboBox.Visible = false;
						this.folderLabel.Visible = false;
						this.outputPathBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
						this.SaveDialog.InitialDirectory = this.outputPathBox.Text;
						selectedFormat = StringTable.bc();
						string format_date_str1 = DateTime.Now.ToString(StringTable.Bg());
						string new_filename1 = exportName + StringTable.Bz() + format_date_str1;
						this.SaveDialog.FileName = new_filename1;
						this.SaveDialog.Filter = StringTable.StringAt490();
						this.outputPathBox.Text = this.outputPathBox.Text + StringTable.aO() + new_filename1 + StringTable.StringAt491();
					}
					else
					{
						// The remaining modes start with the folder choice shown. Modes 18 and 19
						// hide it again, and so do some of the listed modes in the final branch.
						folderComboBox.Enabled = true;
						folderComboBox.Visible = true;
						folderComboBox.Visible = true;
						folderLabel.Visible = true;
						this.outputPathLabel.Visible = true;
						this.outputPathBox.Visible = true;
						this.browseButton.Visible = true;
						this.userNameLabel.Visible = false;
						this.userNameBox.Visible = false;
						this.statusLabel.Visible = false;
						this.passwordBox.Visible = false;
						this.primaryValueLabel.Visible = false;
						this.secondaryValueLabel.Visible = false;
						this.primaryValueBox.Visible = false;
						this.secondaryValueBox.Visible = false;
						if (conversionMode == 18)
						{
							// canRun starts false and becomes true only when a profile folder is
							// found. Every exit without one leaves it false.
							canRun = false;
							this.folderComboBox.Enabled = false;
							this.folderComboBox.Visible = false;
							this.folderLabel.Visible = false;

							string profilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
							profilesPath = profilesPath + StringTable.StringAt492();
							string new_title_search;
							MessageBoxButtons button_msg;
							DialogResult result_msg;

							// Returns after the warning without setting selectedFormat, so
							// selectedFormat keeps its value from the previous layout.
							if (!Directory.Exists(profilesPath))
							{
								new_title_search = StringTable.StringAt493();
								button_msg = MessageBoxButtons.OK;
								result_msg = MessageBox.Show(new_title_search, MessageBoxTitle, button_msg, MessageBoxIcon.Exclamation);
								return;
							}
							string file_name_account = string.Empty;
							DirectoryInfo profilesDirectory;
							string profileFolder;
							try
							{
								// The account name is the second line of this file; the first line
								// is read and dropped. Any read failure is swallowed and leaves
								// the name empty.
								string file_account = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
								file_account += StringTable.StringAt494();
								using (StreamReader reader = new StreamReader(file_account))
								{
									reader.ReadLine();
									// ?? string.Empty: a file with fewer than two lines gives an
									// empty name rather than null, so the Replace and Length calls
									// below do not throw.
									file_name_account = reader.ReadLine() ?? string.Empty;
									file_name_account = file_name_account.Replace(StringTable.StringAt495(), StringTable.aj());
								}
							}
							catch
							{
							}
							selectedFormat = StringTable.bA();
							profilesDirectory = new DirectoryInfo(profilesPath);
							profileFolder = string.Empty;
							// The named folder is used only if it exists and the name is
							// non-empty. Otherwise the first subfolder whose name ends with
							// StringAt496() wins, in whatever order the file system enumerates
							// them.
							if (Directory.Exists(profilesPath + StringTable.aO() + file_name_account) && file_name_account.Length > 0)
							{
								profileFolder = profilesPath + StringTable.aO() + file_name_account;
							}
							else
							{
								foreach (var directory in profilesDirectory.EnumerateDirectories())
								{
									if (directory.Name.EndsWith(StringTable.StringAt496()))
									{
										profileFolder = directory.FullName;
										break;
									}
								}
							}
							// On success, StringAt497() is appended and the result becomes both
							// defaultOutputRoot and the visible output path.
							if (profileFolder.Length > 0)
							{
								canRun = true;
								profileFolder = profileFolder + StringTable.StringAt497();
								defaultOutputRoot = profileFolder;
								this.outputPathBox.Text = defaultOutputRoot;
							}
							else
							{
								// No return follows this message, so the method ends with canRun
								// still false.
								string new_message_search = StringTable.StringAt498();
								MessageBoxButtons button_msg1 = MessageBoxButtons.OK;
								DialogResult result_msg1 = MessageBox.Show(new_message_search, MessageBoxTitle, button_msg1, MessageBoxIcon.Exclamation);
							}
						}
						else if (conversionMode == 19)
						{
							// Mode 19 needs both the base folder and its StringAt497() subfolder.
							// If either is missing, nothing is shown and canRun simply stays
							// false.
							canRun = false;
							this.folderComboBox.Enabled = false;
							this.folderComboBox.Visible = false;
							this.folderLabel.Visible = false;

							string defaultProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
							defaultProfilePath = defaultProfilePath + StringTable.StringAt499();
							if (Directory.Exists(defaultProfilePath))
							{
								selectedFormat = StringTable.bA();
								defaultProfilePath = defaultProfilePath + StringTable.StringAt497();
								if (Directory.Exists(defaultProfilePath))
								{
									canRun = true;
									defaultOutputRoot = defaultProfilePath;
									this.outputPathBox.Text = defaultOutputRoot;
								}
							}
						}
						else
						{
							// Of the listed modes, only 5, 12, 13 and 16 reach this test, because
							// 18 and 19 took the branches above. These four hide the folder
							// choice.
							if (conversionMode == 5 || conversionMode == 12 || conversionMode == 13 || conversionMode == 16 || conversionMode == 18 || conversionMode == 19)
							{
								this.folderComboBox.Enabled = false;
								this.folderComboBox.Visible = false;
								this.folderLabel.Visible = false;
								// Only mode 12 offers the encoding selector.
								if (conversionMode == 12)
								{
									this.encodingLabel.Visible = true;
									this.encodingComboBox.Visible = true;
									this.encodingComboBox.Enabled = true;
								}
							}
							else
							{
								this.folderComboBox.Enabled = true;
								this.folderComboBox.Visible = true;
								this.folderLabel.Visible = true;
							}
							// With the source-folder option, the output goes next to the source:
							// the path is cut at its last separator. If the path has none, the
							// whole path is used. Browsing is disabled so the choice stays fixed.
							this.sourceFolderOption.Visible = true;
							if (this.sourceFolderOption.Checked)
							{
								// Example: C:\Data\Mail has its last backslash at index 7, so the
								// output box gets C:\Data.
								int valueofpath = this.strSourceDirectory.ToString().LastIndexOfAny(new char[] { '\\', '/' });
								if (valueofpath != -1)
								{
									this.outputPathBox.Text = this.strSourceDirectory.Substring(0, valueofpath);
								}
								else
									this.outputPathBox.Text = this.strSourceDirectory;
								selectedFormat = StringTable.bA();
								this.browseButton.Enabled = false;
							}
							else
							{
								string format_date_str1 = DateTime.Now.ToString(StringTable.Bg());
								string path_date = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
								// Mode 20 builds the Desktop path with StringAt500() and a
								// StringAt501() suffix. Other modes join exportName and the date
								// with Bz() and add no suffix.
								if (conversionMode == 20)
									path_date = path_date + StringTable.aO() + exportName + StringTable.StringAt500() + format_date_str1 + StringTable.StringAt501();
								else
								{
									path_date = path_date + StringTable.aO() + exportName + StringTable.Bz() + format_date_str1;
								}
								this.outputPathBox.Text = path_date;
								selectedFormat = StringTable.bA();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps folderComboBox's index in the iSelectedIndex field after each change; the value is
		/// -1 when nothing is selected.
		/// </summary>
		private void StoreSelectedIndex(object sender, EventArgs e)
		{
			this.iSelectedIndex = folderComboBox.SelectedIndex;
		}

		/// <summary>
		/// progress is both a bar value and a step code: 0 starts a run, 1 builds the report tab,
		/// and -1 sets a closing text. Any positive value is written to progressBar.Value first, so
		/// step 1 also moves the bar to 1.
		/// </summary>
		private void ReportProgress(int progress)
		{
			try
			{
				// Off the UI thread, the else branch runs this method again through Invoke, which
				// waits until the UI thread has finished it.
				if (sourceFolderOption.InvokeRequired == false)
				{
					this.progressBar.Visible = true;
					this.progressLabel.Visible = true;
					if (progress > 0)
					{
						// A value above progressBar.Maximum throws here. The outer catch swallows
						// it, so the step handling below is skipped for that call.
						this.progressBar.Value = progress;
					}
					try
					{
						// Step 0 empties the grid, MailboxAddresses and the context menu. Step 1
						// relies on this, because it reads rows back by index right after adding
						// them.
						if (progress == 0)
						{
							this.progressLabel.Visible = true;
							this.progressLabel.Text = StringTable.StringAt502();
							this.validateButton.Enabled = false;
							this.reportGrid.Rows.Clear();
							MailboxAddresses.Clear();
							this.gridContextMenu.Items.Clear();

							if (conversionMode == 25)
							{
								reportGrid.Columns[1].HeaderText = StringTable.StringAt503();
							}
							else if (conversionMode == 26 || conversionMode == 27)
							{
								reportGrid.Columns[1].HeaderText = StringTable.StringAt462();
							}
						}
						else if (progress == 1)
						{
							// The tenant mapping dialog opens only for mode 25 with both
							// chxAdvanceSetting and ImpersonateUsersCheckBox ticked. Any
							// iButtonPressed other than 2 resets the controls and leaves reportTab
							// hidden.
							if (chxAdvanceSetting.Checked && ImpersonateUsersCheckBox.Checked && conversionMode == 25)
							{
								SearchMails sc = new SearchMails(sourceContacts, conversionMode, tenantUserAddresses, tenantUserNames);

								try
								{
									sc.strMessageBoxCaption = MessageBoxTitle;
									sc.conversionMode = conversionMode;
								}
								catch
								{

								}
								sc.ShowDialog();
								if (sc.iButtonPressed != 2)
								{
									ResetControlState();
									return;
								}
								// MailboxAddresses is replaced by the dialog's list, not appended
								// to, and usePolicyMapping is switched on.
								MailboxAddresses = sc.strAccountsSelected;
								usePolicyMapping = true;
								this.mainTabs.TabPages.Remove(reportTab);
								// Removing before inserting leaves one copy of reportTab, at index
								// 2, which is then selected.
								this.mainTabs.TabPages.Insert(2, reportTab);
								progressLabel.Visible = false;
								progressLabel.Text = StringTable.aj();
								this.progressBar.Visible = false;
								this.mainTabs.SelectedIndex = 2;
								this.validateButton.Enabled = true;
								ToolStripMenuItem toolStripMenuItem1;
								for (int j = 0; j < FolderNames.Count; j++)
								{
									try
									{
										// Row j is read back by index right after Rows.Add. That
										// holds only because step 0 cleared the grid.
										this.reportGrid.Rows.Add();
										this.reportGrid.Rows[j].Cells[0].Value = FolderNames[j];
										this.reportGrid.Rows[j].Cells[1].Value = StringTable.bF();
										this.reportGrid.Rows[j].Cells[2].Value = StringTable.StringAt464();
									}
									catch
									{

									}
								}
								toolStripMenuItem1 = null;
								for (int j1 = 0; j1 < MailboxAddresses.Count; j1++)
								{
									try
									{
										// Each menu item gets ApplyMenuItemToRow as its click
										// handler, so choosing an address from the menu goes
										// through that method.
										toolStripMenuItem1 = (ToolStripMenuItem)gridContextMenu.Items.Add(MailboxAddresses[j1]);
										toolStripMenuItem1.Click += ApplyMenuItemToRow;
									}
									catch
									{
									}
								}
								// For each folder, the first address that contains its name wins:
								// case-sensitive first, then ignoring case. If the name has a '.'
								// after index 3, it is cut there and tested again, and the cut
								// name is kept for the later addresses. Example: sales.team has
								// its dot at 5, so it becomes sales.
								for (int k = 0; k < FolderNames.Count; k++)
								{
									try
									{
										string search_str = FolderNames[k];
										for (int l = 0; l < MailboxAddresses.Count; l++)
										{
											try
											{
												string candidate_address = MailboxAddresses[l];
												if (candidate_address.Contains(search_str))
												{
													this.reportGrid.Rows[k].Cells[1].Value = candidate_address;
													break;
												}
												if (candidate_address.IndexOf(search_str, 0, StringComparison.OrdinalIgnoreCase) != -1)
												{
													this.reportGrid.Rows[k].Cells[1].Value = candidate_address;
													break;
												}
												int i_ofpattern = search_str.IndexOf('.');
												if (i_ofpattern != -1 && i_ofpattern > 3)
												{
													search_str = search_str.Substring(0, i_ofpattern);
													if (candidate_address.Contains(search_str))
													{
														this.reportGrid.Rows[k].Cells[1].Value = candidate_address;
														break;
													}
													else if (candidate_address.IndexOf(search_str, 0, StringComparison.OrdinalIgnoreCase) != -1)
													{
														this.reportGrid.Rows[k].Cells[1].Value = candidate_address;
														break;
													}
												}
											}
											catch
											{
											}
										}
									}
									catch
									{
									}
								}
							}
							else
							{
								List<string> pickedAddresses = new List<string>();
								List<string> pickedNames = new List<string>();
								// With 100 or more contacts, the user picks addresses in
								// SearchMails. Each pick is stored as name + StringAt504() +
								// address + StringAt505().
								if (sourceContacts.Length >= 100)
								{
									SearchMails sm = new SearchMails(sourceContacts, conversionMode, null, null);

									try
									{
										sm.strMessageBoxCaption = MessageBoxTitle;
										sm.conversionMode = conversionMode;
									}
									catch
									{

									}

									sm.ShowDialog();
									if (sm.iButtonPressed == 2)
									{
										pickedNames = sm.strDisplayNamesSelected;
										pickedAddresses = sm.strAccountsSelected;
										// strDisplayNamesSelected and strAccountsSelected are read as parallel
										// lists with the same index. If the second list is
										// shorter, the index error is caught and that entry is
										// skipped.
										for (int i = 0; i < pickedNames.Count; i++)
										{
											try
											{
												string address = pickedAddresses[i];
												string name = pickedNames[i];
												string value_join1 = name + StringTable.StringAt504() + address + StringTable.StringAt505();
												MailboxAddresses.Add(value_join1);
											}
											catch
											{

											}
										}
									}
								}
								// MailboxAddresses was cleared at step 0, so it is empty here
								// unless the dialog added entries. Fewer than 100 contacts, a
								// cancelled dialog or an empty pick all fall back to one entry per
								// contact.
								if (MailboxAddresses.Count == 0)
								{
									for (int i = 0; i < sourceContacts.Length; i++)
									{
										try
										{
											// Uses the first address, or the second one when the
											// first starts (ignoring case) with StringAt506() and
											// a second exists. The address is then cut at its
											// first comma. A contact whose lookup throws is
											// skipped.
											string find_mailadd1 = ((Aspose.Email.MailAddress)sourceContacts[i].EmailAddresses[0]).Address;
											if (find_mailadd1.IndexOf(StringTable.StringAt506(), 0, StringComparison.OrdinalIgnoreCase) == 0)
											{
												if (sourceContacts[i].EmailAddresses.Count > 1)
												{
													find_mailadd1 = ((Aspose.Email.MailAddress)sourceContacts[i].EmailAddresses[1]).Address;
												}
											}
											string mailbox_address = find_mailadd1;
											ListViewItem lv1 = new ListViewItem();
											string[] mailbox_address_parts = mailbox_address.Split(new char[] { ',' });
											string value_join1 = sourceContacts[i].DisplayName + StringTable.StringAt504() + mailbox_address_parts[0] + StringTable.StringAt505();
											MailboxAddresses.Add(value_join1);
										}
										catch
										{
										}
									}
								}

								this.mainTabs.TabPages.Remove(this.reportTab);
								this.mainTabs.TabPages.Insert(2, this.reportTab);
								progressLabel.Visible = false;
								progressLabel.Text = StringTable.aj();
								this.progressBar.Visible = false;
								this.mainTabs.SelectedIndex = 2;
								this.validateButton.Enabled = true;
								for (int j = 0; j < FolderNames.Count; j++)
								{
									try
									{
										this.reportGrid.Rows.Add();
										this.reportGrid.Rows[j].Cells[0].Value = FolderNames[j];
										this.reportGrid.Rows[j].Cells[1].Value = StringTable.bF();
										this.reportGrid.Rows[j].Cells[2].Value = StringTable.StringAt464();
									}
									catch
									{

									}
								}

								ToolStripMenuItem toolStripMenuItem1 = null;
								for (int j = 0; j < MailboxAddresses.Count; j++)
								{
									try
									{
										toolStripMenuItem1 = (ToolStripMenuItem)gridContextMenu.Items.Add(MailboxAddresses[j]);
										toolStripMenuItem1.Click += ApplyMenuItemToRow;
									}
									catch
									{
									}
								}
								for (int k = 0; k < FolderNames.Count; k++)
								{
									try
									{
										string search_str = FolderNames[k];
										for (int l = 0; l < MailboxAddresses.Count; l++)
										{
											try
											{
												string candidate_address = MailboxAddresses[l];
												if (candidate_address.Contains(search_str))
												{
													this.reportGrid.Rows[k].Cells[1].Value = candidate_address;
													break;
												}
												else if (candidate_address.IndexOf(search_str, 0, StringComparison.OrdinalIgnoreCase) != -1)
												{
													this.reportGrid.Rows[k].Cells[1].Value = candidate_address;
													break;
												}
												else
												{
													int i_ofpattern = search_str.IndexOf('@');
													if (i_ofpattern == -1)
													{
														i_ofpattern = search_str.IndexOf('.');
													}

													if (i_ofpattern != -1)
													{
														search_str = search_str.Substring(0, i_ofpattern);
														if (candidate_address.Contains(search_str))
														{
															this.reportGrid.Rows[k].Cells[1].Value = candidate_address;
															break;
														}
														else if (candidate_address.IndexOf(search_str, 0, StringComparison.OrdinalIgnoreCase) != -1)
														{
															this.reportGrid.Rows[k].Cells[1].Value = candidate_address;
															break;
														}
													}
												}
											}
											catch
											{
											}
										}
									}
									catch
									{

									}
								}
							}
						}
						else if (progress == -1)
						{
							this.progressLabel.Visible = true;
							this.progressLabel.Text = StringTable.StringAt507();
						}
					}
					catch
					{
					}
				}
				else
				{
					// Invoke throws if the form has no handle yet or has been disposed. The outer
					// catch then drops the update.
					ProgressChangedHandler d = new ProgressChangedHandler(ReportProgress);
					this.Invoke(d, new object[] { progress });
				}
			}
			catch { }
		}

		/// <summary>
		/// Activates the form on the UI thread, marshalling with the same InvokeRequired pattern as
		/// the other status methods.
		/// </summary>
		private void BringWindowToFront()
		{
			try
			{
				if (sourceFolderOption.InvokeRequired == false)
				{
					Activate();
				}
				else
				{
					BringToFrontHandler d = new BringToFrontHandler(BringWindowToFront);
					this.Invoke(d, new object[] { });
				}
			}
			catch { }
		}

		/// <summary>
		/// Shows or hides optionsProgressBar on the UI thread.
		/// </summary>
		private void SetWaitIndicatorVisible(bool visible)
		{
			try
			{
				if (sourceFolderOption.InvokeRequired == false)
				{
					if (visible)
					{
						this.optionsProgressBar.Visible = true;
					}
					else
					{
						this.optionsProgressBar.Visible = false;
					}
				}
				else
				{
					ToggleHandler d = new ToggleHandler(SetWaitIndicatorVisible);
					this.Invoke(d, new object[] { visible });
				}
			}
			catch { }
		}

		/// <summary>
		/// The two try blocks are separate, so a bar value out of range fails only the first block,
		/// and the label text is still set by the second.
		/// </summary>
		private void ReportStatusMessage(int progress)
		{
			try
			{
				if (sourceFolderOption.InvokeRequired == false)
				{
					this.progressBar.Visible = true;
					this.progressLabel.Visible = true;

					if (progress > 0)
					{
						this.progressBar.Value = progress;
					}
				}
				else
				{
					StatusMessageHandler d = new StatusMessageHandler(ReportStatusMessage);
					this.Invoke(d, new object[] { progress });
				}
			}
			catch { }

			try
			{
				if (progressLabel.InvokeRequired == true)
				{
					StatusMessageHandler d = new StatusMessageHandler(ReportStatusMessage);
					this.Invoke(d, new object[] { progress });
				}
				else
				{
					// Codes: -1 and 0 show fixed texts, and -2 shows StringAt509() followed by
					// processedFileCount. For other values, processedFileCount, StringAt511() and
					// progress are joined with StringAt512() when progress is 1 and StringAt513()
					// otherwise. Example: a count of 12 and progress 5 give 12 + StringAt511() + 5
					// + StringAt513().
					if (progress == -1)
					{
						this.progressLabel.Visible = true;
						this.progressLabel.Text = StringTable.StringAt508();
					}
					else if (progress == -2)
					{
						this.progressLabel.Visible = true;
						string findinterval = string.Empty;
						findinterval = StringTable.StringAt509() + processedFileCount;

						this.progressLabel.Text = findinterval;
					}
					else if (progress == 0)
					{
						this.progressLabel.Visible = true;
						this.progressLabel.Text = StringTable.StringAt510();
					}
					else if (progress == 1)
					{
						this.progressLabel.Visible = true;
						string findinterval = string.Empty;
						findinterval = findinterval + processedFileCount + StringTable.StringAt511() + progress.ToString() + StringTable.StringAt512();

						this.progressLabel.Text = findinterval;
					}
					else
					{
						this.progressLabel.Visible = true;
						string findinterval = string.Empty;
						findinterval = findinterval + processedFileCount + StringTable.StringAt511() + progress.ToString() + StringTable.StringAt513();

						this.progressLabel.Text = findinterval;
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// -1 and -2 hide the bar and pick a text by mode: 20, then 21 for -2, then a default. -3
		/// sets its own text. Other values show the bar, and positive ones set its value.
		/// </summary>
		private void ReportStatusCode(int progress)
		{
			try
			{
				if (sourceFolderOption.InvokeRequired == false)
				{
					if (progress == -1)
					{
						this.progressLabel.Visible = true;
						if (conversionMode == 20)
							this.progressLabel.Text = StringTable.StringAt514();
						else
							this.progressLabel.Text = StringTable.StringAt515();
						this.progressBar.Visible = false;
					}
					else if (progress == -2)
					{
						this.progressLabel.Visible = true;
						if (conversionMode == 20)
							this.progressLabel.Text = StringTable.StringAt516();
						else if (conversionMode == 21)
							this.progressLabel.Text = StringTable.StringAt517();
						else
							this.progressLabel.Text = StringTable.StringAt518();
						this.progressBar.Visible = false;
					}
					else if (progress == -3)
					{
						this.progressLabel.Visible = true;
						this.progressLabel.Text = StringTable.StringAt519();
					}
					else
					{
						this.progressBar.Visible = true;
						this.progressLabel.Visible = true;

						if (progress > 0)
						{
							this.progressBar.Value = progress;
						}
					}
				}
				else
				{
					StatusCodeHandler d = new StatusCodeHandler(ReportStatusCode);
					this.Invoke(d, new object[] { progress });
				}
			}
			catch { }

			try
			{
				if (progressLabel.InvokeRequired == true)
				{
					StatusCodeHandler d = new StatusCodeHandler(ReportStatusCode);
					this.Invoke(d, new object[] { progress });
				}
				else
				{
					if (progress == -1)
					{
						this.progressLabel.Visible = true;
						if (conversionMode == 20)
							this.progressLabel.Text = StringTable.StringAt514();
						else
							this.progressLabel.Text = StringTable.StringAt515();
						this.progressBar.Visible = false;
					}
					else if (progress == -2)
					{
						this.progressLabel.Visible = true;
						if (conversionMode == 20)
							this.progressLabel.Text = StringTable.StringAt516();
						else if (conversionMode == 21)
							this.progressLabel.Text = StringTable.StringAt517();
						else
							this.progressLabel.Text = StringTable.StringAt518();
						this.progressBar.Visible = false;
					}
					else if (progress == -3)
					{
						this.progressLabel.Visible = true;
						this.progressLabel.Text = StringTable.StringAt519();
					}
					else if (progress == 0)
					{
						this.progressLabel.Visible = true;
						this.progressLabel.Text = StringTable.StringAt520();
					}
					else if (progress == 1)
					{
						this.progressLabel.Visible = true;
						string findinterval = string.Empty;
						findinterval = findinterval + StringTable.StringAt521() + StringTable.StringAt522();

						this.progressLabel.Text = findinterval;
					}
					else if (progress > 1)
					{
						this.progressLabel.Visible = true;
						string findinterval = string.Empty;
						// Example: progress 7 gives StringAt523() + 7 + StringAt524().
						findinterval = findinterval + StringTable.StringAt523() + progress.ToString() + StringTable.StringAt524();

						this.progressLabel.Text = findinterval;
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Each library license is loaded in its own try, so one failure neither stops the others
		/// nor is reported. The StringAt525() text is Base64-decoded, read as UTF-8 and encoded
		/// back to bytes. That returns the decoded bytes unchanged only when they are valid UTF-8.
		/// The same data feeds both the Aspose.Email and the Aspose.Words license.
		/// </summary>
		private void InitializeLicenses()
		{
			try
			{
				string key = StringTable.StringAt525();
				byte[] bytes = Convert.FromBase64String(key);
				string new_key = System.Text.Encoding.UTF8.GetString(bytes);
				byte[] byteArray = Encoding.UTF8.GetBytes(new_key);
				MemoryStream stream = new MemoryStream(byteArray);
				Aspose.Email.License emailLicense = new Aspose.Email.License();
				emailLicense.SetLicense(stream);
			}
			catch
			{
			}
			try
			{
				string key = StringTable.StringAt525();
				byte[] bytes = Convert.FromBase64String(key);
				string new_key = System.Text.Encoding.UTF8.GetString(bytes);
				byte[] byteArray = Encoding.UTF8.GetBytes(new_key);
				MemoryStream stream = new MemoryStream(byteArray);
				Aspose.Words.License wordsLicense = new Aspose.Words.License();
				wordsLicense.SetLicense(stream);
			}
			catch
			{
			}
			try
			{
				MailBee.Global.LicenseKey = StringTable.StringAt526();
			}
			catch
			{
			}
			// These values are only stored in fields here; nothing in this method applies them.
			mapiLicenseKey = StringTable.StringAt527();
			ewsLicenseKey = StringTable.StringAt528();
			ewsLicenseKey2 = StringTable.StringAt529();
			ewsUserName = StringTable.aj();
			conversionLicenseKey = StringTable.StringAt530();
			// The two AccessParameters share TenantId but take different ClientId and ClientSecret
			// values. Both start with UserId set to aj().
			graphAccess = new AccessParameters
			{
				TenantId = StringTable.StringAt531(),
				ClientId = StringTable.StringAt532(),
				ClientSecret = StringTable.StringAt533(),
				UserId = StringTable.aj()
			};
			graphAccessTarget = new AccessParameters
			{
				TenantId = StringTable.StringAt531(),
				ClientId = StringTable.StringAt534(),
				ClientSecret = StringTable.StringAt535(),
				UserId = StringTable.aj()
			};
		}

		/// <summary>
		/// While currentStep is 4, the text goes to progressLabel, otherwise to statusLabel2. force
		/// is passed on through Invoke unchanged.
		/// </summary>
		private void SetStatusText(string text, bool force)
		{
			try
			{
				if (statusLabel2.InvokeRequired == false)
				{
					if (currentStep == 4)
					{
						progressLabel.Text = text;
					}
					else
						this.statusLabel2.Text = text;
				}
				else
				{
					StatusHandler d = new StatusHandler(SetStatusText);
					this.Invoke(d, new object[] { text, force });
				}
			}
			catch { }
		}

		/// <summary>
		/// Writes the output path box on the UI thread, marshalling through Invoke when needed.
		/// </summary>
		private void SetFolderText(string text)
		{
			try
			{
				if (sourceFolderOption.InvokeRequired == false)
				{
					outputPathBox.Text = text;
				}
				else
				{
					FolderTextSetter d = new FolderTextSetter(SetFolderText);
					this.Invoke(d, new object[] { text });
				}
			}
			catch { }
		}
	}
}
