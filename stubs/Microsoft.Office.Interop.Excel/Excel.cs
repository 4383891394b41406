// Stand-in for Microsoft.Office.Interop.Excel (Microsoft Excel driven by COM automation).
// Excel, a host program, does not run here and no package serves its interop assembly.
// This holds only what WinDasControl's DasExcelEditor calls: workbooks kept in memory,
// a new workbook with Sheet1..Sheet3, cells addressed like "B3", and SaveAs/Save writing
// the workbook in this stand-in's own plain text form (not an Excel file), read back by Open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlWorkbookNormal = -4143, xlOpenXMLWorkbook = 51 }

    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public enum XlPlatform { xlWindows = 2 }

    public class Application
    {
        public Application() { Workbooks = new Workbooks(); }

        public Workbooks Workbooks { get; private set; }
        public bool DisplayAlerts { get; set; }
        public bool Visible { get; set; }
        public bool UserControl { get; set; }

        public void Quit() { Workbooks.Close(); }
    }

    public class Workbooks
    {
        private readonly List<_Workbook> books = new List<_Workbook>();

        public _Workbook Add(object Template)
        {
            // Template is ignored and every workbook gets just Sheet1 to Sheet3, while Excel
            // builds one from a template path when given.
            _Workbook book = new _Workbook(null);
            for (int i = 1; i <= 3; i++)
                book.Worksheets.Append("Sheet" + i);
            books.Add(book);
            return book;
        }

        // Reads the text form that _Workbook.SaveAs writes: "[sheet name]" lines, then "row<TAB>column<TAB>value" lines.
        public _Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            // Only Filename is used, and the file must be this stub's text form, while Excel opens
            // real workbook files and honours the other arguments.
            _Workbook book = new _Workbook(Filename);
            _Worksheet sheet = null;
            foreach (string line in File.ReadAllLines(Filename))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    sheet = book.Worksheets.Append(line.Substring(1, line.Length - 2));
                    continue;
                }
                string[] parts = line.Split(new[] { '\t' }, 3);
                if (sheet != null && parts.Length == 3)
                    sheet.Cells[Tuple.Create(int.Parse(parts[0]), int.Parse(parts[1]))] = parts[2];
            }
            books.Add(book);
            return book;
        }

        public void Close() { books.Clear(); }
    }

    public class _Workbook
    {
        private string path;

        internal _Workbook(string Path)
        {
            path = Path;
            Worksheets = new Sheets();
        }

        public Sheets Worksheets { get; private set; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            // FileFormat is ignored, so the file is always this text form, while Excel writes the
            // format asked for.
            path = (string)Filename;
            Save();
        }

        public void Save()
        {
            List<string> lines = new List<string>();
            foreach (_Worksheet sheet in Worksheets.List)
            {
                lines.Add("[" + sheet.Name + "]");
                foreach (KeyValuePair<Tuple<int, int>, object> cell in sheet.Cells)
                    lines.Add(cell.Key.Item1 + "\t" + cell.Key.Item2 + "\t" + cell.Value);
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// The body is empty, so the workbook stays in Workbooks, unsaved, while Excel closes it
        /// and saves it when SaveChanges is true.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }

    public class Sheets
    {
        internal readonly List<_Worksheet> List = new List<_Worksheet>();

        internal _Worksheet Append(string name)
        {
            _Worksheet sheet = new _Worksheet(this, name);
            List.Add(sheet);
            return sheet;
        }

        public int Count { get { return List.Count; } }

        /// <summary>1-based index, or the sheet's name.</summary>
        public object get_Item(object Index)
        {
            string name = Index as string;
            if (name != null)
                return List.First(s => s.Name == name);
            return List[Convert.ToInt32(Index) - 1];
        }

        [System.Runtime.CompilerServices.IndexerName("Element")]
        public object this[object Index] { get { return get_Item(Index); } }
    }

    public class _Worksheet
    {
        private readonly Sheets owner;
        internal readonly Dictionary<Tuple<int, int>, object> Cells = new Dictionary<Tuple<int, int>, object>();

        internal _Worksheet(Sheets Owner, string SheetName)
        {
            owner = Owner;
            Name = SheetName;
        }

        public string Name { get; set; }

        public void Delete() { owner.List.Remove(this); }

        /// <summary>The rectangle from A1 to the last row and column that hold a value.</summary>
        public Range UsedRange
        {
            get
            {
                // The range always starts at A1, while Excel's UsedRange starts at the first used
                // cell.
                int rows = Cells.Keys.Select(k => k.Item1).DefaultIfEmpty(1).Max();
                int columns = Cells.Keys.Select(k => k.Item2).DefaultIfEmpty(1).Max();
                return new Range(this, 1, 1, rows, columns);
            }
        }

        /// <summary>A cell such as "B3", or the rectangle between two cells.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            int[] from = Address((string)Cell1);
            // A Range passed as Cell2 is ignored here, while Excel accepts one.
            int[] to = Cell2 is string ? Address((string)Cell2) : from;
            return new Range(this, Math.Min(from[0], to[0]), Math.Min(from[1], to[1]), Math.Max(from[0], to[0]), Math.Max(from[1], to[1]));
        }

        private static int[] Address(string cell)
        {
            Match match = Regex.Match(cell.ToUpperInvariant(), @"^\$?([A-Z]+)\$?(\d+)$");
            if (!match.Success)
                throw new ArgumentException("Not a cell address: " + cell);
            int column = 0;
            foreach (char letter in match.Groups[1].Value)
                column = column * 26 + (letter - 'A' + 1);
            return new[] { int.Parse(match.Groups[2].Value), column };
        }
    }

    public class Range
    {
        private readonly _Worksheet sheet;
        private readonly int top, left, bottom, right;

        internal Range(_Worksheet Sheet, int Top, int Left, int Bottom, int Right)
        {
            sheet = Sheet;
            top = Top;
            left = Left;
            bottom = Bottom;
            right = Right;
        }

        public object NumberFormat { get; set; }

        public Range Cells { get { return this; } }

        /// <summary>One cell gives its value; several give an object[,] whose bounds start at 1, as Excel gives.</summary>
        public object Value2
        {
            get
            {
                if (top == bottom && left == right)
                    return Get(top, left);
                Array values = Array.CreateInstance(typeof(object), new[] { bottom - top + 1, right - left + 1 }, new[] { 1, 1 });
                for (int r = top; r <= bottom; r++)
                    for (int c = left; c <= right; c++)
                        values.SetValue(Get(r, c), r - top + 1, c - left + 1);
                return values;
            }
        }

        /// <summary>
        /// The same value object goes into every cell, while Excel spreads an array over the cells
        /// instead.
        /// </summary>
        public void set_Value(object RangeValueDataType, object value)
        {
            for (int r = top; r <= bottom; r++)
                for (int c = left; c <= right; c++)
                    sheet.Cells[Tuple.Create(r, c)] = value;
        }

        public void Clear()
        {
            for (int r = top; r <= bottom; r++)
                for (int c = left; c <= right; c++)
                    sheet.Cells.Remove(Tuple.Create(r, c));
        }

        private object Get(int row, int column)
        {
            object value;
            sheet.Cells.TryGetValue(Tuple.Create(row, column), out value);
            return value;
        }
    }
}
