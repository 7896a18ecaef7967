/*
 * Handles the main window's events for an address grid, panel layout, action-button captions, a
 * source tree of mailbox files, and a settings file. ValidateGridRows collects addresses from the
 * grid into MailboxAddresses and, depending on conversionMode, starts a worker thread.
 * ProcessSelectedNode rebuilds a file path from the selected node's ancestors and makes a
 * check-only ScanMboxFile call before starting a NodeScanner on processingThread. A full
 * ScanMboxFile reads each message with the Aspose MboxrdStorageReader, pulls a key line from the
 * message's first bytes, cleans it with NormalizeRecordText and passes each comma-separated piece
 * to BuildPathNodes. State shared across these methods includes processingThread, scanningNodes,
 * scanStopRequested and selectedNodePath; OnLoadSettingsClick decodes a Base64 settings file and
 * fills the filter controls in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Storage.Mbox;
using App.Strings;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Opens the grid's context menu for clicks in column 2. Clicks on other columns do
        /// nothing, and so do clicks on the header row, because WinForms reports those with
        /// RowIndex -1.
        /// </summary>
        private void OnResultCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 2)
            {
                // The clicked row index is stored in the menu's Tag, where a menu item handler can
                // read which row the menu was opened for.
                gridContextMenu.Tag = e.RowIndex;
                // The menu is shown at the mouse position, in screen coordinates.
                gridContextMenu.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Rebuilds MailboxAddresses from column 1 of every grid row and starts work only if at
        /// least one entry differs from the placeholder text. For example, two rows that both show
        /// the placeholder produce a warning and nothing starts. One real address disables the
        /// button, selects tab 0 and starts the thread chosen by conversionMode.
        /// </summary>
        private void ValidateGridRows(object sender, EventArgs e)
        {
            // Starts true, so a grid with no rows, or with only unreadable rows, also ends in the
            // warning.
            bool allUnset = true;
            // The list is cleared first, so repeated validation does not add the same rows twice.
            MailboxAddresses.Clear();
            foreach (DataGridViewRow row in reportGrid.Rows)
            {
                try
                {
                    // A cell with a null Value throws here, and the outer catch skips the whole
                    // row: it is not added and does not count as set.
                    string address = row.Cells[1].Value.ToString();
                    try
                    {
                        // If the StringAt504 marker occurs, Remove(0, index + 1) drops the text
                        // before the match plus one character, and two more marker strings are
                        // then removed. For a match at index 5, characters 0 to 5 are dropped.
                        int index = address.IndexOf(StringTable.StringAt504(), 0);
                        if (index != -1)
                        {
                            address = address.Remove(0, index + 1);
                            address = address.Replace(StringTable.GetCachedString1158(), StringTable.EmptyText());
                            address = address.Replace(StringTable.StringAt505(), StringTable.EmptyText());
                        }
                    }
                    catch
                    {
                    }
                    // The address is added even when no marker was found. If the stripping step
                    // throws, the text as it stood before the failure is added.
                    MailboxAddresses.Add(address);
                    // Placeholder rows are still added to MailboxAddresses; only a non-placeholder
                    // entry clears allUnset.
                    if (address != StringTable.PlaceholderAddressText())
                    {
                        allUnset = false;
                    }
                }
                catch
                {
                }
            }

            if (allUnset)
            {
                MessageBox.Show(StringTable.GetCachedString1159(), MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // The button is disabled before a worker starts, so it cannot be clicked again
                // during the run.
                validateButton.Enabled = false;
                mainTabs.SelectedIndex = 0;
                // Mode 25 starts the processing thread, and modes 26 and 27 start the mail thread.
                // Any other value still disables the button and switches tabs, but starts nothing.
                if (conversionMode == 25)
                {
                    StartProcessingThread();
                }
                else if (conversionMode == 26 || conversionMode == 27)
                {
                    StartMailThread();
                }
            }
        }

        /// <summary>
        /// Returns the panel to its starting state. It hides the progress, folder and output-path
        /// controls, restores the default format text and shows the user-name entry. The status
        /// label and password box are shown in every mode except 25.
        /// </summary>
        private void ResetPanelLayout(object sender, EventArgs e)
        {
            mainTabs.SelectedIndex = 0;
            progressBar.Visible = false;
            progressLabel.Visible = false;
            progressLabel.Text = StringTable.EmptyText();
            // selectedFormat is reset to the default text, so a format chosen in an earlier run
            // does not carry into the next one.
            selectedFormat = StringTable.DefaultFormatText();
            folderComboBox.Enabled = false;
            folderComboBox.Visible = false;
            folderLabel.Visible = false;
            outputPathLabel.Visible = false;
            outputPathBox.Visible = false;
            browseButton.Visible = false;
            userNameLabel.Visible = true;
            userNameBox.Visible = true;
            // Mode 25 hides the status label and password box; every other mode shows them.
            if (conversionMode == 25)
            {
                statusLabel.Visible = false;
                passwordBox.Visible = false;
            }
            else
            {
                statusLabel.Visible = true;
                passwordBox.Visible = true;
            }
            // These controls are enabled again whatever state an earlier run left them in.
            userNameBox.Enabled = true;
            passwordBox.Enabled = true;
            loginOptionsGroup.Enabled = true;
            accountOptionsGroup.Enabled = true;
            // The caption returns to the start text; OnMainTabsClick and OnImpersonateUsersChanged
            // may change it again later.
            actionButton.Text = StringTable.StartButtonText();
        }

        /// <summary>
        /// Sets the action button caption when the options tab is clicked. The default is the next
        /// text, and modes 25 to 27 use the start text instead when impersonation is checked.
        /// </summary>
        private void OnMainTabsClick(object sender, EventArgs e)
        {
            // Trim lets a title padded with spaces still match the options tab text.
            string tabTitle = mainTabs.SelectedTab.Text.Trim();
            // While the caption reads the stop text, a run is shown as active and the caption is
            // left unchanged.
            if (tabTitle == StringTable.OptionsTabTitle() && actionButton.Text != StringTable.StopButtonText())
            {
                actionButton.Text = StringTable.NextButtonText();
                if (conversionMode == 25 || conversionMode == 26 || conversionMode == 27)
                {
                    if (ImpersonateUsersCheckBox.Checked)
                    {
                        actionButton.Text = StringTable.StartButtonText();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the chosen naming preset index, which is -1 when the combo box has no selection.
        /// </summary>
        private void OnFileNamingChanged(object sender, EventArgs e)
        {
            PresetIndex = fileNamingComboBox.SelectedIndex;
        }

        /// <summary>
        /// Sets the caption to the start text when impersonation is checked and to the login text
        /// when it is not. Unlike OnMainTabsClick, this applies in every mode and does not look at
        /// the current caption.
        /// </summary>
        private void OnImpersonateUsersChanged(object sender, EventArgs e)
        {
            if (ImpersonateUsersCheckBox.Checked)
                actionButton.Text = StringTable.StartButtonText();
            else
                actionButton.Text = StringTable.LoginButtonText();
        }

        /// <summary>
        /// Any running worker is aborted once the selection has moved, and the pause gives it time to
        /// stop before the next node is processed.
        /// </summary>
        private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            // Any exception from Abort or Sleep is swallowed, so a change of selection never
            // surfaces an error from here.
            try
            {
                if (processingThread != null)
                {
                    processingThread.Abort();
                    // This blocks the UI thread for one second on every selection change while
                    // processingThread is non-null, even after that thread has finished.
                    Thread.Sleep(1000);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Works out which file the selected tree node belongs to and decides whether to scan it. A
        /// scan runs when the node itself is an existing file with no descendants, or when the node
        /// is listed in scanningNodes. It starts with a check-only ScanMboxFile call and, if that
        /// returns true, runs NodeScanner.ScanIntoNode on processingThread.
        /// </summary>
        private void ProcessSelectedNode()
        {
            try
            {
                // An empty selectedNodePath makes the call return without doing anything.
                if (selectedNodePath == string.Empty)
                {
                    return;
                }

                NodeScanArguments arguments = new NodeScanArguments();
                arguments.Window = this;

                List<string> pathParts = new List<string>();
                // Names are gathered from the selected node up to the root, and any ancestor named
                // like the machine is skipped. For example, with MACHINE > C: > mail > inbox.mbox
                // and inbox.mbox selected, the list is [inbox.mbox, mail, C:].
                pathParts.Add(sourceTreeView.SelectedNode.Name);
                for (TreeNode parent = sourceTreeView.SelectedNode.Parent; parent != null; parent = parent.Parent)
                {
                    if (parent.Name != Environment.MachineName)
                    {
                        pathParts.Add(parent.Name);
                    }
                }

                string path = string.Empty;
                arguments.FilePath = string.Empty;
                bool fileFound = false;
                int fileIndex = 0;
                // Joins names starting from the root end and checks File.Exists after each one, so
                // the shortest existing file path wins. In the example the checks are "C:", then
                // "C:" + separator + "mail", and so on. The separator is only added between names.
                for (int i = pathParts.Count - 1; i >= 0; i--)
                {
                    path += pathParts[i];
                    if (File.Exists(path))
                    {
                        // fileIndex is -1 only when the match is found at i == 0, meaning the
                        // selected node itself is the file. A match higher up gives 0 or more. If
                        // no file is found, fileIndex stays 0 and fileFound stays false.
                        fileIndex = i - 1;
                        fileFound = true;
                        arguments.FilePath = path;
                        break;
                    }
                    if (i != 0)
                        path += StringTable.PathSeparator();
                }

                // GetNodeCount(true) counts all descendants, so a file node that already has any
                // child is not scanned again unless it is in scanningNodes.
                int nodeCount = sourceTreeView.SelectedNode.GetNodeCount(true);
                // Being listed in scanningNodes overrides the file and child-count test. If no
                // file was found, FilePath is still empty, and ScanMboxFile fails on it and
                // returns false.
                bool isScanning = scanningNodes.Contains(sourceTreeView.SelectedNode);

                if ((fileIndex == -1 && fileFound && nodeCount <= 0) || isScanning)
                {
                    // A live worker is aborted before the check-only scan, and before
                    // processingThread is replaced by a new thread.
                    if (processingThread != null && processingThread.IsAlive)
                    {
                        processingThread.Abort();
                    }

                    // The check-only call only reports whether the marker was found; it does not
                    // touch the tree or scanningNodes. A NodeScanner starts only when it returns
                    // true.
                    if (ScanMboxFile(sourceTreeView.SelectedNode, arguments.FilePath, true))
                    {
                        // The scanner gets the window and the file path through its arguments,
                        // plus the node to fill. Its thread is kept in processingThread, where
                        // OnTreeAfterSelect and later calls here can abort it.
                        NodeScanner scanner = new NodeScanner();
                        scanner.Arguments = arguments;
                        // The options group and button are shown on the UI thread before the
                        // worker starts.
                        optionsGroup.Visible = true;
                        optionsButton.Visible = true;
                        scanner.Node = sourceTreeView.SelectedNode;
                        processingThread = new Thread(new ThreadStart(scanner.ScanIntoNode));
                        processingThread.Start();
                        return;
                    }
                }

                // Not reached when a worker is started above, so selectedNodePath keeps its old
                // value in that case.
                selectedNodePath = path;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rewrites text in place according to the first of three markers it contains, tested in
        /// order; text with none of them is returned unchanged. The first marker's branch strips
        /// the marker and Base64-decodes the rest as UTF-8. The second marker's branch applies a
        /// replacement table, but only when a further marker is also present. The third marker's
        /// branch applies another table. Any exception is swallowed and leaves text as it stood at
        /// that point.
        /// </summary>
        private void NormalizeRecordText(ref string text)
        {
            try
            {
                if (text.IndexOf(StringTable.GetCachedString1160(), 0) >= 0)
                {
                    string encoded = text.Replace(StringTable.GetCachedString1160(), StringTable.EmptyText());
                    // The last two characters are dropped before decoding. For example, 10
                    // characters left after stripping means the first 8 are decoded. Fewer than
                    // two characters, or invalid Base64, throws before text is assigned, so the
                    // input is kept.
                    encoded = encoded.Substring(0, encoded.Length - 2);
                    byte[] decoded = Convert.FromBase64String(encoded);
                    text = Encoding.UTF8.GetString(decoded);
                }
                else if (text.IndexOf(StringTable.GetCachedString1161(), 0) >= 0)
                {
                    // Without the further marker, this branch leaves the text unchanged.
                    if (text.IndexOf(StringTable.GetCachedString1162(), 0) >= 0)
                    {
                        // A flat array of pairs: each even index is a search string and the next
                        // odd index is what replaces it. The count must stay even, or
                        // replacements[i + 1] runs past the end on the last pair. The first pair
                        // removes the marker tested above.
                        string[] replacements =
                        {
                            StringTable.GetCachedString1162(), StringTable.EmptyText(),
                            StringTable.GetCachedString1163(), StringTable.GetCachedString1164(),
                            StringTable.GetCachedString1165(), StringTable.GetCachedString1166(),
                            StringTable.GetCachedString1167(), StringTable.GetCachedString1168(),
                            StringTable.GetCachedString1169(), StringTable.GetCachedString1170(),
                            StringTable.GetCachedString1171(), StringTable.GetCachedString1172(),
                            StringTable.GetCachedString1173(), StringTable.GetCachedString1174(),
                            StringTable.GetCachedString1175(), StringTable.GetCachedString1176(),
                            StringTable.GetCachedString1177(), StringTable.GetCachedString1178(),
                            StringTable.GetCachedString1179(), StringTable.GetCachedString1180(),
                            StringTable.GetCachedString1181(), StringTable.GetCachedString1182(),
                            StringTable.GetCachedString1183(), StringTable.GetCachedString1184(),
                            StringTable.GetCachedString1185(), StringTable.GetCachedString1186(),
                            StringTable.GetCachedString1187(), StringTable.EmptyText(),
                            StringTable.GetCachedString1188(), StringTable.GetCachedString1189(),
                            StringTable.GetCachedString1190(), StringTable.GetCachedString1191(),
                            StringTable.GetCachedString1192(), StringTable.GetCachedString1193(),
                            StringTable.GetCachedString1194(), StringTable.GetCachedString1195(),
                            StringTable.GetCachedString1196(), StringTable.GetCachedString1197(),
                            StringTable.GetCachedString1198(), StringTable.GetCachedString1199(),
                            StringTable.GetCachedString1200(), StringTable.GetCachedString1201(),
                            StringTable.GetCachedString1202(), StringTable.GetCachedString1203(),
                            StringTable.GetCachedString1204(), StringTable.GetCachedString1205(),
                            StringTable.GetCachedString1206(), StringTable.GetCachedString1207(),
                            StringTable.GetCachedString1208(), StringTable.GetCachedString1209(),
                            StringTable.GetCachedString1210(), StringTable.GetCachedString1211(),
                            StringTable.GetCachedString1212(), StringTable.GetCachedString1213(),
                            StringTable.GetCachedString1214(), StringTable.GetCachedString1215(),
                            StringTable.GetCachedString1216(), StringTable.GetCachedString1217(),
                            StringTable.GetCachedString1218(), StringTable.GetCachedString1219(),
                            StringTable.GetCachedString1220(), StringTable.GetCachedString1221(),
                            StringTable.GetCachedString1222(), StringTable.GetCachedString1223(),
                            StringTable.GetCachedString1224(), StringTable.GetCachedString1225(),
                            StringTable.GetCachedString1226(), StringTable.GetCachedString1227(),
                            StringTable.GetCachedString1228(), StringTable.GetCachedString1229(),
                            StringTable.GetCachedString1230(), StringTable.GetCachedString1231(),
                            StringTable.GetCachedString1232(), StringTable.GetCachedString1233(),
                            StringTable.GetCachedString1234(), StringTable.GetCachedString1235(),
                            StringTable.GetCachedString1236(), StringTable.GetCachedString1237(),
                            StringTable.GetCachedString1238(), StringTable.GetCachedString1239(),
                            StringTable.GetCachedString1240(), StringTable.GetCachedString1241(),
                            StringTable.GetCachedString1242(), StringTable.GetCachedString1243(),
                            StringTable.GetCachedString1244(), StringTable.GetCachedString1245(),
                            StringTable.GetCachedString1246(), StringTable.GetCachedString1247(),
                            StringTable.GetCachedString1248(), StringTable.GetCachedString1249(),
                            StringTable.GetCachedString1250(), StringTable.GetCachedString1251(),
                            StringTable.GetCachedString1252(), StringTable.GetCachedString1253(),
                            StringTable.GetCachedString1254(), StringTable.GetCachedString1255(),
                            StringTable.GetCachedString1256(), StringTable.GetCachedString1257(),
                            StringTable.GetCachedString1258(), StringTable.GetCachedString1259(),
                            StringTable.GetCachedString1260(), StringTable.GetCachedString1261(),
                            StringTable.GetCachedString1262(), StringTable.GetCachedString1263(),
                            StringTable.GetCachedString1264(), StringTable.GetCachedString1265(),
                            StringTable.GetCachedString1266(), StringTable.GetCachedString1267(),
                            StringTable.GetCachedString1268(), StringTable.GetCachedString1269(),
                            StringTable.GetCachedString1270(), StringTable.EmptyText(),
                            StringTable.GetCachedString1271(), StringTable.GetCachedString1272(),
                            StringTable.GetCachedString1273(), StringTable.GetCachedString1274(),
                            StringTable.GetCachedString1275(), StringTable.GetCachedString1276(),
                            StringTable.GetCachedString1277(), StringTable.GetCachedString1278(),
                            StringTable.GetCachedString1279(), StringTable.GetCachedString1280(),
                            StringTable.GetCachedString1281(), StringTable.GetCachedString1282(),
                            StringTable.GetCachedString1283(), StringTable.GetCachedString1284(),
                            StringTable.GetCachedString1285(), StringTable.GetCachedString1286(),
                            StringTable.GetCachedString1287(), StringTable.GetCachedString1288(),
                            StringTable.GetCachedString1289(), StringTable.GetCachedString1290(),
                            StringTable.GetCachedString1291(), StringTable.GetCachedString1292(),
                            StringTable.GetCachedString1293(), StringTable.GetCachedString1294(),
                            StringTable.GetCachedString1295(), StringTable.GetCachedString1296(),
                            StringTable.GetCachedString1297(), StringTable.GetCachedString1298(),
                            StringTable.GetCachedString1299(), StringTable.GetCachedString1300(),
                            StringTable.GetCachedString1301(), StringTable.GetCachedString1302(),
                            StringTable.GetCachedString1303(), StringTable.GetCachedString1304(),
                            StringTable.GetCachedString1305(), StringTable.GetCachedString1306(),
                            StringTable.GetCachedString1307(), StringTable.GetCachedString1308(),
                            StringTable.GetCachedString1309(), StringTable.GetCachedString1310(),
                            StringTable.GetCachedString1311(), StringTable.GetCachedString1312(),
                            StringTable.GetCachedString1313(), StringTable.GetCachedString1314(),
                            StringTable.GetCachedString1315(), StringTable.GetCachedString1316(),
                            StringTable.GetCachedString1317(), StringTable.GetCachedString1318(),
                            StringTable.GetCachedString1319(), StringTable.GetCachedString1320(),
                            StringTable.GetCachedString1321(), StringTable.GetCachedString1322(),
                            StringTable.GetCachedString1323(), StringTable.GetCachedString1324(),
                            StringTable.GetCachedString1325(), StringTable.GetCachedString1326(),
                            StringTable.GetCachedString1327(), StringTable.GetCachedString1328(),
                            StringTable.GetCachedString1329(), StringTable.GetCachedString1330(),
                            StringTable.GetCachedString1331(), StringTable.GetString1332(),
                            StringTable.GetString1333(), StringTable.GetString1334(),
                            StringTable.GetString1335(), StringTable.GetString1336(),
                            StringTable.GetString1337(), StringTable.GetString1338(),
                            StringTable.GetString1339(), StringTable.GetString1340(),
                            StringTable.GetString1341(), StringTable.GetString1342(),
                            StringTable.GetString1343(), StringTable.GetString1344(),
                            StringTable.GetString1345(), StringTable.GetString1346(),
                            StringTable.GetString1347(), StringTable.GetString1348(),
                            StringTable.GetString1349(), StringTable.GetString1350(),
                            StringTable.GetString1351(), StringTable.EmptyText(),
                            StringTable.GetString1352(), StringTable.EmptyText(),
                            StringTable.SeparatorSequence(), StringTable.SeparatorReplacement()
                        };
                        // Pairs are applied one after another, and each Replace sees the result of
                        // the earlier ones. For example, with pairs (A→B) then (B→C), "AB" becomes
                        // "CC". Reordering pairs can therefore change the output.
                        for (int i = 0; i < replacements.Length; i += 2)
                        {
                            text = text.Replace(replacements[i], replacements[i + 1]);
                        }
                    }
                }
                else if (text.IndexOf(StringTable.StringAt675(), 0) >= 0)
                {
                    // This branch runs on the StringAt675 marker alone, with no second test.
                    // Several of its replacement values are the same table entries that appear as
                    // replacement values in the second branch's table.
                    string[] replacements =
                    {
                        StringTable.GetString1353(), StringTable.GetString1352(),
                        StringTable.GetString1354(), StringTable.GetCachedString1259(),
                        StringTable.GetString1355(), StringTable.GetCachedString1261(),
                        StringTable.GetString1356(), StringTable.GetCachedString1263(),
                        StringTable.GetString1357(), StringTable.GetCachedString1265(),
                        StringTable.GetString1358(), StringTable.GetCachedString1267(),
                        StringTable.GetString1359(), StringTable.GetCachedString1269(),
                        StringTable.GetString1360(), StringTable.GetCachedString1272(),
                        StringTable.GetString1361(), StringTable.GetCachedString1274(),
                        StringTable.GetString1362(), StringTable.GetCachedString1276(),
                        StringTable.GetString1363(), StringTable.GetCachedString1278(),
                        StringTable.GetString1364(), StringTable.GetCachedString1280(),
                        StringTable.GetString1365(), StringTable.EmptyText(),
                        StringTable.GetString1366(), StringTable.GetCachedString1288(),
                        StringTable.GetString1367(), StringTable.GetCachedString1290(),
                        StringTable.GetString1368(), StringTable.GetCachedString1292(),
                        StringTable.GetString1369(), StringTable.GetCachedString1294(),
                        StringTable.GetString1370(), StringTable.GetCachedString1296(),
                        StringTable.GetString1371(), StringTable.GetCachedString1298(),
                        StringTable.GetString1372(), StringTable.EmptyText(),
                        StringTable.GetString1373(), StringTable.GetCachedString1302(),
                        StringTable.GetString1374(), StringTable.GetCachedString1304(),
                        StringTable.GetString1375(), StringTable.GetCachedString1306(),
                        StringTable.GetString1376(), StringTable.GetCachedString1308(),
                        StringTable.GetString1377(), StringTable.GetCachedString1310(),
                        StringTable.GetString1378(), StringTable.GetCachedString1312(),
                        StringTable.GetString1379(), StringTable.GetCachedString1314(),
                        StringTable.GetString1380(), StringTable.GetCachedString1316(),
                        StringTable.GetString1381(), StringTable.GetCachedString1318(),
                        StringTable.GetString1382(), StringTable.GetString1352(),
                        StringTable.GetString1383(), StringTable.GetCachedString1322(),
                        StringTable.GetString1384(), StringTable.GetCachedString1324(),
                        StringTable.GetString1385(), StringTable.GetCachedString1326(),
                        StringTable.GetString1386(), StringTable.GetCachedString1328(),
                        StringTable.GetString1387(), StringTable.GetCachedString1330(),
                        StringTable.GetString1388(), StringTable.GetString1332(),
                        StringTable.GetString1389(), StringTable.EmptyText(),
                        StringTable.GetString1390(), StringTable.GetString1336(),
                        StringTable.GetString1391(), StringTable.GetString1338(),
                        StringTable.GetString1392(), StringTable.GetString1340(),
                        StringTable.GetString1393(), StringTable.GetString1342(),
                        StringTable.GetString1394(), StringTable.GetString1344(),
                        StringTable.GetString1395(), StringTable.GetString1350(),
                        StringTable.GetString1396(), StringTable.EmptyText(),
                        StringTable.GetString1397(), StringTable.EmptyText(),
                        StringTable.GetString1398(), StringTable.EmptyText(),
                        StringTable.GetString1399(), StringTable.EmptyText(),
                        StringTable.GetString1400(), StringTable.EmptyText(),
                        StringTable.GetString1401(), StringTable.EmptyText(),
                        StringTable.GetString1402(), StringTable.EmptyText(),
                        StringTable.GetString1403(), StringTable.GetCachedString1182(),
                        StringTable.GetString1404(), StringTable.EmptyText(),
                        StringTable.GetString1405(), StringTable.EmptyText(),
                        StringTable.GetString1406(), StringTable.ReplacementText1(),
                        StringTable.GetString1407(), StringTable.EmptyText(),
                        StringTable.GetString1408(), StringTable.EmptyText(),
                        StringTable.GetString1409(), StringTable.EmptyText(),
                        StringTable.GetString1410(), StringTable.EmptyText(),
                        StringTable.GetString1411(), StringTable.EmptyText(),
                        StringTable.GetString1412(), StringTable.EmptyText(),
                        StringTable.GetString1413(), StringTable.EmptyText(),
                        StringTable.GetString1414(), StringTable.EmptyText(),
                        StringTable.GetString1415(), StringTable.EmptyText(),
                        StringTable.GetString1416(), StringTable.GetCachedString1213(),
                        StringTable.GetString1417(), StringTable.EmptyText(),
                        StringTable.GetString1418(), StringTable.EmptyText(),
                        StringTable.GetString1419(), StringTable.EmptyText(),
                        StringTable.GetString1420(), StringTable.GetString1421(),
                        StringTable.GetString1422(), StringTable.PathSeparator(),
                        StringTable.GetString1423(), StringTable.GetCachedString1129(),
                        StringTable.GetString1424(), StringTable.GetString1425(),
                        StringTable.GetString1426(), StringTable.SeparatorSequence(),
                        StringTable.GetString1427(), StringTable.GetString1428(),
                        StringTable.GetString1429(), StringTable.GetString1430(),
                        StringTable.GetString1431(), StringTable.StringAt663(),
                        StringTable.GetString1432(), StringTable.ReplacementText2(),
                        StringTable.GetString1433(), StringTable.GetString1434(),
                        StringTable.GetString1435(), StringTable.GetString1436(),
                        StringTable.GetString1437(), StringTable.StringAt675(),
                        StringTable.GetString1438(), StringTable.StringAt718(),
                        StringTable.GetString1439(), StringTable.StringAt665(),
                        StringTable.GetString1440(), StringTable.StringAt679(),
                        StringTable.GetString1441(), StringTable.GetCachedString1162(),
                        StringTable.GetString1442(), StringTable.StringAt672(),
                        StringTable.GetString1443(), StringTable.GetString1444(),
                        StringTable.GetString1445(), StringTable.GetString1446(),
                        StringTable.GetString1447(), StringTable.GetString1448(),
                        StringTable.GetString1449(), StringTable.EmptyText()
                    };
                    // This is a single pass in array order. Output that again contains a search
                    // string from an earlier pair is not rewritten within this call.
                    for (int i = 0; i < replacements.Length; i += 2)
                    {
                        text = text.Replace(replacements[i], replacements[i + 1]);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Makes sure a chain of child nodes for a slash-separated path exists under parentNode.
        /// Existing nodes with a matching key are reused, and missing ones are created with image
        /// indices 19 and 20. For example, "a/b/c" finds or creates "a", recurses with "b/c", then
        /// finds or creates "b", and finally adds the leaf "c" if it is absent. Repeating a call
        /// adds nothing new.
        /// </summary>
        private void EnsureTreeNodePath(TreeNode parentNode, string path)
        {
            // A call from another thread is re-sent to the UI thread with Invoke, which waits
            // until it has run. TreeView nodes must be changed on the thread that owns the
            // control.
            if (sourceTreeView.InvokeRequired)
            {
                AddNodePathDelegate addNodePath = new AddNodePathDelegate(EnsureTreeNodePath);
                this.Invoke(addNodePath, new object[] { parentNode, path });
                return;
            }

            try
            {
                // Only the first '/' is split on; the rest of the path is handled by the recursive
                // call.
                int slash = path.IndexOf('/', 0);
                if (slash != -1)
                {
                    string name = path.Substring(0, slash);
                    string remainder = path.Remove(0, slash + 1);
                    TreeNode child;
                    // TreeNodeCollection key lookups ignore case, so "Inbox" and "inbox" share one
                    // node.
                    if (!parentNode.Nodes.ContainsKey(name))
                        child = parentNode.Nodes.Add(name, name, 19, 20);
                    else
                        child = parentNode.Nodes[parentNode.Nodes.IndexOfKey(name)];
                    EnsureTreeNodePath(child, remainder);
                }
                else if (!parentNode.Nodes.ContainsKey(path))
                {
                    // The name is used as both the key and the displayed text; the two numbers are
                    // the image index and the selected-image index.
                    parentNode.Nodes.Add(path, path, 19, 20);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the mbox file message by message. After each read, it rereads that message's first
        /// bytes from the same stream to look for a key marker. In check-only mode it stops at the
        /// first hit and leaves the tree and scanningNodes alone. Otherwise it takes the key line
        /// and at most one continuation line, cleans them and passes each comma-separated piece to
        /// BuildPathNodes. The result is whether a marker was found; a directory, a first message
        /// without the marker, or an open failure gives false.
        /// </summary>
        private bool ScanMboxFile(TreeNode node, string filePath, bool checkOnly)
        {
            FileStream stream = null;
            try
            {
                try
                {
                    bool found = false;
                    long lastPosition = 0L;
                    int messageCount = 0;
                    FileAttributes attributes = File.GetAttributes(filePath);
                    // A directory path skips all reading and returns false, because found is still
                    // false.
                    if ((attributes & FileAttributes.Directory) != FileAttributes.Directory)
                    {
                        stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                        // The BinaryReader and the mbox reader share one stream. Each reread seeks
                        // back, reads raw bytes, then seeks forward again, so the mbox reader
                        // continues where it stopped.
                        BinaryReader reader = new BinaryReader(stream);
                        MboxrdStorageReader mbox = new MboxrdStorageReader(stream, new MboxLoadOptions());
                        Aspose.Email.MailMessage message = mbox.ReadNextMessage();

                        // A full scan lists the node in scanningNodes before reading any messages.
                        if (!checkOnly && !scanningNodes.Contains(node))
                        {
                            scanningNodes.Add(node);
                        }

                        // The loop ends when the reader returns null, when scanStopRequested is
                        // set, on the check-only break, or when a failure sets message to null.
                        while (message != null && !scanStopRequested)
                        {
                            try
                            {
                                long position = stream.Position;
                                stream.Seek(lastPosition, SeekOrigin.Begin);
                                // A message's range runs from the previous stream position to the
                                // position after its read. For example, positions 1200 and 4700
                                // give a length of 3500, which is then capped.
                                int length = (int)(position - lastPosition);
                                // Only the first 1000 bytes of each message are searched, so a
                                // label header further down is missed. Example: a message spanning
                                // bytes 0 to 5000 is searched in 0 to 1000. The stream is then put
                                // back past the message for the next read.
                                if (length > 1000) length = 1000;
                                byte[] header = reader.ReadBytes(length);
                                stream.Seek(position, SeekOrigin.Begin);
                                lastPosition = position;

                                try
                                {
                                    // The bytes are decoded as UTF-8 whatever the file's encoding.
                                    // A multi-byte character cut off at the 1000-byte cap decodes
                                    // as a replacement character.
                                    string headerText = Encoding.UTF8.GetString(header);
                                    // found is set as soon as the marker appears, even if its line
                                    // end lies beyond the bytes read.
                                    int keyStart = headerText.IndexOf(StringTable.GetString1450(), 0);
                                    if (keyStart != -1)
                                    {
                                        found = true;
                                        // In check-only mode the first hit leaves the loop,
                                        // cleanup runs, and found (true) is returned.
                                        if (checkOnly)
                                        {
                                            break;
                                        }

                                        // The key value runs from the marker to the next
                                        // StringAt767 sequence. If no such sequence falls within
                                        // the bytes read, nothing is added for this message.
                                        int lineEnd = headerText.IndexOf(StringTable.StringAt767(), keyStart);
                                        if (lineEnd != -1)
                                        {
                                            string keys = headerText.Substring(keyStart, lineEnd - keyStart);
                                            // Only the one line after the key line is considered.
                                            // If it holds either continuation marker, those
                                            // markers and the line-end sequences are removed and
                                            // the rest is appended; any further lines are ignored.
                                            int nextLineEnd = headerText.IndexOf(StringTable.StringAt767(), lineEnd + 1);
                                            if (nextLineEnd != -1)
                                            {
                                                // The continuation substring starts at lineEnd, so
                                                // it includes the line-end sequence that the Replace
                                                // calls below strip out.
                                                string continuation = headerText.Substring(lineEnd, nextLineEnd - lineEnd);
                                                if (continuation.IndexOf(StringTable.GetString1451(), 0) >= 0)
                                                {
                                                    continuation = continuation.Replace(StringTable.GetString1451(), StringTable.EmptyText());
                                                    continuation = continuation.Replace(StringTable.StringAt767(), StringTable.EmptyText());
                                                    keys += continuation;
                                                }
                                                else if (continuation.IndexOf(StringTable.GetCachedString1161(), 0) >= 0)
                                                {
                                                    continuation = continuation.Replace(StringTable.GetCachedString1161(), StringTable.EmptyText());
                                                    continuation = continuation.Replace(StringTable.StringAt767(), StringTable.EmptyText());
                                                    keys += continuation;
                                                }
                                            }

                                            // The marker and three other strings are removed from
                                            // anywhere in the value, then it is trimmed before
                                            // NormalizeRecordText may decode or rewrite it.
                                            keys = keys.Replace(StringTable.GetString1450(), StringTable.EmptyText());
                                            keys = keys.Replace(StringTable.GetString1452(), StringTable.EmptyText());
                                            keys = keys.Replace(StringTable.GetString1453(), StringTable.EmptyText());
                                            keys = keys.Replace(StringTable.GetString1454(), StringTable.EmptyText());
                                            keys = keys.Trim();
                                            NormalizeRecordText(ref keys);

                                            // Every comma-separated piece, including empty ones,
                                            // is passed with the file's node. For example, "a,b/c"
                                            // produces the pieces "a" and "b/c".
                                            foreach (string key in keys.Split(','))
                                            {
                                                BuildPathNodes(key, node);
                                            }
                                        }
                                    }
                                    else if (messageCount == 0)
                                    {
                                        stream.Close();
                                        mbox.Dispose();
                                        return false;
                                    }
                                }
                                catch
                                {
                                }

                                // The count includes every message read, with or without the
                                // marker.
                                messageCount++;
                                try
                                {
                                    // Reading the next message moves the stream position forward;
                                    // the next pass measures its range from that position.
                                    message = mbox.ReadNextMessage();
                                }
                                catch
                                {
                                    // A failed read is retried once; if that also throws, the
                                    // outer catch ends the scan.
                                    message = mbox.ReadNextMessage();
                                }
                            }
                            catch
                            {
                                // Any failure in a pass ends the loop. Nodes already added stay in
                                // the tree, and found keeps the value it had.
                                message = null;
                            }
                        }

                        // Runs after the loop however it ended, followed by closing the stream and
                        // disposing the reader.
                        ResetControlState();
                        stream.Close();
                        mbox.Dispose();

                        // When the scan was stopped, the node stays in
                        // scanningNodes so selecting it later rescans.
                        if (!scanStopRequested && !checkOnly)
                        {
                            // Only a completed full scan removes the node from scanningNodes.
                            scanningNodes.Remove(node);
                        }
                    }
                    // A completed scan returns whether any message held the marker.
                    return found;
                }
                catch
                {
                    // An exception while opening or reading resets the controls and closes the
                    // stream if it was opened, and the method then returns false.
                    ResetControlState();
                    if (stream != null) stream.Close();
                }
            }
            catch
            {
            }
            // Every failure path ends here with false.
            return false;
        }

        /// <summary>
        /// Window activation performs no work.
        /// </summary>
        private void OnWindowActivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stores the chosen encoding index, which is -1 when the combo box has no selection.
        /// </summary>
        private void OnEncodingIndexChanged(object sender, EventArgs e)
        {
            selectedEncodingIndex = encodingComboBox.SelectedIndex;
        }

        private void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Starts a process for a target string taken from StringTable.
            Process.Start(new ProcessStartInfo(StringTable.StringAt562()));
        }

        private void OnWebsiteLinkClicked(object sender, EventArgs e)
        {
            // Starts a process for another target string taken from StringTable.
            Process.Start(new ProcessStartInfo(StringTable.GetString1455()));
        }

        /// <summary>
        /// One checkbox controls the visibility of every filter control. Only Visible changes, so
        /// hidden filters keep their checked state and values.
        /// </summary>
        private void OnAdvancedOptionsToggled(object sender, EventArgs e)
        {
            // visible is read once and applied to all the controls listed below.
            bool visible = filterEnabledCheck.Checked;
            filterPanel.Visible = visible;
            dateFilterCheck2.Visible = visible;
            senderFilterCheck.Visible = visible;
            fromFilterCheck.Visible = visible;
            ccFilterCheck.Visible = visible;
            dateFilterCheck.Visible = visible;
            customNameCheck.Visible = visible;
            dateSeparatorLabel.Visible = visible;
            fromDatePicker.Visible = visible;
            toDatePicker.Visible = visible;
            filterSenderLabel.Visible = visible;
            senderFilterBox.Visible = visible;
            ccFilterBox.Visible = visible;
            fromFilterBox.Visible = visible;
            dateFilterBox.Visible = visible;
            customNameBox.Visible = visible;
        }

        /// <summary>
        /// Loads a settings file that is Base64 text of UTF-8 content and must contain a signature
        /// string. The content is split into fields, and index starts at 1, so field 0 is skipped.
        /// Seven slots follow in fixed order: date range, sender, cc, from, password, date, custom
        /// name. Each slot is a flag field, which is followed by one value field only when the flag
        /// equals the enabled marker; the date range takes two. For example, [sig, on, d1, d2, off,
        /// on, x, …] sets the range d1 to d2, turns sender off and sets cc to x.
        /// </summary>
        private void OnLoadSettingsClick(object sender, EventArgs e)
        {
            DialogResult dialogResult = settingsOpenDialog.ShowDialog();
            // Cancel leaves every control unchanged; any other result goes on to read the file.
            if (dialogResult == DialogResult.Cancel)
            {
                return;
            }

            try
            {
                // The file must be Base64 text; a FormatException from the decode goes to the
                // catch below.
                string encoded = Encoding.UTF8.GetString(File.ReadAllBytes(settingsOpenDialog.FileName));
                string content = Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
                // The signature may appear anywhere in the content, not only in field 0.
                if (content.IndexOf(StringTable.GetString1456(), 0) == -1)
                {
                    MessageBox.Show(StringTable.GetString1457(), MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // Split on the separator itself, keeping empty fields, so an empty filter value
                // saved on its own line keeps its place.
                string[] fields = content.Split(new[] { StringTable.StringAt767() }, StringSplitOptions.None);
                string enabledMarker = StringTable.GetString1458();
                int index = 1;

                // The flag must match the enabled marker exactly. A disabled slot unchecks its box
                // and consumes one field, and the value already in that control stays as it was.
                if (fields[index++] == enabledMarker)
                {
                    dateFilterCheck2.Checked = true;
                    // Convert.ToDateTime parses with the current culture, so a date in another
                    // format fails and goes to the catch.
                    DateTime fromDate = Convert.ToDateTime(fields[index++]);
                    DateTime toDate = Convert.ToDateTime(fields[index++]);
                    // A date outside the picker's allowed range throws and goes to the catch.
                    // Controls set earlier in this method keep their new values.
                    fromDatePicker.Value = fromDate;
                    toDatePicker.Value = toDate;
                }
                else
                {
                    dateFilterCheck2.Checked = false;
                }

                if (fields[index++] == enabledMarker)
                {
                    senderFilterCheck.Checked = true;
                    senderFilterBox.Text = fields[index++];
                }
                else
                {
                    senderFilterCheck.Checked = false;
                }

                if (fields[index++] == enabledMarker)
                {
                    ccFilterCheck.Checked = true;
                    ccFilterBox.Text = fields[index++];
                }
                else
                {
                    ccFilterCheck.Checked = false;
                }

                if (fields[index++] == enabledMarker)
                {
                    fromFilterCheck.Checked = true;
                    fromFilterBox.Text = fields[index++];
                }
                else
                {
                    fromFilterCheck.Checked = false;
                }

                // This slot fills the password controls, not a filter, so the field order here has
                // to match whatever writes the file. The export encrypts the password for the
                // current user; an older file's plain password is read as it is.
                if (fields[index++] == enabledMarker)
                {
                    passwordCheckBox.Checked = true;
                    passwordTextBox.Text = fields[index++];
                    try
                    {
                        // This uses Windows DPAPI with the CurrentUser scope. Data protected under
                        // another Windows account fails to unprotect, and the stored field text is
                        // left in the box.
                        passwordTextBox.Text = Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(passwordTextBox.Text), null, System.Security.Cryptography.DataProtectionScope.CurrentUser));
                    }
                    catch
                    {
                        // A file saved before the password was encrypted holds it as it was typed.
                    }
                }
                else
                {
                    passwordCheckBox.Checked = false;
                }

                if (fields[index++] == enabledMarker)
                {
                    dateFilterCheck.Checked = true;
                    dateFilterBox.Text = fields[index++];
                }
                else
                {
                    dateFilterCheck.Checked = false;
                }

                if (fields[index++] == enabledMarker)
                {
                    customNameCheck.Checked = true;
                    customNameBox.Text = fields[index++];
                }
                else
                {
                    customNameCheck.Checked = false;
                }

                // The success message is shown only after all seven slots have been read without
                // error.
                MessageBox.Show(StringTable.GetString1459(), MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch
            {
                // Any failure, including a file with too few fields, shows the same message as a
                // missing signature.
                MessageBox.Show(StringTable.GetString1457(), MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
