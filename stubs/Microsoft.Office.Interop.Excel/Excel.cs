// Stand-in for the Excel interop assembly, which is not served here and whose host program,
// Excel, does not run here. It holds only the members that DataAnalysis.exportExcel calls,
// keeps the cell values, and prints the workbook to standard output when made visible.
namespace Microsoft.Office.Interop.Excel
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;

  public enum XlVAlign
  {
    xlVAlignCenter = -4108
  }

  public class Application
  {
    private Workbooks workbooks = new Workbooks();

    public Workbooks Workbooks
    {
      get { return workbooks; }
    }

    public string Version
    {
      // Fixed here; Excel reports its installed version.
      get { return "16.0"; }
    }

    public bool UserControl { get; set; }

    public bool Visible
    {
      set
      {
        if (value)
          {
            workbooks.print();
          }
      }
    }
  }

  public class Workbooks
  {
    private List<_Workbook> books = new List<_Workbook>();

    /// <summary>
    /// The template is ignored here; Excel builds the new workbook from it.
    /// </summary>
    public _Workbook Add(object template)
    {
      _Workbook book = new _Workbook();
      books.Add(book);
      return book;
    }

    internal void print()
    {
      foreach (_Workbook book in books)
        {
          foreach (_Worksheet sheet in book.Worksheets.sheets)
            {
              sheet.print();
            }
        }
    }
  }

  public class _Workbook
  {
    private Sheets worksheets = new Sheets();

    public _Workbook()
    {
      worksheets.sheets.Add(new _Worksheet("Sheet1"));
    }

    public object ActiveSheet
    {
      get { return worksheets.sheets[0]; }
    }

    public Sheets Worksheets
    {
      get { return worksheets; }
    }
  }

  public class Sheets
  {
    internal List<_Worksheet> sheets = new List<_Worksheet>();

    /// <summary>
    /// Before, count and type are ignored here; Excel honours them.
    /// </summary>
    public object Add(object before, object after, object count, object type)
    {
      _Worksheet sheet = new _Worksheet("Sheet" + (sheets.Count + 1));
      sheets.Insert(sheets.IndexOf((_Worksheet)after) + 1, sheet);
      return sheet;
    }
  }

  public class _Worksheet
  {
    private string name;
    internal SortedDictionary<int, SortedDictionary<int, object>> rows = new SortedDictionary<int, SortedDictionary<int, object>>();

    internal _Worksheet(string name)
    {
      this.name = name;
    }

    public string Name
    {
      get { return name; }
      set
      {
        // Duplicate names pass here; Excel refuses a name that another sheet already has.
        if (value.Length > 31 || value.IndexOfAny(new char[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0)
          {
            throw new COMException("The sheet name '" + value + "' is not allowed");
          }
        name = value;
      }
    }

    public Range Cells
    {
      get { return new Range(this, 1, 1, 1, 1); }
    }

    public Range get_Range(object cell1, object cell2)
    {
      int row1, column1, row2, column2;
      // Only A1-style strings work here; Excel also takes Range objects and names.
      parseCell((string)cell1, out row1, out column1);
      parseCell((string)cell2, out row2, out column2);
      return new Range(this, Math.Min(row1, row2), Math.Min(column1, column2), Math.Max(row1, row2), Math.Max(column1, column2));
    }

    internal void setCell(int row, int column, object value)
    {
      if (!rows.ContainsKey(row))
        {
          rows[row] = new SortedDictionary<int, object>();
        }
      rows[row][column] = value;
    }

    internal void print()
    {
      Console.WriteLine("== " + name);
      int lastRow = 0;
      foreach (int row in rows.Keys)
        {
          lastRow = row;
        }
      for (int row = 1; row <= lastRow; row++)
        {
          string[] line = new string[0];
          if (rows.ContainsKey(row))
            {
              int lastColumn = 0;
              foreach (int column in rows[row].Keys)
                {
                  lastColumn = column;
                }
              line = new string[lastColumn];
              foreach (KeyValuePair<int, object> cell in rows[row])
                {
                  line[cell.Key - 1] = Convert.ToString(cell.Value);
                }
            }
          Console.WriteLine(string.Join("\t", line));
        }
    }

    private static void parseCell(string cell, out int row, out int column)
    {
      int i = 0;
      column = 0;
      while (char.IsLetter(cell[i]))
        {
          column = column * 26 + (char.ToUpperInvariant(cell[i]) - 'A' + 1);
          i++;
        }
      row = int.Parse(cell.Substring(i));
    }
  }

  public class Font
  {
    public object Bold { get; set; }
  }

  public class Range
  {
    private _Worksheet sheet;
    private int row1, column1, row2, column2;
    private Font font = new Font();

    internal Range(_Worksheet sheet, int row1, int column1, int row2, int column2)
    {
      this.sheet = sheet;
      this.row1 = row1;
      this.column1 = column1;
      this.row2 = row2;
      this.column2 = column2;
    }

    public object this[object row, object column]
    {
      set { sheet.setCell(row1 + (int)row - 1, column1 + (int)column - 1, value); }
    }

    public object Value2
    {
      set
      {
        Array values = (Array)value;
        for (int i = 0; i <= row2 - row1 && i < values.GetLength(0); i++)
          {
            for (int j = 0; j <= column2 - column1 && j < values.GetLength(1); j++)
              {
                sheet.setCell(row1 + i, column1 + j, values.GetValue(i, j));
              }
          }
      }
    }

    /// <summary>
    /// Formats, alignment and bold are only stored here; Excel applies them to the cells.
    /// </summary>
    public object NumberFormat { get; set; }

    public object VerticalAlignment { get; set; }

    public Font Font
    {
      get { return font; }
    }

    public Range EntireColumn
    {
      // Returns this range here; Excel returns the whole columns.
      get { return this; }
    }

    public object AutoFit()
    {
      // Does nothing here; Excel resizes the columns to fit.
      return true;
    }
  }
}
