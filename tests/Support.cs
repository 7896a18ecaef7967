using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelneLix.Tests
{
    /// <summary>
    /// Reaches the window's private fields and methods the way its own handlers use them.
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
                        if (!form.Modal || !form.Visible || open.Contains(form))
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
                for (DateTime end = DateTime.Now.AddSeconds(30); count < answers.Length && DateTime.Now < end; System.Threading.Thread.Sleep(20))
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
    }
}
