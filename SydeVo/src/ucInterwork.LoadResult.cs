/*
 * Polls the reading server for approved reports in a time window and writes each one into the
 * receiving system chosen by JobAssist.GetTarget(), then, if enabled, processes study
 * cancellations. The server's JSON array is flattened into a DataTable that keeps only each
 * request's final opinion, and the rows are sorted by approval time. Each row is then sent down
 * one target branch: a text file, the Access or local DB through JobAssist, or direct Oracle, SQL
 * Server or PostgreSQL calls. Settings.Default.Result_Date is the shared checkpoint and moves
 * forward after every applied report. The first report that fails sets JobAssist.IsErrorLoadResult
 * and stops the loop, so it and all later reports are fetched again on the next call. All messages
 * go into one CResult that is shown at the end.
 */
using SydeVo.Properties;
using Newtonsoft.Json.Linq;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SydeVo
{
	public partial class ucInterwork : UserControl
	{
		/// <summary>
		/// Does nothing but show an empty result unless cbCheckResult is checked. Result_Date must
		/// parse with DateTime.Parse, and no handler surrounds that call here. Control flow is
		/// sequential: fetch and apply reports, then the optional cancellation pass, then one
		/// ShowResult call with every message gathered along the way.
		/// </summary>
		private void LoadResult()
		{
			// This placeholder is replaced by the server response a few steps later. From then on
			// every branch appends its information, warnings, errors and sub-results to that same
			// object, so the final display also shows how the fetch went.
			RemoteClass.CResult rs = new RemoteClass.CResult();

			if (cbCheckResult.Checked)
			{
				#region 해당 판독결과를 조회

				// The window runs from the saved checkpoint to now. Because the checkpoint is
				// moved to one second after the last applied approval, a report that has already
				// been applied falls outside the next window. A report that failed, or any report
				// after it, falls inside it again.
				DateTime _startTime = DateTime.Parse(Settings.Default.Result_Date);
				DateTime _curTime = DateTime.Now;
				// Both ends of the window are converted to the millisecond strings that the server
				// query expects. The local DateTime values are kept for logging and progress
				// messages.
				string sStartTime = JobAssist.GetUtcMilliseconds(_startTime);
				string sEndTime = JobAssist.GetUtcMilliseconds(_curTime);

				// For the Ray target, the cancellation list for the same window is processed
				// before any report is fetched.
				if (JobAssist.GetTarget() == JobAssist.enTarget.Ray)
				{
					RayCancelList(sStartTime, sEndTime);
				}

				// The same parameter collection is reused by the Ray branch further down, so its
				// token and window must stay unchanged while the rows are processed.
				NameValueCollection _param = new NameValueCollection();
				_param.Add("token", JobAssist.ServerToken);
				_param.Add("starttime", sStartTime);
				_param.Add("endtime", sEndTime);

				ReceiveMsg(string.Format("Search report : {0}", _curTime.ToString("yyyy-MM-dd HH:mm:ss")));

				rs = JobAssist.GetServerValue("URL_Opinion", _param);

				int _sendCount = 0;
				if (rs.IsSucceed)
				{
					// Data is read as a JArray of request objects. With any other DataStyle, or
					// when the fetch failed, no report is applied and only the fetch outcome
					// reaches the display.
					if (rs.DataStyle == RemoteClass.CResult.enDataStyle.JObject)
					{
						JArray _jarrayTotal = rs.Data as JArray;
						// The first progress message reports the window start and the total number
						// of requests, before any row has been applied.
						ReceiveMsg(_startTime, _jarrayTotal.Count, _sendCount);

						// The columns have no declared type, so every value is stored as a string.
						// The sort below depends on the approval time being text in a fixed-width
						// format.
						DataTable _dtOpinion = new DataTable();
						_dtOpinion.Columns.Add("REQUESTID");
						_dtOpinion.Columns.Add("APPROVERLICENSENO");
						_dtOpinion.Columns.Add("APPROVETIME");
						_dtOpinion.Columns.Add("FINDING");
						_dtOpinion.Columns.Add("CONCLUSION");
						_dtOpinion.Columns.Add("RECOMMENDATION");
						_dtOpinion.Columns.Add("APPROVER");
						_dtOpinion.AcceptChanges();

						for (int i = 0; i < _jarrayTotal.Count; i++)
						{
							// Each element must carry requestId, approverLicenseNo and
							// approveTime. GetValue returns null for a missing property, and
							// calling ToString on that null throws with no handler in this method.
							JObject _jobjectMsg = _jarrayTotal[i] as JObject; // 요청 Message 아이템
							string sRequestId = _jobjectMsg.GetValue("requestId").ToString();
							string sApproverLicenseNo = _jobjectMsg.GetValue("approverLicenseNo").ToString();
							string sApproveTime = _jobjectMsg.GetValue("approveTime").ToString();
							// approveTime arrives as epoch milliseconds in text form and is turned
							// into a DateTime by JobAssist.ConvertMilliseconds, so it must parse
							// as a long.
							DateTime _approveTime = JobAssist.ConvertMilliseconds(long.Parse(sApproveTime));

							JArray _jarray = _jobjectMsg["opinionList"] as JArray;

							// A request whose opinionList is empty produces no row, so it is
							// neither applied nor reported. It also takes no part in moving the
							// checkpoint.
							if (_jarray.Count > 0)
							{
								// With three opinions in the list, only index 2 is read. Earlier
								// revisions of the report are ignored completely.
								JObject _jobject = _jarray[_jarray.Count - 1] as JObject; //판독정보 최종값 사용

								string sFinding = _jobject.GetValue("finding").ToString();
								string sConclusion = _jobject.GetValue("conclusion").ToString();
								string sRecommendation = _jobject.GetValue("recommendation").ToString();
								string sApprover = _jobject.GetValue("approver").ToString();

								// The approval time is stored as "yyyy-MM-dd HH:mm:ss", which
								// drops milliseconds. That loss is why the checkpoint is later
								// advanced by a whole second.
								_dtOpinion.Rows.Add(new object[] { sRequestId, sApproverLicenseNo, _approveTime.ToString("yyyy-MM-dd HH:mm:ss"), sFinding, sConclusion, sRecommendation, sApprover });
								_dtOpinion.AcceptChanges();
							}
						}

						// Rows with an empty request ID are dropped. An ascending string sort on
						// fixed-width timestamps matches chronological order: "09:59:59" sorts
						// before "10:00:00". Ascending order is required because the checkpoint
						// only moves forward and the loop stops at the first failure.
						DataRow[] _opinionRows = _dtOpinion.Select("REQUESTID <> ''", "APPROVETIME Asc");

						// Each sorted row sets isSucceed through exactly one target branch. A
						// false value ends the loop, so the reports after it are never attempted
						// in this call.
						for (int i = 0; i < _opinionRows.Length; i++)
						{
							bool isSucceed = false;
							DataRow _opinion = _opinionRows[i];

							string _sRequestId = _opinion["REQUESTID"].ToString();
							string sApproverLicenseNo = _opinion["APPROVERLICENSENO"].ToString();
							string _result = "";
							// Parsing the stored text back gives the approval time to the second.
							// All target formats below and the checkpoint are derived from this
							// value.
							DateTime _approveTime = DateTime.Parse(_opinion["APPROVETIME"].ToString());

							string sFinding = _opinion["FINDING"].ToString();
							// Conclusion, recommendation and approver are trimmed here, while the
							// finding keeps its surrounding whitespace. That difference affects
							// the emptiness test and every comparison against stored text below.
							string sConclusion = _opinion["CONCLUSION"].ToString().Trim();
							string sRecommendation = _opinion["RECOMMENDATION"].ToString().Trim();
							string sApprover = _opinion["APPROVER"].ToString().Trim();

							rs.AddInformation("Load report", string.Format("UID={0} Reader={1}", _sRequestId, sApprover));

							// A report whose three parts are all empty goes to the warning branch.
							// It neither breaks the loop nor moves the checkpoint, and processing
							// continues with the next row.
							if (!(sFinding.Equals("") && sConclusion.Equals("") && sRecommendation.Equals("")))
							{
								// This is the default report text with section headers. Single
								// quotes are doubled for embedding in SQL literals, so "it's"
								// becomes "it''s". The branches that compare against stored text
								// compare this escaped form.
								string strResult =
									string.Format("[finding]\r\n\r\n{0}\r\n\r\n[conclusion]\r\n\r\n{1}\r\n\r\n[recommendation]\r\n\r\n{2}", sFinding, sConclusion, sRecommendation).Trim().Replace("'", "''");

								// Each case has to set isSucceed to true for the checkpoint to
								// advance. Any case that leaves it false stops the whole loop.
								switch (JobAssist.GetTarget())
								{
									case JobAssist.enTarget.SynergyMedical:
										#region 판독결과 파일 저장
										{
											// The text is rebuilt as plain paragraphs without
											// headers, and quotes are not doubled because it goes
											// to a file. With finding "A", an empty conclusion and
											// recommendation "B", the result is "A\r\n\r\nB".
											// Empty parts add no blank lines.
											strResult = "";
											if (sFinding.Trim().Length > 0)
											{
												strResult = sFinding.Trim();
											}
											if (sConclusion.Trim().Length > 0)
											{
												if (strResult.Length > 0)
												{
													strResult += "\r\n\r\n";
												}
												strResult += sConclusion.Trim();
											}
											if (sRecommendation.Trim().Length > 0)
											{
												if (strResult.Length > 0)
												{
													strResult += "\r\n\r\n";
												}
												strResult += sRecommendation.Trim();
											}

											// The local wait list is a Hashtable keyed by request
											// ID. Its values hold several fields joined by "___",
											// and here field 1 is the directory path.
											RemoteClass.CResult _wrs = JobAssist.LoadLocalWaitList();
											if (_wrs.IsSucceed)
											{
												Hashtable _ht = _wrs.Data as Hashtable;
												// A request ID missing from the wait list records
												// nothing and leaves isSucceed false. The loop
												// therefore stops, and the request is retried on the
												// next call.
												if (_ht.ContainsKey(_sRequestId))
												{
													string[] _row = _ht[_sRequestId].ToString().Split(new string[] { "___" }, StringSplitOptions.None);

													string _sUID = _row[1];
													if (Directory.Exists(_sUID))
													{
														// Result.txt in that directory is overwritten with
														// the system default encoding. An existing file from
														// an earlier write of the same request is replaced.
														string _sFN = string.Format(@"{0}\Result.txt", _sUID);
														File.WriteAllText(_sFN, strResult, Encoding.Default);
														isSucceed = true;
														_sendCount++;
													}
													else
													{
														// A missing directory is logged as a warning and
														// counts as a failure, which stops the loop at this
														// report.
														rs.AddWarning("경로가 존재하지 않습니다.", _sUID);
													}
												}
											}
											else
											{
												rs.AddResult(_wrs);
											}
										}
										#endregion

										break;

									case JobAssist.enTarget.GePacs:
										#region 해당 판독일시에 판독정보(Approver, Finding, Impression) 업데이트

										// The Ge_Approvedby setting adds an "Approved by" line
										// when it is non-empty. In both formats the recommendation
										// header ends with a period, unlike the default text, and
										// the external reader's name and license follow the
										// sections.
										string sDoctor = Settings.Default.Ge_Approvedby;
										if (sDoctor != null && sDoctor != "")
										{
											strResult =
										String.Format("[finding]\r\n\r\n{0}\r\n\r\n[conclusion]\r\n\r\n{1}\r\n\r\n[recommendation].\r\n\r\n{2}\r\n\r\n외부판독의 : {3}, {4}\r\n\r\nApproved by : {5}\r\nApproved Date : {6}", sFinding, sConclusion, sRecommendation, sApprover, sApproverLicenseNo, sDoctor, _approveTime.ToString("yyyy.MM.dd HH:mm:ss")).Trim().Replace("'", "''");
										}
										else
										{
											strResult =
										String.Format("[finding]\r\n\r\n{0}\r\n\r\n[conclusion]\r\n\r\n{1}\r\n\r\n[recommendation].\r\n\r\n{2}\r\n\r\n외부판독의 : {3}, {4}\r\n\r\nApproved Date : {5}", sFinding, sConclusion, sRecommendation, sApprover, sApproverLicenseNo, _approveTime.ToString("yyyy.MM.dd HH:mm:ss")).Trim().Replace("'", "''");
										}

										// For ALDELIN the three trimmed parts are concatenated
										// without separators, so "A", "B" and "C" give "ABC". This
										// text is only compared with RSLT_F+RSLT_C+RSLT_R, because
										// the update below sends the parts separately.
										if (Settings.Default.HospitalCode == "ALDELIN")
										{
											strResult = sFinding.Trim() + sConclusion.Trim() + sRecommendation.Trim();
										}

										// Every row the Access DB returns for the request ID is
										// checked and updated in turn. Each row triggers its own
										// SQL_UpdResult call with the same arguments.
										RemoteClass.CResult _ors = JobAssist.LoadAccDB("SQL_SelSend3", new string[] { _sRequestId });
										if (_ors.IsSucceed)
										{
											DataTable _dt = _ors.Data as DataTable;
											if (_dt != null && _dt.Rows.Count > 0)
											{
												for (int n = 0; n < _dt.Rows.Count; n++)
												{
													DataRow _r = _dt.Rows[n];
													string _sResult = "";

													if (Settings.Default.HospitalCode == "ALDELIN")
													{
														_sResult = _r["RSLT_F"].ToString().Trim()
															+ _r["RSLT_C"].ToString().Trim()
															+ _r["RSLT_R"].ToString().Trim();

														// When SameCheck_Approved is true, text identical to
														// what is stored skips the update. When it is false,
														// the update always runs, even if nothing changed.
														if (!_sResult.Equals(strResult) || !Settings.Default.SameCheck_Approved)
														{
															_ors = JobAssist.SaveAccDB("SQL_UpdResult", new string[] { _sRequestId, sFinding, sConclusion, sRecommendation, _approveTime.ToString("yyyyMMddHHmmss"), sApproverLicenseNo });
															if (_ors.IsSucceed)
															{
																isSucceed = true;
																_sendCount++;
															}
															else
															{
																rs.AddResult(_ors);
															}
														}
														else
														{
															// Identical text still counts as success, so the
															// checkpoint advances, but _sendCount is not
															// incremented.
															isSucceed = true;
															rs.AddInformation("이전 판독문과 같음", string.Format("UID={0}", _sRequestId));
														}
													}
													else
													{
														_sResult = _r["RSLT"].ToString().Trim();

														if (!_sResult.Equals(strResult) || !Settings.Default.SameCheck_Approved)
														{
															_ors = JobAssist.SaveAccDB("SQL_UpdResult", new string[] { _sRequestId, strResult, _approveTime.ToString("yyyyMMddHHmmss"), sApproverLicenseNo });
															if (_ors.IsSucceed)
															{
																isSucceed = true;
																_sendCount++;
															}
															else
															{
																rs.AddResult(_ors);
															}
														}
														else
														{
															isSucceed = true;
															rs.AddInformation("이전 판독문과 같음", string.Format("UID={0}", _sRequestId));
														}
													}
												}
											}
											else
											{
												// If no local request row exists, only a warning is
												// recorded and isSucceed stays false. The loop
												// stops, and this report is fetched again next time.
												rs.AddWarning("로컬에 의뢰정보가 없음", string.Format("UID={0}\r\nLicenseNo={1}\r\n{2}", _sRequestId, sApproverLicenseNo, strResult));
											}
										}
										else
										{
											rs.AddResult(_ors);
										}

										#endregion

										break;

									case JobAssist.enTarget.PacsPlus:
									case JobAssist.enTarget.SView:
									case JobAssist.enTarget.Vatech:
									case JobAssist.enTarget.PacsPlusV5141:
										#region 해당 판독일시에 판독정보(Result, Result_User, Result_DateTime) 업데이트
										// This branch is shared by four targets. Only the first
										// returned row is used, and its H2KEY1 ties the history
										// rows written below to the request.
										RemoteClass.CResult _pprs = JobAssist.LoadAccDB("SQL_SelSend3", new string[] { _sRequestId });
										if (_pprs.IsSucceed)
										{
											DataTable _dt = _pprs.Data as DataTable;

											#region [PacsPlus]
											if (_dt != null)
											{
												if (_dt.Rows.Count > 0)
												{
													DataRow _r = _dt.Rows[0];
													string _sH2Key1 = _r["H2KEY1"].ToString().Trim();
													string _sH2Rslt = _r["H2RSLT"].ToString().Trim();
													// H2RSLT is compared with the escaped default text
													// under the same SameCheck_Approved rule as the
													// other branches.
													if (!_sH2Rslt.Equals(strResult) || !Settings.Default.SameCheck_Approved)
													{
														// After a successful save, only the PacsPlus and
														// PacsPlusV5141 targets also write a numbered
														// history entry. The other two targets go to the
														// else branch.
														_pprs = JobAssist.SaveAccDB("SQL_UpdResult", new string[] { _sRequestId, strResult, _approveTime.ToString("yyyyMMddHHmmss"), sApproverLicenseNo });
														if (_pprs.IsSucceed && (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlus || JobAssist.GetTarget() == JobAssist.enTarget.PacsPlusV5141))
														{
															_pprs = JobAssist.GetData("SQL_SelPacsList4", new string[] { _sH2Key1 });
															if (_pprs.IsSucceed)
															{
																int _iCurResultlno = 0;
																DataTable _dtResultln = _pprs.Data as DataTable;
																if (_dtResultln.Rows.Count > 0)
																{
																	// The new history number is the first row's HISTNO
																	// plus one, or 1 when no row exists. HISTNO 4
																	// therefore yields 5, and HISTNO must parse as an
																	// int.
																	_iCurResultlno = int.Parse(_dtResultln.Rows[0]["HISTNO"].ToString());
																}
																_iCurResultlno += 1;

																List<string> _rows = new List<string>();

																// The report is stored in pieces of at most 200
																// characters, and each piece becomes a row with its
																// own sequence number.
																int _iSize = 200;
																// With a 450-character text, j takes the values 0,
																// 200 and 400. For the last piece k is 600, so n
																// becomes 200 - (600 - 450) = 50, which gives pieces
																// of 200, 200 and 50 characters.
																for (int j = 0; j < strResult.Length; j = j + _iSize)
																{
																	int n = _iSize;
																	int k = j + n;
																	if (k > strResult.Length)
																	{
																		n -= k - strResult.Length;
																	}

																	_rows.Add(strResult.Substring(j, n));

																	// DoEvents processes pending window messages so that
																	// the control stays responsive during long loops of
																	// database calls.
																	System.Windows.Forms.Application.DoEvents();
																}

																for (int j = 0; j < _rows.Count; j++)
																{
																	// Pieces are inserted with 1-based sequence numbers.
																	// The first failure ends the loop, and _pprs keeps
																	// that failed result for the check that follows.
																	_pprs = JobAssist.SetData("SQL_InsPacsList1", new string[] { _sH2Key1, _iCurResultlno.ToString(), (j + 1).ToString(), _rows[j], "" });
																	if (_pprs.IsFailed) break;

																	System.Windows.Forms.Application.DoEvents();
																}

																if (_pprs.IsSucceed)
																{
																	// The header row carries the license number, the
																	// reader's name, and the approval date and time in
																	// separate yyyyMMdd and HHmmss fields.
																	_pprs = JobAssist.SetData("SQL_InsPacsList2", new string[] { _sH2Key1, _iCurResultlno.ToString(), sApproverLicenseNo, sApprover, _approveTime.ToString("yyyyMMdd"), _approveTime.ToString("HHmmss") });
																	if (_pprs.IsSucceed)
																	{
																		System.Windows.Forms.Application.DoEvents();

																		// The final status update for H2KEY1 passes the
																		// fixed code "93", the full approval timestamp and
																		// the reader. Only when it succeeds are isSucceed
																		// and _sendCount set.
																		_pprs = JobAssist.SetData("SQL_UpdPacsList2", new string[] { _sH2Key1, "93", _approveTime.ToString("yyyyMMddHHmmss"), sApprover });
																		if (_pprs.IsSucceed)
																		{
																			isSucceed = true;
																			_sendCount++;
																		}
																		else
																		{
																			rs.AddResult(_pprs);
																		}
																	}
																	else
																	{
																		rs.AddResult(_pprs);
																	}
																}
																else
																{
																	rs.AddResult(_pprs);
																}
															}
															else
															{
																rs.AddResult(_pprs);
															}
														}
														else
														{
															// This branch is reached when the save failed, or
															// when the target is SView or Vatech. Only SView
															// with a successful save performs the extra steps
															// inside.
															if (_pprs.IsSucceed && JobAssist.GetTarget() == JobAssist.enTarget.SView)
															{
																if (_pprs.IsSucceed)
																{
																	// For any hospital code other than BR, the insert is
																	// keyed by the approval time to the millisecond,
																	// with the user "admin".
																	if (Settings.Default.HospitalCode != "BR")
																	{
																		_pprs = JobAssist.SetData("SQL_InsPacsList1", new string[] { _approveTime.ToString("yyyyMMddHHmmssfff"), _approveTime.ToString("yyyyMMddHHmmss"), "admin", strResult });
																	}
																	else
																	{
																		// For BR, the Temp table is read by SEND_ID to
																		// obtain the patient for the insert that follows.
																		_pprs = JobAssist.LoadAccDB2(string.Format("select * from Temp where SEND_ID = '{0}'", _sRequestId.Replace("'", "''")));
																		if (_pprs.IsSucceed)
																		{
																			_dt = _pprs.Data as DataTable;
																			if (_dt != null)
																			{
																				if (_dt.Rows.Count > 0)
																				{
																					// An insert happens only when SQL_SelPacsList4 finds
																					// no row for this approval time and patient.
																					// Re-applying the same report therefore does not add
																					// a second row.
																					_pprs = JobAssist.GetData("SQL_SelPacsList4", new string[] { _approveTime.ToString("yyyyMMddHHmmss"), _dt.Rows[0]["PATIENT_ID"].ToString() });
																					DataTable dtt = _pprs.Data as DataTable;
																					if (dtt.Rows.Count < 1)
																					{
																						_pprs = JobAssist.SetData("SQL_InsPacsList1", new string[] { _approveTime.ToString("yyyyMMddHHmmssfff"), _dt.Rows[0]["PATIENT_ID"].ToString(), _approveTime.ToString("yyyyMMddHHmmss"), sApprover, strResult });
																						if (_pprs.IsSucceed)
																						{
																							isSucceed = true;
																							_sendCount++;
																						}
																					}
																				}
																			}
																		}
																	}

																	// Both hospital paths then read Temp again and run
																	// SQL_UpdPacsList1 with the timestamp key, the
																	// patient ID and PATIENT_APPLYNO. Success there sets
																	// isSucceed.
																	_pprs = JobAssist.LoadAccDB2(string.Format("select * from Temp where SEND_ID = '{0}'", _sRequestId.Replace("'", "''")));
																	if (_pprs.IsSucceed)
																	{
																		_dt = _pprs.Data as DataTable;
																		if (_dt != null)
																		{
																			if (_dt.Rows.Count > 0)
																			{
																				_pprs = JobAssist.SetData("SQL_UpdPacsList1", new string[] { _approveTime.ToString("yyyyMMddHHmmssfff"), _dt.Rows[0]["PATIENT_ID"].ToString(), _dt.Rows[0]["PATIENT_APPLYNO"].ToString() });
																				if (_pprs.IsSucceed)
																				{
																					isSucceed = true;
																					_sendCount++;
																				}
																			}
																		}
																	}
																}
																// The last result is appended to rs, and break
																// leaves the switch directly. The generic success
																// check below is skipped, so isSucceed reflects only
																// the steps above that set it.
																rs.AddResult(_pprs);
																break;
															}

															// For Vatech, and for a save that failed, the
															// outcome depends on the save alone. Success here
															// does not increment _sendCount.
															if (_pprs.IsSucceed)
															{
																isSucceed = true;
															}
															else
															{
																rs.AddResult(_pprs);
															}
														}
													}
													else
													{
														isSucceed = true;
														rs.AddWarning("이전 판독문과 같음", string.Format("UID={0}", _sRequestId));
													}
												}
												else
												{
													// Unlike the GePacs branch, finding no local row
													// still counts as success. The checkpoint moves past
													// this report with only a warning.
													isSucceed = true;
													rs.AddWarning("검색된 자료가 없습니다.", string.Format("UID={0}", _sRequestId));
												}
											}
											#endregion
										}
										else
										{
											rs.AddResult(_pprs);
										}

										#endregion

										break;

									case JobAssist.enTarget.UBCare:
										#region 해당 판독일시에 판독정보(Report_Direct, Report_DirectUser, Report_Direct_DateTime) 업데이트

										// Each local row is compared through H2RSLT and saved with
										// the approver's name as a fifth argument. The same-text
										// and no-row outcomes match the GePacs branch.
										RemoteClass.CResult _ubrs = JobAssist.LoadAccDB("SQL_SelSend3", new string[] { _sRequestId });
										if (_ubrs.IsSucceed)
										{
											DataTable _dt = _ubrs.Data as DataTable;
											if (_dt != null && _dt.Rows.Count > 0)
											{
												for (int n = 0; n < _dt.Rows.Count; n++)
												{
													DataRow _r = _dt.Rows[n];
													string _sResult = _r["H2RSLT"].ToString().Trim();
													if (!_sResult.Equals(strResult) || !Settings.Default.SameCheck_Approved)
													{
														_ubrs = JobAssist.SaveAccDB("SQL_UpdResult", new string[] { _sRequestId, strResult, _approveTime.ToString("yyyyMMddHHmmss"), sApproverLicenseNo, sApprover });

														if (sApprover == null || sApprover == "")
														{
															sApprover = "unknown";
															rs.AddError("unknown sApprover", string.Format("UID = {0}", _sRequestId));
														}

														if (_ubrs.IsSucceed)
														{
															isSucceed = true;
															_sendCount++;
														}
														else
														{
															rs.AddResult(_ubrs);
														}
													}
													else
													{
														isSucceed = true;
														rs.AddInformation("이전 판독문과 같음", string.Format("UID={0}", _sRequestId));
													}
												}
											}
											else
											{
												rs.AddWarning("로컬에 의뢰정보가 없음", string.Format("UID={0}\r\nLicenseNo={1}\r\n{2}", _sRequestId, sApproverLicenseNo, strResult));
											}
										}
										else
										{
											rs.AddResult(_ubrs);
										}

										#endregion

										break;

									case JobAssist.enTarget.EvdeLin:
										#region UID로 의뢰정보 조회 후 판독결과 갱신

										// This target reads and writes through the local DB rather
										// than the Access DB, and it requires exactly one row for
										// the request.
										RemoteClass.CResult _ars1 = JobAssist.LoadLocalDB("SQL_SelSend3", new string[] { _sRequestId });
										if (_ars1.IsSucceed)
										{
											DataTable _dt = _ars1.Data as DataTable;
											if (_dt != null)
											{
												if (_dt.Rows.Count == 1)
												{
													DataRow _row = _dt.Rows[0];
													string sMsgDivCd = _row["H2GUBN"].ToString().Trim();
													string sStatus = _row["H2RSLT"].ToString().Trim();

													if (!sStatus.Equals(strResult) || !Settings.Default.SameCheck_Approved)
													{
														// The save is tried up to three times. Each attempt
														// is followed by a re-read that checks whether
														// H2GUBN has left the value "S".
														int k = 3;
														for (; k > 0; k--)
														{
															// Only the date part of the approval time, yyyyMMdd,
															// is passed to this target.
															_ars1 = JobAssist.SaveLocalDB("SQL_UpdResult", new string[] { _sRequestId, strResult, _approveTime.ToString("yyyyMMdd"), sApproverLicenseNo });
															if (_ars1.IsSucceed)
															{
																// The 100 ms pause gives the stored state time to
																// change before it is read back.
																Thread.Sleep(100);

																_ars1 = JobAssist.LoadLocalDB("SQL_SelSend3", new string[] { _sRequestId });
																if (_ars1.IsSucceed)
																{
																	DataTable _dt1 = _ars1.Data as DataTable;
																	_row = _dt1.Rows[0];
																	sMsgDivCd = _row["H2GUBN"].ToString().Trim();

																	// Suppose the first attempt still reads "S" and the
																	// second reads another value. Then success is
																	// recorded with k at 2, and the loop exits.
																	if (!sMsgDivCd.Equals("S"))
																	{
																		isSucceed = true;
																		_sendCount++;
																		break;
																	}
																}
																else
																{
																	rs.AddResult(_ars1);
																	break;
																}
															}
															else
															{
																rs.AddResult(_ars1);
																break;
															}
														}

														// k reaches 0 only when all three attempts saved
														// successfully but H2GUBN stayed "S". A failed save
														// or read breaks out earlier, with its result
														// already recorded.
														if (k == 0)
														{
															rs.AddWarning("판독문이 적용되지 않았습니다.", string.Format("UID={0}", _sRequestId));
														}
													}
													else
													{
														isSucceed = true;
														rs.AddInformation("이전 판독문과 같음", string.Format("UID={0}", _sRequestId));
													}
												}
												else
												{
													// Any row count other than one, zero included,
													// produces this warning and leaves isSucceed false.
													rs.AddWarning("검색된 자료가 1개 이상입니다.", string.Format("UID={0}\r\nCount={1}", _sRequestId, _dt.Rows.Count));
												}
											}
										}
										else
										{
											rs.AddResult(_ars1);
										}

										#endregion

										break;

									case JobAssist.enTarget.SCH:
										#region SCH 전용
										{
											// This branch calls Oracle stored procedures directly
											// on DB_ConnectionString. The connection is opened per
											// report and closed in the finally block below.
											string sConnectionString = Settings.Default.DB_ConnectionString;
											OracleConnection oracleConnection1 = new OracleConnection(sConnectionString);
											try
											{
												oracleConnection1.Open();
												if (oracleConnection1.State == ConnectionState.Open)
												{
													DataTable dt1 = new DataTable();
													OracleCommand command1 = new OracleCommand();
													command1.Connection = oracleConnection1;
													command1.CommandText = "UDP_GET_OUTUID_LIST";
													command1.CommandType = CommandType.StoredProcedure;
													// The request ID is looked up through a procedure
													// that returns a ref cursor. The adapter fills dt1
													// from that cursor.
													command1.Parameters.Add(new OracleParameter("IN_OUTUID", OracleDbType.Varchar2, _sRequestId, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("OUT_RESULT", OracleDbType.RefCursor, ParameterDirection.Output));
													OracleDataAdapter oda = new OracleDataAdapter(command1);
													oda.Fill(dt1);
													oda.Dispose();
													command1.Dispose();

													// Only the first row is used. An empty cursor throws
													// here, the catch records the error, and isSucceed
													// stays false, which stops the loop.
													DataRow row1 = dt1.Rows[0];
													string sPandokno = row1["PANDOK_NO"].ToString();
													string sPatientid = row1["PATIENTID"].ToString();
													string sDocDate = _approveTime.ToString("yyyy-MM-dd");
													string sDocTime = _approveTime.ToString("HHmm");
													string sDocId = sApproverLicenseNo;
													string sDocName = sApprover;
													string sYn = "Y";
													// The escaped default text is sent as the opinion,
													// with an empty conclusion and the confirmation flag
													// "Y".
													string sOpinion = strResult;
													string sConc = "";
													string sFkocs = row1["FKOCS"].ToString();
													string sStudyInstanceUid = row1["STUDYINSTANCEUID"].ToString();

													object olblresult = new object();
													command1 = new OracleCommand();
													command1.Connection = oracleConnection1;
													command1.CommandText = "UDP_SET_OUTREQUEST_PANDOK";
													command1.CommandType = CommandType.StoredProcedure;

													command1.Parameters.Add(new OracleParameter("PANDOK_NO", OracleDbType.Varchar2, sPandokno, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("PATIENTID", OracleDbType.Varchar2, sPatientid, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("PATDOK_DATE", OracleDbType.Varchar2, sDocDate, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("PANDOK_TIME", OracleDbType.Varchar2, sDocTime, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("DOCTOR_ID", OracleDbType.Varchar2, sDocId, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("DOCTOR_NAME", OracleDbType.Varchar2, sDocName, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("PANDOK_CONFIRM", OracleDbType.Varchar2, sYn, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("PANDOK_TEXT", OracleDbType.Varchar2, sOpinion, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("PANDOK_CONCLUSION", OracleDbType.Varchar2, sConc, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("FKOCS", OracleDbType.Varchar2, sFkocs, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("STUDYINSTANCEUID", OracleDbType.Varchar2, sStudyInstanceUid, ParameterDirection.Input));
													command1.Parameters.Add(new OracleParameter("OUT_RESULT", OracleDbType.Varchar2, 128, olblresult, ParameterDirection.Output));

													// The second procedure is run through an adapter
													// Fill on the same connection.
													oda = new OracleDataAdapter(command1);
													oda.Fill(dt1);
													oda.Dispose();
													command1.Dispose();

													// Success is set once both procedures have run
													// without an exception. _sendCount is not
													// incremented in this branch.
													isSucceed = true;
												}
											}
											catch (Exception ex)
											{
												rs.AddError("Error[LoadResult:SCH]", ex.ToString());
											}
											finally
											{
												if (oracleConnection1 != null)
												{
													if (oracleConnection1.State == ConnectionState.Open)
													{
														oracleConnection1.Close();
													}
													oracleConnection1.Dispose();
													oracleConnection1 = null;
												}
											}
										}
										#endregion

										break;

									case JobAssist.enTarget.TechheimOracle:
										#region [Techheim - Oracle]
										// Wait list fields 0 and 1 supply the numeric study key
										// and the patient ID. The key must parse as an int for the
										// procedure parameters below.
										RemoteClass.CResult _tohrs = JobAssist.LoadLocalWaitList();
										if (_tohrs.IsSucceed)
										{
											Hashtable _ht = _tohrs.Data as Hashtable;
											if (_ht.ContainsKey(_sRequestId))
											{
												string[] _row = _ht[_sRequestId].ToString().Split(new string[] { "___" }, StringSplitOptions.None);
												string _sKey = _row[0];     // 판독 Key : StudyId
												string _sId = _row[1];      // 판독 ID : PatientId

												string sConnectionString = Settings.Default.DB_ConnectionString;
												OracleConnection oracleConnection1 = new OracleConnection(sConnectionString);

												// The OracleDbName setting is the schema prefix for
												// every procedure name in this branch.
												string sAccount = Settings.Default.OracleDbName;

												try
												{
													oracleConnection1.Open();
													if (oracleConnection1.State == ConnectionState.Open)
													{
														string sReport = "";
														OracleCommand command = new OracleCommand();

														#region [UDF_EXIST_USER / UDP_CREATE_USER] 판독의정보 Insert
														// Hospital code YGH skips the reader check and
														// creation entirely.
														if (Settings.Default.HospitalCode.ToUpper() != "YGH")
														{
															// -1 marks a failed check. Only a returned 0
															// triggers creation, so an error here skips creation
															// and the approval still proceeds.
															int iExist = -1;

															try
															{
																command.Connection = oracleConnection1;
																command.CommandText = sAccount + ".UDF_EXIST_USER";
																command.CommandType = CommandType.StoredProcedure;

																OracleParameter paramReturn = new OracleParameter("RETURN", OracleDbType.Int32, ParameterDirection.ReturnValue);
																command.Parameters.Add(paramReturn);
																command.Parameters.Add(new OracleParameter("P_USER", OracleDbType.Varchar2, sApproverLicenseNo, ParameterDirection.Input));

																command.ExecuteNonQuery();
																iExist = int.Parse(paramReturn.Value.ToString());
															}
															catch (Exception ex)
															{
																rs.AddError("오류발생 : 판독의 존재유무 확인", ex.Message);
															}
															finally
															{
																command.Dispose();
															}

															if (iExist == 0)
															{
																try
																{
																	command = new OracleCommand();
																	command.Connection = oracleConnection1;
																	command.CommandText = sAccount + ".UDP_CREATE_USER";
																	command.CommandType = CommandType.StoredProcedure;

																	// The reader's code and name are both sent with a
																	// parameter size of 10.
																	command.Parameters.Add(new OracleParameter("P_CODE", OracleDbType.Varchar2, 10, sApproverLicenseNo, ParameterDirection.Input));
																	command.Parameters.Add(new OracleParameter("P_NAME", OracleDbType.Varchar2, 10, sApprover, ParameterDirection.Input));

																	command.Parameters.Add(new OracleParameter("P_OUT", OracleDbType.Varchar2, ParameterDirection.Output));
																	command.Parameters["P_OUT"].Size = 10;

																	command.ExecuteNonQuery();
																}
																catch (Exception ex)
																{
																	rs.AddError("오류발생 : 판독의 추가", ex.Message);
																}
																finally
																{
																	command.Dispose();
																}
															}
														}
														#endregion

														#region [UDP_APPROVE] 판독결과 및 진행상태값 변경처리
														try
														{
															command = new OracleCommand();

															// Empty parts are replaced with "-" before the
															// report is built. The replacement persists for the
															// rest of this row's processing.
															if (sFinding.Length == 0) sFinding = "-";
															if (sConclusion.Length == 0) sConclusion = "-";
															if (sRecommendation.Length == 0) sRecommendation = "-";

															// sReport is used only in the error log when the
															// approval call fails.
															sReport = string.Format("KEY: {0}\r\nID: {1}\r\nFinding: {2}\r\nConclusion: {3}\r\nRecommendation: {4}\r\nNO: {5}",
																							_sKey, _sId, sFinding, sConclusion, sRecommendation, sApproverLicenseNo);

															command.Connection = oracleConnection1;
															command.CommandText = sAccount + ".UDP_APPROVE";
															command.CommandType = CommandType.StoredProcedure;

															command.Parameters.Add(new OracleParameter("P_STUDY_KEY", OracleDbType.Int32, int.Parse(_sKey), ParameterDirection.Input));
															command.Parameters.Add(new OracleParameter("P_PATIENTID", OracleDbType.Varchar2, 50, _sId, ParameterDirection.Input));
															// IsJoinOpinion selects between one combined report
															// text parameter and three separate part parameters.
															if (Settings.Default.IsJoinOpinion)
															{
																string strReportText = "";
																// The match succeeds when the upper-cased hospital
																// code appears anywhere inside the literal
																// "YGH,IYUN,GH". The "SAM" test below works the same
																// way against "SAM".
																if ("YGH,IYUN,GH".IndexOf(Settings.Default.HospitalCode.ToUpper()) > -1)
																{
																	strReportText = string.Format("[Finding]\r\n{0}\r\n[Conclusion]\r\n{1}\r\n[Recommendation]\r\n{2}\r\n\r\nApproved by {3}\r\n",
																						sFinding, sConclusion, sRecommendation, sApprover);
																}
																else if ("SAM".IndexOf(Settings.Default.HospitalCode.ToUpper()) > -1)
																{
																	strReportText = string.Format("[Finding]\r\n{0}\r\n[Conclusion]\r\n{1}\r\n[Recommendation]\r\n{2}\r\n\r\nLicenseNo {4}\r\n\r\nApproved by {3}\r\n",
																						sFinding, sConclusion, sRecommendation, sApprover, sApproverLicenseNo);
																}
																else
																{
																	strReportText = string.Format("[Finding]\r\n{0}\r\n[Conclusion]\r\n{1}\r\n[Recommendation]\r\n{2}\r\n", sFinding, sConclusion, sRecommendation);
																}
																command.Parameters.Add(new OracleParameter("P_REPORTTEXT", OracleDbType.Varchar2, 2048, strReportText, ParameterDirection.Input));
															}
															else
															{
																command.Parameters.Add(new OracleParameter("P_FINDING", OracleDbType.Varchar2, 1024, sFinding, ParameterDirection.Input));
																command.Parameters.Add(new OracleParameter("P_CONCLUSION", OracleDbType.Varchar2, 1024, sConclusion, ParameterDirection.Input));
																command.Parameters.Add(new OracleParameter("P_RECOMMANDATION", OracleDbType.Varchar2, 1024, sRecommendation, ParameterDirection.Input));
															}
															command.Parameters.Add(new OracleParameter("P_USERID", OracleDbType.Varchar2, 50, sApproverLicenseNo, ParameterDirection.Input));
															command.Parameters.Add(new OracleParameter("P_STATUS", OracleDbType.Int32, 2, ParameterDirection.Input));
															command.Parameters.Add(new OracleParameter("P_OUT", OracleDbType.Varchar2, ParameterDirection.Output));
															command.Parameters["P_OUT"].Size = 1024;

															int iResult = command.ExecuteNonQuery();

															JobAssist.SaveLocalWaitList(_ht);
															isSucceed = true;
														}
														catch (Exception ex)
														{
															rs.AddError("중단", "판독소견서 등록");
															rs.AddError("오류발생[LoadResult_TechheimOracle]", ex.Message);
															rs.AddError("===>", sReport);
															// This break inside the catch leaves the switch. The
															// finally blocks still dispose the command and the
															// connection, the history insert is skipped, and
															// isSucceed stays false, so the loop stops.
															break;
														}
														finally
														{
															command.Dispose();
														}
														#endregion

														#region rt_study_hist 삽입
														// The history entry is written with status "C" and
														// the approval time. A failure here is logged but
														// does not undo the success already set.
														command = new OracleCommand();
														try
														{
															command.Connection = oracleConnection1;
															command.CommandText = sAccount + ".UDP_INSERT_REMOTEHISTORY";
															command.CommandType = CommandType.StoredProcedure;

															command.Parameters.Add(new OracleParameter("P_STUDYID", OracleDbType.Int32, int.Parse(_sKey), ParameterDirection.Input));
															command.Parameters.Add(new OracleParameter("P_STATUS", OracleDbType.Varchar2, 5, "C", ParameterDirection.Input));
															command.Parameters.Add(new OracleParameter("P_REPORTDATE", OracleDbType.Date, _approveTime, ParameterDirection.Input));

															command.Parameters.Add(new OracleParameter("P_OUT", OracleDbType.Varchar2, ParameterDirection.Output));
															command.Parameters["P_OUT"].Size = 100;

															command.ExecuteNonQuery();
														}
														catch (Exception ex)
														{
															rs.AddError("Error[UDP_INSERT_REMOTEHISTORY]", ex.Message);
														}
														finally
														{
															command.Dispose();
														}
														#endregion
													}
												}
												catch (Exception ex)
												{
													rs.AddError("Error[LoadResult_TechheimOracle]", ex.Message);
												}
												finally
												{
													oracleConnection1.Clone();
													oracleConnection1.Dispose();
												}
											}
											else
											{
												// A request ID missing from the wait list is
												// recorded as an error together with the full
												// report, and the loop stops.
												rs.AddError("[LoadResult_TechheimOracle]판독결과에 해당하는 UID가 존재하지 않습니다.", string.Format("UID: {0}\r\nLicenseNo: {1}/{5}\r\nFinding: {2}\r\nConclusion: {3}\r\nRecommendation: {4}", _sRequestId, sApproverLicenseNo, sFinding, sConclusion, sRecommendation, sApprover));
											}
										}
										else
										{
											rs.AddResult(_tohrs);
											_tohrs.Dispose();
										}

										#endregion

										break;

									case JobAssist.enTarget.ELTERA:
										#region [ELTERA - Oracle]
										// Here wait list field 0 is the accession number, which
										// drives the first query.
										RemoteClass.CResult _kahprs = JobAssist.LoadLocalWaitList();
										if (_kahprs.IsSucceed)
										{
											Hashtable _ht = _kahprs.Data as Hashtable;
											if (_ht.ContainsKey(_sRequestId))
											{
												string[] _row = _ht[_sRequestId].ToString().Split(new string[] { "___" }, StringSplitOptions.None);
												string _sKey = _row[0];     // 판독 AccessionNumber
												string _sId = _row[1];      // 판독 PatientID

												string sConnectionString = Settings.Default.DB_ConnectionString;
												OracleConnection oracleConnection1 = new OracleConnection(sConnectionString);

												string sSql = "";

												try
												{
													oracleConnection1.Open();
													if (oracleConnection1.State == ConnectionState.Open)
													{
														OracleDataAdapter oda = null;

														try
														{
															DataTable dt1 = new DataTable();

															#region 판독정보 갱신
															// The settings SQL template is filled with the
															// quote-doubled key, and the final text is logged
															// through JobAssist.ShowResult before it runs.
															sSql = string.Format(Settings.Default.SQL_SelPacsList1, _sKey.Replace("'", "''"));
															JobAssist.ShowResult(sSql, "SQL:SQL_SelPacsList1", false);
															oda = new OracleDataAdapter(sSql, oracleConnection1);
															oda.Fill(dt1);
															oda.Dispose();
															oda = null;

															if (dt1.Rows.Count > 0)
															{
																int iCount = dt1.Rows.Count;
																// Only exactly one match continues. More than one
																// match gives a warning, and none gives a separate
																// warning.
																if (iCount.Equals(1))
																{
																	try
																	{
																		DataTable dt2 = new DataTable();

																		string sJDate = dt1.Rows[0]["JDATE"].ToString();
																		string sJUmin = dt1.Rows[0]["JUMIN"].ToString();
																		// JDATE is parsed and rewritten as yyyy-MM-dd, so
																		// the following templates always receive the same
																		// date format whatever the column returned.
																		DateTime _dtJDate = DateTime.Parse(sJDate);
																		sJDate = _dtJDate.ToString("yyyy-MM-dd");

																		sSql = string.Format(Settings.Default.SQL_SelPacsList2, sJDate, sJUmin.Replace("'", "''"));
																		JobAssist.ShowResult(sSql, "SQL:SQL_SelPacsList2", false);
																		oda = new OracleDataAdapter(sSql, oracleConnection1);
																		oda.Fill(dt2);
																		oda.Dispose();
																		oda = null;

																		if (dt2.Rows.Count > 0)
																		{
																			// Each row matched by date and JUMIN is processed
																			// separately, keyed by CORPCODE and SEQNO.
																			foreach (DataRow item in dt2.Rows)
																			{
																				string sCorp = item["CORPCODE"].ToString();
																				string sSeq = item["SEQNO"].ToString();
																				DataTable dt3 = new DataTable();

																				sSql = string.Format(Settings.Default.SQL_SelPacsList3, sJDate, sCorp.Replace("'", "''"), sSeq.Replace("'", "''"));
																				JobAssist.ShowResult(sSql, "SQL:SQL_SelPacsList3", false);
																				oda = new OracleDataAdapter(sSql, oracleConnection1);
																				oda.Fill(dt3);
																				oda.Dispose();
																				oda = null;

																				// iDel starts at 1 so that a row with no existing
																				// report lines goes straight to the insert.
																				int iDel = 1;
																				if (dt3.Rows.Count > 0)
																				{
																					OracleCommand comm = null;

																					try
																					{
																						sSql = string.Format(Settings.Default.SQL_DelPacsList1, sJDate, sCorp, sSeq);
																						JobAssist.ShowResult(sSql, "SQL:SQL_DelPacsList1", false);
																						comm = new OracleCommand(sSql, oracleConnection1);
																						// When report lines exist, they are deleted first.
																						// If no row is deleted, iDel is 0 and the insert for
																						// this row is skipped.
																						iDel = comm.ExecuteNonQuery();
																						JobAssist.ShowResult("Deleted rows : " + iDel, "SQL:SQL_DelPacsList1", false);
																					}
																					catch (Exception ex)
																					{
																						rs.AddError("Error : " + ex.Message, ex.ToString());
																					}
																					finally
																					{
																						if (comm != null)
																						{
																							comm.Dispose();
																							comm = null;
																						}
																					}
																				}

																				if (iDel > 0)
																				{
																					// This text ends with the reader's name on its own
																					// labelled line, and its quotes are doubled for the
																					// SQL templates.
																					strResult =
																					String.Format("[finding]\r\n{0}\r\n[conclusion]\r\n{1}\r\n[recommendation]\r\n{2}\r\n영상의학과 전문의 {3}", sFinding, sConclusion, sRecommendation, sApprover).Trim().Replace("'", "''");

																					// Each element of the returned array becomes one
																					// inserted line.
																					string[] lineplacement = GetLinePlacement("", strResult);

																					OracleCommand commIns = null;

																					try
																					{
																						int iLine = 0;
																						int iIns = 0;

																						commIns = new OracleCommand();
																						commIns.Connection = oracleConnection1;
																						commIns.CommandType = CommandType.Text;

																						foreach (string sLine in lineplacement)
																						{
																							iLine += 1;

																							sSql = string.Format(Settings.Default.SQL_InsPacsList1,
																								sJDate, sSeq, sCorp, iLine.ToString().PadLeft(2, '0'), sLine);
																							JobAssist.ShowResult(sSql, "SQL:SQL_InsPacsList1", false);

																							commIns.CommandText = sSql;
																							// One command object is reused, with only its text
																							// changed per line. The affected row counts are
																							// summed for the log.
																							iIns += commIns.ExecuteNonQuery();
																						}

																						JobAssist.ShowResult("Inserted row : " + iIns, "SQL:SQL_InsPacsList1", false);

																						// isSucceed becomes true once any matched row has
																						// all its lines inserted.
																						isSucceed = true;
																					}
																					catch (Exception ex)
																					{
																						rs.AddError("Error : " + ex.Message, ex.ToString());
																					}
																					finally
																					{
																						if (commIns != null)
																						{
																							commIns.Dispose();
																							commIns = null;
																						}
																					}
																				}
																			}
																		}
																		else
																		{
																			rs.AddWarning("No matching data found.", string.Format("JDATE : {0}\r\nJUMIN : {1}", sJDate, sJUmin));
																		}
																	}
																	catch (Exception ex)
																	{
																		rs.AddError("Error : " + ex.Message, ex.ToString());
																	}
																}
																else
																{
																	rs.AddWarning("Two or more data.", string.Format("Count : {0}", dt1.Rows.Count));
																}
															}
															else
															{
																rs.AddWarning("No matching data found.", string.Format("AccessionNumber : {0}", _sKey));
															}
															#endregion
														}
														catch (Exception ex)
														{
															rs.AddError("Error : " + ex.Message, ex.ToString());
														}
														finally
														{
															if (oda != null)
															{
																oda.Dispose();
																oda = null;
															}
														}
													}
												}
												catch (Exception ex)
												{
													rs.AddError("Error[LoadResult_ELTERA]", ex.Message);
												}
												finally
												{
													oracleConnection1.Clone();
													oracleConnection1.Dispose();
												}
											}
											else
											{
												rs.AddError("[LoadResult_ELTERA]No corresponding UID.", string.Format("UID: {0}\r\nLicenseNo: {1}/{5}\r\nFinding: {2}\r\nConclusion: {3}\r\nRecommendation: {4}", _sRequestId, sApproverLicenseNo, sFinding, sConclusion, sRecommendation, sApprover));
											}
										}
										else
										{
											rs.AddResult(_kahprs);
											_kahprs.Dispose();
										}

										#endregion

										break;

									case JobAssist.enTarget.TALLENIA:
										#region UID로 의뢰정보 조회 후 판독결과 갱신

										// The checks match the EvdeLin branch, but without
										// retries. Zero rows produce no message and leave
										// isSucceed false.
										RemoteClass.CResult _tallenia = JobAssist.LoadLocalDB("SQL_SelSend3", new string[] { _sRequestId });
										if (_tallenia.IsSucceed)
										{
											DataTable _dt = _tallenia.Data as DataTable;

											if (_dt != null)
											{
												if (_dt.Rows.Count == 1)
												{
													DataRow _row = _dt.Rows[0];
													string sMsgDivCd = _row["H2GUBN"].ToString().Trim();
													string sStatus = _row["H2RSLT"].ToString().Trim();

													if (!sStatus.Equals(strResult) || !Settings.Default.SameCheck_Approved)
													{
														_tallenia = JobAssist.SaveLocalDB("SQL_UpdResult", new string[] { _sRequestId, strResult, _approveTime.ToString("yyyyMMddHHmmss"), sApproverLicenseNo });
														if (_tallenia.IsSucceed)
														{
															isSucceed = true;
															_sendCount++;
														}
														else
														{
															rs.AddResult(_tallenia);
														}
													}
													else
													{
														isSucceed = true;
														rs.AddInformation("이전 판독문과 같음", string.Format("UID={0}", _sRequestId));
													}
												}
												else if (_dt.Rows.Count > 1)
												{
													rs.AddWarning("검색된 자료가 1개 이상입니다.", string.Format("UID={0}\r\nCount={1}", _sRequestId, _dt.Rows.Count));
												}
											}
										}
										else
										{
											rs.AddResult(_tallenia);
										}

										#endregion

										break;

									case JobAssist.enTarget.FUJI:
										#region 판독결과 저장 및 의뢰 상태값 갱신

										// The Temp table is read through LoadMdb using the
										// quote-doubled request ID.
										RemoteClass.CResult _fjrs = JobAssist.LoadMdb("select EXAMID, PATID from Temp where REQID='" + _sRequestId.Replace("'", "''") + "'");
										// An empty lookup gets an error added to the same result
										// before IsSucceed is tested again.
										if (_fjrs.IsSucceed && (_fjrs.Data as DataTable).Rows.Count == 0) _fjrs.AddError("[LoadResult_FUJI]No corresponding UID.", string.Format("UID: {0}", _sRequestId));
										if (_fjrs.IsSucceed)
										{
											DataTable _dt = _fjrs.Data as DataTable;
											DateTime dtNow = DateTime.Now;
											// One timestamp to the millisecond keys both of the
											// following writes, which ties the stored result to
											// the status update.
											string sFlagIndex = dtNow.ToString("yyyyMMddHHmmssfff");
											string sExamId = _dt.Rows[0]["EXAMID"].ToString();
											string sPatId = _dt.Rows[0]["PATID"].ToString();
											string sResultDate = _approveTime.ToString("yyyyMMddHHmmss");

											// The three steps run in order, each only after the
											// previous one succeeded. The result is saved, the
											// request is updated, and finally the Temp row is
											// marked 'C'.
											_fjrs = JobAssist.SaveLocalDB("SQL_SelSend3", new string[] { sFlagIndex, sPatId, sResultDate, strResult, sApproverLicenseNo });
											if (_fjrs.IsSucceed)
											{
												_fjrs = JobAssist.SaveLocalDB("SQL_UpdResult", new string[] { sFlagIndex, sPatId, sExamId });
												if (_fjrs.IsSucceed)
												{
													_fjrs = JobAssist.LoadMdb("update Temp set STATUS='C' where EXAMID='" + sExamId.Replace("'", "''") + "' and PATID='" + sPatId.Replace("'", "''") + "'");
													if (_fjrs.IsSucceed)
													{
														isSucceed = true;
														_sendCount++;
													}
													else
													{
														rs.AddResult(_fjrs);
													}
												}
												else
												{
													rs.AddResult(_fjrs);
												}
											}
											else
											{
												rs.AddResult(_fjrs);
											}
										}
										else
										{
											rs.AddResult(_fjrs);
										}

										#endregion

										break;

									case JobAssist.enTarget.WUXI:
										#region UID로 의뢰정보 조회 후 판독결과 갱신

										// Same logic as the TALLENIA branch: exactly one row is
										// required, and more than one gives a warning.
										RemoteClass.CResult _wx1 = JobAssist.LoadLocalDB("SQL_SelSend3", new string[] { _sRequestId });
										if (_wx1.IsSucceed)
										{
											DataTable _dt = _wx1.Data as DataTable;
											if (_dt != null)
											{
												if (_dt.Rows.Count == 1)
												{
													DataRow _row = _dt.Rows[0];
													string sMsgDivCd = _row["H2GUBN"].ToString().Trim();
													string sStatus = _row["H2RSLT"].ToString().Trim();

													if (!sStatus.Equals(strResult) || !Settings.Default.SameCheck_Approved)
													{
														_wx1 = JobAssist.SaveLocalDB("SQL_UpdResult", new string[] { _sRequestId, strResult, _approveTime.ToString("yyyyMMddHHmmss"), sApproverLicenseNo });
														if (_wx1.IsSucceed)
														{
															isSucceed = true;
															_sendCount++;
														}
														else
														{
															rs.AddResult(_wx1);
														}
													}
													else
													{
														isSucceed = true;
														rs.AddInformation("이전 판독문과 같음", string.Format("UID={0}", _sRequestId));
													}
												}
												else if (_dt.Rows.Count > 1)
												{
													rs.AddWarning("검색된 자료가 1개 이상입니다.", string.Format("UID={0}\r\nCount={1}", _sRequestId, _dt.Rows.Count));
												}
											}
										}
										else
										{
											rs.AddResult(_wx1);
										}

										#endregion

										break;

									case JobAssist.enTarget.HDXMSSQL:
										#region UID로 의뢰정보 조회 후 판독결과 갱신

										RemoteClass.CResult _xmssql = JobAssist.LoadLocalDB("SQL_SelSend3", new string[] { _sRequestId });
										if (_xmssql.IsSucceed)
										{
											DataTable _dt = _xmssql.Data as DataTable;
											if (_dt != null)
											{
												if (_dt.Rows.Count == 1)
												{
													DataRow _row = _dt.Rows[0];
													string sStatus = _row["H2RSLT"].ToString().Trim();

													if (!sStatus.Equals(strResult) || !Settings.Default.SameCheck_Approved)
													{
														// This target receives only the date part of the
														// approval time.
														_xmssql = JobAssist.SaveLocalDB("SQL_UpdResult", new string[] { _sRequestId, strResult, _approveTime.ToString("yyyyMMdd"), sApproverLicenseNo });
														if (_xmssql.IsSucceed)
														{
															isSucceed = true;
															_sendCount++;
														}
														else
														{
															rs.AddResult(_xmssql);
														}
													}
													else
													{
														isSucceed = true;
														// Identical text is logged as a warning here rather
														// than information, but it still counts as success.
														rs.AddWarning("이전 판독문과 같음", string.Format("UID={0}", _sRequestId));
													}
												}
												else if (_dt.Rows.Count > 1)
												{
													rs.AddWarning("검색된 자료가 1개 이상입니다.", string.Format("UID={0}\r\nCount={1}", _sRequestId, _dt.Rows.Count));
												}
											}
										}
										else
										{
											rs.AddResult(_xmssql);
										}

										#endregion
										break;

									case JobAssist.enTarget.Dirams:
										#region 의뢰정보 조회 후 판독결과 등록
										string sAccessionNo = "";
										string sPatientId = "";

										try
										{
											// ACCESSIONNO and PATIENTID come from the first row of
											// the Access DB lookup. An exception is recorded, and
											// the insert below still runs.
											RemoteClass.CResult _drs = JobAssist.LoadAccDB("SQL_SelPacsList1", new string[] { _sRequestId });
											if (_drs.IsSucceed)
											{
												if (_drs.DataStyle == RemoteClass.CResult.enDataStyle.DataTable)
												{
													DataTable _dt = _drs.Data as DataTable;
													DataRow _row = _dt.Rows[0];
													int iRows = _dt.Rows.Count;
													sAccessionNo = _row["ACCESSIONNO"].ToString();
													sPatientId = _row["PATIENTID"].ToString();
												}
											}
										}
										catch (Exception ex)
										{
											rs.AddError("ERROR(select from ACCDB)", ex.Message);
										}

										string strConnectionStringDirams = Settings.Default.DB_ConnectionString;
										OracleConnection OracleConnectionDirams = new OracleConnection(strConnectionStringDirams);

										try
										{
											OracleConnectionDirams.Open();
											if (OracleConnectionDirams.State == ConnectionState.Open)
											{
												OracleCommand _comm = new OracleCommand();
												try
												{
													// The settings template receives 16 positional
													// arguments. String values are quote-doubled here,
													// and strResult is passed as is because its quotes
													// were already doubled when it was built.
													string _sql = string.Format(Settings.Default.SQL_InsPacsList3, sAccessionNo.Replace("'", "''"), "", "", sPatientId.Replace("'", "''"), "240", "OUTRD", "외부판독", "", sApproverLicenseNo.Replace("'", "''"), sApprover.Replace("'", "''"), _approveTime.ToString("yyyyMMddHHmmss"), "", "", "", strResult, "");
													_comm.CommandText = _sql;
													_comm.Connection = OracleConnectionDirams;
													_comm.ExecuteNonQuery();

													isSucceed = true;
													_sendCount++;
												}
												catch (Exception ex)
												{
													rs.AddError("ERROR(insert into HUMIRSMT)", ex.Message);
												}
												finally
												{
													_comm.Dispose();
													_comm = null;
												}
											}
										}
										catch (Exception ex)
										{
											rs.AddError("ERROR(Oracle Connection)", ex.Message);
										}
										finally
										{
											OracleConnectionDirams.Close();
											OracleConnectionDirams = null;
										}

										#endregion
										break;

									case JobAssist.enTarget.TechheimMssql:
										#region [Techheim - Mssql]
										// Wait list field 0 is the numeric study key and field 1
										// is the patient ID, as in the Oracle variant.
										RemoteClass.CResult _tmsrs = JobAssist.LoadLocalWaitList();
										if (_tmsrs.IsSucceed)
										{
											Hashtable _ht = _tmsrs.Data as Hashtable;
											if (_ht.ContainsKey(_sRequestId))
											{
												string[] _row = _ht[_sRequestId].ToString().Split(new string[] { "___" }, StringSplitOptions.None);
												string _sKey = _row[0];     // 판독 Key : StudyId
												string _sId = _row[1];      // 판독 ID : PatientId

												string sConnectionString = Settings.Default.DB_ConnectionString;

												SqlConnection sqlConnection1 = new SqlConnection(sConnectionString);

												// The OracleDbName setting is also the schema prefix
												// for the SQL Server function and procedures.
												string sAccount = Settings.Default.OracleDbName;
												string sSql = "";

												try
												{
													sqlConnection1.Open();
													if (sqlConnection1.State == ConnectionState.Open)
													{
														#region [UDP_CreateUser] 판독의정보 Insert

														SqlCommand command = new SqlCommand();
														int iResult = -1;

														try
														{
															// The user check calls a scalar function through a
															// parameterized SELECT. Its result must parse as an
															// int.
															sSql = string.Format("select {0}.UDF_EXIST_USER(@P_USER)", sAccount);
															command.CommandText = sSql;
															command.Connection = sqlConnection1;
															command.CommandType = CommandType.Text;

															command.Parameters.AddWithValue("@P_USER", sApproverLicenseNo); // 판독의 코드 (20글자 이내)

															object oResult = command.ExecuteScalar();
															// Only a result of 0 creates the reader. -1 remains
															// after a failed check, which skips creation.
															iResult = int.Parse(oResult.ToString());
														}
														catch (Exception ex)
														{
															rs.AddError("오류발생 : 판독의 존재유무 확인", ex.Message);
														}
														finally
														{
															command.Dispose();
														}

														if (iResult == 0)
														{
															try
															{
																command = new SqlCommand();
																command.Connection = sqlConnection1;
																command.CommandText = sAccount + ".UDP_CREATE_USER";
																command.CommandType = CommandType.StoredProcedure;

																command.Parameters.Add(new SqlParameter("@P_CODE", SqlDbType.VarChar, 20)); // 판독의 코드 (20글자 이내)
																command.Parameters.Add(new SqlParameter("@P_NAME", SqlDbType.VarChar, 20)); // 판독의 성명 (20글자 이내)

																command.Parameters["@P_CODE"].Value = sApproverLicenseNo;
																command.Parameters["@P_NAME"].Value = sApprover;

																command.Parameters.Add(new SqlParameter("@P_OUT", SqlDbType.VarChar, 1000));
																command.Parameters["@P_OUT"].Direction = ParameterDirection.Output;

																int _iResult = command.ExecuteNonQuery();
															}
															catch (Exception ex)
															{
																rs.AddError("오류발생 : 판독의 추가", ex.Message);
															}
															finally
															{
																command.Dispose();
															}
														}
														#endregion

														#region [UDP_APPROVE] 판독결과 및 진행상태값 변경처리
														try
														{
															command = new SqlCommand();

															if (sFinding.Length == 0) sFinding = "-";
															if (sConclusion.Length == 0) sConclusion = "-";
															if (sRecommendation.Length == 0) sRecommendation = "-";

															// strResult is overwritten with a keyed text that is
															// used only in the error log if the approval call
															// throws.
															strResult = string.Format("KEY: {0}\r\nID: {1}\r\nFinding: {2}\r\nConclusion: {3}\r\nRecommendation: {4}\r\nNO: {5}",
																							_sKey, _sId, sFinding, sConclusion, sRecommendation, sApproverLicenseNo);

															command.Connection = sqlConnection1;
															command.CommandText = sAccount + ".UDP_APPROVE";
															command.CommandType = CommandType.StoredProcedure;

															command.Parameters.Add(new SqlParameter("@P_STUDY_KEY", SqlDbType.Int));
															command.Parameters["@P_STUDY_KEY"].Value = int.Parse(_sKey);

															command.Parameters.Add(new SqlParameter("@P_PATIENTID", SqlDbType.VarChar, 50));
															command.Parameters["@P_PATIENTID"].Value = _sId;

															// The report text has section headers but no
															// approver lines.
															string sReportText = string.Format("[Finding]\r\n{0}\r\n[Conclusion]\r\n{1}\r\n[Recommendation]\r\n{2}\r\n",
																sFinding, sConclusion, sRecommendation);

															command.Parameters.Add(new SqlParameter("@P_REPORTTEXT", SqlDbType.VarChar, 4000));
															command.Parameters["@P_REPORTTEXT"].Value = sReportText;

															command.Parameters.Add(new SqlParameter("@P_USERID", SqlDbType.VarChar, 50));
															command.Parameters["@P_USERID"].Value = sApproverLicenseNo;

															command.Parameters.Add(new SqlParameter("@P_STATUS", SqlDbType.Int));
															command.Parameters["@P_STATUS"].Value = 2;

															command.Parameters.Add(new SqlParameter("@P_OUT", SqlDbType.VarChar, 50));
															command.Parameters["@P_OUT"].Direction = ParameterDirection.Output;

															int _iResult = command.ExecuteNonQuery();

															JobAssist.SaveLocalWaitList(_ht);
															isSucceed = true;
														}
														catch (Exception ex)
														{
															rs.AddError("중단", "판독소견서 등록");
															rs.AddError("오류발생[LoadResult_TechheimMssql]", ex.Message);
															rs.AddError("===>", strResult);
															// The break leaves the switch with isSucceed false.
															// The outer finally still disposes the connection,
															// and the loop stops at this report.
															break;
														}
														finally
														{
															command.Dispose();
														}
														#endregion
													}
												}
												catch (Exception ex)
												{
													rs.AddError("오류발생[LoadResult_TechheimMssql]", ex.Message);
												}
												finally
												{
													sqlConnection1.Dispose();
												}
											}
											else
											{
												rs.AddError("[LoadResult_TechheimMssql]판독결과에 해당하는 UID가 존재하지 않습니다.", string.Format("UID: {0}\r\nLicenseNo: {1}\r\nFinding: {2}\r\nConclusion: {3}\r\nRecommendation: {4}", _sRequestId, sApproverLicenseNo, sFinding, sConclusion, sRecommendation));
											}
										}
										else
										{
											rs.AddResult(_tmsrs);
											_tmsrs.Dispose();
										}

										#endregion
										break;
									case JobAssist.enTarget.TechheimMssqlOld:
										#region [Techheim - Mssql - Old]
										RemoteClass.CResult _tmsOldrs = JobAssist.LoadLocalWaitList();
										if (_tmsOldrs.IsSucceed)
										{
											Hashtable _ht = _tmsOldrs.Data as Hashtable;
											if (_ht.ContainsKey(_sRequestId))
											{
												string[] _row = _ht[_sRequestId].ToString().Split(new string[] { "___" }, StringSplitOptions.None);
												string _sKey = _row[0];     // 판독 Key : StudyId
												string _sId = _row[1];      // 판독 ID : PatientId
												// The file path is named by the study key under a
												// fixed folder, with no extension, and an existing
												// file is overwritten.
												string _sFN = string.Format(@"C:\Remote\{0}", _sKey);

												string _sResult = string.Format("[Finding]\r\n{0}\r\n[Conclusion]\r\n{1}\r\n[Recommendation]\r\n{2}\r\n\r\nApproved by {3}   {4}",
													sFinding, sConclusion, sRecommendation, sApprover, _approveTime.ToString("yyyy-MM-dd HH:mm:ss"));
												bool _bWritten = false;
												try
												{
													File.WriteAllText(_sFN, _sResult, Encoding.Default);
													_bWritten = true;
												}
												catch (Exception ex)
												{
													rs.AddError("오류발생[LoadResult_TechheimMssqlOld]", ex.Message);
												}
												finally
												{
													// A report that was not written is neither exported nor counted.
													if (_bWritten)
													{
														// The export program receives the study key, the
														// license number and the study key again, and runs
														// only after the file was written.
														string _sArg = string.Format("{0} {1} {2}", _sKey, sApproverLicenseNo, _sKey);
														RunXrayExportApp(_sArg);

														isSucceed = true;
													}
												}
											}
											else
											{
												rs.AddError("[LoadResult_TechheimMssql]판독결과에 해당하는 UID가 존재하지 않습니다.", string.Format("UID: {0}\r\nLicenseNo: {1}\r\nFinding: {2}\r\nConclusion: {3}\r\nRecommendation: {4}", _sRequestId, sApproverLicenseNo, sFinding, sConclusion, sRecommendation));
											}
										}
										else
										{
											rs.AddResult(_tmsOldrs);
											_tmsOldrs.Dispose();
										}

										#endregion
										break;

									case JobAssist.enTarget.Ray:
										#region Ray

										DataTable _rayDT = new DataTable();
										string sConn = Settings.Default.DB_ConnectionString;
										NpgsqlConnection npgsqlConn1 = new NpgsqlConnection(sConn);
										try
										{
											RemoteClass.CResult _nrs = JobAssist.GetServerValue("URL_Opinion", _param);

											npgsqlConn1.Open();
											if (npgsqlConn1.State == ConnectionState.Open)
											{
												#region Select DB
												// The request ID is quote-doubled and appended as a
												// quoted literal after the SQL_SelSend3 text from
												// settings.
												string sql = string.Format("{0} '{1}'", Settings.Default.SQL_SelSend3, _sRequestId.Replace("'", "''"));
												NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(sql, npgsqlConn1);
												adapter.Fill(_rayDT);
												adapter.Dispose();
												#endregion

												if (_rayDT != null && _rayDT.Rows.Count > 0)
												{
													#region Update DB
													for (int n = 0; n < _rayDT.Rows.Count; n++)
													{
														DataRow _row = _rayDT.Rows[n];
														string sDbFInding = _row["H2RSLT_F"].ToString().Trim();
														string sDbConclusion = _row["H2RSLT_C"].ToString().Trim();
														string sDbRecommendation = _row["H2RSLT_R"].ToString().Trim();

														// The three parts are compared separately with their
														// trimmed database columns, under the same
														// SameCheck_Approved rule as the other branches.
														if (!(sDbFInding.Equals(sFinding) && sDbConclusion.Equals(sConclusion) && sDbRecommendation.Equals(sRecommendation)) || !Settings.Default.SameCheck_Approved)
														{
															// Placeholders {0} to {7} are replaced as plain
															// text, one after another, with quote-doubled values
															// and the approval time formatted as "yyyy-MM-dd
															// HH:mm:ss".
															sql = Settings.Default.SQL_UpdResult;
															sql = sql.Replace("{0}", sFinding.Replace("'", "''"));
															sql = sql.Replace("{1}", sConclusion.Replace("'", "''"));
															sql = sql.Replace("{2}", sRecommendation.Replace("'", "''"));
															sql = sql.Replace("{3}", _approveTime.ToString("yyyy-MM-dd HH:mm:ss"));
															sql = sql.Replace("{4}", sApprover.Replace("'", "''"));
															sql = sql.Replace("{5}", sApproverLicenseNo.Replace("'", "''"));
															sql = sql.Replace("{6}", _result);
															sql = sql.Replace("{7}", _sRequestId.Replace("'", "''"));

															NpgsqlCommand _ncomm = new NpgsqlCommand(sql, npgsqlConn1);
															int _iResult = _ncomm.ExecuteNonQuery();

															// Success means at least one row was updated. With
															// several matching rows, the last row's outcome
															// decides isSucceed.
															isSucceed = _iResult > 0;
															if (isSucceed) _sendCount++;
														}
														else
														{
															isSucceed = true;
															rs.AddInformation("이전 판독문과 같음", string.Format("UID={0}", _sRequestId));
														}
													}
													#endregion
												}
											}
										}
										catch (Exception ex)
										{
											rs.AddError("오류발생[Loadresult Ray]", ex.ToString());
										}
										finally
										{
											npgsqlConn1.Dispose();
										}
										#endregion

										break;
									default:
										// An unlisted target leaves isSucceed false, so only a
										// warning is recorded and the loop stops at the first
										// report.
										rs.AddWarning("[LoadResult]지정된 Target이 없음", string.Format("TARGET={0}", JobAssist.GetTarget().ToString()));
										break;
								}

								if (isSucceed)
								{
									// The checkpoint is saved at once, one second after the
									// approval time, so 10:15:30 becomes "10:15:31". A later
									// failure in this call then does not re-apply the reports
									// already done.
									Settings.Default.Result_Date = _approveTime.AddSeconds(1).ToString("yyyy-MM-dd HH:mm:ss");
									Settings.Default.Save();

									// Progress is reported as the approval time and the number of
									// rows handled so far out of the sorted total.
									ReceiveMsg(_approveTime, _opinionRows.Length, i + 1);

									JobAssist.IsErrorLoadResult = false;
								}
								else
								{
									// The error flag is set and the loop ends. The checkpoint
									// stays at the last success, so this report is fetched again
									// next time.
									JobAssist.IsErrorLoadResult = true;
									break;
								}
							}
							else // 판독결과 내용 없음
							{
								// The empty report is logged with its request ID and approval
								// time, and processing continues with the next row.
								string sLog = string.Format("RequestId={0}\r\nApproveTime={1}", _sRequestId, _approveTime.ToString("yyyyMMddHHmmss"));
								rs.AddWarning("빈 판독결과가 전송됐습니다.", sLog);
							}
						}
					}
				}
				#endregion

				#region 판독 취소 처리

				// Cancellation runs whenever this setting is on, whether or not any report was
				// fetched or applied above.
				if (Settings.Default.StudyAutoCancel) // 판독취소 처리
				{
					JobAssist.enTarget _enTarget = JobAssist.GetTarget();
					// Every target except SCH reads its cancellation lists from two Oracle
					// procedures. SCH uses the local send list instead.
					if (_enTarget != JobAssist.enTarget.SCH)
					{
						#region 취소 대상 조회 후 의뢰취소
						DataTable _dtCancel = new DataTable();
						string sCancelConnectionString = Settings.Default.DB_ConnectionString;
						OracleConnection oracleConn8 = new OracleConnection(sCancelConnectionString);
						try
						{
							oracleConn8.Open();
							if (oracleConn8.State == ConnectionState.Open)
							{
								string sStudyId = "";
								string sPatientId = "";
								OracleDataAdapter oda = new OracleDataAdapter();
								try
								{
									OracleCommand oracleCmd = new OracleCommand();
									string sAccount = Settings.Default.OracleDbName;
									try
									{
										oracleCmd.Connection = oracleConn8;
										// The procedure returns a cursor of studies to cancel, and
										// each study is logged by PACSKEYCODE and PATIENTID.
										oracleCmd.CommandText = sAccount + ".spInterFace_GetCancelStudy";
										oracleCmd.CommandType = CommandType.StoredProcedure;
										oracleCmd.Parameters.Add(new OracleParameter("P_CURSOR_STUDY", OracleDbType.RefCursor, ParameterDirection.Output));
										oda.SelectCommand = oracleCmd;
										oda.Fill(_dtCancel);

										for (int i = 0; i < _dtCancel.Rows.Count; i++)
										{
											sStudyId = _dtCancel.Rows[i]["PACSKEYCODE"].ToString();
											sPatientId = _dtCancel.Rows[i]["PATIENTID"].ToString();
											rs.AddInformation("의뢰취소", "SID =" + sStudyId + "PAID =" + sPatientId);
										}

										// CancelStudy receives the open connection by reference
										// together with the schema prefix. Only a failed result is
										// added to rs.
										RemoteClass.CResult _crs = CancelStudy(_dtCancel, ref oracleConn8, sAccount);
										if (_crs.IsFailed)
										{
											rs.AddResult(_crs);
										}
									}
									catch (Exception ex)
									{
										rs.AddError("오류발생[Study Auto Cancel]", ex.Message);
									}
									finally
									{
										oracleCmd.Dispose();
									}

									try
									{
										oracleCmd = new OracleCommand();
										oracleCmd.Connection = oracleConn8;
										// The second procedure supplies internally read studies.
										// They are listed and passed to CancelStudy in the same
										// way.
										oracleCmd.CommandText = sAccount + ".UDP_GetInternalReadingStudy";
										oracleCmd.CommandType = CommandType.StoredProcedure;
										oracleCmd.Parameters.Add(new OracleParameter("P_CURSOR_STUDY", OracleDbType.RefCursor, ParameterDirection.Output));
										oda.SelectCommand = oracleCmd;
										oda.Fill(_dtCancel);

										for (int i = 0; i < _dtCancel.Rows.Count; i++)
										{
											sStudyId = _dtCancel.Rows[i]["PACSKEYCODE"].ToString();
											sPatientId = _dtCancel.Rows[i]["PATIENTID"].ToString();
											rs.AddInformation("의뢰취소", "SID =" + sStudyId + "PAID =" + sPatientId);
										}

										RemoteClass.CResult _crs = CancelStudy(_dtCancel, ref oracleConn8, sAccount);
										if (_crs.IsFailed)
										{
											rs.AddResult(_crs);
										}
									}
									catch (Exception ex)
									{
										rs.AddError("오류발생[Study Auto Cancel]", ex.Message);
									}
									finally
									{
										oracleCmd.Dispose();
									}
								}
								catch (Exception ex)
								{
									rs.AddError("오류발생[Study Auto Cancel]", ex.Message);
								}
								finally
								{
									oda.Dispose();
								}
							}
						}
						catch (Exception ex)
						{
							rs.AddError("오류발생[Study Auto Cancel]", ex.Message);
						}
						finally
						{
							oracleConn8.Close();
						}

						_dtCancel.Dispose();
						#endregion
					}
					else
					{
						#region SCH (D: DELETED)
						// Rows marked "D" in the local send list are cancelled one by one.
						RemoteClass.CResult _os4 = LoadSendList_TormeVex2(new string[] { "D" });
						if (_os4.IsSucceed)
						{
							DataTable _dt4 = _os4.Data as DataTable;

							if (_dt4.Rows.Count > 0)
							{
								foreach (DataRow r in _dt4.Rows)
								{
									string _sOutUID = r["H2KEY5"].ToString();
									string _sStudyUID = r["H2KEY1"].ToString();
									// The study is cancelled on the server using H2KEY5 and
									// H2KEY1. The status update below runs even when this call
									// fails, and the failure is recorded afterwards.
									_os4 = StudyCancel(_sOutUID, JobAssist.ServerToken, _sStudyUID);

									#region 원격판독 의뢰 상태값 갱신
									string strConnectionString = Settings.Default.DB_ConnectionString;
									OracleConnection oracleConn7 = new OracleConnection(strConnectionString);
									try
									{
										oracleConn7.Open();
										if (oracleConn7.State == ConnectionState.Open)
										{
											OracleCommand oracleCmd = new OracleCommand();
											oracleCmd.Connection = oracleConn7;

											oracleCmd.CommandText = "UDP_SET_OUTREQUEST_ACCEPT";
											oracleCmd.CommandType = CommandType.StoredProcedure;

											#region Parameters
											// The target flag is derived from H2KEY9: "1" and "P"
											// map to "2", while "R" and "D" map to themselves. Any
											// other value sends an empty flag.
											string sOrderFlag = "";
											if (r["H2KEY9"].ToString() == "1")
											{
												sOrderFlag = "2";
											}
											else if (r["H2KEY9"].ToString() == "R")
											{
												sOrderFlag = "R";
											}
											else if (r["H2KEY9"].ToString() == "P")
											{
												sOrderFlag = "2";
											}
											else if (r["H2KEY9"].ToString() == "D")
											{
												sOrderFlag = "D";
											}

											object olblresult = new object();
											oracleCmd.Parameters.Add(new OracleParameter("IN_FROM_ORDER_FLAG", OracleDbType.Varchar2, r["H2KEY9"].ToString(), ParameterDirection.Input));
											oracleCmd.Parameters.Add(new OracleParameter("IN_PATIENTID", OracleDbType.Varchar2, r["H2KEY2"].ToString(), ParameterDirection.Input));
											oracleCmd.Parameters.Add(new OracleParameter("IN_FKOCS", OracleDbType.Varchar2, r["H2KEY3"].ToString(), ParameterDirection.Input));
											oracleCmd.Parameters.Add(new OracleParameter("IN_STUDYINSTANCEUID", OracleDbType.Varchar2, r["H2KEY4"].ToString(), ParameterDirection.Input));
											oracleCmd.Parameters.Add(new OracleParameter("IN_TO_ORDER_FLAG", OracleDbType.Varchar2, sOrderFlag, ParameterDirection.Input));
											oracleCmd.Parameters.Add(new OracleParameter("IN_OUTUID", OracleDbType.Varchar2, _sOutUID, ParameterDirection.Input));
											oracleCmd.Parameters.Add(new OracleParameter("OUT_RESULT", OracleDbType.Varchar2, 128, olblresult, ParameterDirection.Output));
											#endregion

											// The status procedure runs through an adapter Fill on
											// a connection opened for this row alone, which is
											// closed and disposed in the finally block.
											OracleDataAdapter oda = new OracleDataAdapter(oracleCmd);
											oda.Fill(_dt4);
											oda.Dispose();
											oracleCmd.Dispose();
										}
									}
									catch (Exception ex)
									{
										rs.AddError("Error[SetSendUID]", ex.ToString());
									}
									finally
									{
										if (oracleConn7 != null)
										{
											if (oracleConn7.State == ConnectionState.Open)
											{
												oracleConn7.Close();
											}
											oracleConn7.Dispose();
											oracleConn7 = null;
										}
									}
									#endregion

									if (!_os4.IsSucceed)
									{
										rs.AddResult(_os4);
									}
								}
							}
						}
						else
						{
							rs.AddResult(_os4);
						}

						_os4.Dispose();

						#endregion
					}
				}

				#endregion
			}

			// Everything gathered in rs is shown at once: the fetch outcome, per-report messages
			// and cancellation results.
			JobAssist.ShowResult(rs);
		}
	}
}
