/*
 * Reads and writes Excel workbooks through OLE DB, using the Jet 4.0 provider for the older .xls
 * format and ACE 12.0 for .xlsx. For an existing file, the format comes from its first five bytes
 * rather than its extension. Import loads every sheet into a DataSet, or one named sheet into a
 * DataTable. Export creates one sheet per table with CREATE TABLE and then fills it row by row
 * with parameterized INSERTs. Each public method opens and closes its own connection, and the
 * class keeps no state between calls.
 */
namespace WinDasControl.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Linq;
    using System.Text;

    public static class DasExcelOleDb
    {
        #region 상수

        // Excel 97/2003 BIFF
        private const string ConnectStrFrm_Excel97_2003 =
            "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"{0}\";Mode=ReadWrite|Share Deny None;" +
            "Extended Properties='Excel 8.0; HDR={1}; IMEX={2}';" +
            "Persist Security Info=False";

        /// <summary>
        /// Same layout as the Jet format: {0} is the file path, {1} is HDR (YES or NO) and {2} is
        /// IMEX, here with the ACE provider and Excel 12.0.
        /// </summary>
        private const string ConnectStrFrm_Excel =
            "Provider=Microsoft.ACE.OLEDB.12.0;" +
            "Data Source=\"{0}\";Mode=ReadWrite|Share Deny None;" +
            "Extended Properties='Excel 12.0; HDR={1}; IMEX={2}';" +
            "Persist Security Info=False";

        #endregion

        #region 내부함수
        /// <summary>
        /// Returns the row index of the matching signature (0 is labelled .xls and 1 .xlsx), -1
        /// when neither row matches and -2 when reading throws; opening happens before the try, so
        /// a file that cannot be opened throws to the caller instead of yielding -2.
        /// </summary>
        private static int ExcelFileType(string XlsFile)
        {
            byte[,] magicBytes = new byte[,] 
                    {{ 0xD0,0xCF,0x11,0xE0,0xA1 },   // 엑셀 97/2003 확장자 xls
                     { 0x50,0x4B,0x03,0x04,0x14 }};  // 엑셀 2007/2010 확장자 xlsx

            // Stays -1 unless all five bytes of one row match.
            int fileType = -1;

            FileInfo info = new FileInfo(XlsFile);
            FileStream stream = info.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            try
            {
                byte[] checkCode = new byte[5];
                // Bytes that are not read stay zero, and neither row contains a zero byte, so a
                // file shorter than five bytes matches nothing and yields -1.
                stream.Read(checkCode, 0, 5);
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        // The first mismatching byte ends this row, so j only reaches 4 after four
                        // earlier bytes have matched.
                        if (checkCode[j] != magicBytes[i, j])
                            break;

                        if (j == 4)
                            fileType = i;
                    }

                    // Stops at the first matching row, so the second row is only checked when the
                    // first fails.
                    if (fileType >= 0)
                        break;
                }
            }
            catch
            {
                fileType = -2;
            }
            finally
            {
                stream.Close();
            }

            return fileType;
        }
        /// <summary>
        /// DataTable 테이블 생성 쿼리를 생성한다.
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="SheetName"></param>
        /// <returns></returns>
        private static string CreateTableQury(DataTable Table, string SheetName)
        {
            // Every column is declared as text; for columns A and B and sheet S the result is
            // "CREATE TABLE [S] ([A] text, [B] text)", and with zero columns the loop never runs,
            // so no closing parenthesis is appended.
            string Query = "CREATE TABLE [" + SheetName + "] (";

            for (int dtCol = 0; dtCol < Table.Columns.Count; dtCol++)
            {
                Query += "[" + Table.Columns[dtCol].ColumnName + "] text";

                if (dtCol < Table.Columns.Count - 1)
                    Query += ", ";
                else
                    Query += ")";
            }
            return Query;
        }
        /// <summary>
        /// DataTable 테이블 Insert문의 쿼리를 생성한다.
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="Parameters"></param>
        /// <param name="SheetName"></param>
        /// <returns></returns>
        private static string CreateInsertQuery(DataTable Table, OleDbParameterCollection Parameters, string SheetName)
        {
            // For two columns this yields "INSERT INTO [S] VALUES (@Param0, @Param1)" and adds two
            // string parameters to the caller's collection in column order; the caller fills them
            // by index, so that order must match the column order.
            string Query = "INSERT INTO [" + SheetName + "] VALUES (";
            for (int dtCol = 0; dtCol < Table.Columns.Count; dtCol++)
            {
                Query += "@Param" + dtCol.ToString();

                if (dtCol < Table.Columns.Count - 1)
                    Query += ", ";
                else
                    Query += ")";

                OleDbParameter Param = new OleDbParameter("@Param" + dtCol.ToString(),
                    System.Data.DbType.String);
                Parameters.Add(Param);
            }
            return Query;
        }

        private static OleDbConnection CreateConnection(string ExcelPath)
        {
            OleDbConnectionStringBuilder OLEConnStr = new OleDbConnectionStringBuilder();
            // For a file that does not exist yet, the provider is chosen from the extension alone:
            // ".xlsx" in any letter case selects ACE, and anything else selects Jet.
            int pType = Path.GetExtension(ExcelPath).ToLower() == ".xlsx" ? 1 : 0;

            if (File.Exists(ExcelPath))
            {
                // When the file exists, its content overrides the extension guess, so an
                // .xlsx-named file with .xls content still gets Jet.
                pType = ExcelFileType(ExcelPath);
            }

            switch (pType)
            {
                case -2:
                    {
                        // The -2 and -1 results from ExcelFileType become exceptions here; unlike
                        // the constant connection strings, this builder sets no HDR or IMEX, so
                        // the provider defaults apply.
                        throw new Exception(ExcelPath + "의 형식검사중 오류가 발생하였습니다.");
                    }
                case -1:
                    {
                        throw new Exception(ExcelPath + "은 엑셀 파일형식이 아닙니다.");
                    }
                case 0:
                    {
                        OLEConnStr.Provider = "Microsoft.Jet.OLEDB.4.0";
                        OLEConnStr.Add("Extended Properties", "Excel 8.0");
                        break;
                    }
                case 1:
                    {
                        OLEConnStr.Provider = "Microsoft.ACE.OLEDB.12.0";
                        OLEConnStr.Add("Extended Properties", "Excel 12.0");
                        break;
                    }

            }

            OLEConnStr.DataSource = ExcelPath;

            // The connection is returned unopened, and the caller is responsible for opening and
            // disposing it.
            return new OleDbConnection(OLEConnStr.ToString());
        }

        #endregion

        #region Import Function

        /// <summary>
        /// 엑셀 Import 함수. 엑셀파일내의 모든 Sheet를 읽어들인다.
        /// </summary>
        /// <param name="ExcelPath">엑셀경로</param>
        /// <param name="UseHeader">첫줄을 필드로 인식할지 여부</param>
        /// <returns></returns>
        public static DataSet Import(string ExcelPath, bool UseHeader)
        {
            DataSet pResult = null;
            // Index 1 is used when UseHeader is true and index 0 when it is false, and the chosen
            // word goes into the HDR slot of the connection string.
            string[] YesNo = new string[2] { "NO", "YES" };
            string hdr = "";
            string oleDB_conn = "";

            if (UseHeader) hdr = YesNo[1];
            else hdr = YesNo[0];

            // A path that does not exist skips the signature check and falls to case 0, the Jet
            // string, whatever its extension.
            int pType = 0;
            // ----------------------------------------
            // 현재 접속된 연결을 체크하여 
            // -1 f파일인경우 : 형식 체크불가 
            //  0 : 기존 xls 데이터 (BIFF) 
            //  1 : Excel 2007 이상(Open XML)을 이용한 데이터
            if (File.Exists(ExcelPath))
            {
                pType = ExcelFileType(ExcelPath);
            }

            switch (pType)
            {
                case -2:
                    oleDB_conn = ExcelPath + "의 형식검사중 오류가 발생하였습니다.";
                    throw new Exception(oleDB_conn);
                case -1:
                    oleDB_conn = ExcelPath + "은 엑셀 파일형식이 아닙니다.";
                    throw new Exception(oleDB_conn);
                case 0: //  0 : 기존 xls 데이터 (BIFF) 
                    // IMEX is set to 1 for reading, in both this case and the ACE case below.
                    oleDB_conn = string.Format(ConnectStrFrm_Excel97_2003, ExcelPath, hdr, "1");
                    break;
                case 1:  //  1 : Excel 2007 이상(Open XML)을 이용한 데이터
                    oleDB_conn = string.Format(ConnectStrFrm_Excel, ExcelPath, hdr, "1");
                    break;
            }
            // ----------------------------------------

            OleDbConnection pConn = null;
            OleDbDataAdapter pAdapter = null;

            try
            {
                // DB 연결을 위한 초기화
                pConn = new OleDbConnection(oleDB_conn);
                pConn.Open();
                // DB(엑셀)로 부터 Table 정보를 읽어옴
                // Schme Info를 통해 Table을 읽어들일경우는 TableName은
                // SheetName 형태를 가지며 $ 문자열을 포함한다.
                DataTable Table = pConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
                    new object[] { null, null, null, "TABLE" });

                pResult = new DataSet();
                // TABLE정보를 루팅하며 Adapter로 부터 Import시켜준다.
                foreach (DataRow Row in Table.Rows)
                {
                    // The table name from the schema is used directly as the command text, because
                    // the command type is set to TableDirect on the next line.
                    pAdapter = new OleDbDataAdapter(Row["TABLE_NAME"].ToString(), pConn);
                    // 속성인 CommandType을 TableDirect로 설정하여 $가 있는 Sheet만 읽어들인다.
                    pAdapter.SelectCommand.CommandType = CommandType.TableDirect;
                    // With AcceptChangesDuringFill off, the loaded rows keep the Added row state
                    // instead of Unchanged.
                    pAdapter.AcceptChangesDuringFill = false;

                    // Sql문 사용시 Table명을 재구성한다
                    string sheetname = Row["TABLE_NAME"].ToString().Replace("$", string.Empty).Replace("'", string.Empty);
                    // Only schema entries containing "$" are filled, each into a table named with
                    // "$" and quotes removed; for example, "'My Sheet$'" becomes "My Sheet".
                    if (Row["TABLE_NAME"].ToString().Contains("$"))
                        pAdapter.Fill(pResult, sheetname);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The connection is closed whether or not filling succeeded.
                if (pConn != null) pConn.Close();
            }
            return pResult;
        }
        /// <summary>
        /// 엑셀 Import 함수. 엑셀파일내의 지정 Sheet를 읽어들인다.
        /// </summary>
        /// <param name="ExcelPath">엑셀경로</param>
        /// <param name="SheetName">시트명</param>
        /// <returns></returns>
        public static DataTable Import(string ExcelPath, string SheetName)
        {
            // Unlike the DataSet overload, a missing file returns null instead of throwing.
            if (!File.Exists(ExcelPath)) return null;

            DataTable pResult = new DataTable();
            // BIFF와 xlsx 연결을 일반화시킨 함수로 대체
            OleDbConnection oleDB_conn = CreateConnection(ExcelPath);

            try
            {
                oleDB_conn.Open();
                using (OleDbCommand SqlCmd = oleDB_conn.CreateCommand())
                {
                    // "$" is appended here, so callers pass the bare sheet name, such as "Data"
                    // for [Data$].
                    SqlCmd.CommandText = "SELECT * FROM [" + SheetName + "$]";
                    using (OleDbDataReader pDataReader = SqlCmd.ExecuteReader())
                    {
                        pResult.Load(pDataReader);
                        // The table name is set after Load.
                        pResult.TableName = SheetName;
                    }
                }
                oleDB_conn.Close();
            }
            finally
            {
                // Dispose runs even when Open or the query throws, so the connection is always
                // released.
                if (oleDB_conn != null) oleDB_conn.Dispose();
            }
            return pResult;
        }
        #endregion

        #region Export Function
        /// <summary>
        /// 엑셀 Export 함수. DataSet에서 시트명을 Parsing하여 시트명을 생성한다.
        /// ExistDel true로서 파일 경로에 파일이 존재할 경우 기존 파일을 삭제한다.
        /// OldExcel 2007비호환인 .xls의 사용여부를 결정
        ///</summary>
        ///<param name="DS"></param>
        ///<param name="FilePath">The complete file path to save to</param>
        ///<param name="ExistDel"></param>
        ///<param name="OldExcel"></param>
        ///<returns>Success status of the operation</returns>
        public static bool Export(DataSet DS, string FilePath, bool ExistDel, bool OldExcel)
        {
            // When the file exists and ExistDel is false, the method returns true without writing
            // anything.
            bool pResult = true;
            // 해당 파일이 존재하는 경우
            if (File.Exists(FilePath))
            {
                // ExistDel이 True이면 기존 파일을 삭제한다
                if (ExistDel) File.Delete(FilePath);
                else return pResult;
            }
            #region 내부문서 경로에 파일 생성후 최종 파일을 이동감을 시행
            // The workbook is first built in the user's Personal folder under the target file name
            // cut at its first dot; "report.v2.xlsx" gives ...\report, and the extension is added
            // below from OldExcel, not from FilePath.
            string pFolderPath = Environment.GetFolderPath(
                Environment.SpecialFolder.Personal);
            string Term = "\\";
            string onlyFileName = Path.GetFileName(FilePath); //파일명만 얻음
            string temporaryPath = pFolderPath + Term + onlyFileName.Split('.')[0];
            #endregion
            OleDbConnection pConn = null;
            try
            {
                OleDbCommand pCmd = null;
                string ConnStr = "";

                if (OldExcel)
                {
                    temporaryPath += ".xls";
                    // HDR=YES and IMEX=0 here, whereas Import uses IMEX=1.
                    ConnStr = String.Format(ConnectStrFrm_Excel97_2003, temporaryPath, "YES", "0");
                }
                else
                {
                    temporaryPath += ".xlsx";
                    ConnStr = String.Format(ConnectStrFrm_Excel, temporaryPath, "YES", "0");
                }

                using (pConn = new OleDbConnection(ConnStr))
                {
                    pConn.Open();

                    // Each DataTable becomes one sheet named after its TableName.
                    foreach (DataTable DT in DS.Tables)
                    {
                        //Create the Table
                        string TableName = DT.TableName;

                        string columns = "";

                        StringBuilder sbColumns = new StringBuilder();
                        StringBuilder sbColumns_Insert = new StringBuilder();

                        foreach (DataColumn dataColumn in DT.Columns)
                        {
                            //add a comma if not first
                            if (sbColumns.Length > 0)
                            {
                                // A comma is added before every column after the first, so both
                                // lists stay aligned: "[A] CHAR(255),[B] CHAR(255)" and "[A],[B]".
                                sbColumns.Append(",");
                                sbColumns_Insert.Append(",");
                            }

                            //Add the line
                            //Temporarily hard-code the field length as 255
                            sbColumns.Append("[" + dataColumn.ColumnName + "]" +
                                " CHAR(255)");

                            //column list for INSERT statement
                            sbColumns_Insert.Append("[" + dataColumn.ColumnName + "]");
                        }

                        //Create the new table
                        columns = sbColumns.ToString();
                        // The table is created as [TableName], but the inserts below target
                        // [TableName$].
                        pCmd = new OleDbCommand(
                            "CREATE TABLE [" + TableName + "](" +
                            columns + ")", pConn);
                        pCmd.ExecuteNonQuery();

                        //Now write insert statements for each row
                        //Export to Excel, Table per queryset
                        //Can't use prepared statements here because you
                        //can't pass parameters to table names.
                        foreach (DataRow dataRow in DT.Rows)
                        {
                            StringBuilder sbColumnValue = new StringBuilder();
                            List<object> values = new List<object>();
                            // Values are converted to strings in column order; DBNull.ToString
                            // gives an empty string, so null cells are written as empty text.
                            IEnumerable<DataColumn> columnList = from DataColumn c in DT.Columns select c;
                            foreach (DataColumn dataColumn in columnList)
                            {
                                //add a comma if not first
                                if (sbColumnValue.Length > 0)
                                {
                                    sbColumnValue.Append(",");
                                }
                                sbColumnValue.Append("?");
                                values.Add(dataRow[dataColumn.ColumnName].ToString());
                            }

                            // TableName "$"
                            pCmd = new OleDbCommand("INSERT INTO [" + TableName + "$](" +
                                sbColumns_Insert.ToString() + ") VALUES (" +
                                sbColumnValue.ToString() + ")", pConn);
                            // The placeholders are unnamed "?", so values bind by position, in the
                            // same column order as the INSERT column list.
                            foreach (object value in values)
                                pCmd.Parameters.AddWithValue("?", value);

                            pCmd.ExecuteNonQuery();
                        }
                    } // Table 검색
                } // 엑셀커넥션
            }
            catch (Exception)
            {
                // General error. Presumably SQL. Return false.
                pResult = false;
            }
            finally
            {
                if (pConn != null) pConn.Close();
                #region 동일경로에 파일이 존재하지 않을경우 파일 이동시도
                try
                {
                    // The temporary file exists only if the provider created it; the move puts it
                    // at FilePath, and File.Move throws if a file is already there.
                    if (File.Exists(temporaryPath))
                    {
                        File.Move(temporaryPath, FilePath);
                    }
                }
                catch
                {
                    // A failed move reports failure and removes the temporary workbook.
                    pResult = false;
                    File.Delete(temporaryPath);
                }
                #endregion
            }

            // False means either an exception during the SQL phase or a failed move; true also
            // covers the early return when an existing file was kept.
            return pResult;
        }

        /// <summary>
        /// 엑셀 Export 함수. DataSet의 Sheet명을 정하여 Sheet를 생성한다.
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="ExcelPath"></param>
        /// <param name="SheetName"></param>
        public static bool Export(DataTable Table, string ExcelPath, string SheetName)
        {
            if (Table == null) return false;
            // Any existing file is deleted first, so CreateConnection never checks the file's
            // bytes and picks the provider from the extension alone.
            if (File.Exists(ExcelPath)) File.Delete(ExcelPath);

            OleDbConnection oleDB_conn = CreateConnection(ExcelPath);

            try
            {
                oleDB_conn.Open();
                using (OleDbCommand DBCmd = oleDB_conn.CreateCommand())
                {
                    DBCmd.CommandText = CreateTableQury(Table, SheetName);
                    DBCmd.ExecuteNonQuery();
                }

                using (OleDbCommand DBCmd = oleDB_conn.CreateCommand())
                {
                    // The parameters are built once, and the same command is reused for every row,
                    // with only the values changing.
                    DBCmd.CommandText = CreateInsertQuery(Table, DBCmd.Parameters, SheetName);

                    foreach (DataRow Row in Table.Rows)
                    {
                        for (int i = 0; i < DBCmd.Parameters.Count; i++)
                            DBCmd.Parameters[i].Value = Row[i];

                        // ExecuteScalar runs the INSERT, and its result is ignored.
                        DBCmd.ExecuteScalar();
                    }
                }
                oleDB_conn.Close();
            }
            finally
            {
                if (oleDB_conn != null) oleDB_conn.Dispose();
            }

            // Returns true whenever no exception occurred; errors are not caught here and
            // propagate after the connection is disposed.
            return true;
        }
        #endregion
    }
}
