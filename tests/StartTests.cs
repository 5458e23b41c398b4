/*
 * Builds MainForm from a page name and checks which page it opens, the title it shows, and that
 * side-bar buttons swap the visible page.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void OpensNamedPageAndSideBarEntries()
    {
        using (var form = new MainForm("nono-print"))
        {
            form.Show();
            Assert.Equal("שחור ופתור · להדפיס משחקים", H.Get<Label>(form, "title").Text);
            var print = Assert.IsType<NonoPrintPage>(H.Get<Page>(form, "current"));
            Assert.True(print.Visible);

            // A side-bar entry opens its page and hides the one before.
            H.Get<Dictionary<string, Button>>(form, "entries")["words"].PerformClick();
            Assert.Equal("תפזורת · ליצור ולהדפיס", H.Get<Label>(form, "title").Text);
            Assert.True(Assert.IsType<WordSearchPage>(H.Get<Page>(form, "current")).Visible);
            Assert.False(print.Visible);
        }
        // An unknown page name falls back to the home page.
        using (var form = new MainForm("no-such-page")) Assert.IsType<HomePage>(H.Get<Page>(form, "current"));
    }
}
