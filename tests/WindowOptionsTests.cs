using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using App.Strings;
using Aspose.Email;
using Aspose.Email.Mapi;
using Xunit;

namespace WelneLix.Tests
{
    /// <summary>
    /// The window around the conversion: saved settings, output choices, closing, and the filter rules.
    /// </summary>
    public class WindowOptionsTests
    {
        /// <summary>
        /// The two arrays pair up by index: each check box goes with the text box at the same
        /// position. Index 3 is the password.
        /// </summary>
        private static readonly string[] FilterChecks = { "senderFilterCheck", "ccFilterCheck", "fromFilterCheck", "passwordCheckBox", "dateFilterCheck", "customNameCheck" };
        private static readonly string[] FilterBoxes = { "senderFilterBox", "ccFilterBox", "fromFilterBox", "passwordTextBox", "dateFilterBox", "customNameBox" };

        /// <summary>
        /// The tab is selected and messages pumped first, because PerformClick does nothing on a
        /// button that cannot be selected.
        /// </summary>
        private static void Click(MainWindow window, string tab, string button)
        {
            Support.Get<TabControl>(window, "mainTabs").SelectedTab = Support.Get<TabPage>(window, tab);
            Application.DoEvents();
            Support.Get<Button>(window, button).PerformClick();
        }

