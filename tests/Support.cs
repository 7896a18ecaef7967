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
        /// Runs action on this (the UI) thread and closes each message box that opens, on this thread or another, as a
        /// user would click OK; then handles this thread's messages until count boxes have come (30 seconds at most).
        /// Returns the boxes' texts in the order they came.
        /// </summary>
        public static List<string> ClosingMessageBoxes(Action action, int count = 0)
        {
            List<string> texts = new List<string>();
            HashSet<Form> closed = new HashSet<Form>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    if (form.GetType().Name == "MessageBoxForm" && form.IsHandleCreated && closed.Add(form))
                    {
                        texts.Add(Get<string>(form, "msgbox_text"));
                        form.BeginInvoke((Action)form.Close);
                    }
                }
            };
            timer.Start();
            try
            {
                action();
                DateTime end = DateTime.Now.AddSeconds(30);
                while (texts.Count < count && DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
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
