/*
 * Drives an Excel instance through COM interop so the program can read and write one worksheet of
 * a workbook as text. A constructor opens or creates the workbook and selects a sheet; callers
 * then address cells either as numbers or as A1-style strings, and most overloads convert one form
 * into the other with IntToAlphabet and AlphabetToInt before reaching a single-cell or range
 * worker. Number overloads for single cells and String[][] count from 1, while the DataTable and
 * int range reading overloads count from 0. Every write sets the cell's format to text first. Save
 * or SaveAs must precede Dispose, which closes the workbook, quits Excel and releases the COM
 * objects; most failures are shown in a message box rather than thrown.
 */
using System;

using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Excel;
using System.IO;
using System.Windows.Forms;
using System.Data;


namespace WinDasControl.Data
{
    /// <summary>
    /// Holds one Excel application, its Workbooks collection, one open workbook and the current
    /// worksheet for the object's whole lifetime; methods act on that worksheet, and the range
    /// field is overwritten by each cell access and released in Dispose.
    /// </summary>
    public class DasExcelEditor : IDisposable
    {
        /// <summary>
        /// Filter fragments in SaveFileDialog's "label|pattern" form; SaveAsDialog joins the three
        /// with "|".
        /// </summary>
        public const string excel2007 = "Excel2007 files (*.xls)|*.xls";
        public const string excel2010 = "Excel2010 files (*.xlsx)|*.xlsx";
        public const string allFile = "All Files (*.*)|*.*";

        /// <summary>
        /// Each COM object is kept in a field so Dispose can close and release it explicitly.
        /// </summary>
        Microsoft.Office.Interop.Excel.Application objApp;
        Microsoft.Office.Interop.Excel._Workbook objBook;
        Microsoft.Office.Interop.Excel.Workbooks objBooks;
        Microsoft.Office.Interop.Excel.Sheets objSheets;
        Microsoft.Office.Interop.Excel._Worksheet objSheet;
        Microsoft.Office.Interop.Excel.Range range;

        /// <summary>
        /// True only for a workbook made by the parameterless constructor, which has no file path
        /// yet; Save then routes through the save dialog. Dispose resets it.
        /// </summary>
        Boolean newCreatFlag;

