/*
 * Tests that loading a .dat file fills the header box and the day list and enables the options
 * panel, and that a file of another kind or a missing path is refused with a message box. The
 * good-file case runs under two cultures and builds its expected text under the same culture, so
 * it pins the layout and not the date format.
 */
namespace GalraTor.Tests
{
  using System;
  using System.IO;
  using System.Windows.Forms;
  using Xunit;

  public class LoadTests
  {
    // Thursday 17 April 2008 22:00, 180 one-minute readings: two hours on Thursday, one on Friday.
    private static readonly DateTime start = new DateTime(2008, 4, 17, 22, 0, 0);

    [Theory]
    [InlineData("")]
    [InlineData("en-GB")]
    public void aGoodFileLoadsAlikeOnEveryCulture(string culture)
    {
      using (Window window = new Window(culture))
        {
          window.drop(Window.writeDat(start, 60, Window.repeat(7, 180)));

          Assert.Equal(new[] { "File load completed. \n180 datapoints loaded" }, window.messages);
          // The last of 180 one-minute readings comes 179 minutes after the first: Friday 00:59.
          DateTime end = start.AddMinutes(179);
          // The download time and date come from the fixed lines that writeDat writes; the
          // one-minute epoch is shown as a long time string.
          Assert.Equal("Start Time: Thursday " + start + " \n"
                       + "Epoch Period: " + new DateTime(1, 1, 1, 0, 1, 0).ToLongTimeString() + " \n"
                       + "End Time: Friday " + end + " \n"
                       + "Downloaded: " + new DateTime(2008, 5, 2, 9, 30, 0) + " \n"
                       + "Datapoints: 180 \n"
                       + "Serial Number: TEST0001 \n", window.get<Label>("headerInfoBox").Text);
          // Both days are ticked, and each entry shows the times of the first and last readings on
          // that day.
          Assert.Equal(new[]
            {
              "[x] Thursday " + start.ToShortDateString() + " Starts - 22:00:00 Ends - 23:59:00",
              "[x] Friday " + end.ToShortDateString() + " Starts - 00:00:00 Ends - 00:59:00"
            }, window.dayList());
          Assert.True(window.get<Panel>("optionsPanel").Enabled);
        }
    }

    [Fact]
    public void aFileThatIsNotActiGraphIsRefusedAndAMissingDropSaysSo()
    {
      // With no culture name, the current culture is kept.
      using (Window window = new Window())
        {
          // Only the first line differs from a good file, and the test expects that alone to get
          // the file refused.
          window.drop(Window.writeDat(start, 60, Window.repeat(7, 20), "Some other device"));
          window.drop(Path.Combine(Path.GetTempPath(), "no such file.dat"));

          Assert.Equal(new[] { "The file is not in the correct format", "File does not exist" }, window.messages);
          // Nothing loaded, so the header stays empty and the options stay disabled.
          Assert.Equal("", window.get<Label>("headerInfoBox").Text);
          Assert.False(window.get<Panel>("optionsPanel").Enabled);
        }
    }

    [Fact]
    public void aFileWithNoReadingsLoadsWithAnEmptyDayList()
    {
      using (Window window = new Window(""))
        {
          // Header lines only, with no reading lines.
          window.drop(Window.writeDat(start, 60, new int[0]));

          Assert.Equal(new[] { "File load completed. \n0 datapoints loaded" }, window.messages);
          Assert.Contains("Datapoints: 0 \n", window.get<Label>("headerInfoBox").Text);
          Assert.Empty(window.dayList());
        }
    }
  }
}
