using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WelneLix.Tests
{
    public class StartTests
    {
        [Fact]
        public void WindowOpensOnTheWelcomePageWithItsFormatsAndAbout()
        {
            Support.WithWindow(window =>
            {
                // The wizard starts at step 1, the welcome page, so Back has nowhere to go and
                // stays disabled.
                Assert.Equal(1, Support.Get<int>(window, "currentStep"));
                Assert.True(Support.Get<RichTextBox>(window, "infoTextBox").Visible);
                Assert.False(Support.Get<Button>(window, "backButton").Enabled);
                // The format list already holds all 35 entries before any page is left.
                Assert.Equal(35, Support.Get<ComboBox>(window, "formatComboBox").Items.Count);
                TabPage about = Support.Get<TabPage>(window, "aboutTab");
                Assert.NotEmpty(Support.Get<Label>(window, "aboutTitleLabel").Text);
                Assert.NotEmpty(Support.Get<Label>(window, "aboutVersionLabel").Text);
                Assert.Contains(about, Support.Get<TabControl>(window, "mainTabs").TabPages.Cast<TabPage>());
            });
        }
    }
}