        /// <summary>
        /// Open the Excel file specified, and make it can be written by using the sheet index.
        /// </summary>
        /// <param name="filePath">File Path.</param>
        /// <param name="sheetIndex">Index of sheet (1, 2, 3...)</param>
        public DasExcelEditor(String filePath, int sheetIndex)
        {
            try
            {
                objApp = new Microsoft.Office.Interop.Excel.Application();
                objBooks = objApp.Workbooks;

                // A missing file is created first: a blank workbook is saved at filePath in the
                // format chosen by its extension and then closed, so the Open below always finds a
                // file.
                if (!File.Exists(filePath))
                {
                    objBook = objBooks.Add(Type.Missing);
                    objBook.SaveAs(filePath, FileFormat(filePath),
                       Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    objBook.Close(false, Type.Missing, Type.Missing);
                    objBook = null;
                }
                // Arguments follow Workbooks.Open's positional order; ReadOnly false opens the
                // book for writing and the empty strings supply no passwords.
                objBook = objBooks.Open(filePath, 0, false, 5, "", "", false,
                                XlPlatform.xlWindows, "", true, false, 0, true, false, false);
                
                objSheets = objBook.Worksheets;
                // sheetIndex is 1-based like Excel's collections; an index outside the workbook
                // throws and lands in the catch below.
                objSheet = (Microsoft.Office.Interop.Excel._Worksheet)(objSheets.get_Item(sheetIndex));

                newCreatFlag = false;
            }
            catch (Exception e)
            {
                // Errors are shown rather than rethrown, so the object is still constructed;
                // objSheet may then be null, which SetValue(String, String), GetValue(String) and
                // the int range GetValue check before use.
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
        }
        /// <summary>
        /// Open the Excel file specified, and make it can be written by using the sheet name.
        /// </summary>
        /// <param name="filePath">File Path.</param>
        /// <param name="sheetName">Name of Sheet</param>
        public DasExcelEditor(String filePath, String sheetName)
        {
            try
            {
                // Same sequence as the index constructor; only the sheet lookup below differs.
                objApp = new Microsoft.Office.Interop.Excel.Application();
                objBooks = objApp.Workbooks;

                if (!File.Exists(filePath))
                {
                    objBook = objBooks.Add(Type.Missing);
                    objBook.SaveAs(filePath, FileFormat(filePath),
                       Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    objBook.Close(false, Type.Missing, Type.Missing);
                    objBook = null;
                }
                objBook = objBooks.Open(filePath, 0, false, 5, "", "", false,
                                XlPlatform.xlWindows, "", true, false, 0, true, false, false);
                
                objSheets = objBook.Worksheets;
                // get_Item with a string finds the sheet by its name; an unknown name throws into
                // the catch.
                objSheet = (Microsoft.Office.Interop.Excel._Worksheet)(objSheets.get_Item(sheetName));

                newCreatFlag = false;
            }
            catch (Exception e)
            {
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
        }

        /// <summary>
        /// Create a new Excel file on memory.
        /// </summary>
        public DasExcelEditor()
        {
            // No try here, so a failure to start Excel or add a workbook propagates to the caller.
            objApp = new Microsoft.Office.Interop.Excel.Application();
            objBooks = objApp.Workbooks;

            // Add(Type.Missing) creates a workbook with Excel's default sheets, and the first of
            // them becomes current.
            objBook = objBooks.Add(Type.Missing);
            objSheets = objBook.Worksheets;
            objSheet = (Microsoft.Office.Interop.Excel._Worksheet)(objSheets.get_Item(1));

            newCreatFlag = true;
        }
        /// <summary>
        /// Get the Name of all Sheets as String Array.
        /// </summary>
        /// <returns>Name of all Sheets as String Array.</returns>
        public String[] GetSheets()
        {
            // Sheets is 1-based, so the loop walks from Count down to 1 and stores name i at index
            // i − 1, giving the names in workbook order.
            String[] strSheet = new String[objSheets.Count];

            for (int i = objSheets.Count; i > 0; i--)
                strSheet[i-1] = ((Microsoft.Office.Interop.Excel._Worksheet)(objSheets[i])).Name;

            return strSheet;
        }
        /// <summary>
        /// Get the number of sheets in the edited Excel file
        /// </summary>
        /// <returns>Number of sheets.</returns>
        public Int32 GetSheetsCount()
        {
            return objSheets.Count;
        }
        /// <summary>
        /// Remove the sheet specified.
        /// </summary>
        /// <param name="index">Index of the sheet</param>
        public void DeleteSheet(int index)
        {
            // index is 1-based; any value above Count is ignored and nothing is deleted.
            if (objSheets.Count < index)
                return;

            // DisplayAlerts false suppresses Excel's delete confirmation, and it is switched back
            // on right after.
            objApp.DisplayAlerts = false;

            ((Microsoft.Office.Interop.Excel._Worksheet)(objSheets[index])).Delete();
            
            objApp.DisplayAlerts = true;
        }
        /// <summary>
        /// Remove the sheet as named.
        /// </summary>
        /// <param name="SheetName"></param>
        public void DeleteSheet(String SheetName)
        {
            objApp.DisplayAlerts = false;

            // Searches from the last sheet down and deletes at most one sheet; the name must match
            // exactly, including case, and no match leaves the workbook unchanged.
            for (int i = objSheets.Count; i > 0; i--)
            {
                if (((Microsoft.Office.Interop.Excel._Worksheet)(objSheets[i])).Name == SheetName)
                {
                    ((Microsoft.Office.Interop.Excel._Worksheet)(objSheets[i])).Delete();
                    break;
                }
            }

            objApp.DisplayAlerts = true;
        }
        /// <summary>
        /// Clear the sheet now selected.
        /// </summary>
        public void SheetClear()
        {
            // Clear removes both contents and formatting from the used area of the current sheet.
            objSheet.UsedRange.Clear();
        }

        /// <summary>
        /// Set the string data to the sheet at the (row,column).
        /// </summary>
        /// <param name="row">Row of sheet starting at top.</param>
        /// <param name="column">Column of sheet starting at left.</param>
        /// <param name="strValue">String data to set.</param>
        public void SetValue(int row, int column, String strValue)
        {
            // row and column are 1-based here: (2, 3) becomes "C2".
            String StrColumn = IntToAlphabet(column);
            String strRow = row.ToString();
            SetValue(StrColumn + strRow, strValue);
        }
        /// <summary>
        /// Set the string data to the sheet from the cell (startRow,startColumn) to the raw.
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startColumn"></param>
        /// <param name="strValue"></param>
        public void SetValue(int startRow, int startColumn, String[] strValue)
        {
            // Writes downward in one column: startRow 1, startColumn 2 and {"a", "b"} fill B1 and
            // B2.
            for (int i = startRow; i < strValue.Length + startRow; i++)
            {
                SetValue(i, startColumn, strValue[i - startRow]);
            }
        }
        /// <summary>
        /// Set the string array data to the sheet from the cell (startRow,startColumn)
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startColumn"></param>
        /// <param name="strDataArray"></param>
        public void SetValue(int startRow, int startColumn, String[][] strDataArray)
        {
            // The end cell comes from the array's size, with the width taken from row 0; an empty
            // outer array throws at strDataArray[0].
            SetValue(startRow, startColumn, startRow + strDataArray.Length - 1, startColumn + strDataArray[0].Length - 1, strDataArray);
        }
        /// <summary>
        /// Set the string array from the cell (startRow,startColumn) to the cell(endRow,endColumn)
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startColumn"></param>
        /// <param name="endRow"></param>
        /// <param name="endColumn"></param>
        /// <param name="strDataArray"></param>
        public void SetValue(int startRow, int startColumn, int endRow, int endColumn, String[][] strDataArray)
        {
            Int32 intMaxRow;
            Int32 intMaxColumn;

            // 行の数を調整
            if (endRow - startRow < strDataArray.Length)
            { // 行の数が、指定した範囲と数より大きい場合
                intMaxRow = endRow - startRow + 1;
            }
            else
            {
                intMaxRow = strDataArray.Length;
            }

            // 列の数を調整
            if (endColumn - startColumn < strDataArray[0].Length)
            { // 列の数が、指定した範囲と数より大きい場合
                intMaxColumn = endColumn - startColumn + 1;
            }
            else
            {
                intMaxColumn = strDataArray[0].Length;
            }

            try
            {
                for (int r = 0; r < intMaxRow; r++)
                {
                    // Coordinates here are 1-based: r + startRow and c + startColumn are used
                    // directly as sheet row and column.
                    for (int c = 0; c < intMaxColumn; c++)
                    {
                        String aWord = IntToAlphabet(c + startColumn);
                        String aRawNumber = System.Convert.ToString(r + startRow);

                        // Each cell is addressed singly by its A1 string, so a large block costs
                        // several COM calls per cell.
                        range = objSheet.get_Range(aWord + aRawNumber, Type.Missing);

                        // The text format "@" is set before the value so Excel keeps strings such
                        // as "007" or "1/2" literally instead of turning them into numbers or
                        // dates.
                        range.NumberFormat = "@";
                        range.set_Value(Type.Missing, strDataArray[r][c]);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure part way through leaves the cells already written in place.
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
        }
        /// <summary>
        /// Set the strinf table data from the cell(startRow,startColumn)
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startColumn"></param>
        /// <param name="dataTable"></param>
        /// <param name="columnHeader"></param>
        public void SetValue(int startRow, int startColumn, System.Data.DataTable dataTable, Boolean columnHeader)
        {
            // Unlike the String[][] overloads, the DataTable path is 0-based; the end is the start
            // plus the table's size minus one.
            SetValue(startRow, startColumn, startRow + dataTable.Rows.Count - 1, startColumn + dataTable.Columns.Count - 1, dataTable, columnHeader);
        }
        /// <summary>
        /// Set the string table data from the cell(startRow,startColumn) to the cell(endRow,endColumn)
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startColumn"></param>
        /// <param name="endRow"></param>
        /// <param name="endColumn"></param>
        /// <param name="dataTable"></param>
        /// <param name="columnHeader"></param>
        public void SetValue(int startRow, int startColumn, int endRow, int endColumn, System.Data.DataTable dataTable, Boolean columnHeader)
        {
            // A null table, or one with no rows or no columns, writes nothing.
            if (dataTable == null || dataTable.Rows.Count == 0 || dataTable.Columns.Count == 0) return;
            Int32 iRowCounter;
            Int32 iColmnCounter;
            Int32 iMaxRow;
            Int32 iMaxColumn;

            // 行の数を調整
            iMaxRow = dataTable.Rows.Count;
            iMaxColumn = dataTable.Columns.Count;
            // Row and column counts are clamped to the given range as in the String[][] overload.
            if (endRow - startRow < dataTable.Rows.Count)
            { // 行の数が、指定した範囲と数より大きい場合
                iMaxRow = endRow - startRow + 1;
            }
            // 列の数を調整
            if (endColumn - startColumn < dataTable.Columns.Count)
            { // 列の数が、指定した範囲と数より大きい場合
                iMaxColumn = endColumn - startColumn + 1;
            }
            try
            {
                // 列ヘッダーを追加
                if (columnHeader)
                {
                    // Sheet columns are iColmnCounter + 1 because this overload is 0-based; with
                    // startRow 0 and startColumn 0 the header names go into A1, B1 and onward.
                    for (iColmnCounter = startColumn; iColmnCounter < iMaxColumn + startColumn; iColmnCounter++)
                    {
                        // 書き込み先の位置を指定
                        String aWord = IntToAlphabet(iColmnCounter + 1);
                        String aRawNumber = System.Convert.ToString(startRow + 1);
                        range = objSheet.get_Range(aWord + aRawNumber, Type.Missing);
                        range.NumberFormat = "@";

                        // 書き込む
                        System.Data.DataColumn aColumn = dataTable.Columns[iColmnCounter - startColumn];
                        range.set_Value(Type.Missing, aColumn.ColumnName);
                    }
                    // データを追加している行をインクリメント
                    iRowCounter = startRow + 1;
                }
                else
                {
                    iRowCounter = startRow;
                }
                // count runs over 0-based sheet rows, and count − iRowCounter is the table row;
                // with startRow 0, table row 0 lands in sheet row 2 when a header was written,
                // otherwise in row 1.
                for (Int32 count = iRowCounter; count < iMaxRow + iRowCounter; count++)
                {
                    for (iColmnCounter = startColumn; iColmnCounter < iMaxColumn + startColumn; iColmnCounter++)
                    {
                        // 書き込み先の位置を指定
                        String aWord = IntToAlphabet(iColmnCounter + 1);
                        String aRawNumber = System.Convert.ToString(count + 1);

                        range = objSheet.get_Range(aWord + aRawNumber, Type.Missing);
                        // Each value is written through ToString, so a DBNull field becomes an
                        // empty string.
                        range.NumberFormat = "@";

                        // 書き込む
                        range.set_Value(Type.Missing, dataTable.Rows[count - iRowCounter][iColmnCounter - startColumn].ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // A failure part way through leaves the header and rows already written in place.
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
        }
        /// <summary>
        /// Set the string table data from the cell(startCell) to the cell(endCell)
        /// </summary>
        /// <param name="startCell"></param>
        /// <param name="endCell"></param>
        /// <param name="dataTable"></param>
        /// <param name="columnHeader"></param>
        public void SetValue(String startCell, String endCell, System.Data.DataTable dataTable, Boolean columnHeader)
        {
            // The digits of a cell string give its row and the letters its column, so "B3" becomes
            // row 3, column 2; both are shifted to 0-based for the worker. A string with no digits
            // makes Int32.Parse throw FormatException, which is not caught here.
            Int32 i = Int32.Parse(System.Text.RegularExpressions.Regex.Replace(startCell, @"\D", ""));
            Int32 j = AlphabetToInt(System.Text.RegularExpressions.Regex.Replace(startCell, @"\d", ""));
            Int32 i2 = Int32.Parse(System.Text.RegularExpressions.Regex.Replace(endCell, @"\D", ""));
            Int32 j2 = AlphabetToInt(System.Text.RegularExpressions.Regex.Replace(endCell, @"\d", ""));

            SetValue(i - 1, j - 1, i2 - 1, j2 - 1, dataTable, columnHeader);
        }
        /// <summary>
        /// Set the string data to the cell
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="strValue"></param>
        public void SetValue(String cell, String strValue)
        {
            // Returns without writing when no sheet was selected, such as after a failed
            // constructor.
            if (objSheet == null) return;

            try
            {
                range = objSheet.get_Range(cell, Type.Missing);
                range.NumberFormat = "@";
                range.set_Value(Type.Missing, strValue);
            }
            catch (Exception e)
            {
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;                
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
        }
        /// <summary>
        /// Set the string array from the cell(startCell) into right direction
        /// </summary>
        /// <param name="startCell"></param>
        /// <param name="strValue"></param>
        public void SetValue(String startCell, String[] strValue)
        {
            // startCellの入力文字列を数値と記号で分割
            String strRow = System.Text.RegularExpressions.Regex.Replace(startCell, @"\D", "");
            String strColumn = System.Text.RegularExpressions.Regex.Replace(startCell, @"\d", "");

            //文字列を数値に変換
            Int32 intRow = Int32.Parse(strRow);
            Int32 inColumn = AlphabetToInt(strColumn);

            // Passes the 1-based row and column on, so the array fills downward from startCell.
            SetValue(intRow, inColumn, strValue);
        }
        /// <summary>
        /// Set the string array data
        /// </summary>
        /// <param name="startCell"></param>
        /// <param name="strDataArray"></param>
        public void SetValue(String startCell, String[][] strDataArray)
        {
            // The end cell is the start shifted by the array's size minus one: "B2" with three
            // rows of four values gives row 4, column 5, so endCell "E4".
            Int32 iMaxRow = Int32.Parse(System.Text.RegularExpressions.Regex.Replace(startCell, @"\D", "")) + strDataArray.Length - 1;
            Int32 iMaxColumn = AlphabetToInt(System.Text.RegularExpressions.Regex.Replace(startCell, @"\d", "")) + strDataArray[0].Length - 1;

            String endCell = IntToAlphabet(iMaxColumn) + iMaxRow.ToString();

            SetValue(startCell, endCell, strDataArray);
        }
        /// <summary>
        /// Set the string array data from the cell(startCell) to the cell(endCell)
        /// </summary>
        /// <param name="startCell"></param>
        /// <param name="endCell"></param>
        /// <param name="strDataArray"></param>
        public void SetValue(String startCell, String endCell, String[][] strDataArray)
        {
            // startCellの入力文字列を数値と記号で分割
            String strRow = System.Text.RegularExpressions.Regex.Replace(startCell, @"\D", "");
            String strColumn = System.Text.RegularExpressions.Regex.Replace(startCell, @"\d", "");

            //文字列を数値に変換
            Int32 intStartRow = Int32.Parse(strRow);
            Int32 intStartColumn = AlphabetToInt(strColumn);

            // endCell
            // endCellの入力文字列を数値と記号で分割
            strRow = System.Text.RegularExpressions.Regex.Replace(endCell, @"\D", "");
            strColumn = System.Text.RegularExpressions.Regex.Replace(endCell, @"\d", "");

            //文字列を数値に変換
            Int32 intEndRow = Int32.Parse(strRow);
            Int32 intEndColumn = AlphabetToInt(strColumn);

            // String cell addresses map straight onto the 1-based worker, so no shift is applied.
            SetValue(intStartRow, intStartColumn, intEndRow, intEndColumn, strDataArray);
        }

        /// <summary>
        /// Get the string table data from the cell(startRow,startColumn) to the cell(endRow,endColumn)
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startColumn"></param>
        /// <param name="endRow"></param>
        /// <param name="endColumn"></param>
        /// <param name="getTable"></param>
        /// <param name="columnHeader"></param>
        public void GetValue(int startRow, int startColumn, int endRow, int endColumn, ref System.Data.DataTable getTable, Boolean columnHeader)
        {
            // Inputs are 0-based and gain one here: (0, 0, 9, 2) becomes "A1" to "C10".
            String aWord = IntToAlphabet(startColumn + 1);
            String StartCell = aWord + (startRow + 1).ToString();
            aWord = IntToAlphabet(endColumn + 1);
            String EndCell = aWord + (endRow + 1).ToString();
            GetValue(StartCell, EndCell, ref getTable, columnHeader);
        }
        /// <summary>
        /// Get the string table from the cell(startCell) to the cell(endCell)
        /// </summary>
        /// <param name="startCell"></param>
        /// <param name="endCell"></param>
        /// <param name="getTable"></param>
        /// <param name="columnHeader"></param>
        public void GetValue(String startCell, String endCell, ref System.Data.DataTable getTable, Boolean columnHeader)
        {
            try
            {
                // The table is built locally and copied into getTable only after the whole range
                // is read, so a failure while reading leaves the caller's table unchanged.
                using (System.Data.DataTable aTable = new System.Data.DataTable())
                {
                    range = objSheet.get_Range(startCell, endCell);
                    // For a multi-cell range Value2 is a two-dimensional array with lower bounds
                    // of 1; a single cell returns a plain value, the cast fails, and the catch
                    // reports it.
                    System.Array myvalues = (System.Array)range.Cells.Value2;

                    Int32 intStart = 0;
                    for (Int32 intCount = myvalues.GetLowerBound(1); intCount <= myvalues.GetUpperBound(1); intCount++)
                    {
                        // With columnHeader, the first row of the range supplies the column names
                        // and intStart makes the data loop skip that row; two equal header texts
                        // make Columns.Add throw.
                        if (columnHeader)
                        {
                            if (myvalues.GetValue(myvalues.GetLowerBound(0), intCount) == null)
                            {
                                aTable.Columns.Add("");
                            }
                            else
                            {
                                aTable.Columns.Add(myvalues.GetValue(myvalues.GetLowerBound(0), intCount).ToString());
                            }
                            intStart = 1;
                        }
                        else
                        {
                            aTable.Columns.Add("Column" + (intCount - myvalues.GetUpperBound(1)).ToString());
                        }
                    }

                    for (Int32 i = myvalues.GetLowerBound(0) + intStart; i <= myvalues.GetUpperBound(0); i++)
                    {
                        // The j − 1 indexing relies on Value2's lower bound of 1, so each slot
                        // matches one column.
                        Object[] rowstring = new Object[myvalues.GetUpperBound(1)];
                        for (Int32 j = myvalues.GetLowerBound(1); j <= myvalues.GetUpperBound(1); j++)
                        {
                            // Empty cells are stored as "-".
                            if (myvalues.GetValue(i, j) == null)
                            {
                                rowstring[j - 1] = "-";
                            }
                            else
                            {
                                rowstring[j - 1] = myvalues.GetValue(i, j).ToString();
                            }
                        }
                        aTable.Rows.Add(rowstring);
                    }
                    // Copy gives the caller a table independent of the local one disposed at the
                    // end of the using block, and it is named after the current sheet.
                    getTable = aTable.Copy();

                    getTable.TableName = objSheet.Name;
                }
            }
            catch (Exception e)
            {
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
        }

        /// <summary>
        /// Get Value as a string from the specified cell
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public String GetValue(int row, int column)
        {
            // This overload is 1-based, unlike the int range overloads: (1, 1) reads "A1".
            String aWord = IntToAlphabet(column);
            String aRawNumber = row.ToString();
            return GetValue(aWord + aRawNumber);
        }
        /// <summary>
        /// Get Value from the cell
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public String GetValue(String cell)
        {
            // "" is returned when there is no sheet or on error, but an empty cell yields null
            // through the ?. below.
            if (objSheet == null) return "";

            try
            {
                range = objSheet.get_Range(cell, Type.Missing);
                // Value2 returns the raw value without number formatting, so a date comes back as
                // its serial number and a currency cell as a plain number.
                String strValue = range.Cells.Value2?.ToString();

                return strValue;
            }
            catch (Exception e)
            {
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
            return "";
        }
        /// <summary>
        /// Get the string array from the cell(startRow,startColumn) to the cell(endRow,endColumn)
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startColumn"></param>
        /// <param name="endRow"></param>
        /// <param name="endColumn"></param>
        /// <returns></returns>
        public String[][] GetValue(int startRow, int startColumn, int endRow, int endColumn)
        {
            // With no sheet or on error, the result is a one-element array whose only row is null.
            if (objSheet == null) return new String[1][];

            try
            {
                // Inputs are 0-based and converted to 1-based A1 addresses.
                String aWord = IntToAlphabet(startColumn + 1);
                String StartCell = aWord + (startRow + 1).ToString();
                aWord = IntToAlphabet(endColumn + 1);
                String EndCell = aWord + (endRow + 1).ToString();

                range = objSheet.get_Range(StartCell, EndCell);
                System.Array myvalues = (System.Array)range.Cells.Value2;

                String[][] actual = ToStringArray(myvalues);

                return actual;
            }
            catch (Exception e)
            {
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
            return new String[1][];
        }
        /// <summary>
        /// Get string array from the cell(startCell) to the cell(endCell)
        /// </summary>
        /// <param name="startCell"></param>
        /// <param name="endCell"></param>
        /// <returns></returns>
        public String[][] GetValue(String startCell, String endCell)
        {
            // startCellの入力文字列を数値と記号で分割
            String strRow = System.Text.RegularExpressions.Regex.Replace(startCell, @"\D", "");
            String strColumn = System.Text.RegularExpressions.Regex.Replace(startCell, @"\d", "");

            //文字列を数値に変換
            Int32 intStartRow = Int32.Parse(strRow);
            Int32 intStartColumn = AlphabetToInt(strColumn);

            // endCell
            // endCellの入力文字列を数値と記号で分割
            strRow = System.Text.RegularExpressions.Regex.Replace(endCell, @"\D", "");
            strColumn = System.Text.RegularExpressions.Regex.Replace(endCell, @"\d", "");

            //文字列を数値に変換
            Int32 intEndRow = Int32.Parse(strRow);
            Int32 intEndColumn = AlphabetToInt(strColumn);

            // Cell strings are 1-based, so they are shifted down by one for the 0-based worker,
            // which adds the one back.
            return GetValue(intStartRow - 1, intStartColumn - 1, intEndRow - 1, intEndColumn - 1);
        }

        /// <summary>
        /// Save the sheet data.
        /// </summary>
        /// <returns></returns>
        public Boolean Save()
        {
            try
            {
                // Returns false without a workbook, as after Dispose.
                if (objApp == null || objBook == null) return false;

                // A workbook from the parameterless constructor has no path, so saving goes
                // through the file dialog; otherwise Save writes back to the file that was opened.
                if (newCreatFlag)
                { // 新規作成での切り替え
                    return SaveAsDialog();
                }
                else
                {
                    objBook.Save();
                    return true;
                }
            }
            catch (Exception e)
            {
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
            return false;
        }
        /// <summary>
        /// Save the file with the sheet name specified.
        /// </summary>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public Boolean Save(String sheetName)
        {
            if (objApp == null || objBook == null) return false;

            // Renames the current sheet before saving; this overload has no catch, so a name Excel
            // rejects throws to the caller.
            objSheet.Name = sheetName;
            return this.Save();
        }
        /// <summary>
        /// Save the file with the file name specified.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Boolean SaveAs(String filePath)
        {
            try
            {
                if (objApp == null || objBook == null) return false;

                // Excel is kept hidden and under program control while saving.
                objApp.Visible = false;
                objApp.UserControl = false;

                // FileFormat picks the save format from the path's extension.
                objBook.SaveAs(filePath, FileFormat(filePath),
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                return true;
            }
            catch (Exception e)
            {
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
            return false;
        }
        /// <summary>
        /// Save the file with the file name and the sheet name specified.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public Boolean SaveAs(String filePath, String sheetName)
        {
            try
            {
                if (objApp == null || objBook == null) return false;

                objApp.Visible = false;
                objApp.UserControl = false;
                objSheet.Name = sheetName;

                objBook.SaveAs(filePath, FileFormat(filePath),
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                return true;
            }
            catch (Exception e)
            {
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
            return false;
        }
        /// <summary>
        /// Save the file with the dialog.
        /// </summary>
        public bool SaveAsDialog()
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            // "All Files" comes first, so it is the filter selected when the dialog opens; a
            // chosen name whose extension is not .xlsx is saved as xlWorkbookNormal by FileFormat.
            sfd.Filter = allFile + "|" + excel2010 + "|" + excel2007;
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            DialogResult dr = sfd.ShowDialog();

            // Cancelling returns false and saves nothing.
            if (dr == DialogResult.OK)
            {
                return this.SaveAs(sfd.FileName);
            }

            return false;
        }

        public void Dispose()
        {
            try
            {
                // Children are released before their parents: sheet, Sheets collection and range,
                // then the workbook, the Workbooks collection, and finally the application after
                // Quit.
                if (objSheet != null) Marshal.ReleaseComObject(objSheet);
                if (objSheets != null) Marshal.ReleaseComObject(objSheets);
                if (range != null)
                {
                    range.Clear();
                    Marshal.ReleaseComObject(range);
                }

                if (objBook != null)
                {
                    // Close(false) discards unsaved changes, so Save or SaveAs must be called
                    // before Dispose.
                    objBook.Close(false, Type.Missing, Type.Missing);
                    Marshal.ReleaseComObject(objBook);
                }
                if (objBooks != null)
                {
                    objBooks.Close();
                    Marshal.ReleaseComObject(objBooks);
                }
                if (objApp != null)
                {
                    objApp.Quit();
                    Marshal.ReleaseComObject(objApp);
                }
                // Nulling the fields makes Save return false and the null-checked accessors return
                // early if the object is used after Dispose.
                range = null;
                objSheet = null;
                objSheets = null;
                objBook = null;
                objBooks = null;
                objApp = null;
            }
            catch (Exception e)
            {
                String str = "Error: ";
                str += e.Message;
                str += " Line: ";
                str += e.Source;
                System.Windows.Forms.MessageBox.Show(str, "Error");
            }
            finally
            {
                // Collecting and waiting for finalizers frees COM wrappers never released
                // explicitly, such as those made by the casts in GetSheets and DeleteSheet, so
                // they stop holding the Excel process.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                newCreatFlag = false;
            }
        }

        /// <summary>
        /// 内部変換用関数群
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        String[][] ToStringArray(System.Array data)
        {
            try
            {
                // Sized by the upper bounds and indexed with i − 1 and j − 1, so it expects
                // Value2's 1-based array; empty cells become "-----", unlike the "-" used for
                // tables. Any failure is replaced by a generic exception, which GetValue's catch
                // reports.
                String[][] array = new String[data.GetUpperBound(0)][];
                for (int i = data.GetLowerBound(0); i <= data.GetUpperBound(0); i++)
                {
                    array[i - 1] = new String[data.GetUpperBound(1)];
                    for (int j = data.GetLowerBound(1); j <= data.GetUpperBound(1); j++)
                    {
                        if (data.GetValue(i, j) == null)
                        {
                            array[i - 1][j - 1] = "-----";
                        }
                        else
                        {
                            array[i - 1][j - 1] = data.GetValue(i, j).ToString();
                        }
                    }
                }
                return array;
            }
            catch
            {
                throw new Exception("Exception: Conversion to string array");
            }
        }
        Microsoft.Office.Interop.Excel.XlFileFormat FileFormat(String filePath)
        {
            // Only ".xlsx", in any letter case, maps to the Open XML format; every other
            // extension, including ".xls" or none, gives xlWorkbookNormal.
            if (Path.GetExtension(filePath).ToLower() == ".xlsx")
                return Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook;
            return Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal;
        }
        String IntToAlphabet(int column)
        {
            int iColumn2 = column;
            string sColumn = string.Empty;

            // Bijective base 26 with no zero digit: 28 gives remainder 1, "B", then (28 − 1) / 26
            // = 1 gives "A", so "AB"; 26 gives remainder 25, "Z", then 0 ends the loop. Zero or a
            // negative number returns an empty string.
            while (iColumn2 > 0)
            {
                int iRemainder = (iColumn2 - 1) % 26;
                sColumn = Convert.ToChar(65 + iRemainder).ToString() + sColumn;
                iColumn2 = (iColumn2 - iRemainder) / 26;
            }
            return sColumn;
        }
        Int32 AlphabetToInt(string column)
        {
            int retVal = 0;
            string col = column.ToUpper();
            // Reads from the rightmost letter with weights 1, 26, 676 and so on: "AB" is 2 + 1·26
            // = 28, the inverse of IntToAlphabet. ToUpper lets lowercase letters work, and an
            // empty string gives 0.
            for (int iChar = col.Length - 1; iChar >= 0; iChar--)
            {
                char colPiece = col[iChar];
                int colNum = (int)colPiece - 64;
                retVal = retVal + colNum * (int)Math.Pow(26, col.Length - (iChar + 1));
            }
            return retVal;
        }
    }
}
