/*
 * Cancels remote reading requests, pulls the server's cancel list into a PostgreSQL database, and
 * builds the outgoing send list from an MDB file and a local DB, PostgreSQL, Oracle, or an XML
 * manifest. CancelStudy maps each PACS key to request ids through the wait list and calls
 * StudyCancel for each id. After each successful cancel it marks the study with remote status "X"
 * through a stored procedure. The send-list loaders share JobAssist.SendList: each one clears or
 * resets it and then fills or replaces it. Connection strings, SQL templates and folders come from
 * Properties.Settings, and the server token comes from JobAssist.ServerToken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;

using Npgsql;
using Oracle.ManagedDataAccess.Client;
using System.Xml;
using System.Collections.Specialized;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DicomSharp;
using System.IO;
using System.Data.SqlClient;
using System.Data.Sql;

using DORVEVIA.Cysania;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms.VisualStyles;
using System.Net.NetworkInformation;
using System.IO.Compression;

using SybaseDB = Sybase.Data.AseClient;


namespace SydeVo {
    public partial class ucInterwork : UserControl {
        /// <summary>
        /// Uses dbConn as given and neither opens nor closes it. One failing cancel or update does
        /// not stop the loop. Cancel failures are merged into the returned result with AddResult,
        /// and update failures are added as errors.
        /// </summary>
        private RemoteClass.CResult CancelStudy(DataTable dtCancel, ref OracleConnection dbConn, string sDbName) {
	        RemoteClass.CResult cResult = new RemoteClass.CResult();

	        for( int i = 0; i < dtCancel.Rows.Count; i++) {
		        string sPacsKey = dtCancel.Rows[i]["PACSKEYCODE"].ToString();

		        // One PACS key can map to several request ids, and each of them is cancelled
		        // separately. Empty ids are skipped.
		        List<string> lRequestId = GetRequestIdFromWaitList( sPacsKey);

		        foreach( string sReqId in lRequestId) {
			        if( sReqId != "") {
				        /* 취소 전송 */
				        RemoteClass.CResult cCancel = StudyCancel( sReqId, JobAssist.ServerToken, sPacsKey);
				        if(cCancel.IsSucceed) {
					        /* 정상일 시 결과 전송 */
					        using (OracleCommand dbCmd = new OracleCommand()) {
						        try {
							        dbCmd.Connection = dbConn;
							        dbCmd.CommandText = sDbName + ".spInterFace_SetRemoteStatus";
							        dbCmd.CommandType = CommandType.StoredProcedure;
							        // int.Parse sits inside the try, so a non-numeric PACSKEYCODE
							        // is recorded as an error for that id and the loop goes on.
							        dbCmd.Parameters.Add( new OracleParameter("P_StudyInfoID", OracleDbType.Int32, int.Parse(sPacsKey), ParameterDirection.Input));
							        dbCmd.Parameters.Add( new OracleParameter("P_RemoteStatus", OracleDbType.Varchar2, "X", ParameterDirection.Input));
							        int iRslt = dbCmd.ExecuteNonQuery();
							        cResult.AddInformation( "자동의뢰취소 업데이트", "\r\nspInterFace_SetRemoteStatus : " + iRslt.ToString());
						        } catch( Exception e) {
							        cResult.AddError( "오류발생[Study Auto Cancel]", e.Message);
						        }
					        }
				        } else {
					        cResult.AddResult(cCancel);
				        }
			        }
		        }
	        }

	        return cResult;
        }

        /// <summary>
        /// Returns false without starting anything when the executable is missing. Otherwise it
        /// blocks the calling thread until the process exits and returns true. The process exit
        /// code is never read.
        /// </summary>
        private bool RunXrayExportApp( string strArg) {
	        bool bRslt = false;

	        string strXrayExportPath = @"C:\Program Files\MultiVox Client\bin\xrayexport.exe";

	        if( System.IO.File.Exists( strXrayExportPath)) {
		        ReceiveMsg( string.Format( "Run {0}\r\n{1}", "xrayexport", strArg));

		        ProcessStartInfo startInfo = new ProcessStartInfo( strXrayExportPath, strArg);
		        Process proc = Process.Start( startInfo);
		        proc.WaitForExit();
		        proc.Dispose();

		        bRslt = true;
	        }

	        return bRslt;
        }

        /// <summary>
        /// The URL_STUDY_CANCEL resource is a format string: {0} takes the request id, {1} the
        /// token and {2} the cancel reason text, which spans two lines and ends with the PACS key.
        /// </summary>
        private RemoteClass.CResult StudyCancel( string strReqId, string strToken, string strKeyCode) {
	        RemoteClass.CResult cResult = new RemoteClass.CResult();

	        string sRet = "";
	        string sBasePath = Properties.Resources.ResourceManager.GetString("URL_STUDY_CANCEL");

	        string strCancelReason = string.Format( "자동의뢰취소{0}PacsKeyCode : {1}", "\r\n", strKeyCode);

	        string sURL = string.Format( sBasePath, strReqId, strToken, strCancelReason);

	        JobAssist.ShowResult( "BF_AutoCancleUID : " + strReqId, "AutoCancle", false);
	        // The request is sent with the "delete" method. The "AF_" log line is written only
	        // when the call succeeds, so a missing AF entry after a BF entry marks a failed
	        // cancel.
	        cResult = JobAssist.GetValueFromServer( null, ref sRet, sURL, "delete");
	        if( cResult.IsSucceed) {
		        JobAssist.ShowResult( "AF_AutoCancleUID : " + strReqId, "AutoCancle", false);
	        }

	        return cResult;
        }

        /// <summary>
        /// Returns an empty list when the wait list cannot be loaded. In the loaded Hashtable the
        /// keys are request ids and the values are compared to the PACS key as strings,
        /// case-sensitive.
        /// </summary>
        private List<string> GetRequestIdFromWaitList( string strPacsKeyCode) {
	        List<string> lRequestId = new List<string>();

	        RemoteClass.CResult cResult = JobAssist.LoadWaitListSortSid();
	        if(cResult.IsSucceed) {
		        Hashtable htData = cResult.Data as Hashtable;

		        // A request id is returned when its wait-list value is the PACS key.
		        lRequestId.AddRange( htData.Cast<DictionaryEntry>()
										.ToDictionary( x => x.Key, x => x.Value)
										.Where( x => x.Value.ToString().Equals( strPacsKeyCode))
										.Select( x => x.Key.ToString())
						);
	        }

	        return lRequestId;
        }

        /// <summary>
        /// Does nothing unless the CancelList setting is on. It first copies the JSON array into a
        /// string-only DataTable, then walks the rows oldest-cancel-first, so later cancels for the
        /// same request are applied last.
        /// </summary>
        private void RayCancelList( string sStart, string sEnd ) {
	        RemoteClass.CResult cResult = new RemoteClass.CResult();

	        NameValueCollection nvc = new NameValueCollection();
	        nvc.Add( "token", JobAssist.ServerToken );
	        nvc.Add( "starttime", sStart );
	        nvc.Add( "endtime", sEnd );

	        if( Properties.Settings.Default.CancelList ) {
		        cResult = JobAssist.GetServerValue( "URL_CANCEL_LIST", nvc );
		        if( cResult.IsSucceed ) {
			        JArray ja = cResult.Data as JArray;
			        if( ja != null ) {
				        DataTable dt = new DataTable();

				        dt.Columns.Add( "REQUESTID" );
				        dt.Columns.Add( "READINGSTS" );
				        dt.Columns.Add( "PROCSTS" );
				        dt.Columns.Add( "CCREASON" );
				        dt.Columns.Add( "CCDTIME" );
				        dt.AcceptChanges();

				        for( int i = 0; i < ja.Count; i++ ) {
					        JObject job = ja[i] as JObject;

					        string sReqId		= job.GetValue( "requestId" ).ToString();
					        string sReadSts		= job.GetValue( "readingStatus" ).ToString();
					        string sProcSts		= job.GetValue( "processingStatus" ).ToString();
					        JObject jCCR		= job["cancelReason"] as JObject;
					        string sCCReason	= jCCR.GetValue( "reason" ).ToString();
					        string sCCDTime		= jCCR.GetValue( "cancelDtime" ).ToString();
					        // cancelDtime arrives as a millisecond count and must parse as a long.
					        // A missing cancelReason object or field throws here, and nothing
					        // catches it in this method.
					        DateTime dtCCDTime	= JobAssist.ConvertMilliseconds( long.Parse( sCCDTime ) );

					        dt.Rows.Add( new object[] { sReqId, sReadSts, sProcSts, sCCReason, dtCCDTime.ToString( "yyyy-MM-dd HH:mm:ss" ) } );
					        dt.AcceptChanges();
				        }

				        // The columns are untyped strings, so CCDTIME sorts as text. Text order
				        // matches time order only because the stored format is zero-padded and
				        // runs from year down to second.
				        DataRow[] rows = dt.Select( "REQUESTID <> ''", "CCDTIME Asc" );
				        for( int i = 0; i < rows.Length; i++ ) {
					        DataRow row = rows[i];

					        string sReqId		= row["REQUESTID"].ToString();
					        string sReadSts		= row["READINGSTS"].ToString();
					        string sProcSts		= row["PROCSTS"].ToString();
					        string sCCReason	= row["CCREASON"].ToString();
					        DateTime dtCCDTime	= DateTime.Parse( row["CCDTIME"].ToString() );
					        string sCCDTime		= dtCCDTime.ToString( "yyyy-MM-dd HH:mm:ss" );

					        // The target is checked for each row, so a non-Ray target adds one
					        // warning per cancelled request. For Ray, each row opens its own
					        // PostgreSQL connection.
					        switch( JobAssist.GetTarget() ) {
						        case JobAssist.enTarget.Ray:
							        DataTable dtData = new DataTable();

							        string strConnString = Properties.Settings.Default.DB_ConnectionString;
							        using( NpgsqlConnection conn = new NpgsqlConnection( strConnString ) ) {
								        try {
									        conn.Open();
									        if( conn.State == ConnectionState.Open ) {
										        if( sProcSts == "" ) {
											        sProcSts = "의뢰취소";
										        }

										        // SQL_UpdCancelList takes {0} reason, {1} cancel
										        // time and {2} request id, with single quotes
										        // doubled. The statement is run through an adapter
										        // Fill, and an error only records itself before the
										        // next row is tried.
										        string sql = string.Format( Properties.Settings.Default.SQL_UpdCancelList, sCCReason.Replace( "'", "''" ), sCCDTime, sReqId.Replace( "'", "''" ) );
										        NpgsqlDataAdapter da = new NpgsqlDataAdapter( sql, conn );
										        da.Fill( dtData );
										        da.Dispose();
									        }
								        }
								        catch( Exception ex ) {
									        cResult.AddError( "오류발생[LoadResult_Cancel Ray]", ex.ToString() );
								        }
							        }
							        break;

						        default:
							        cResult.AddWarning( "[LoadResult_Cancel]지정된 Target이 없음", string.Format( "TARGET={0}", JobAssist.GetTarget().ToString() ) );
							        break;
					        }
				        }
			        }
		        }
		        else {
			        // Reached only when the server call fails. An empty or non-array reply is not
			        // reported.
			        cResult.AddWarning( "취소리스트를 불러오지 못합니다.", "호출 불가" );
		        }

		        // Results are shown only on failure, so warnings from an unknown target alone are
		        // not displayed.
		        if( cResult.IsFailed ) {
			        JobAssist.ShowResult( cResult );
		        }
	        }
        }


        /// <summary>
        /// The result is overwritten at each nested call, so the returned value reflects the last
        /// step run, not the whole scan. A failed lookup reports -1 through SendListMsg, and an
        /// unexpected data style reports 0.
        /// </summary>
        private RemoteClass.CResult LoadSendList_Fuji() {
	        RemoteClass.CResult cResult = new RemoteClass.CResult();
	        JobAssist.SendList.Clear();

	        cResult = JobAssist.LoadMdb( "Select * From Ref Where DEPT='0'" );
	        if( cResult.IsSucceed ) {
		        switch( cResult.DataStyle ) {
			        case RemoteClass.CResult.enDataStyle.DataTable:
				        // The cutoff date is computed once. For example, run on the 15th, it is
				        // the 5th of the same month in yyyyMMdd form, and every Ref row uses the
				        // same value.
				        string strDate = DateTime.Now.AddDays( -10 ).ToString( "yyyyMMdd" );
				        DataTable dt = cResult.Data as DataTable;
				        for( int i = 0; i < dt.Rows.Count; i++ ) {
					        DataRow row = dt.Rows[i];

					        string sModal	= row["MODAL"].ToString();
					        string sStudyNm	= row["STUDYNM"].ToString();
					        string sDept	= row["DEPT"].ToString();

					        cResult = JobAssist.LoadLocalDB( "SQL_SelSend1", strDate, sModal, sStudyNm );
					        if( cResult.IsSucceed ) {
						        switch( cResult.DataStyle ) {
							        case RemoteClass.CResult.enDataStyle.DataTable:
								        DataTable dt1 = cResult.Data as DataTable;
								        for( int j = 0; j < dt1.Rows.Count; j++ ) {
									        DataRow row1 = dt1.Rows[j];

									        string sPID = row1["PATIENT_ID"].ToString();
									        string sAccessionNo = row1["PATIENT_APPLYNO"].ToString();

									        cResult = JobAssist.LoadMdb( string.Format( "Select count(*) from Temp Where PATID='{0}' And EXAMID='{1}'", sPID.Replace( "'", "''" ), sAccessionNo.Replace( "'", "''" ) ) );
									        if( cResult.IsSucceed ) {
										        DataTable dt2 = cResult.Data as DataTable;
										        // Only patient/accession pairs with no row in the
										        // MDB Temp table go on to collect files. A pair
										        // already listed there is skipped.
										        if( dt2.Rows[0][0].ToString() == "0" ) {
											        cResult = JobAssist.LoadLocalDB( "SQL_SelSend1_1", sPID, sAccessionNo );
											        if( cResult.IsSucceed ) {
												        switch( cResult.DataStyle ) {
													        case RemoteClass.CResult.enDataStyle.DataTable:
														        DataTable dt3 = cResult.Data as DataTable;
														        if( dt3.Rows.Count > 0 ) {
															        string sPath = string.Format( @"{0}\{1}", Properties.Settings.Default.StudyFolder, sAccessionNo );
															        // The accession folder is deleted recursively and
															        // recreated, so the non-overwriting File.Copy below
															        // starts from an empty folder on every run.
															        if( Directory.Exists( sPath ) ) {
																        Directory.Delete( sPath, true );
															        }
															        Directory.CreateDirectory( sPath );
															        for( int k = 0; k < dt3.Rows.Count; k++ ) {
																        string sFilePath = dt3.Rows[k]["FILE_PATH"].ToString();
																        string sFileName = dt3.Rows[k]["FILE_NAME"].ToString();

																        // FILE_PATH and FILE_NAME are joined with no
																        // separator, so FILE_PATH has to end with one for
																        // the path to resolve under ResDicomFolder.
																        string sFilePathFull = string.Format( @"{0}\{1}{2}", Properties.Settings.Default.ResDicomFolder, sFilePath, sFileName );
																        string sNewPathFull = string.Format( @"{0}\{1}", sPath, sFileName );
																        System.IO.File.Copy( sFilePathFull, sNewPathFull );
															        }

															        NameValueCollection nvc = new NameValueCollection();
															        nvc.Add( "H2KEY1", sAccessionNo );
															        nvc.Add( "H2KEY2", sPID );
															        nvc.Add( "H2PATH", sPath );
															        nvc.Add( "H2PTIO", "O" );
															        nvc.Add( "H2PTNE", "N" );
															        // An entry is added only after every file copied. A
															        // copy exception escapes this method and leaves the
															        // folder partly filled.
															        JobAssist.SendListAdd( nvc );
														        }
														        break;

													        default:
														        SendListMsg( 0, "" );
														        cResult.AddInformation( "검색된 자료가 없습니다.", "Send" );
														        break;
												        }
											        }
											        else {
												        SendListMsg( -1, "" );
											        }
										        }
									        }
								        }
								        break;

							        default:
								        SendListMsg( 0, "" );
								        cResult.AddInformation( "검색된 자료가 없습니다.", "Send" );
								        break;
						        }
					        }
					        else {
						        SendListMsg( -1, "" );
					        }
				        }
				        break;

			        default:
				        SendListMsg( 0, "" );
				        cResult.AddInformation( "검색된 자료가 없습니다.", "Send" );
				        break;
		        }
	        }
	        else {
		        SendListMsg( -1, "" );
	        }

	        return cResult;
        }

        /// <summary>
        /// SendList is cleared before the query. If the connection or the query fails, it stays
        /// empty and the error is returned in the result.
        /// </summary>
        private RemoteClass.CResult RaySendList() {
	        RemoteClass.CResult cResult = new RemoteClass.CResult();
	        JobAssist.SendList.Clear();

	        string strConnString = Properties.Settings.Default.DB_ConnectionString;
	        using( NpgsqlConnection conn = new NpgsqlConnection( strConnString ) ) {
		        try {
			        conn.Open();
			        if( conn.State == ConnectionState.Open ) {
				        string sql = Properties.Settings.Default.SQL_SelSend1;
				        NpgsqlDataAdapter da = new NpgsqlDataAdapter( sql, conn );
				        DataTable tbl = new DataTable();
				        da.Fill( tbl );

				        JobAssist.SendList = tbl;
			        }
		        }
		        catch( Exception ex ) {
			        cResult.AddError( "오류발생[RaySendList]", ex.ToString() );
		        }
	        }

	        return cResult;
        }

        /// <summary>
        /// Moves every file listed in a study-folder XML manifest into a new folder under
        /// StudyFolder\TEMP, named by the current time to the millisecond. It then inserts one row
        /// for the batch and finally moves the manifest itself there. No step is rolled back, so
        /// files moved before an exception stay moved.
        /// </summary>
        private void XmlDocCall( string Xmlfiles ) {
            string tempPath = string.Format( @"{0}\TEMP", Properties.Settings.Default.StudyFolder);
            string savefolder = string.Format( @"{0}\{1}", tempPath, DateTime.Now.ToString( "yyyyMMddHHmmssfff" ) );
			if( !Directory.Exists( savefolder ) ) {
				Directory.CreateDirectory( savefolder );
			}

            string path = Properties.Settings.Default.StudyFolder + "\\" + Xmlfiles;
            int FileCnt = 0;
            string TransDateTime = "";
            string ClinicalInfo = "";
			List<string> lsFilePath = new List<string>();

            XmlDocument xmlDoc = new XmlDocument(); // create an empty XML Document object
            xmlDoc.Load(path); // load the XML document from the specified file
            // Relative to the document, this selects only a root element named HealthHub, so the
            // loop runs at most once. With any other root, nothing is moved and the insert gets a
            // count of 0 and empty strings.
            XmlNodeList hh = xmlDoc.SelectNodes("HealthHub");
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName( "FilePath" );
			foreach( XmlNode xn in hh ) {
				FileCnt = int.Parse( xn.SelectSingleNode( "FileCount" ).InnerText );
				// SendDate must be exactly 14 digits in yyyyMMddHHmmss form, or ParseExact throws.
				// It is rewritten with dashes and colons for the SQL.
				TransDateTime = DateTime.ParseExact( xn.SelectSingleNode( "SendDate" ).InnerText, "yyyyMMddHHmmss", null ).ToString( "yyyy-MM-dd HH:mm:ss" );
                ClinicalInfo = xn.SelectSingleNode("ClinicalInfo").InnerText;

				foreach( XmlNode node in nodeList ) {
					// Each FilePath text is resolved against its folder, and any entry that points
					// outside it throws before a file is copied.
					string sSrcFile = GetPathInFolder( Properties.Settings.Default.StudyFolder, node.InnerText );
					string sDstFile = GetPathInFolder( savefolder, node.InnerText );
					lsFilePath.Add( node.InnerText );
					File.Copy( sSrcFile, sDstFile );
					File.Delete( sSrcFile );
				}
			}
            
            DataTable tbl = new DataTable();
            string strConnString = Properties.Settings.Default.DB_ConnectionString;
            NpgsqlConnection conn = new NpgsqlConnection(strConnString);
            conn.Open();
            string sql = Properties.Settings.Default.SQL_InsUnique;
            // SQL_InsUnique takes {0} manifest name, {1} save folder, {2} file count, {3} clinical
            // info and {4} send time. Text values have their single quotes doubled, and the count
            // is inserted as a number.
            sql = string.Format( sql, Xmlfiles.Replace( "'", "''" ), savefolder.Replace( "'", "''" ), FileCnt, ClinicalInfo.Replace( "'", "''" ), TransDateTime );
            NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);
            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Dispose();

                conn.Close();
                conn.Dispose();
            }

            //파일저장
            File.Copy(path, savefolder + "\\" + Xmlfiles);
            File.Delete(Properties.Settings.Default.StudyFolder + "\\" + Xmlfiles);
        }

        /// <summary>
        /// Both paths go through GetFullPath, so ".." segments are resolved before the prefix test.
        /// The trailing separator keeps a sibling such as folder "S2" from passing as inside "S".
        /// For example, folder C:\S with name "..\a.dcm" gives C:\a.dcm, which does not start with
        /// C:\S\, so it throws.
        /// </summary>
        private static string GetPathInFolder( string sFolder, string sName ) {
            string sBase = Path.GetFullPath( sFolder + "\\" );
            string sFull = Path.GetFullPath( sFolder + "\\" + sName );
            if( !sFull.StartsWith( sBase, StringComparison.OrdinalIgnoreCase ) ) {
                throw new InvalidDataException( string.Format( "FilePath is outside of folder : {0}", sName ) );
            }
            return sFull;
        }

        /// <summary>
        /// The flags are loaded in the order R, 1, P. SendList is replaced only on success, and on
        /// failure it keeps its previous contents.
        /// </summary>
        private RemoteClass.CResult LoadSendList_DongEunIT() {
            RemoteClass.CResult cResult = LoadSendList_TormeVex2(new string[] { "R", "1", "P" });

            if (cResult.IsSucceed) {
                DataTable table = cResult.Data as DataTable;
                JobAssist.SendList = table;
            }

            return cResult;
        }

        /// <summary>
        /// Each flag is passed to UDP_GET_OUTREQUEST_LIST on one shared connection, and its cursor
        /// rows are appended in flag order. SetData is reached only when all flags load, so any
        /// exception returns an error and no partial table.
        /// </summary>
        private RemoteClass.CResult LoadSendList_TormeVex2(params string[] asFlag) {
            RemoteClass.CResult cResult = new RemoteClass.CResult();
			// The field list is split on commas without trimming, so spaces around the commas
			// become part of the column names.
			string[] strFieldArr = Properties.Settings.Default.Test_SendListField.Split(',');
			DataTable dt = JobAssist.SendListInit( strFieldArr );

            String strConnString = Properties.Settings.Default.DB_ConnectionString;
            OracleConnection conn = new OracleConnection(strConnString);
            try {
                conn.Open();
                if (conn.State == ConnectionState.Open) {
					for( int j = 0; j < asFlag.Length; j++ ) {
						DataTable tbl = new DataTable();
						OracleCommand cmd = new OracleCommand();
						cmd.Connection = conn;
						cmd.CommandText = "UDP_GET_OUTREQUEST_LIST";
						cmd.CommandType = CommandType.StoredProcedure;
						cmd.Parameters.Add( "IN_ORDER_FLAG", OracleDbType.Varchar2, asFlag[ j ], ParameterDirection.Input );
						cmd.Parameters.Add("OUT_CURSOR", OracleDbType.RefCursor, ParameterDirection.Output);
						OracleDataAdapter cda = new OracleDataAdapter(cmd);
						cda.Fill(tbl);
						cda.Dispose();
						cmd.Dispose();

						for( int i = 0; i < tbl.Rows.Count; i++ ) {
							DataRow oRow = tbl.Rows[ i ];
							DataRow dataRow = dt.NewRow();
							dataRow[ "H2KEY1" ] = oRow[ "PANDOK_NO" ].ToString();
							dataRow[ "H2KEY2" ] = oRow[ "PATIENTID" ].ToString();
							dataRow[ "H2PID" ] = oRow[ "PATIENTID" ].ToString();
							dataRow[ "H2KEY3" ] = oRow[ "FKOCS" ].ToString();
							dataRow[ "H2KEY4" ] = oRow[ "STUDYINSTANCEUID" ].ToString();
							dataRow[ "H2KEY5" ] = oRow[ "OUTUID" ].ToString();
							// H2KEY9 keeps the flag that produced the row, so rows from different
							// flag calls can be told apart later.
							dataRow[ "H2KEY9" ] = asFlag[ j ];
							dataRow[ "H2BDT" ] = oRow[ "BIRTHDATE" ].ToString();
							dataRow[ "H2SEX" ] = oRow[ "PATIENTSEX" ].ToString();
							dataRow[ "H2AGE" ] = oRow[ "PATIENTAGE" ].ToString();
							dataRow[ "STDVL" ] = oRow[ "XRAY_NAME" ].ToString();

							dataRow[ "H2CDT" ] = "";
							dataRow[ "H2CTM" ] = "";
							// An XRAY_DATE that does not parse leaves both H2CDT and H2CTM as
							// empty strings.
							if( DateTime.TryParse( oRow[ "XRAY_DATE" ].ToString(), out DateTime studyDT ) ) {
								dataRow[ "H2CDT" ] = studyDT.ToString( "yyyyMMdd" );
								dataRow[ "H2CTM" ] = studyDT.ToString( "HHmmss" );
							}

							dataRow[ "H2PATH" ] = string.Format( @"{0}\{1}", Properties.Settings.Default.StudyFolder, oRow[ "STUDYINSTANCEUID" ].ToString() );
							dataRow[ "H2DIAG" ] = oRow[ "XRAY_RMK" ].ToString();
							dataRow[ "H2PTIO" ] = "O";
							dataRow[ "H2PTNE" ] = "N";
							// Flag "R" wins over EMERGENCY. For example, a flag "1" row with
							// EMERGENCY "Y" gets H2PTNE "E", while a flag "R" row with EMERGENCY
							// "Y" gets "R" and its PANDOK_TEXT copied into RETV1.
							if( asFlag[ j ] == "R" ) {
								dataRow[ "H2PTNE" ] = "R";
								dataRow[ "RETV1" ] = oRow[ "PANDOK_TEXT" ].ToString();
							}
							else if( oRow[ "EMERGENCY" ].ToString().Equals( "Y" ) ) {
								dataRow[ "H2PTNE" ] = "E";
							}

							dt.Rows.Add( dataRow );
							dt.AcceptChanges();
						}
					}

					cResult.SetData(RemoteClass.CResult.enDataStyle.DataTable, dt);
				}
            }
            catch (Exception ex) {
                cResult.AddError("Error[LoadSendList_TormeVex]", ex.ToString());
            }
            finally {
                // The connection is closed and disposed on both the success and the error path.
                if (conn != null) {
                    if (conn.State == ConnectionState.Open) { conn.Close(); }
                    conn.Dispose();
                    conn = null;
                }
            }

            return cResult;
        }

        private RemoteClass.CResult LoadSendList_TechheimOracle() {
	        // As in LoadSendList_TormeVex2, the comma-split field names are not trimmed. The
	        // method returns the Galrovia load's result unchanged.
	        string[] strFieldArr = Properties.Settings.Default.Test_SendListField.Split( ',' );
	        // SendList is reset to an empty table with the configured fields before the Galrovia
	        // load fills it.
	        JobAssist.SendList = JobAssist.SendListInit( strFieldArr );

	        return LoadSendList_GalroviaOracle2( true, "", "", "", "", "" );
        }
    }
}
