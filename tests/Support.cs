using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelneLix.Tests
{
    /// <summary>
    /// Reaches the window's private fields and methods the way its own handlers use them, and takes the steps a user
    /// takes in it.
    /// </summary>
    internal static class Support
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            FieldInfo field = type.GetField(name, All);
            if (field != null)
                return (T)field.GetValue(target is Type ? null : target);
            return (T)type.GetProperty(name, All).GetValue(target is Type ? null : target);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, All).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            foreach (MethodInfo method in type.GetMethods(All))
            {
                if (method.Name == name && method.GetParameters().Length == args.Length)
                {
                    try
                    {
                        return method.Invoke(target is Type ? null : target, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            throw new MissingMethodException(type.Name, name);
        }

        /// <summary>Runs the window's messages until done holds; fails after the given seconds.</summary>
        public static void Until(Func<bool> done, int seconds = 60)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(10))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Runs action (on this, the window's thread) while a timer answers the modal boxes and dialogs it opens:
        /// the n-th one is handed to the n-th answer, any beyond them is closed; one opened on a worker thread is
        /// answered on its own thread. Boxes that come after action has returned (from a worker thread or an awaited
        /// call) are waited for until every answer is used (30 seconds at most). Returns the texts of the message
        /// boxes, in the order they were shown.
        /// </summary>
        public static List<string> Answering(Action action, params Action<Form>[] answers)
        {
            List<string> texts = new List<string>();
            List<Form> open = new List<Form>();
            int count = 0;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    open.RemoveAll(form => !form.Visible);
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // A box shown on a worker thread is answered once it has its window, so that it is answered on that thread.
                        if (!form.Modal || !form.Visible || !form.IsHandleCreated || open.Contains(form))
                            continue;
                        open.Add(form);
                        FieldInfo text = form.GetType().GetField("msgbox_text", All);
                        if (text != null)
                            texts.Add((string)text.GetValue(form));
                        Action<Form> answer = count < answers.Length ? answers[count++] : f => f.Close();
                        if (form.InvokeRequired)
                            form.BeginInvoke(answer, form);
                        else
                            answer(form);
                    }
                };
                timer.Start();
                action();
                for (DateTime end = DateTime.Now.AddSeconds(30); count < answers.Length && DateTime.Now < end; Thread.Sleep(20))
                    Application.DoEvents();
            }
            return texts;
        }

        /// <summary>An answer that presses the box's button for result.</summary>
        public static Action<Form> Press(DialogResult result)
        {
            return form => form.DialogResult = result;
        }

        /// <summary>An answer that types path into the file dialog (Mono's own) and presses its Open or Save button.</summary>
        public static Action<Form> Choose(FileDialog dialog, string path)
        {
            return form =>
            {
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", All).GetValue(dialog)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", All).GetValue(dialog)).PerformClick();
            };
        }

        /// <summary>Hands the test a new empty folder, removed afterwards.</summary>
        public static void InFolder(Action<string> test)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "welnelix-test-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                test(folder);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Opens the main window as the program does and hands it to the test; it is closed afterwards.
        /// </summary>
        public static void WithWindow(Action<MainWindow> test)
        {
            MainWindow window = new MainWindow();
            try
            {
                window.Show();
                Application.DoEvents();
                test(window);
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Steps 2 and 3 as a user takes them: the source folder typed, Next scans it into the tree (step 3), then
        /// Next with all of it ticked (step 4).
        /// </summary>
        public static void Scan(MainWindow window, string source)
        {
            Set(window, "currentStep", 2);
            Get<TextBox>(window, "sourcePathBox").Text = source;
            Set(window, "strSourceDirectory", source);
            Call(window, "OnNextClicked", null, EventArgs.Empty);
            BackgroundWorker scan = Get<BackgroundWorker>(window, "scanWorker");
            Until(() => !scan.IsBusy);
            Call(window, "OnNextClicked", null, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the window with the sample store in root/source (written unless one is there) scanned and ticked, as
        /// Scan leaves it on step 4, and hands it to the test.
        /// </summary>
        public static void WithScannedWindow(string root, Action<MainWindow> test)
        {
            string source = Path.Combine(root, "source");
            if (!File.Exists(Path.Combine(source, "sample.db")))
                StandIn.SampleStore.Write(Path.Combine(source, "sample.db"));
            WithWindow(window =>
            {
                Scan(window, source);
                test(window);
            });
        }

        /// <summary>A conversion as a user runs it: WithScannedWindow, then ConvertIn.</summary>
        public static List<string> Convert(string root, int mode, Action<MainWindow> options = null, params Action<Form>[] answers)
        {
            List<string> texts = null;
            WithScannedWindow(root, window => texts = ConvertIn(window, root, mode, options, answers));
            return texts;
        }

        /// <summary>
        /// A conversion in a window whose store is scanned and ticked: on step 4 the format, the output folder root/out
        /// (the log goes to root) and the options, then Next; waits for the conversion. The boxes and dialogs from the
        /// format on are handed to the answers (as Answering does) and their texts returned. What the program saves on
        /// the desktop goes to root/desktop.
        /// </summary>
        public static List<string> ConvertIn(MainWindow window, string root, int mode, Action<MainWindow> options = null, params Action<Form>[] answers)
        {
            string desktop = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(root, "desktop"));
            try
            {
                // The run has ended when the action button no longer offers to stop it (ResetControlState) and the
                // thread it ran on, if any, has shown its last message box: the program drops the thread from
                // workerThread before that, and the online modes start it only once signed in.
                BackgroundWorker online = Get<BackgroundWorker>(window, "exchangeWorker");
                Button action = Get<Button>(window, "actionButton");
                Thread worker = null;
                return Answering(() =>
                {
                    Get<ComboBox>(window, "formatComboBox").SelectedIndex = mode;
                    Get<TextBox>(window, "outputPathBox").Text = Path.Combine(root, "out");
                    Set(window, "OutputDirectory", root);
                    options?.Invoke(window);
                    Call(window, "OnNextClicked", null, EventArgs.Empty);
                    Until(() =>
                    {
                        worker = Get<Thread>(window, "workerThread") ?? worker;
                        return !online.IsBusy && action.Text != App.Strings.StringTable.btnStop() && worker?.IsAlive != true;
                    }, 120);
                }, answers);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            }
        }
    }
}
