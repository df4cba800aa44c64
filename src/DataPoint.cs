namespace GalraTor
{
  using System;

  public class DataPoint
  {
    private DateTime date;
    private int value;

    public DataPoint(DateTime date, int value)
    {
      this.date = date;
      this.value = value;
    }

    public DateTime getDate()
    {
      return date;
    }

    public int getValue()
    {
      return value;
    }

    // A value above the maximum becomes 0
    public void cleanGreaterThan(Int16 maxValue)
    {
      if (value > maxValue)
        {
          value = 0;
        }
    }

    // A value whose time of day lies from startTime (inclusive) to endTime (exclusive) becomes 0.
    // The window runs over midnight when startTime is later than endTime.
    public void cleanBetweenTimes(DateTime startTime, DateTime endTime)
    {
      TimeSpan time = date.TimeOfDay;
      TimeSpan start = startTime.TimeOfDay;
      TimeSpan end = endTime.TimeOfDay;
      bool inWindow;
      if (start <= end)
        {
          inWindow = time >= start && time < end;
        }
      else
        {
          inWindow = time >= start || time < end;
        }
      if (inWindow)
        {
          value = 0;
        }
    }
  }
}