        [Fact]
        public void SettingsExportedAndLoadedBackRestoreEveryControl()
        {
            DateTime from = new DateTime(2023, 2, 1, 9, 30, 0), to = new DateTime(2023, 3, 15, 18, 0, 0);
            Support.InFolder(folder => Support.WithWindow(window =>
            {
                string file = Path.Combine(folder, "settings.cfg");
                Support.Get<CheckBox>(window, "filterEnabledCheck").Checked = true;
                Support.Get<CheckBox>(window, "dateFilterCheck2").Checked = true;
                Support.Get<DateTimePicker>(window, "fromDatePicker").Value = from;
                Support.Get<DateTimePicker>(window, "toDatePicker").Value = to;
                // A ticked filter may be empty (the sender's here).
                string Value(int i) => i == 0 ? string.Empty : "value " + i;
                for (int i = 0; i < FilterChecks.Length; i++)
                {
                    // Every filter but cc is ticked, so the load must untick cc and tick the rest
                    // back.
                    Support.Get<CheckBox>(window, FilterChecks[i]).Checked = i != 1;
                    Support.Get<TextBox>(window, FilterBoxes[i]).Text = Value(i);
                }

                // The handlers answer the dialogs in the order they appear: the save dialog gets
                // the file, then the message is pressed OK.
                var shown = Support.Answering(() => Click(window, "filterTab", "exportSettingsButton"),
                    Support.Choose(Support.Get<SaveFileDialog>(window, "saveDialog"), file), Support.Press(DialogResult.OK));
                Assert.Equal(new[] { StringTable.GetString1462() }, shown);
                // The password is not in the file as written, nor in its Base64 layer.
                string saved = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(file)));
                // One field per line. Value 2, the from box, is kept as typed.
                Assert.Contains("\r\nvalue 2\r\n", saved);
                Assert.DoesNotContain("value 3", saved);

                // Every control is changed here, so the load has to overwrite each one.
                Support.Get<CheckBox>(window, "dateFilterCheck2").Checked = false;
                Support.Get<DateTimePicker>(window, "fromDatePicker").Value = new DateTime(2020, 1, 1);
                Support.Get<DateTimePicker>(window, "toDatePicker").Value = new DateTime(2020, 1, 2);
                for (int i = 0; i < FilterChecks.Length; i++)
                {
                    Support.Get<CheckBox>(window, FilterChecks[i]).Checked = i == 1;
                    Support.Get<TextBox>(window, FilterBoxes[i]).Text = "other";
                }

                shown = Support.Answering(() => Click(window, "filterTab", "loadSettingsButton"),
                    Support.Choose(Support.Get<OpenFileDialog>(window, "settingsOpenDialog"), file), Support.Press(DialogResult.OK));
                Assert.Equal(new[] { StringTable.GetString1459() }, shown);
                Assert.True(Support.Get<CheckBox>(window, "dateFilterCheck2").Checked);
                Assert.Equal(from, Support.Get<DateTimePicker>(window, "fromDatePicker").Value);
                Assert.Equal(to, Support.Get<DateTimePicker>(window, "toDatePicker").Value);
                for (int i = 0; i < FilterChecks.Length; i++)
                {
                    Assert.Equal(i != 1, Support.Get<CheckBox>(window, FilterChecks[i]).Checked);
                    // An unticked filter's text is not brought back: the cc box keeps what was
                    // typed since.
                    Assert.Equal(i == 1 ? "other" : Value(i), Support.Get<TextBox>(window, FilterBoxes[i]).Text);
                }

                // A file that cannot be written is reported with its error, not announced as saved. (The dialog's
                // question whether to replace the file comes while its button is pressed, so that press is posted.)
                Action<Form> choose = Support.Choose(Support.Get<SaveFileDialog>(window, "saveDialog"), file);
                // Holding the file open with FileShare.None makes the export's write fail while
                // this stream is open.
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                    shown = Support.Answering(() => Click(window, "filterTab", "exportSettingsButton"),
                        form => form.BeginInvoke(choose, form), Support.Press(DialogResult.Yes), Support.Press(DialogResult.OK));
                Assert.DoesNotContain(StringTable.GetString1462(), shown);
                // The last message names the file that could not be written.
                Assert.Contains(file, shown.Last());

                // A file saved before the password was encrypted holds it as typed, and loads the same.
                string encrypted = saved.Split(new[] { "\r\n" }, StringSplitOptions.None).Single(f => f.Length > 40);
                // The file is rewritten with the same Base64 layer, with the plain password in
                // place of the encrypted one.
                File.WriteAllText(file, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(saved.Replace(encrypted, "value 3"))));
                Support.Get<TextBox>(window, "passwordTextBox").Text = "other";
                shown = Support.Answering(() => Click(window, "filterTab", "loadSettingsButton"),
                    Support.Choose(Support.Get<OpenFileDialog>(window, "settingsOpenDialog"), file), Support.Press(DialogResult.OK));
                Assert.Equal(new[] { StringTable.GetString1459() }, shown);
                Assert.Equal("value 3", Support.Get<TextBox>(window, "passwordTextBox").Text);
            }));
        }

        [Fact]
        public void LoadingAFileThatIsNotASettingsFileGivesTheCodesMessage()
        {
            Support.InFolder(folder => Support.WithWindow(window =>
            {
                string file = Path.Combine(folder, "notes.cfg");
                // Plain text without the Base64 layer. The load must reject it with the message
                // and change no control.
                File.WriteAllText(file, "just some notes\r\nTrue\r\nnot settings\r\n");
                Support.Get<CheckBox>(window, "filterEnabledCheck").Checked = true;
                var shown = Support.Answering(() => Click(window, "filterTab", "loadSettingsButton"),
                    Support.Choose(Support.Get<OpenFileDialog>(window, "settingsOpenDialog"), file), Support.Press(DialogResult.OK));
                Assert.Equal(new[] { StringTable.GetString1457() }, shown);
                Assert.False(Support.Get<CheckBox>(window, "dateFilterCheck2").Checked);
            }));
        }

        [Fact]
        public void ClosingIsRefusedDuringAConversionAndAskedOtherwise()
        {
            Support.WithWindow(window =>
            {
                // With no conversion running, Close asks first, and answering No keeps the window
                // open.
                var shown = Support.Answering(window.Close, Support.Press(DialogResult.No));
                Assert.Equal(new[] { StringTable.GetCachedString1093() }, shown);
                Assert.True(window.Visible);

                bool running = true;
                // A thread that loops until released sits in the worker field, so the window sees
                // a conversion alive.
                Thread conversion = new Thread(() => { while (running) Thread.Sleep(10); });
                conversion.Start();
                Support.Set(window, "workerThread", conversion);
                shown = Support.Answering(window.Close, Support.Press(DialogResult.OK));
                Assert.Equal(new[] { StringTable.GetCachedString1092() }, shown);
                Assert.True(window.Visible);
                // The refusal must leave the worker running: it is neither suspended nor asked to
                // suspend.
                Assert.Equal(0, (int)(conversion.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)));
                running = false;
                conversion.Join();
                // Cleared after the join, so the window's later close finds no conversion.
                Support.Set(window, "workerThread", null);
            });
        }

        [Fact]
        public void InstallRunsTheInstallerBesideTheProgramAndComesBackToTheConversion()
        {
            Support.InFolder(folder => Support.WithWindow(window =>
            {
                string installer = Path.Combine(folder, StringTable.GetCachedString1094());
                // The installer is a shell script that leaves a file beside itself, which shows it
                // was run from the installation path.
                File.WriteAllText(installer, "#!/bin/sh\ntouch \"$0.ran\"\n");
                // It is marked executable so the process can start it directly.
                System.Diagnostics.Process.Start("chmod", "+x \"" + installer + "\"").WaitForExit();
                Support.Set(window, "strInstallationPath", folder);
                // Starting from the About tab shows that install switches back to the wizard tab.
                Support.Get<TabControl>(window, "mainTabs").SelectedTab = Support.Get<TabPage>(window, "aboutTab");

                Support.Call(window, "OnInstallClicked", null, EventArgs.Empty);

                Assert.True(File.Exists(installer + ".ran"));
                Assert.Same(Support.Get<TabPage>(window, "wizardTab"), Support.Get<TabControl>(window, "mainTabs").SelectedTab);
            }));
        }

        [Fact]
        public void BrowseAndNextToTheSourcePutTheOutputWhereTheySay()
        {
            Support.InFolder(parent => Support.WithScannedWindow(parent, window =>
            {
                CheckBox nextToSource = Support.Get<CheckBox>(window, "sourceFolderOption");
                // The workers hand their UI work over through the box, hidden for now.
                Assert.True(System.Threading.Tasks.Task.Run(() => nextToSource.InvokeRequired).Result);
                Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = 1;
                FolderBrowserDialog folderDialog = Support.Get<FolderBrowserDialog>(window, "folderDialog");
                // The selected path is set beforehand, so pressing OK picks the parent folder.
                folderDialog.SelectedPath = parent;
                Support.Answering(() => Support.Get<Button>(window, "browseButton").PerformClick(),
                    Support.Press(DialogResult.OK));
                string chosen = Support.Get<TextBox>(window, "outputPathBox").Text;
                // Browse creates a new folder inside the chosen one, named from the default
                // mailbox name and an underscore.
                Assert.Equal(parent, Path.GetDirectoryName(chosen));
                Assert.StartsWith(StringTable.defMailboxName() + "_", Path.GetFileName(chosen));
                Assert.True(Directory.Exists(chosen));

                // The box's dark green text is drawn on the screen, not only marked visible.
                Support.Until(() =>
                {
                    System.Drawing.Rectangle area = nextToSource.Parent.RectangleToScreen(nextToSource.Bounds);
                    using (var shot = new System.Drawing.Bitmap(area.Width, area.Height))
                    {
                        using (var graphics = System.Drawing.Graphics.FromImage(shot))
                            graphics.CopyFromScreen(area.Location, System.Drawing.Point.Empty, area.Size);
                        for (int x = 0; x < area.Width; x++)
                            for (int y = 0; y < area.Height; y++)
                            {
                                System.Drawing.Color pixel = shot.GetPixel(x, y);
                                // A pixel counts as green when green exceeds both red and blue by
                                // more than 30, e.g. (0, 100, 0) but not (128, 128, 128).
                                if (pixel.G > pixel.R + 30 && pixel.G > pixel.B + 30)
                                    return true;
                            }
                        return false;
                    }
                }, 5);
                // Ticking the option puts the output in the source folder itself and disables
                // Browse.
                nextToSource.Checked = true;
                Assert.Equal(parent, Support.Get<TextBox>(window, "outputPathBox").Text);
                Assert.False(Support.Get<Button>(window, "browseButton").Enabled);
            }));
        }

        /// <summary>
        /// Builds a message with a subject, a date and one To recipient whose display name is
        /// given. The address is the same every time.
        /// </summary>
        private static MapiMessage Message(string subject, string to, DateTime date)
        {
            MailMessage mail = new MailMessage { Subject = subject, Date = date };
            mail.To.Add(new MailAddress("someone@example.com", to));
            return MapiMessage.FromMailMessage(mail);
        }

        /// <summary>
        /// Calls the window's private MessageMatchesFilters with the given content and delivery
        /// time.
        /// </summary>
        private static bool Matches(MainWindow window, MapiMessage message, string content, DateTime delivery)
        {
            return (bool)Support.Call(window, "MessageMatchesFilters", message, content, delivery);
        }

        [Fact]
        public void AnEmptyTickedFilterIsAskedForByItsLabel()
        {
            Support.InFolder(root =>
            {
                Support.WithScannedWindow(root, window =>
                {
                    Support.Get<CheckBox>(window, "filterEnabledCheck").Checked = true;
                    CheckBox[] checks = new[] { "fromFilterCheck", "senderFilterCheck", "ccFilterCheck" }.Select(name => Support.Get<CheckBox>(window, name)).ToArray();
                    // Each filter is ticked alone with its box empty. The conversion must stop
                    // with one message naming that filter's label.
                    string[] asked = checks.Select(check =>
                    {
                        check.Checked = true;
                        string text = Support.ConvertIn(window, root, 2).Single();
                        check.Checked = false;
                        // Single shows that exactly one of the labels appears in the message.
                        return checks.Single(c => text.Contains(c.Text)).Text;
                    }).ToArray();
                    Assert.Equal(checks.Select(c => c.Text), asked);
                    // No output folder is made when a filter is empty.
                    Assert.False(Directory.Exists(root + "/out"));
                });
            });
        }

        [Fact]
        public void EachTickedFilterMustMatch()
        {
            Support.WithWindow(window =>
            {
                DateTime day = new DateTime(2023, 3, 2, 12, 0, 0);
                MapiMessage message = Message("Quarterly Report", "Anna Berg", day);
                // With no filter ticked, the message matches.
                Assert.True(Matches(window, message, "From: Carl Dahl", day));

                // The from box searches the subject, the cc box the To names (the sender box is tried in a conversion).
                string[] checks = { "fromFilterCheck", "ccFilterCheck" };
                string[] boxes = { "fromFilterBox", "ccFilterBox" };
                string[] hits = { "report", "berg" };
                for (int i = 0; i < checks.Length; i++)
                {
                    Support.Get<CheckBox>(window, checks[i]).Checked = true;
                    Support.Get<TextBox>(window, boxes[i]).Text = "nowhere";
                    Assert.False(Matches(window, message, "From: Carl Dahl", day));
                    Support.Get<TextBox>(window, boxes[i]).Text = hits[i];
                    // The hits are case-insensitive substrings: "report" in "Quarterly Report",
                    // "berg" in "Anna Berg".
                    Assert.True(Matches(window, message, "From: Carl Dahl", day));
                }

                // Both filters are ticked now, and one miss is enough to reject.
                Support.Get<TextBox>(window, "ccFilterBox").Text = "nowhere";
                Assert.False(Matches(window, message, "From: Carl Dahl", day));
            });
        }

        [Fact]
        public void DateRangeTakesBothBoundDays()
        {
            Support.WithWindow(window =>
            {
                Support.Get<CheckBox>(window, "dateFilterCheck2").Checked = true;
                Support.Get<DateTimePicker>(window, "fromDatePicker").Value = new DateTime(2023, 3, 1, 18, 0, 0);
                Support.Get<DateTimePicker>(window, "toDatePicker").Value = new DateTime(2023, 3, 3, 6, 0, 0);
                MapiMessage message = Message("Hello", "Anna Berg", new DateTime(2023, 3, 2, 8, 0, 0));

                // Only the days of the bounds count, not their times: 1 March 18:00 to 3 March
                // 06:00 takes all of 1 to 3 March.
                Assert.False(Matches(window, message, string.Empty, new DateTime(2023, 2, 28, 23, 59, 0)));
                Assert.True(Matches(window, message, string.Empty, new DateTime(2023, 3, 1, 0, 1, 0)));
                Assert.True(Matches(window, message, string.Empty, new DateTime(2023, 3, 3, 23, 59, 0)));
                Assert.False(Matches(window, message, string.Empty, new DateTime(2023, 3, 4, 0, 1, 0)));
                // No delivery time given: the message's own date decides.
                Assert.True(Matches(window, message, string.Empty, DateTime.MinValue));

                // Even with the to time before the from time on the same day, that whole day
                // matches.
                Support.Get<DateTimePicker>(window, "toDatePicker").Value = new DateTime(2023, 3, 1, 6, 0, 0);
                Assert.True(Matches(window, message, string.Empty, new DateTime(2023, 3, 1, 12, 0, 0)));
            });
        }
    }
}
