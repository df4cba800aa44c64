/*
 * Tests the Process button. Each test loads a .dat file, sets the filter controls through their
 * private fields, then reads the number of removed readings from the last message box and checks
 * the rebuilt day list. The expected counts trace each filter in turn: the maximum value, an
 * excluded time window, unchecked weekdays, an inactivity limit in minutes and the hours a day
 * needs to stay ticked. The day-list dates take the invariant MM/dd/yyyy form, because Window gets
 * the empty culture name.
 */
namespace GalraTor.Tests
{
  using System;
  using System.Linq;
  using System.Windows.Forms;
  using Xunit;

  public class ProcessTests
  {
    [Fact]
    public void processDataRunsEachFilterAndRebuildsTheDayList()
    {
      // Thursday 20:00 to Saturday 09:59, one reading a minute. 21:00-21:44 on Thursday is over
      // the maximum, so it becomes a run of 45 zeros, and 20:30-20:39 a run of 10.
      DateTime start = new DateTime(2008, 4, 17, 20, 0, 0);
      // 38 hours of one-minute readings, 2280 values, running from Thursday 20:00 to Saturday
      // 09:59.
      int[] values = Window.repeat(10, 38 * 60);
      for (int i = 30; i < 40; i++)
        {
          values[i] = 500;
        }
      for (int i = 60; i < 105; i++)
        {
          values[i] = 500;
        }
      using (Window window = new Window(""))
        {
          window.drop(Window.writeDat(start, 60, values));
          // With 100 as the maximum, each 500 is expected to become 0, which leaves runs of 10 and
          // 45 zeros.
          window.get<NumericUpDown>("numericUpDown3").Value = 100;
          // Only the time of day counts: a window from 22:00 to 07:00 crosses midnight and removes
          // 540 readings each night, Thursday into Friday and Friday into Saturday.
          window.get<DateTimePicker>("startTimePicker").Value = DateTime.Today.AddHours(22);
          window.get<DateTimePicker>("endTimePicker").Value = DateTime.Today.AddHours(7);
          // A 30-minute inactivity limit removes the 45-zero run and keeps the 10-zero run.
          window.get<NumericUpDown>("numericUpDown1").Value = 30;
          // Unchecking Saturday removes what the night window leaves of it, 07:00 to 09:59, which
          // is 180 readings.
          window.get<CheckBox>("daySat").Checked = false;
          window.process();

          // The first reading, the 45 zeros, both nights from 22:00 to 07:00 and Saturday morning.
          Assert.Equal("Processing complete. \n" + (1 + 45 + 540 + 540 + 180) + " data points have been removed", window.messages.Last());
          // Saturday drops out of the list, Thursday starts a minute later, and both days end at
          // 21:59, just before the window.
          Assert.Equal(new[]
            {
              "[x] Thursday 04/17/2008 Starts - 20:01:00 Ends - 21:59:00",
              "[x] Friday 04/18/2008 Starts - 07:00:00 Ends - 21:59:00"
            }, window.dayList());
        }
    }

    [Fact]
    public void processDataThatRemovesEveryPointEmptiesTheDayList()
    {
      using (Window window = new Window(""))
        {
          window.drop(Window.writeDat(new DateTime(2008, 4, 17, 22, 0, 0), 60, Window.repeat(7, 180)));
          // With every weekday unchecked, the first run removes all 180 readings and the second
          // finds none left.
          foreach (string day in new[] { "daySun", "dayMon", "dayTues", "dayWed", "dayThur", "dayFri", "daySat" })
            {
              window.get<CheckBox>(day).Checked = false;
            }
          window.process();
          window.process();

          // Skip(1) passes over the load message.
          Assert.Equal(new[] { "Processing complete. \n180 data points have been removed", "Processing complete. \n0 data points have been removed" }, window.messages.Skip(1));
          Assert.Empty(window.dayList());
        }
    }

    [Theory]
    [InlineData(15, 40)]
    [InlineData(120, 5)]
    public void theInactivityLimitIsTheMinutesInEpochs(int epochSeconds, int limit)
    {
      // Two readings, a run of zeros at the limit, a reading, a run one over it, a reading.
      int[] values = new[] { 5, 5 }.Concat(Window.repeat(0, limit)).Concat(new[] { 5 })
        .Concat(Window.repeat(0, limit + 1)).Concat(new[] { 5 }).ToArray();
      using (Window window = new Window(""))
        {
          window.drop(Window.writeDat(new DateTime(2008, 4, 17, 10, 0, 0), epochSeconds, values));
          // Ten minutes come to 600 / 15 = 40 epochs of 15 seconds or 600 / 120 = 5 epochs of 120
          // seconds, the run lengths built above.
          window.get<NumericUpDown>("numericUpDown1").Value = 10;
          // The run exactly at the limit stays and the run one over it goes: 1 + 41 = 42 removed
          // for 15-second epochs, and 1 + 6 = 7 for 120-second ones.
          window.process();

          // Process strips the first reading, which as a leading zero goes too.
          Assert.Equal("Processing complete. \n" + (1 + limit + 1) + " data points have been removed", window.messages.Last());
        }
    }

    [Fact]
    public void theValidDayListTicksByHoursOfData()
    {
      // All of Thursday and Friday 00:00-05:59, one reading a minute.
      using (Window window = new Window(""))
        {
          // 1440 readings for Thursday and 360 for Friday, exactly six hours.
          window.drop(Window.writeDat(new DateTime(2008, 4, 17, 0, 0, 0), 60, Window.repeat(10, 1440 + 360)));
          // At 6 hours, Friday's 360 minutes are enough for it to stay ticked.
          window.get<NumericUpDown>("numericUpDown2").Value = 6;
          Assert.Equal(new[]
            {
              "[x] Thursday 04/17/2008 Starts - 00:00:00 Ends - 23:59:00",
              "[x] Friday 04/18/2008 Starts - 00:00:00 Ends - 05:59:00"
            }, window.dayList());

          // Excluding 06:00-23:00 leaves Thursday 419 minutes from 00:01 to 23:59.
          window.get<DateTimePicker>("startTimePicker").Value = DateTime.Today.AddHours(6);
          window.get<DateTimePicker>("endTimePicker").Value = DateTime.Today.AddHours(23);
          window.get<NumericUpDown>("numericUpDown1").Value = 60;
          window.process();
          Assert.Equal(new[]
            {
              "[x] Thursday 04/17/2008 Starts - 00:01:00 Ends - 23:59:00",
              "[x] Friday 04/18/2008 Starts - 00:00:00 Ends - 05:59:00"
            }, window.dayList());

          // Seven hours are 420 minutes: Thursday's 419 and Friday's 360 both fall short, so both
          // days are unticked.
          window.get<NumericUpDown>("numericUpDown2").Value = 7;
          // Cuts each entry after the day name; the search starts at index 4 to skip the space in
          // the "[ ] " prefix.
          Assert.Equal(new[] { "[ ] Thursday", "[ ] Friday" }, window.dayList().Select(day => day.Substring(0, day.IndexOf(' ', 4))));
        }
    }
  }
}
