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
        /// Runs body on the window's thread and closes every message box it opens, as a user
        /// would press OK; returns their texts in order.
        /// </summary>
        public static List<string> AnsweringMessageBoxes(Action body)
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", All).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                body();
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
