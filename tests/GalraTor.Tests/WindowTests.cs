/*
 * Checks the window's title, icon and menu order, and that the About and Exit menu items open the
 * About box and hide the main window. Parallel test runs are turned off for the whole assembly, so
 * no two windows run at once, because Window changes the process-wide default culture and scans
 * every open form.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GalraTor.Tests
{
  using System;
  using System.Linq;
  using System.Windows.Forms;
  using Xunit;

  public class WindowTests
  {
    [Fact]
    public void windowOpensWithIconAndMenus()
    {
      using (Window window = new Window())
        {
          Assert.Equal("GalraTor", window.form.Text);
          Assert.NotNull(window.form.Icon);
          MenuStrip menu = window.get<MenuStrip>("menuStrip");
          Assert.Equal(new[] { "&About", "&File" }, menu.Items.Cast<ToolStripItem>().Select(item => item.Text));
        }
    }

    [Fact]
    public void aboutOpensTheAboutBoxAndExitClosesTheWindow()
    {
      using (Window window = new Window())
        {
          window.get<ToolStripMenuItem>("aboutMenu").PerformClick();
          Form about = window.openForms().OfType<AboutBox>().Single();
          Assert.True(about.Visible);
          Assert.Equal(new[] { "GalraTor", "Version 1.0.0" }, new[] { "labelProductName", "labelVersion" }.Select(label => about.Controls[label].Text));
          // Pressing the accept button, OK, closes the box, so it is no longer visible.
          about.AcceptButton.PerformClick();
          Assert.False(about.Visible);

          window.get<ToolStripMenuItem>("exitToolStripMenuItem").PerformClick();
          Assert.False(window.form.Visible);
        }
    }
  }
}
