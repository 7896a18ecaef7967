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
        /// Runs the action, then handles this thread's messages until that many message boxes have opened (on any
        /// thread); each is closed, and their texts come back in order. Mono's message box is a form that keeps its
        /// text in the field msgbox_text.
        /// </summary>
        public static List<string> ClosingMessageBoxes(int count, Action action)
        {
            var texts = new List<string>();
            var closed = new HashSet<Form>();
            System.Threading.TimerCallback close = _ =>
            {
                try
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    {
                        FieldInfo text = box.GetType().GetField("msgbox_text", All);
                        if (text == null || !box.IsHandleCreated || !box.Visible || closed.Contains(box))
                            continue;
                        box.BeginInvoke((Action)box.Close);
                        lock (texts)
                        {
                            closed.Add(box);
                            texts.Add((string)text.GetValue(box));
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                    // The list of open forms changed meanwhile: the next tick looks again.
                }
            };
            using (new System.Threading.Timer(close, null, 100, 100))
            {
                action();
                Pump(() => { lock (texts) return texts.Count >= count; });
            }
            lock (texts)
                return texts.ToList();
        }

        /// <summary>Handles this thread's window messages until the condition holds or 30 seconds pass.</summary>
        public static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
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
    }
}
