/*
 * Tests that load a generated .dat file into the window and check its two exports. One is the CSV
 * that a background worker writes, with its progress reports and message boxes. The other is the
 * workbook that the Excel stub prints: the sheet of all data, one sheet per day and the summary
 * sheet. They also check how the activity-level controls bound each other and change the summary
 * counts. Each test wraps its Window in using, so the culture is restored afterwards.
 */
namespace GalraTor.Tests
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using System.Windows.Forms;
  using Xunit;

  public class ExportTests
  {
    // Wednesday 17 September 2008 23:50, one reading a minute: ten on Wednesday, ten on Thursday.
    private static readonly DateTime start = new DateTime(2008, 9, 17, 23, 50, 0);
    /// <summary>
    /// Twenty readings: the ten listed for Wednesday, which sum to 348, then ten readings of 20 for
    /// Thursday, which sum to 200.
    /// </summary>
    private static readonly int[] values = new[] { 60, 5, 16, 26, 51, 15, 25, 50, 0, 100 }.Concat(Window.repeat(20, 10)).ToArray();

    [Fact]
    public void exportAsCsvWritesALinePerReadingWithProgressUpTo100()
    {
      using (Window window = new Window(""))
        {
          // 150 readings from 23:50 put reading 149 at 23:50 plus 149 minutes, Thursday 02:19,
          // which is the last CSV line.
          window.drop(Window.writeDat(start, 60, Window.repeat(7, 150)));
          // Under Mono a value the bar refuses stops its handler silently, so the bar is widened
          // and every value reaches the list.
          window.get<ProgressBar>("loadProgressBar").Maximum = 1000;
          List<int> progress = new List<int>();
          window.get<BackgroundWorker>("backgroundWorkerFileExportCSV").ProgressChanged += (sender, e) => progress.Add(e.ProgressPercentage);
          string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
          window.get<SaveFileDialog>("saveFileDialog1").FileName = path;
          // Calls the dialog's OK handler directly with the path already set, so no file dialog
          // opens; the export then runs on backgroundWorkerFileExportCSV, which waitFor polls.
          window.call("saveFileDialog1_FileOk", window.form, new CancelEventArgs());
          window.waitFor("backgroundWorkerFileExportCSV");

          string[] lines = File.ReadAllLines(path);
          // One header line plus one line per reading; the fields are separated by a space, a
          // comma and a space.
          Assert.Equal(151, lines.Length);
          Assert.Equal("Day of the week, Year, Month, Day, Hour, Minute, Second, Activity value", lines[0]);
          Assert.Equal("Wednesday , 2008 , 9 , 17 , 23 , 50 , 0 , 7", lines[1]);
          Assert.Equal("Thursday , 2008 , 9 , 18 , 2 , 19 , 0 , 7", lines[150]);
          // With 150 readings, the worker is expected to report every percentage from 1 to 100
          // once, in order.
          Assert.Equal(Enumerable.Range(1, 100), progress);
          // The Window timer closes both boxes, so the test sees only their text.
          Assert.Equal(new[] { "File load completed. \n150 datapoints loaded", "File save completed. \n Would you like to open that file now?" }, window.messages);
        }
    }

    /// <summary>
    /// Runs under the invariant culture and under en-GB; the sheet names and cell text are expected
    /// to be the same under both.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("en-GB")]
    public void outputInExcelWritesAllDataADaySheetEachAndTheSummary(string culture)
    {
      using (Window window = new Window(culture))
        {
          window.drop(Window.writeDat(start, 60, values));
          Dictionary<string, List<string[]>> workbook = window.outputInExcel();

          Assert.Single(window.messages);
          // Sheet order: all readings, then one sheet per day named with its year-month-day, then
          // the summary.
          Assert.Equal(new[] { "All Data", "Wednesday 2008-09-17 DATA", "Thursday 2008-09-18 DATA", "Data Analysis" }, workbook.Keys);
          // A header row plus the 20 readings.
          Assert.Equal(21, workbook["All Data"].Count);
          // Columns run day name, day, month, year, hour, minute, second, value.
          Assert.Equal("Wednesday 17 9 2008 23 50 0 60", string.Join(" ", workbook["All Data"][1]));
          Assert.Equal(new[] { "Time Value", "00:00:00 20" }, workbook["Thursday 2008-09-18 DATA"].Take(2).Select(row => string.Join(" ", row)));
          // Thursday's ten readings under one header row.
          Assert.Equal(11, workbook["Thursday 2008-09-18 DATA"].Count);
          List<string[]> summary = workbook["Data Analysis"];
          Assert.Equal("TEST0001", summary[1][0]);
          Assert.Equal("Wednesday", summary[3][0]);
          // Wednesday's row: ten readings from 23:50 to 23:59, a sum of 348, ten minutes of data
          // and a mean of 34 (348 / 10 = 34.8 shows as 34), then the five activity-level counts.
          Assert.Equal(new[] { "YES", "23:50:00", "23:59:00", "10", "348", "00:10:00", "34", "3", "2", "2", "3", "5" }, summary[5]);
          // Thursday's ten readings of 20 sum to 200 with a mean of 20, and all ten fall in the
          // second count column.
          Assert.Equal(new[] { "YES", "00:00:00", "00:09:00", "10", "200", "00:10:00", "20", "0", "10", "0", "0", "0" }, summary[9]);
        }
    }

    [Fact]
    public void outputInExcelKeepsEveryRowOfALargeFile()
    {
      using (Window window = new Window(""))
        {
          window.drop(Window.writeDat(start, 60, Window.repeat(1, 70000)));
          // One header row plus a row per reading: 70000 + 1.
          Assert.Equal(70001, window.outputInExcel()["All Data"].Count);
        }
    }

    [Fact]
    public void activityLevelsRelabelBoundEachOtherAndCountTheSummary()
    {
      using (Window window = new Window(""))
        {
          window.drop(Window.writeDat(start, 60, values));
          // Raising the light bound to 30 is expected to push the moderate control's minimum and
          // value up to 31 and the vigorous minimum up to 32; vigorous is then set to 99.
          window.get<NumericUpDown>("numericUpDown4").Value = 30;
          window.get<NumericUpDown>("numericUpDown6").Value = 99;

          NumericUpDown moderate = window.get<NumericUpDown>("numericUpDown5");
          Assert.Equal(new decimal[] { 31, 31 }, new[] { moderate.Minimum, moderate.Value });
          Assert.Equal(32, window.get<NumericUpDown>("numericUpDown6").Minimum);
          Assert.Equal(new[] { "Light Range > 30 <=", "Moderate Range > 31 <=", "Vigorous Range > 99" },
                       new[] { "label7", "label8", "label9" }.Select(label => window.get<Label>(label).Text));
          // With bounds of 30, 31 and 99, Wednesday's readings split into six at or below 30 (5,
          // 16, 26, 15, 25, 0), none at 31, three from 32 to 99 (60, 51, 50) and one above 99
          // (100), then four for moderate and vigorous together.
          Assert.Equal(new[] { "6", "0", "3", "1", "4" }, window.outputInExcel()["Data Analysis"][5].Skip(7));
        }
    }
  }
}
