/*
 * A helper that the test classes wrap in using. It opens the form under a chosen culture, reaches
 * the form's private controls, handlers and BackgroundWorkers by reflection, and puts the culture
 * back on Dispose. A UI-thread timer records and closes message boxes, so loading and processing
 * never stay blocked on one, and waitFor pumps messages so that this timer and the workers'
 * completion can run. It also writes the .dat input files and parses the workbook printed by the
 * Excel stub back into sheets of rows.
 */
namespace GalraTor.Tests
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Globalization;
  using System.IO;
  using System.Reflection;
  using System.Threading;
  using System.Windows.Forms;

  // Drives the real DataAnalysis window as a user would: it drops files on the header box,
  // presses buttons, pumps messages until a worker is done, and closes each message box it
  // shows, keeping its text.
  public class Window : IDisposable
  {
    /// <summary>
    /// Built when the Window is, before the constructor sets the culture; it is shown only after
    /// that.
    /// </summary>
    public DataAnalysis form = new DataAnalysis();
    /// <summary>
    /// The text of each recorded message box, in the order the timer found them.
    /// </summary>
    public List<string> messages = new List<string>();
    /// <summary>
    /// Boxes already recorded: a box whose close is posted but has not yet run may still be open on
    /// the next tick, and this list keeps it from being recorded twice.
    /// </summary>
    private List<Form> closing = new List<Form>();
    /// <summary>
    /// A Forms timer ticks on the UI thread only while messages are pumped, either inside a message
    /// box's own loop or in waitFor.
    /// </summary>
    private System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
    /// <summary>
    /// The culture at creation, restored in Dispose.
    /// </summary>
    private CultureInfo culture = CultureInfo.CurrentCulture;

    public Window(string cultureName = null)
    {
      // null keeps the current culture and "" selects the invariant one; the default also covers
      // threads that set no culture of their own, such as worker threads.
      if (cultureName != null)
        {
          CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(cultureName);
          Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
        }
      form.Show();
      closer.Interval = 20;
      closer.Tick += closeMessageBoxes;
      closer.Start();
    }

    public void Dispose()
    {
      closer.Stop();
      form.Dispose();
      // Clearing the default and restoring this thread's culture leaves the next test at the saved
      // culture.
      CultureInfo.DefaultThreadCurrentCulture = null;
      Thread.CurrentThread.CurrentCulture = culture;
    }

    private void closeMessageBoxes(object sender, EventArgs e)
    {
      // Loops over a copy of the open forms, so Application.OpenForms is not enumerated while it
      // changes.
      foreach (Form open in new List<Form>(openForms()))
        {
          // Boxes are matched by type name and their text read from a private field; a box of any
          // other type is neither recorded nor closed.
          if (open.GetType().Name == "MessageBoxForm" && !closing.Contains(open))
            {
              closing.Add(open);
              messages.Add((string)open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open));
              // A box shown from a worker thread is closed on its own thread.
              open.BeginInvoke(new MethodInvoker(open.Close));
            }
        }
    }

    /// <summary>
    /// Enumerates Application.OpenForms lazily; closeMessageBoxes copies the result into a list
    /// before looping.
    /// </summary>
    public IEnumerable<Form> openForms()
    {
      foreach (Form open in Application.OpenForms)
        {
          yield return open;
        }
    }

    public T get<T>(string field)
    {
      // A field name that does not exist makes GetField return null, so this line throws
      // NullReferenceException; a wrong T throws InvalidCastException.
      return (T)typeof(DataAnalysis).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    public void call(string method, params object[] args)
    {
      // Invokes a private handler directly; an exception the handler throws arrives wrapped in
      // TargetInvocationException, and an unknown name gives a NullReferenceException.
      typeof(DataAnalysis).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
    }

    // Pumps messages until the named BackgroundWorker has finished and its completed handler ran.
    public void waitFor(string worker)
    {
      // Gives up after 60 seconds with a TimeoutException that carries the worker's name.
      DateTime limit = DateTime.Now.AddSeconds(60);
      do
        {
          // The body runs at least once, so even a worker that never started gets one pump before
          // the check; DoEvents lets the closer timer and the worker's completed handler run on
          // this thread.
          Application.DoEvents();
          Thread.Sleep(5);
          if (DateTime.Now > limit)
            {
              throw new TimeoutException(worker);
            }
        }
      while (get<BackgroundWorker>(worker).IsBusy);
    }

    public void drop(string path)
    {
      IDataObject data = new DataObject(DataFormats.FileDrop, new string[] { path });
      // Hands the path to the drop handler as a one-file FileDrop, with the form as sender, then
      // waits for the load worker, so the file has loaded by the time this returns.
      call("headerInfoBox_DragDrop", form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
      waitFor("backgroundWorkerFileLoad");
    }

    public void process()
    {
      // Clicks Process and returns only once its worker has finished.
      get<Button>("processButton").PerformClick();
      waitFor("backgroundWorkerDataProcessor");
    }

    public List<string> dayList()
    {
      List<string> days = new List<string>();
      CheckedListBox list = get<CheckedListBox>("checkedListBox1");
      for (int i = 0; i < list.Items.Count; i++)
        {
          // Each entry is "[x] " or "[ ] " by its check state, followed by the item's text.
          days.Add((list.GetItemChecked(i) ? "[x] " : "[ ] ") + list.Items[i]);
        }
      return days;
    }

    // Presses "Output in Excel" and reads the workbook that the Excel stand-in prints.
    public Dictionary<string, List<string[]>> outputInExcel()
    {
      // Captures what the Excel stub prints when the workbook is made visible; the finally block
      // puts the console back even if the click throws.
      TextWriter console = Console.Out;
      StringWriter printed = new StringWriter();
      Console.SetOut(printed);
      try
        {
          get<Button>("buttonGraph").PerformClick();
        }
      finally
        {
          Console.SetOut(console);
        }
      Dictionary<string, List<string[]>> sheets = new Dictionary<string, List<string[]>>();
      List<string[]> rows = null;
      // Lines before the first "== " heading are dropped, and each later line becomes one row
      // split on tabs. The printed text ends with a newline, so the last sheet also gets a final
      // row that holds one empty string.
      foreach (string line in printed.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
        {
          if (line.StartsWith("== "))
            {
              rows = new List<string[]>();
              sheets.Add(line.Substring(3), rows);
            }
          else if (rows != null)
            {
              rows.Add(line.Split('\t'));
            }
        }
      return sheets;
    }

    // Writes an ActiGraph .dat file: the ten header lines, then the readings ten to a line.
    public static string writeDat(DateTime start, int epochSeconds, int[] values, string firstLine = "ActiGraph test file")
    {
      string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
      using (StreamWriter sw = new StreamWriter(path))
        {
          sw.WriteLine(firstLine);
          sw.WriteLine("Serial Number: TEST0001");
          // The start is written with fixed formats under the invariant culture, so the file text
          // does not change with the test's culture; a 23:50 start gives "23:50:00".
          sw.WriteLine("Start Time " + start.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
          sw.WriteLine("Start Date " + start.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
          // TimeSpan prints hh:mm:ss: 60 seconds give "00:01:00", 15 give "00:00:15" and 120 give
          // "00:02:00".
          sw.WriteLine("Epoch Period (hh:mm:ss) " + TimeSpan.FromSeconds(epochSeconds).ToString());
          sw.WriteLine("Download Time 09:30:00");
          sw.WriteLine("Download Date 05/02/2008");
          sw.WriteLine("Current Memory Address: 0");
          sw.WriteLine("Current Battery Voltage: 4.10");
          sw.WriteLine("--------------------------------------------------");
          for (int i = 0; i < values.Length; i += 10)
            {
              for (int j = i; j < i + 10 && j < values.Length; j++)
                {
                  // Each reading is right-aligned in eight characters; an empty array writes no
                  // reading lines at all.
                  sw.Write(values[j].ToString().PadLeft(8));
                }
              sw.WriteLine();
            }
        }
      return path;
    }

    public static int[] repeat(int value, int count)
    {
      // A count of zero gives an empty array; a negative count throws OverflowException here.
      int[] values = new int[count];
      for (int i = 0; i < count; i++)
        {
          values[i] = value;
        }
      return values;
    }
  }
}
