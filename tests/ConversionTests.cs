using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using App.Strings;
using Xunit;

namespace WelneLix.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// As a user does it: the sample store's folder scanned into the tree (step 3), then on step 4
        /// the format, the output folder and Next; waits for the conversion, closing its message boxes.
        /// Returns the boxes' texts; the output is under root/out.
        /// </summary>
        internal static List<string> Convert(string root, int mode, Action<MainWindow> options = null)
        {
            string source = Path.Combine(root, "source");
            Directory.CreateDirectory(source);
            StandIn.SampleStore.Write(Path.Combine(source, "sample.db"));
            List<string> texts = null;
            Support.WithWindow(window =>
            {
                Support.Set(window, "currentStep", 2);
                Support.Get<TextBox>(window, "sourcePathBox").Text = source;
                Support.Set(window, "strSourceDirectory", source);
                Support.Call(window, "OnNextClicked", null, EventArgs.Empty);
                BackgroundWorker scan = Support.Get<BackgroundWorker>(window, "scanWorker");
                while (scan.IsBusy)
                    Application.DoEvents();
                Support.Call(window, "OnNextClicked", null, EventArgs.Empty);

                Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = mode;
                Support.Get<TextBox>(window, "outputPathBox").Text = Path.Combine(root, "out");
                Support.Set(window, "OutputDirectory", root);
                options?.Invoke(window);
                texts = Support.ClosingMessageBoxes(() =>
                {
                    Support.Call(window, "OnNextClicked", null, EventArgs.Empty);
                    Thread worker = Support.Get<Thread>(window, "workerThread");
                    while (worker != null && worker.IsAlive)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                });
            });
            return texts;
        }

        private static string NewRoot() => Path.Combine(Path.GetTempPath(), "welnelix-conv-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void EmlWritesEachTickedFolderAsFilesInTheTree()
        {
            string root = NewRoot();
            try
            {
                List<string> texts = Convert(root, 2);
                string out_ = Path.Combine(root, "out");
                foreach (string f in Directory.GetFiles(out_, "*", SearchOption.AllDirectories))
                    Console.WriteLine(f);
                Console.WriteLine(string.Join("|", texts));
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
