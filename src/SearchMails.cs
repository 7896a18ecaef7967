/*
 * A mailbox-selection form: the constructor fills a checkbox list from contacts or from parallel
 * address and name lists, and the browse button can reload it from a comma-separated file. Two
 * private lists hold address and display name at the same index as each listMail row, and the
 * submit handler depends on that alignment. After the form closes, the caller reads iButtonPressed
 * and the two public selection lists. Modes 26 and 27 switch several captions and messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Aspose.Email.Mapi;
using App.Strings;

namespace WelneLix
{
	public class SearchMails : System.Windows.Forms.Form
	{
		public string strMessageBoxCaption;
		private int myVar_iButtonPressed;
		private System.Threading.Thread threadDoWork;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ContextMenuStrip contextMenu1;
		/// <summary>
		/// Kept in step with listMail rows by index, together with list_strDisplayName.
		/// </summary>
		System.Collections.Generic.List<string> list_strEmailAddress = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<string> list_strDisplayName = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<string> strOfficeAdminUserUpdated = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<MapiMessage> lstEmailMessages = new System.Collections.Generic.List<MapiMessage>();
		System.Windows.Forms.SaveFileDialog exportToHTMLDialog;
		/// <summary>
		/// Stays -1 unless the constructor sets it.
		/// </summary>
		public int conversionMode = -1;
		/// <summary>
		/// Stays -1 until a button handler sets 1 (export confirmed) or 2 (accounts submitted).
		/// </summary>
		public int iButtonPressed = -1;
		public System.Collections.Generic.List<string> strDisplayNamesSelected = new System.Collections.Generic.List<string>();
		public System.Collections.Generic.List<string> strAccountsSelected = new System.Collections.Generic.List<string>();
		System.Windows.Forms.ListView listMail;
		System.Windows.Forms.Label lblSearch;
		System.Windows.Forms.TextBox txtBoxSearch;
		System.Windows.Forms.Button browseBtn;
		System.Windows.Forms.ColumnHeader Folder;
		private System.Windows.Forms.ColumnHeader Sender;
		System.ComponentModel.IContainer components = null;
		System.Windows.Forms.Button btnExportToHTML;
		System.Windows.Forms.Button btnBrowse;
		System.Windows.Forms.CheckBox chkBoxMigrateAll;
		System.Windows.Forms.Label lblRegistration;
		System.Windows.Forms.TabControl tabControl;
		System.Windows.Forms.TabPage tabPage1;
		System.Windows.Forms.TabPage tabPage2;
		System.Windows.Forms.OpenFileDialog ofdOpenFile;

		public SearchMails(Aspose.Email.PersonalInfo.Contact[] MailboxesAdmin, int mode, System.Collections.Generic.List<string> strOfficeAdminUserListTarget, System.Collections.Generic.List<string> strOfficeAdminUserTargetDisplayName)
		{
			this.InitializeComponent();
			try{
			conversionMode = mode;
			// Caption changes for modes 26 and 27; any failure here is ignored.
			if(conversionMode == 26 || conversionMode == 27)
			{
				tabPage1.Text = StringTable.GetString1467();
				lblRegistration.Text = StringTable.GetString1468();
			}
			}
			catch{}
			try
			{
				// Contacts take priority; the string lists are used only when no contact is
				// passed, and if both are empty the list stays empty for the Shown handler to
				// report.
				if (MailboxesAdmin != null && MailboxesAdmin.Length >= 1)
				{
					listMail.Items.Clear();
					list_strEmailAddress.Clear();
					list_strDisplayName.Clear();
					for (var i = 0; i < MailboxesAdmin.Length; i++)
					{
						try
						{
							// Only the first address of each contact is used, and a contact
							// without one throws and is skipped by the per-item catch.
							string OMA = ((Aspose.Email.MailAddress)MailboxesAdmin[i].EmailAddresses[0]).Address;
							string myStr = "" + OMA + "";
							System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
							string[] s1 = myStr.Split(',');

							list_strEmailAddress.Add(s1[0]);
							list_strDisplayName.Add(MailboxesAdmin[i].DisplayName);

							item.Text = MailboxesAdmin[i].DisplayName;
							item.SubItems.Add(s1[0]);
							if (!listMail.Items.Contains(item))
							{
								listMail.Items.Add(item);
								item.ImageIndex = 2;
							}
						}
						catch
						{
							
						}
					}

				}
				else if(strOfficeAdminUserListTarget != null && strOfficeAdminUserListTarget.Count > 0)
				{
					listMail.Items.Clear();
					list_strEmailAddress.Clear();
					list_strDisplayName.Clear();
					// Display names are read at the same index as the target list, so a shorter
					// name list throws for the missing indexes, which are skipped.
					for (var i = 0; i < strOfficeAdminUserListTarget.Count; i++)
					{
						try
						{
						string OMA = strOfficeAdminUserListTarget[i];
						string myStr = "" + OMA + "";
						System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
						string[] s1 = myStr.Split(',');

						list_strEmailAddress.Add(s1[0]);
						list_strDisplayName.Add(strOfficeAdminUserTargetDisplayName[i]);

						item.Text = strOfficeAdminUserTargetDisplayName[i];
						item.SubItems.Add(s1[0]);

						if (!listMail.Items.Contains(item))
						{
							listMail.Items.Add(item);
							item.ImageIndex = 2;
						}
					}
					catch{}
				}
				}
			}
			catch { }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void cancelBtn_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		/// <summary>
		/// Designer layout; note that browseBtn runs btnBrowse_Click while btnBrowse runs
		/// btnSubmit_Click.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchMails));
			this.contextMenu1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.exportToHTMLDialog = new System.Windows.Forms.SaveFileDialog();
			this.listMail = new System.Windows.Forms.ListView();
			this.Folder = new System.Windows.Forms.ColumnHeader();
			this.Sender = new System.Windows.Forms.ColumnHeader();
			this.lblSearch = new System.Windows.Forms.Label();
			this.txtBoxSearch = new System.Windows.Forms.TextBox();
			this.browseBtn = new System.Windows.Forms.Button();
			this.ofdOpenFile = new System.Windows.Forms.OpenFileDialog();
			this.btnExportToHTML = new System.Windows.Forms.Button();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.chkBoxMigrateAll = new System.Windows.Forms.CheckBox();
			this.lblRegistration = new System.Windows.Forms.Label();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabControl.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenu1
			// 
			this.contextMenu1.Name = StringTable.GetString1469();
			this.contextMenu1.Size = new System.Drawing.Size(61, 4);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(StringTable.GetString1470())));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, StringTable.Df());
			this.imageList1.Images.SetKeyName(1, StringTable.GetString1471());
			this.imageList1.Images.SetKeyName(2, StringTable.DQ());
			// 
			// listMail
			// 
			this.listMail.AllowColumnReorder = true;
			this.listMail.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.listMail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listMail.CheckBoxes = true;
			this.listMail.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Folder,
            this.Sender});
			this.listMail.ContextMenuStrip = this.contextMenu1;
			this.listMail.Font = new System.Drawing.Font(StringTable.bH(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listMail.FullRowSelect = true;
			this.listMail.GridLines = true;
			this.listMail.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.listMail.Location = new System.Drawing.Point(20, 41);
			this.listMail.Margin = new System.Windows.Forms.Padding(4);
			this.listMail.MultiSelect = false;
			this.listMail.Name = StringTable.GetString1472();
			this.listMail.ShowItemToolTips = true;
			this.listMail.Size = new System.Drawing.Size(843, 464);
			this.listMail.SmallImageList = this.imageList1;
			this.listMail.TabIndex = 20;
			this.listMail.UseCompatibleStateImageBehavior = false;
			this.listMail.View = System.Windows.Forms.View.Details;
			this.listMail.ItemActivate += new System.EventHandler(this.listMail_ItemActivate);
			// 
			// Folder
			// 
			this.Folder.Text = StringTable.GetString1473();
			this.Folder.Width = 360;
			// 
			// Sender
			// 
			this.Sender.Text = StringTable.GetString1474();
			this.Sender.Width = 460;
			// 
			// lblSearch
			// 
			this.lblSearch.AutoSize = true;
			this.lblSearch.BackColor = System.Drawing.Color.Transparent;
			this.lblSearch.Font = new System.Drawing.Font(StringTable.bH(), 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSearch.ForeColor = System.Drawing.Color.Navy;
			this.lblSearch.Location = new System.Drawing.Point(16, 35);
			this.lblSearch.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblSearch.Name = StringTable.GetString1475();
			this.lblSearch.Size = new System.Drawing.Size(610, 23);
			this.lblSearch.TabIndex = 23;
			this.lblSearch.Text = StringTable.GetString1476();
			// 
			// txtBoxSearch
			// 
			this.txtBoxSearch.BackColor = System.Drawing.Color.White;
			this.txtBoxSearch.Font = new System.Drawing.Font(StringTable.bH(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtBoxSearch.Location = new System.Drawing.Point(20, 68);
			this.txtBoxSearch.Margin = new System.Windows.Forms.Padding(4);
			this.txtBoxSearch.Multiline = true;
			this.txtBoxSearch.Name = StringTable.GetString1477();
			this.txtBoxSearch.Size = new System.Drawing.Size(738, 44);
			this.txtBoxSearch.TabIndex = 133;
			// 
			// browseBtn
			// 
			this.browseBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.browseBtn.BackColor = System.Drawing.Color.Azure;
			this.browseBtn.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.browseBtn.FlatAppearance.BorderSize = 0;
			this.browseBtn.Font = new System.Drawing.Font(StringTable.bH(), 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.browseBtn.ForeColor = System.Drawing.Color.Black;
			this.browseBtn.Image = ((System.Drawing.Image)(resources.GetObject(StringTable.GetString1478())));
			this.browseBtn.Location = new System.Drawing.Point(767, 66);
			this.browseBtn.Margin = new System.Windows.Forms.Padding(4);
			this.browseBtn.Name = StringTable.GetString1479();
			this.browseBtn.Size = new System.Drawing.Size(76, 48);
			this.browseBtn.TabIndex = 135;
			this.browseBtn.UseVisualStyleBackColor = false;
			this.browseBtn.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// ofdOpenFile
			// 
			this.ofdOpenFile.Filter = StringTable.GetString1480();
			// 
			// btnExportToHTML
			// 
			this.btnExportToHTML.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnExportToHTML.BackColor = System.Drawing.Color.SteelBlue;
			this.btnExportToHTML.Font = new System.Drawing.Font(StringTable.bH(), 13.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnExportToHTML.ForeColor = System.Drawing.Color.White;
			this.btnExportToHTML.ImageKey = StringTable.bj();
			this.btnExportToHTML.Location = new System.Drawing.Point(557, 599);
			this.btnExportToHTML.Margin = new System.Windows.Forms.Padding(4);
			this.btnExportToHTML.Name = StringTable.bk();
			this.btnExportToHTML.Size = new System.Drawing.Size(170, 53);
			this.btnExportToHTML.TabIndex = 141;
			this.btnExportToHTML.Text = StringTable.GetString1481();
			this.btnExportToHTML.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnExportToHTML.UseVisualStyleBackColor = false;
			this.btnExportToHTML.Click += new System.EventHandler(this.btnExportToHTML_Click);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnBrowse.BackColor = System.Drawing.Color.SteelBlue;
			this.btnBrowse.Font = new System.Drawing.Font(StringTable.bH(), 13.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnBrowse.ForeColor = System.Drawing.Color.Gold;
			this.btnBrowse.ImageKey = StringTable.bj();
			this.btnBrowse.Location = new System.Drawing.Point(746, 599);
			this.btnBrowse.Margin = new System.Windows.Forms.Padding(4);
			this.btnBrowse.Name = StringTable.bK();
			this.btnBrowse.Size = new System.Drawing.Size(170, 53);
			this.btnBrowse.TabIndex = 140;
			this.btnBrowse.Text = StringTable.GetString1482();
			this.btnBrowse.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnBrowse.UseVisualStyleBackColor = false;
			this.btnBrowse.Click += new System.EventHandler(this.btnSubmit_Click);
			// 
			// chkBoxMigrateAll
			// 
			this.chkBoxMigrateAll.AutoSize = true;
			this.chkBoxMigrateAll.BackColor = System.Drawing.Color.Transparent;
			this.chkBoxMigrateAll.Font = new System.Drawing.Font(StringTable.bH(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkBoxMigrateAll.Location = new System.Drawing.Point(20, 13);
			this.chkBoxMigrateAll.Name = StringTable.GetString1483();
			this.chkBoxMigrateAll.Size = new System.Drawing.Size(179, 24);
			this.chkBoxMigrateAll.TabIndex = 142;
			this.chkBoxMigrateAll.Text = StringTable.GetString1484();
			this.chkBoxMigrateAll.UseVisualStyleBackColor = false;
			this.chkBoxMigrateAll.CheckedChanged += new System.EventHandler(this.chkBoxExportAll_CheckedChanged);
			// 
			// lblRegistration
			// 
			this.lblRegistration.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lblRegistration.Font = new System.Drawing.Font(StringTable.bH(), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblRegistration.ForeColor = System.Drawing.Color.Blue;
			this.lblRegistration.Location = new System.Drawing.Point(16, 130);
			this.lblRegistration.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblRegistration.Name = StringTable.GetString1485();
			this.lblRegistration.Size = new System.Drawing.Size(315, 27);
			this.lblRegistration.TabIndex = 143;
			this.lblRegistration.Text = StringTable.GetString1486();
			this.lblRegistration.Click += new System.EventHandler(this.lblRegistration_Click);
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPage1);
			this.tabControl.Controls.Add(this.tabPage2);
			this.tabControl.Font = new System.Drawing.Font(StringTable.bH(), 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tabControl.Location = new System.Drawing.Point(24, 24);
			this.tabControl.Name = StringTable.GetString1487();
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(892, 554);
			this.tabControl.TabIndex = 144;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.Color.LightCyan;
			this.tabPage1.Controls.Add(this.chkBoxMigrateAll);
			this.tabPage1.Controls.Add(this.listMail);
			this.tabPage1.Location = new System.Drawing.Point(4, 31);
			this.tabPage1.Name = StringTable.GetString1488();
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(884, 519);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = StringTable.GetString1489();
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.Color.LightCyan;
			this.tabPage2.Controls.Add(this.lblRegistration);
			this.tabPage2.Controls.Add(this.lblSearch);
			this.tabPage2.Controls.Add(this.txtBoxSearch);
			this.tabPage2.Controls.Add(this.browseBtn);
			this.tabPage2.ForeColor = System.Drawing.Color.Navy;
			this.tabPage2.Location = new System.Drawing.Point(4, 31);
			this.tabPage2.Name = StringTable.GetString1490();
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(884, 519);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = StringTable.GetString1491();
			// 
			// SearchMails
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(947, 671);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.btnExportToHTML);
			this.Controls.Add(this.btnBrowse);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.StringAt471())));
            this.Margin = new System.Windows.Forms.Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(859, 718);
			this.Name = StringTable.GetString1492();
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = StringTable.GetString1493();
			this.Load += new System.EventHandler(this.SearchMails_Load);
			this.Shown += new System.EventHandler(this.SearchMails_Shown);
			this.tabControl.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Records the message in lstEmailMessages, then picks image 0 for mail with attachments or
		/// 1 without, and adds date plus time, sender, recipients and subject columns. A failure
		/// stops adding columns but the partial item is still returned.
		/// </summary>
		public System.Windows.Forms.ListViewItem BuildList(MapiMessage mail)
		{
			lstEmailMessages.Add(mail);
			System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
			try
			{
				if (mail.Attachments.Count >= 1)
					item.ImageIndex = 0;
				else
					item.ImageIndex = 1;
				item.SubItems.Add(mail.DeliveryTime.ToLongDateString() + StringTable.aP() + mail.DeliveryTime.ToLongTimeString());
				item.SubItems.Add(mail.SenderName);
				item.SubItems.Add(mail.DisplayTo.ToString());
				item.SubItems.Add(mail.Subject);
			}
			catch (Exception)
			{

			}
				return item;

		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			try
			{
				DialogResult result = ofdOpenFile.ShowDialog();
				if (result != DialogResult.Cancel)
				{
					txtBoxSearch.Text = ofdOpenFile.FileName;
					try
					{
						// The file is read before the lists are cleared, so a read failure keeps
						// the previous rows and shows the error instead.
						string[] fileContent = File.ReadAllLines(txtBoxSearch.Text);
						listMail.Items.Clear();
						list_strEmailAddress.Clear();
						list_strDisplayName.Clear();
						for (int k = 0; k < fileContent.Length; k++)
						{
							string ln = fileContent[k];
							System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
							string[] parts = ln.Split(',');
							if (parts.Length == 2)
							{
								list_strDisplayName.Add(parts[0]);
								list_strEmailAddress.Add(parts[1]);

								item.Text = parts[0];
								item.SubItems.Add(parts[1]);
								if (!listMail.Items.Contains(item))
								{
									listMail.Items.Add(item);
									listMail.Items[listMail.Items.Count - 1].ImageIndex = 2;
								}
							}
						}
					}
					catch (System.Exception exp)
					{
						System.Windows.Forms.MessageBox.Show(exp.Message, strMessageBoxCaption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
					}

				}
			}
			catch
			{

			}
			
			// Runs even after the dialog is cancelled: an empty list shows a mode-dependent
			// message and starts the same process as the Shown handler, otherwise the first tab is
			// selected.
			if (listMail.Items.Count == 0)
			{
				if(conversionMode == 26 || conversionMode == 27)
				System.Windows.Forms.MessageBox.Show(StringTable.GetString1494(), StringTable.GetString1495(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				else
				System.Windows.Forms.MessageBox.Show(StringTable.GetString1496(), StringTable.GetString1495(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.GetString1497()));
			}
			else
			{
				tabControl.SelectedIndex = 0;
			}
		}

		

		private void btnExportToHTML_Click(object sender, System.EventArgs e)
		{
			string tmpMessage = StringTable.bE();
			System.Windows.Forms.MessageBoxButtons MessageBoxButton = System.Windows.Forms.MessageBoxButtons.YesNo;
			// Yes closes the form and then sets iButtonPressed to 1; No leaves the form open and
			// the value unchanged.
			DialogResult result = System.Windows.Forms.MessageBox.Show(tmpMessage, strMessageBoxCaption, MessageBoxButton, System.Windows.Forms.MessageBoxIcon.Question);
			if (result == System.Windows.Forms.DialogResult.Yes)
			{
				Close();
				iButtonPressed = 1;
			}
		}

		private void btnSubmit_Click(object sender, System.EventArgs e)
		{
			strAccountsSelected.Clear();
			strDisplayNamesSelected.Clear();
			// Row index Var looks up the private lists, so this needs them aligned with listMail.
			for(int Var = 0; Var<listMail.Items.Count; Var++)
			{
				if(listMail.Items[Var].Checked)
				{
					strDisplayNamesSelected.Add(list_strDisplayName[Var]);
					strAccountsSelected.Add(list_strEmailAddress[Var]);
				}
			}
			// Closing requires at least one checked row; otherwise a mode-dependent warning is
			// shown and the form stays open.
			if (strAccountsSelected.Count >0)
			{
				iButtonPressed = 2;
				Close();
			}
			else
			{
				string strMessage = string.Empty;
				if(conversionMode == 26 || conversionMode == 27)
				strMessage = StringTable.GetString1498();
				else
				strMessage = StringTable.GetString1499();
				System.Windows.Forms.MessageBoxButtons MessageBoxButton = System.Windows.Forms.MessageBoxButtons.OK;
				System.Windows.Forms.MessageBox.Show(strMessage, strMessageBoxCaption, MessageBoxButton, System.Windows.Forms.MessageBoxIcon.Warning);
			}
		}

		private void chkBoxExportAll_CheckedChanged(object sender, System.EventArgs e)
		{
			// Every row's check state follows the checkbox, both when it is checked and when it is
			// cleared.
			if (this.chkBoxMigrateAll.Checked)
			{
				for (int Var = 0; Var < this.listMail.Items.Count; Var++)
					this.listMail.Items[Var].Checked = true;
			}
			else
			{
				for (int Var = 0; Var < this.listMail.Items.Count; Var++)
					this.listMail.Items[Var].Checked = false;
			}
		}

		private void lblRegistration_Click(object sender, System.EventArgs e)
		{
			// Starts the process named by that string through the shell.
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.GetString1500())); 
		}

		private void SearchMails_Load(object sender, System.EventArgs e)
		{
			
		}

		private void listMail_ItemActivate(object sender, System.EventArgs e)
		{
		}

		private void SearchMails_Shown(object sender, EventArgs e)
		{
			// Once the form is visible, an empty list shows a mode-dependent message and starts
			// the same process as the browse handler.
			if (listMail.Items.Count == 0)
			{
				if (conversionMode == 26 || conversionMode == 27) 
					System.Windows.Forms.MessageBox.Show(StringTable.GetString1501(), StringTable.GetString1502(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				else
					System.Windows.Forms.MessageBox.Show(StringTable.GetString1503(), StringTable.GetString1504(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.GetString1497()));
			}
		}
	}
}
