/*
 * Exercises DasExcelEditor and DasExcelOleDb on workbooks kept in a temporary folder that each
 * test instance creates and removes. An editor is built on a path, or with no path for a new
 * workbook, and a sheet is picked by 1-based index or by name. Cells are written and read by A1
 * address or by 1-based row and column, and tables by 0-based start cells. A workbook reaches disk
 * through SaveAs, after which a new editor reopens it to check what was kept. An unwritten cell
 * reads as null on its own but as "-----" inside a range.
 */
using System;
using System.Data;
using System.IO;
using WinDasControl.Data;
using Xunit;

// DasExcelEditor runs on the Excel stand-in; Dispose and Save() of a new workbook are left out (Mono has no COM; Save() opens a dialog).
public class ExcelTests : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits without dashes, so separate test instances get separate
    /// folders.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "excel-" + Guid.NewGuid().ToString("N"));

    public ExcelTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        // The delete is recursive because the folder still holds the saved workbooks; a
        // non-recursive delete would throw on a non-empty folder.
        Directory.Delete(folder, true);
    }

    static DataTable Table()
    {
        DataTable table = new DataTable();
        table.Columns.Add("Name");
        table.Columns.Add("Value");
        table.Rows.Add("a", "1");
        table.Rows.Add("b", "2");
        return table;
    }

    [Fact]
    public void WorkbookIsCreatedOpenedAndItsSheetsListedAndDeleted()
    {
        string path = Path.Combine(folder, "book.xls");
        DasExcelEditor byIndex = new DasExcelEditor(path, 1);
        Assert.True(File.Exists(path));
        Assert.Equal(new[] { "Sheet1", "Sheet2", "Sheet3" }, byIndex.GetSheets());
        // Index 4 is past the three sheets, and the count check after it shows that such a call
        // leaves the workbook unchanged.
        byIndex.DeleteSheet(4);
        Assert.Equal(3, byIndex.GetSheetsCount());
        byIndex.DeleteSheet(2);
        byIndex.DeleteSheet("Sheet3");
        Assert.Equal(new[] { "Sheet1" }, byIndex.GetSheets());

        DasExcelEditor byName = new DasExcelEditor(path, "Sheet2");
        byName.SetValue("B2", "on sheet 2");
        Assert.True(byName.SaveAs(path));
        // GetValue(2, 2) is row 2, column 2, i.e. B2, so the second sheet holds the text and the
        // first sheet reads null there.
        Assert.Equal("on sheet 2", new DasExcelEditor(path, 2).GetValue(2, 2));
        Assert.Null(new DasExcelEditor(path, 1).GetValue(2, 2));
    }

    [Fact]
    public void CellsArraysAndTablesAreSetReadSavedAndCleared()
    {
        DasExcelEditor editor = new DasExcelEditor();
        editor.SetValue(1, 1, "cell");
        editor.SetValue("B1", new[] { "x", "y" });
        editor.SetValue("C5", new[] { new[] { "1", "2" }, new[] { "3", "4" } });
        Assert.Equal("cell", editor.GetValue("A1"));
        Assert.Equal(new[] { "x", "y" }, new[] { editor.GetValue(1, 2), editor.GetValue(2, 2) });
        Assert.Equal(new[] { new[] { "1", "2" }, new[] { "3", "4" } }, editor.GetValue("C5", "D6"));
        // A1, B1 and B2 hold data but A2 was never written, so inside a range the empty cell reads
        // as "-----" rather than null.
        Assert.Equal(new[] { new[] { "cell", "x" }, new[] { "-----", "y" } }, editor.GetValue("A1", "B2"));
        // a range smaller than the data takes only what fits: H1 alone, and K1 alone of a table
        editor.SetValue(1, 8, 1, 8, new[] { new[] { "p", "q" }, new[] { "r", "s" } });
        editor.SetValue("K1", "K1", Table(), false);
        Assert.Equal(new[] { new[] { "p", "-----", "-----", "a", "-----" }, new[] { "-----", "-----", "-----", "-----", "-----" } }, editor.GetValue("H1", "L2"));

        // tables: 0-based start cells; with its header row, and without it from row 11
        editor.SetValue(6, 0, Table(), true);
        editor.SetValue("A11", "B12", Table(), false);
        DataTable withHeader = new DataTable();
        editor.GetValue(6, 0, 8, 1, ref withHeader, true);
        Assert.Equal("Value", withHeader.Columns[1].ColumnName);
        // The table read back takes the name of the sheet it came from.
        Assert.Equal("Sheet1", withHeader.TableName);
        Assert.Equal(new object[] { "b", "2" }, withHeader.Rows[1].ItemArray);
        DataTable withoutHeader = new DataTable();
        editor.GetValue("A11", "B12", ref withoutHeader, false);
        Assert.Equal(2, withoutHeader.Rows.Count);
        Assert.Equal(new object[] { "a", "1" }, withoutHeader.Rows[0].ItemArray);

        string path = Path.Combine(folder, "saved.xls");
        // The second argument names the saved sheet, which is why the reopen below picks it by
        // "Data".
        Assert.True(editor.SaveAs(path, "Data"));
        DasExcelEditor reopened = new DasExcelEditor(path, "Data");
        Assert.Equal(new[] { new[] { "1", "2" }, new[] { "3", "4" } }, reopened.GetValue("C5", "D6"));
        Assert.Equal("b", reopened.GetValue(9, 1));

        reopened.SheetClear();
        // After SheetClear, both a block written as an array and a single cell read null.
        Assert.Null(reopened.GetValue("C5"));
        Assert.Null(reopened.GetValue("A1"));
    }

    [Fact]
    public void OleDbChecksTheFileBeforeAnyProvider()
    {
        string text = Path.Combine(folder, "notes.xls");
        File.WriteAllText(text, "not a workbook");
        // A plain text file with an .xls name is refused with the message below instead of being
        // imported.
        Exception error = Assert.Throws<Exception>(() => DasExcelOleDb.Import(text, true));
        Assert.Contains("엑셀 파일형식이 아닙니다", error.Message);
        // Another reader holding the file open with FileShare.Read does not change the outcome:
        // the same message is thrown.
        using (new FileStream(text, FileMode.Open, FileAccess.Read, FileShare.Read))
            Assert.Contains("엑셀 파일형식이 아닙니다", Assert.Throws<Exception>(() => DasExcelOleDb.Import(text, true)).Message);
        // A missing file gives null rather than an exception, and exporting a null table returns
        // false.
        Assert.Null(DasExcelOleDb.Import(Path.Combine(folder, "missing.xls"), "Sheet1"));
        Assert.False(DasExcelOleDb.Export((DataTable)null, text, "Sheet1"));
    }
}
