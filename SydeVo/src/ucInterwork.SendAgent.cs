/*
 * Hands queued studies one at a time to an external agent program and then records the request ids
 * that come back for them. SendAgent takes the head row of JobAssist.SendList and copies its
 * folder, transfer flags and keys into the shared JobAssist.SendID. It writes a target-specific
 * info.txt into the study folder, starts the agent executable with formatted arguments and drops
 * the row from the list. SetSendUID later drains JobAssist.SendReturns against that same SendID:
 * it stores each id in the local wait list, marks the source as sent, writes a transfer log and
 * clears SendID for the next study. AliveAgent looks for the agent process by name, and
 * GetReqTextFilePath names the req.txt file that is deleted before each launch. GetLinePlacement
 * breaks text into lines, splitting at spaces any line longer than 200 UTF-8 bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RemoteClass;
using System.Net.Sockets;
using System.Net.Http;
using System.Net.Http.Headers;
using Dicom;
using Dicom.Network;
using Oracle.ManagedDataAccess.Client;

namespace SydeVo
{
    public partial class ucInterwork : UserControl
    {
        /// <summary>
        /// Handles at most one row per call, always the head of SendList. Every path that reaches a
        /// decision removes that row, so repeated calls walk the queue. The outcome of each step is
        /// collected in Result and shown once at the end.
        /// </summary>
        private void SendAgent()
        {
            // When the transmit option is unchecked the method does nothing, and no result is
            // shown.
            if (this.cbTransmitSendList.Checked)
            {
                CResult Result = new CResult();
                // With an empty list, only the empty Result is shown.
                if (JobAssist.SendListCount > 0)
                {
                    // For the Synergy targets the list is rebuilt sorted by H2PATH ascending, so
                    // rows whose folders share a path prefix go out next to each other. ToTable
                    // replaces the DataTable object in SendList, and the count display is
                    // refreshed to match.
                    if (JobAssist.GetTarget() == JobAssist.enTarget.SynergyMedical || JobAssist.GetTarget() == JobAssist.enTarget.SynergyDental)
                    {
                        DataView view = JobAssist.SendList.DefaultView;
                        view.Sort = "H2PATH ASC";
                        JobAssist.SendList = view.ToTable();

                        SendListMsg(JobAssist.SendListCount, "");
                    }

                    // Row refers to the head row only. All later reads and the write at 115 go to
                    // this row before it is removed.
                    DataRow Row = JobAssist.SendList.Rows[0];
                    string H2PATH = "";
                    string H2OBJNM = "";
                    string H2IO = "";
                    string H2ERSTYN = "";

                    try
                    {
                        H2PATH = Row["H2PATH"].ToString();
                        // The description from H2DIAG has each double quote replaced by "||". This
                        // keeps quotes out of the value that is later formatted into the agent's
                        // argument string as {2}. For example, 'a "b" c' becomes 'a ||b|| c'.
                        H2OBJNM = Row["H2DIAG"].ToString().Replace("\"", "||");
                        // Defaults that the optional columns or the NCC rule below may replace:
                        // the IO flag is "O" and the transfer flag is "N".
                        H2IO = "O";
                        H2ERSTYN = "N";
                    }
                    catch (Exception ex)
                    {
                        // For hospital code "GR", a failed read drops the head row and clears
                        // SendID. Any other code only records the exception as a warning.
                        if (Properties.Settings.Default.HospitalCode.ToUpper() == "GR")
                        {
                            JobAssist.SendID.Clear();
                            Result.AddInformation("폴더가 존재하지 않습니다.", H2PATH);
                            JobAssist.SendList.Rows.RemoveAt(0);
                            JobAssist.SendList.AcceptChanges();

                            SendListMsg(JobAssist.SendListCount, "");
                            JobAssist.InitCheckLiveAgent();
                        }
                        else
                        {
                            Result.AddWarning(ex.ToString());
                        }
                    }


					// The optional H2PTIO column, when present, replaces the default IO flag.
					if ( JobAssist.SendList.Columns.Contains("H2PTIO") ) {
						H2IO = Row["H2PTIO"].ToString();
					}

					// For "GR" only the value "Y" is mapped, and it becomes "E"; any other value
					// leaves "N". Every other hospital code copies the H2PTNE value unchanged.
					if ( JobAssist.SendList.Columns.Contains("H2PTNE")) {
                        if (Properties.Settings.Default.HospitalCode.ToUpper() == "GR")
                        {
                            if(Row["H2PTNE"].ToString() == "Y")
                            {
                                H2ERSTYN = "E";
                            }

                        }
                        else
                        {
                            H2ERSTYN = Row["H2PTNE"].ToString();
                        }
                        
					}

					// For NCC the flag is worked out from the clock, ignoring any column value. It
					// is "N" on weekdays from 09:00 through exactly 18:00 and "E" at all other
					// times. For example, Tuesday 18:00 gives N, Tuesday 18:01 gives E, Tuesday
					// 08:59 gives E, and Saturday 10:00 gives E.
					if ( JobAssist.GetTarget() == JobAssist.enTarget.NCC ) {
						H2ERSTYN = "E";
						if ( DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday ) {
							int hour = Convert.ToInt32(DateTime.Now.ToString("HH"));
							int min = Convert.ToInt32(DateTime.Now.ToString("mm"));

							// Hour and minute are taken from two separate DateTime.Now reads, so a
							// call exactly at a minute boundary may mix values from two instants.
							if ( hour <= 18 && hour >= 9 ) {
								H2ERSTYN = "N";
								if ( hour == 18 && min != 0 ) {
									H2ERSTYN = "E";
								}
							}
						}
					}

					// For KAHP a row with a blank path has its study fetched first with C-GET.
					// StudyUID comes from H2KEY4 and the access number from H2KEY3. The returned
					// folder is written back into the row's H2PATH so the rest of the method uses
					// it.
					if ( JobAssist.GetTarget() == JobAssist.enTarget.KAHP ) {
						if ( H2PATH.Trim().Equals("") ) {

							string AccessNo = Row["H2KEY3"].ToString();
							string StudyUID = Row["H2KEY4"].ToString();
							JobAssist.ShowResult("GetStudy Start", "C-GET", string.Format("AccessNo:{0}\r\nStudyUID:{1}", AccessNo, StudyUID), false);
							// GetStudy runs within this call, so the whole fetch happens before
							// the folder check below.
							H2PATH = JobAssist.DicomConn.GetStudy(StudyUID, AccessNo);
							Row["H2PATH"] = H2PATH;
							JobAssist.ShowResult("GetStudy End", "C-GET", string.Format("State:{0}\r\nPath:{1}", JobAssist.DicomConn.GetState.ToString(), H2PATH), false);

						}
					}

					// A folder counts as sendable only if it exists and holds at least one file at
					// its top level; subfolders are not searched. A missing folder, an empty
					// folder and a blank path all take the "folder does not exist" branch at 583.
					bool isExistsFailCase = true;
                    if (Directory.Exists(H2PATH))
                    {
                        string[] Files = Directory.GetFiles(H2PATH, "*");
                        if (Files.Length > 0)
                        {
                            isExistsFailCase = false;
                        }
                    }

                    if (!isExistsFailCase)
                    {
                        // H2KEY1 is read without a column check, unlike Key2 to Key9, so the list
                        // must always carry that column. The key columns that are absent leave
                        // whatever SendID already holds.
                        JobAssist.SendID.Key1 = Row["H2KEY1"].ToString();
                        if (JobAssist.SendList.Columns.Contains("H2KEY2"))
                        {
                            JobAssist.SendID.Key2 = Row["H2KEY2"].ToString();
                        }
                        if (JobAssist.SendList.Columns.Contains("H2KEY3"))
                        {
                            JobAssist.SendID.Key3 = Row["H2KEY3"].ToString();
                        }
                        if (JobAssist.SendList.Columns.Contains("H2KEY4"))
                        {
                            JobAssist.SendID.Key4 = Row["H2KEY4"].ToString();
                        }
                        if (JobAssist.SendList.Columns.Contains("H2KEY5"))
                        {
                            JobAssist.SendID.Key5 = Row["H2KEY5"].ToString();
                        }
                        if (JobAssist.SendList.Columns.Contains("H2KEY6"))
                        {
                            JobAssist.SendID.Key6 = Row["H2KEY6"].ToString();
                        }
                        if (JobAssist.SendList.Columns.Contains("H2KEY7"))
                        {
                            JobAssist.SendID.Key7 = Row["H2KEY7"].ToString();
                        }
                        if (JobAssist.SendList.Columns.Contains("H2KEY8"))
                        {
                            JobAssist.SendID.Key8 = Row["H2KEY8"].ToString();
                        }
                        if (JobAssist.SendList.Columns.Contains("H2KEY9"))
                        {
                            JobAssist.SendID.Key9 = Row["H2KEY9"].ToString();
						}

						// H2JUNM, H2RSLT and H2RSDT go to SendID only when the list has those
						// columns.
						if ( JobAssist.SendList.Columns.Contains("H2JUNM") ) {
							JobAssist.SendID.DoctorNo = Row["H2JUNM"].ToString();
						}

						if ( JobAssist.SendList.Columns.Contains("H2RSLT") ) {
							JobAssist.SendID.ResultConclusion = Row["H2RSLT"].ToString();
						}

						if ( JobAssist.SendList.Columns.Contains("H2RSDT") ) {
							JobAssist.SendID.ResultDate = Row["H2RSDT"].ToString();
						}

						JobAssist.SendID.Folder = H2OBJNM;
                        JobAssist.SendID.Folder = H2PATH;
                        JobAssist.SendID.IO = H2IO;
                        JobAssist.SendID.NEU = H2ERSTYN;

                        // From here each target may write info.txt into the study folder before
                        // the agent is started. SetSendUID later reads its PatientName= line for
                        // the transfer log.
                        Result.AddInformation("SendAgent", "FilePath : " + H2PATH);
						

                        string AgentFile;
						// For SCH the conclusion is read from a RETV1 column without a check, so
						// SCH lists must contain it. In the info.txt written here, HospitalUID is
						// Key1.
						if ( JobAssist.GetTarget() == JobAssist.enTarget.SCH ) {
							
							if ( JobAssist.SendList.Columns.Contains("H2KEY9") ) {
								JobAssist.SendID.Key9 = Row["H2KEY9"].ToString();
							}

							JobAssist.SendID.ResultConclusion = Row["RETV1"].ToString();

							string PatientID = "";
							string PatientName = "";
							string PatientBirthDate = "";
							string PatientSex = "";
							string PatientAge = "";
							string StudyDescription = "";
							string StudyDate = "";
							string StudyTime = "";
							string BodyPart = "";
							string Modality = "";

							if ( JobAssist.SendList.Columns.Contains("H2PID") )
								PatientID = Row["H2PID"].ToString();

							if ( JobAssist.SendList.Columns.Contains("H2PNM") )
								PatientName = Row["H2PNM"].ToString();

							if ( JobAssist.SendList.Columns.Contains("H2BDT") )
								PatientBirthDate = Row["H2BDT"].ToString();

							if ( JobAssist.SendList.Columns.Contains("H2SEX") )
								PatientSex = Row["H2SEX"].ToString();

							if ( JobAssist.SendList.Columns.Contains("H2AGE") )
								PatientAge = Row["H2AGE"].ToString();

							if ( JobAssist.SendList.Columns.Contains("STDVL") )
								StudyDescription = Row["STDVL"].ToString();

							if ( JobAssist.SendList.Columns.Contains("H2CDT") )
								StudyDate = Row["H2CDT"].ToString();

							if ( JobAssist.SendList.Columns.Contains("H2CTM") )
								StudyTime = Row["H2CTM"].ToString();

							if ( JobAssist.SendList.Columns.Contains("BDYNM") )
								BodyPart = Row["BDYNM"].ToString();
							
							// One key=value pair per line, joined with CRLF. It is written with
							// the system default ANSI encoding, and an existing info.txt is
							// overwritten.
							string tmp = "PatientID={0}\r\nPatientName={1}\r\nPatientBirthDate={2}\r\nPatientSex={3}\r\nPatientAge={4}\r\nStudyDescription={5}\r\nStudyDate={6}\r\nStudyTime={7}\r\nBodyPart={8}\r\nModality={9}\r\nHospitalUID={10}";
							tmp = string.Format(tmp, PatientID, PatientName, PatientBirthDate, PatientSex, PatientAge, StudyDescription, StudyDate, StudyTime, BodyPart, Modality, JobAssist.SendID.Key1);
							string Contents = string.Format("{0}\\info.txt", H2PATH);

							System.IO.File.WriteAllText(Contents, tmp, Encoding.Default);
                        }

                        else if (JobAssist.GetTarget() == JobAssist.enTarget.KCCH)
                        {

                            // The KCCH branch reads every column without checking, so a list
                            // missing any of them throws at this point. Its info.txt has only the
                            // first eight fields.
                            string PatientID = Row["H2PID"].ToString();
                            string PatientName = Row["H2PNM"].ToString();
                            string PatientBirthDate = Row["H2BDT"].ToString();
                            string PatientSex = Row["H2SEX"].ToString();
                            string PatientAge = Row["H2AGE"].ToString();
                            string StudyDescription = Row["STDVL"].ToString();
                            string StudyDate = Row["H2CDT"].ToString();
							string StudyTime = Row["H2CTM"].ToString();
							


                            string tmp = "PatientID={0}\r\nPatientName={1}\r\nPatientBirthDate={2}\r\nPatientSex={3}\r\nPatientAge={4}\r\nStudyDescription={5}\r\nStudyDate={6}\r\nStudyTime={7}";
                            tmp = string.Format(tmp, PatientID, PatientName, PatientBirthDate, PatientSex, PatientAge, StudyDescription, StudyDate, StudyTime);
                            string Contents = string.Format("{0}\\info.txt", H2PATH);

                            System.IO.File.WriteAllText(Contents, tmp, Encoding.Default);

                        }
						else if ( JobAssist.GetTarget() == JobAssist.enTarget.SynergyDental ) {
							// For SynergyDental the fields are not taken from the list. They are
							// parsed from "File Info.txt" inside the study folder. Fields missing
							// from that file, or the whole file missing, stay empty.
							string PatientID = "";
							string PatientName = "";
							string PatientBirthDate = "";
							string PatientSex = "";
							string PatientAge = "";
							string StudyDescription = "";
							string StudyDate = "";
							string StudyTime = "";
							string BodyPart = "";
							string Modality = "";
							string HospitalUID = "";

							// The position of each prefix in this array is the case number in the
							// switch below. Inserting or reordering entries would silently swap
							// which variable a value lands in.
							string[] InfoText = {   "PatientID=",
                                                "PatientName=",
                                                "PatientBirthDate=",
                                                "PatientSex=",
                                                "PatientAge=",
                                                "StudyDescription=",
                                                "StudyDate=",
                                                "StudyTime=",
                                                "BodyPart=",
                                                "Modality=",
                                                "ReportID="
                                            };



							// The file is read with the default encoding. When the same key
							// appears on more than one line, the last line wins.
							string filePath = string.Format("{0}\\File Info.txt", H2PATH);
							if ( File.Exists(filePath) ) {
								string[] FileContent = File.ReadAllLines(filePath, Encoding.Default);
								for ( int i = 0 ; i < FileContent.Length ; i++ ) {
									string line = FileContent[i].Trim();

									for ( int j = 0; j < InfoText.Length ; j ++ ) {
										// A match is a case-insensitive prefix at the start of the
										// trimmed line. The inner break stops at the first
										// matching key, so each line sets at most one field.
										if ( line.ToUpper().IndexOf(InfoText[j].ToUpper()) == 0 ) {
											int keyLength = InfoText[j].Length;
											int lineLength = line.Length;
											// The value is whatever follows the key, trimming
											// included. For example, "patientid=12345" sets
											// PatientID to "12345", and a bare "Modality=" sets an
											// empty string.
											string Value = line.Substring(keyLength, lineLength - keyLength);

											switch (j) {
												case 0:
													PatientID = Value;
													break;
												case 1:
													PatientName = Value;
													break;
												case 2:
													PatientBirthDate = Value;
													break;
												case 3:
													PatientSex = Value;
													break;
												case 4:
													PatientAge = Value;
													break;
												case 5:
													StudyDescription = Value;
													break;
												case 6:
													StudyDate = Value;
													break;
												case 7:
													StudyTime = Value;
													break;
												case 8:
													BodyPart = Value;
													break;
												case 9:
													Modality = Value;
													break;
												// ReportID is written out as HospitalUID and also
												// stored in SendID, unlike the other targets, which
												// use Key1.
												case 10:
													HospitalUID = Value;
													JobAssist.SendID.HospitalUID = Value;
													break;
											}

											break;
										}
									}
								}
							}

							// A PX or CEPH study with more than 20 files in its folder is
							// relabelled CT before info.txt is written. For example, 21 files
							// gives CT, while exactly 20 keeps PX.
							if ( Modality == "PX" || Modality == "CEPH" ) {
								DirectoryInfo di = new DirectoryInfo(H2PATH);
								FileInfo[] files = di.GetFiles("*.*");

								if(files.Length > 20 ) Modality = "CT";
							}

							string tmp = "PatientID={0}\r\nPatientName={1}\r\nPatientBirthDate={2}\r\nPatientSex={3}\r\nPatientAge={4}\r\nStudyDescription={5}\r\nStudyDate={6}\r\nStudyTime={7}\r\nBodyPart={8}\r\nModality={9}\r\nHospitalUID={10}";
							tmp = string.Format(tmp, PatientID, PatientName, PatientBirthDate, PatientSex, PatientAge, StudyDescription, StudyDate, StudyTime, BodyPart, Modality, HospitalUID);
							string Contents = string.Format("{0}\\info.txt", H2PATH);

							System.IO.File.WriteAllText(Contents, tmp, Encoding.Default);
						}
                        else if (JobAssist.GetTarget() == JobAssist.enTarget.TechheimMssqlOld)
                        {

                            // This branch reads the same optional columns as SCH, with Key1 as
                            // HospitalUID, but takes nothing from RETV1.
                            string PatientID = "";
                            string PatientName = "";
                            string PatientBirthDate = "";
                            string PatientSex = "";
                            string PatientAge = "";
                            string StudyDescription = "";
                            string StudyDate = "";
                            string StudyTime = "";
                            string BodyPart = "";
                            string Modality = "";

                            if (JobAssist.SendList.Columns.Contains("H2PID"))
                                PatientID = Row["H2PID"].ToString();

                            if (JobAssist.SendList.Columns.Contains("H2PNM"))
                                PatientName = Row["H2PNM"].ToString();

                            if (JobAssist.SendList.Columns.Contains("H2BDT"))
                                PatientBirthDate = Row["H2BDT"].ToString();

                            if (JobAssist.SendList.Columns.Contains("H2SEX"))
                                PatientSex = Row["H2SEX"].ToString();

                            if (JobAssist.SendList.Columns.Contains("H2AGE"))
                                PatientAge = Row["H2AGE"].ToString();

                            if (JobAssist.SendList.Columns.Contains("STDVL"))
                                StudyDescription = Row["STDVL"].ToString();

                            if (JobAssist.SendList.Columns.Contains("H2CDT"))
                                StudyDate = Row["H2CDT"].ToString();

                            if (JobAssist.SendList.Columns.Contains("H2CTM"))
                                StudyTime = Row["H2CTM"].ToString();

                            if (JobAssist.SendList.Columns.Contains("BDYNM"))
                                BodyPart = Row["BDYNM"].ToString();



                            string tmp = "PatientID={0}\r\nPatientName={1}\r\nPatientBirthDate={2}\r\nPatientSex={3}\r\nPatientAge={4}\r\nStudyDescription={5}\r\nStudyDate={6}\r\nStudyTime={7}\r\nBodyPart={8}\r\nModality={9}\r\nHospitalUID={10}";
                            tmp = string.Format(tmp, PatientID, PatientName, PatientBirthDate, PatientSex, PatientAge, StudyDescription, StudyDate, StudyTime, BodyPart, Modality, JobAssist.SendID.Key1);
                            string Contents = string.Format("{0}\\info.txt", H2PATH);

                            System.IO.File.WriteAllText(Contents, tmp, Encoding.Default);
                        }
						else if ( JobAssist.GetTarget() == JobAssist.enTarget.GePacs && "WSCH".IndexOf(Properties.Settings.Default.HospitalCode.ToUpper()) > -1 ) {
							// Runs for GePacs only when the hospital code is a substring of
							// "WSCH", for example "SC" or "CH" as well as "WSCH". Its info.txt
							// also carries AccessNo from ACCNO and StudyUID from STDID.
							string PatientID = "";
							string PatientName = "";
							string PatientBirthDate = "";
							string PatientSex = "";
							string PatientAge = "";
							string StudyDescription = "";
							string StudyDate = "";
							string StudyTime = "";
							string BodyPart = "";
							string Modality = "";
							string AccessNo = "";
							string StudyUID = "";

							if ( JobAssist.SendList.Columns.Contains("H2PID") )
								PatientID = Row["H2PID"].ToString();

							if ( JobAssist.SendList.Columns.Contains("H2PNM") )
								PatientName = Row["H2PNM"].ToString();

							if ( JobAssist.SendList.Columns.Contains("ACCNO") )
								AccessNo = Row["ACCNO"].ToString();

							if ( JobAssist.SendList.Columns.Contains("STDID") )
								StudyUID = Row["STDID"].ToString();

							if ( JobAssist.SendList.Columns.Contains("STDVL") )
								StudyDescription = Row["STDVL"].ToString();

							if ( JobAssist.SendList.Columns.Contains("H2CDT") )
								StudyDate = Row["H2CDT"].ToString();

							if ( JobAssist.SendList.Columns.Contains("H2CTM") )
								StudyTime = Row["H2CTM"].ToString();

							if ( JobAssist.SendList.Columns.Contains("BDYNM") )
								BodyPart = Row["BDYNM"].ToString();

							if ( JobAssist.SendList.Columns.Contains("MODNM") )
								Modality = Row["MODNM"].ToString();

							string tmp = "PatientID={0}\r\nPatientName={1}\r\nPatientBirthDate={2}\r\nPatientSex={3}\r\nPatientAge={4}\r\nStudyDescription={5}\r\nStudyDate={6}\r\nStudyTime={7}\r\nBodyPart={8}\r\nModality={9}\r\nAccessNo={10}\r\nStudyUID={11}\r\nHospitalUID={12}";
							tmp = string.Format(tmp, PatientID, PatientName, PatientBirthDate, PatientSex, PatientAge, StudyDescription, StudyDate, StudyTime, BodyPart, Modality, AccessNo, StudyUID, JobAssist.SendID.Key1);
							string Contents = string.Format("{0}\\info.txt", H2PATH);

							System.IO.File.WriteAllText(Contents, tmp, Encoding.Default);
						}

						// The agent path is Agent_Path and Agent_File joined with a backslash. If
						// no file exists there, only a warning is recorded and the head row stays
						// queued, so the next call retries the same study.
						AgentFile = string.Format("{0}\\{1}", Properties.Settings.Default.Agent_Path, Properties.Settings.Default.Agent_File);
                        if (System.IO.File.Exists(AgentFile))
                        {
                            // Agent_Args is a composite format string. Placeholders are {0} server
                            // token, {1} study folder, {2} description, {3} IO flag, {4} transfer
                            // flag and {5} Key2. Only the PacsPlus targets fill {5}; all others
                            // pass an empty string.
                            string ArgsText = Properties.Settings.Default.Agent_Args;
                            if (JobAssist.GetTarget() == JobAssist.enTarget.PacsPlus)
                            {
                                ArgsText = string.Format(ArgsText, JobAssist.ServerToken, H2PATH, H2OBJNM, H2IO, H2ERSTYN, JobAssist.SendID.Key2);
                            }
							else if ( JobAssist.GetTarget() == JobAssist.enTarget.PacsPlusV5141 ) {
								
								// For PacsPlusV5141 a fuller info.txt is written from its own
								// column set (H2PTNM, H2BIR, H2PASX and so on) just before its
								// arguments are built.
								string PatientID = "";
								string PatientName = "";
								string PatientBirthDate = "";
								string PatientSex = "";
								string PatientAge = "";
								string StudyDescription = "";
								string StudyDate = "";
								string StudyTime = "";
								string AccessNo = "";
								string StudyUID = "";
								string BodyPart = "";
								string Modality = "";

								if ( JobAssist.SendList.Columns.Contains("H2PID") )
									PatientID = Row["H2PID"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2PTNM") )
									PatientName = Row["H2PTNM"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2BIR") )
									PatientBirthDate = Row["H2BIR"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2PASX") )
									PatientSex = Row["H2PASX"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2PAAG") )
									PatientAge = Row["H2PAAG"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2SCC") )
									StudyDescription = Row["H2SCC"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2PABP") )
									BodyPart = Row["H2PABP"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2PAMD") )
									Modality = Row["H2PAMD"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2SUID") )
									StudyUID = Row["H2SUID"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2SDT") )
									StudyDate = Row["H2SDT"].ToString();

								if ( JobAssist.SendList.Columns.Contains("H2STM") )
									StudyTime = Row["H2STM"].ToString();

								string tmp = "PatientID={0}\r\nPatientName={1}\r\nPatientBirthDate={2}\r\nPatientSex={3}\r\nPatientAge={4}\r\nStudyDescription={5}\r\nStudyDate={6}\r\nStudyTime={7}\r\nBodyPart={8}\r\nModality={9}\r\nAccessNo={10}\r\nStudyUID={11}\r\nHospitalUID={12}";
								tmp = string.Format(tmp, PatientID, PatientName, PatientBirthDate, PatientSex, PatientAge, StudyDescription, StudyDate, StudyTime, BodyPart, Modality, AccessNo, StudyUID, JobAssist.SendID.Key1);
								string Contents = string.Format("{0}\\info.txt", H2PATH);

								System.IO.File.WriteAllText(Contents, tmp, Encoding.Default);

								ArgsText = string.Format(ArgsText, JobAssist.ServerToken, H2PATH, H2OBJNM, H2IO, H2ERSTYN, JobAssist.SendID.Key2);

							}
                            else
                            {
                                // Ozone is the only target given ServerToken2 in place of
                                // ServerToken.
                                if (JobAssist.GetTarget() == JobAssist.enTarget.Ozone)
                                    ArgsText = string.Format(ArgsText, JobAssist.ServerToken2, H2PATH, H2OBJNM, H2IO, H2ERSTYN, "");
                                else
                                    ArgsText = string.Format(ArgsText, JobAssist.ServerToken, H2PATH, H2OBJNM, H2IO, H2ERSTYN, "");
                            }


							// For hospital code "BR" every top-level file in the folder is passed
							// through JpegLs14Transcode, and Result is replaced by each call's
							// result.
							if ( Properties.Settings.Default.HospitalCode == "BR" ) {
								DirectoryInfo di = new DirectoryInfo(H2PATH);
								foreach ( FileInfo fi in di.GetFiles() ) {
									Result = JobAssist.JpegLs14Transcode(fi.FullName, "");
								}
							}

							if (Result.IsSucceed)
                            {
                                // Any req.txt in the agent folder is deleted before launch, so a
                                // req.txt found afterwards can only have been written by this run.
                                string ReqFlie = this.GetReqTextFilePath();
                                if (File.Exists(ReqFlie))
                                {
                                    File.Delete(ReqFlie);
                                }

                                // The launch time is kept for SetSendUID, which logs it as the
                                // start of the transfer.
                                JobAssist.AgentCallTime = DateTime.Now;

                                ProcessStartInfo proc = new ProcessStartInfo(AgentFile, ArgsText);
                                // Process.Start returns without waiting for the agent. Its request
                                // id arrives later through SendReturns and is handled by
                                // SetSendUID.
                                Process.Start(proc);
                                // The row leaves the queue as soon as the agent is started, while
                                // SendID still holds its keys until SetSendUID clears them.
                                JobAssist.SendList.Rows.RemoveAt(0);
                                JobAssist.SendList.AcceptChanges();
                                SendListMsg(JobAssist.SendListCount, "");
                                JobAssist.InitCheckLiveAgent();
                                Result.AddInformation("Call Agent", string.Format("실행={0}\r\n인수={1}", AgentFile, ArgsText));
                                CLogFile.SetReceiveLog(true, H2PATH, DateTime.Now);

							}
                            else
                            {
                                string ReqFlie = this.GetReqTextFilePath();
                                if (File.Exists(ReqFlie))
                                {
                                    File.Delete(ReqFlie);
                                }

                                JobAssist.AgentCallTime = DateTime.Now;

                                ProcessStartInfo proc = new ProcessStartInfo(AgentFile, ArgsText);
                                Process.Start(proc);
                                JobAssist.SendList.Rows.RemoveAt(0);
                                JobAssist.SendList.AcceptChanges();
                                SendListMsg(JobAssist.SendListCount, "");
                                JobAssist.InitCheckLiveAgent();
                                Result.AddInformation("Call Agent", string.Format("실행={0}\r\n인수={1}", AgentFile, ArgsText));
                                CLogFile.SetReceiveLog(true, H2PATH, DateTime.Now);
                            }
                        }
                        else
                        {
                            // The missing path is logged as the detail.
                            Result.AddWarning("Agent 실행파일이 지정경로에 존재하지 않습니다.", AgentFile);
                        }
                    }
                    else
                    {
                        // SendID is cleared here so SetSendUID will not pair a returned id with
                        // this skipped study.
                        JobAssist.SendID.Clear();
                        Result.AddInformation("The folder does not exist.", H2PATH);
                        JobAssist.SendList.Rows.RemoveAt(0);
                        JobAssist.SendList.AcceptChanges();

                        SendListMsg(JobAssist.SendListCount, "");
                        JobAssist.InitCheckLiveAgent();
                    }
                }
                JobAssist.ShowResult(Result);

            }
        }

        /// <summary>
        /// Takes the request ids the agent handed back (WM_COPYDATA, or req.txt when the agent
        /// died) for the study waiting in SendID. A good id is kept in the wait list with the
        /// study keys, so LoadResult and the cancel lookup find the study again, the source is
        /// marked as sent and the transfer is logged; "X" means the agent failed. Either way
        /// SendID is cleared so the next study can go out.
        /// </summary>
        private void SetSendUID()
        {
            // When the return option is unchecked, ids stay in SendReturns and are neither
            // consumed nor shown.
            if (this.cbReturnUID.Checked)
            {
                CResult Result = new CResult();

                // Ids are consumed in arrival order. Each one is taken off the front before it is
                // handled, so a failing step cannot cause the same id to be processed again.
                while (JobAssist.SendReturns.Count > 0)
                {
                    string sUID = JobAssist.SendReturns[0].Trim();
                    JobAssist.SendReturns.RemoveAt(0);

                    // SendID is cleared after the first id is handled. If two ids arrive for one
                    // launch, the second finds it empty and is only warned about.
                    if (JobAssist.SendID.IsEmpty())
                    {
                        Result.AddWarning("전송대기 자료가 없습니다.", "uid:" + sUID);
                        continue;
                    }

                    // A blank or "X" id only records a failure. Nothing is written to the wait
                    // list or the source system, and SendID is still cleared at 724.
                    if (sUID.Equals("") || sUID.Equals("X"))
                    {
                        Result.AddWarning("Agent 전송 실패", JobAssist.SendID.Folder);
                    }
                    else
                    {
                        #region 대기리스트 : uid -> Key1___Key2 (Synergy : Key1___Folder)
                        CResult rsWait = JobAssist.LoadLocalWaitList();
                        if (rsWait.IsSucceed)
                        {
                            Hashtable ht = rsWait.Data as Hashtable;
                            // The wait-list value joins two keys with three underscores. For
                            // example, Key1 "A100" and Key2 "P7" give "A100___P7"; the Synergy
                            // targets put the folder path in place of Key2. Assigning through the
                            // indexer replaces an existing entry for the same id.
                            string sKeys = string.Format("{0}___{1}", JobAssist.SendID.Key1, JobAssist.SendID.Key2);
                            if (JobAssist.GetTarget() == JobAssist.enTarget.SynergyMedical || JobAssist.GetTarget() == JobAssist.enTarget.SynergyDental)
                            {
                                sKeys = string.Format("{0}___{1}", JobAssist.SendID.Key1, JobAssist.SendID.Folder);
                            }
                            // The whole table is loaded, changed and saved back. A failed load
                            // skips saving and passes its result on.
                            ht[sUID] = sKeys;
                            Result.AddResult(JobAssist.SaveLocalWaitList(ht));
                        }
                        else
                        {
                            Result.AddResult(rsWait);
                        }
                        #endregion

                        #region 원본 전송상태 갱신
                        switch (JobAssist.GetTarget())
                        {
                            case JobAssist.enTarget.Ray:
                                // For Ray, single quotes in the id and Key1 are doubled before
                                // being handed to SetData.
                                Result.AddResult(JobAssist.SetData("SQL_UpdSend", sUID.Replace("'", "''"), JobAssist.SendID.Key1.Replace("'", "''")));
                                break;
                            case JobAssist.enTarget.SCH:
                                using (OracleConnection conn = new OracleConnection(Properties.Settings.Default.DB_ConnectionString))
                                {
                                    try
                                    {
                                        conn.Open();
                                        OracleCommand cmd = new OracleCommand();
                                        cmd.Connection = conn;
                                        cmd.CommandText = "UDP_SET_OUTREQUEST_ACCEPT";
                                        cmd.CommandType = CommandType.StoredProcedure;

                                        // Key9 is mapped to the new order flag: "1" or "P" gives
                                        // "2", "R" stays "R", and any other value gives an empty
                                        // string. The original Key9 is sent as the from-flag.
                                        string sOrderFlag = "";
                                        if (JobAssist.SendID.Key9 == "1" || JobAssist.SendID.Key9 == "P")
                                        {
                                            sOrderFlag = "2";
                                        }
                                        else if (JobAssist.SendID.Key9 == "R")
                                        {
                                            sOrderFlag = "R";
                                        }

                                        cmd.Parameters.Add(new OracleParameter("IN_FROM_ORDER_FLAG", OracleDbType.Varchar2, JobAssist.SendID.Key9, ParameterDirection.Input));
                                        cmd.Parameters.Add(new OracleParameter("IN_PATIENTID", OracleDbType.Varchar2, JobAssist.SendID.Key2, ParameterDirection.Input));
                                        cmd.Parameters.Add(new OracleParameter("IN_FKOCS", OracleDbType.Varchar2, JobAssist.SendID.Key3, ParameterDirection.Input));
                                        cmd.Parameters.Add(new OracleParameter("IN_STUDYINSTANCEUID", OracleDbType.Varchar2, JobAssist.SendID.Key4, ParameterDirection.Input));
                                        cmd.Parameters.Add(new OracleParameter("IN_TO_ORDER_FLAG", OracleDbType.Varchar2, sOrderFlag, ParameterDirection.Input));
                                        cmd.Parameters.Add(new OracleParameter("IN_OUTUID", OracleDbType.Varchar2, sUID, ParameterDirection.Input));
                                        // The output parameter is sized to 128 characters.
                                        cmd.Parameters.Add(new OracleParameter("OUT_RESULT", OracleDbType.Varchar2, 128, new object(), ParameterDirection.Output));
                                        cmd.ExecuteNonQuery();
                                        cmd.Dispose();
                                    }
                                    catch (Exception ex)
                                    {
                                        Result.AddError("Error[SetSendUID]", ex.ToString());
                                    }
                                }
                                break;
                            case JobAssist.enTarget.PacsPlus:
                            case JobAssist.enTarget.SView:
                            case JobAssist.enTarget.Vatech:
                            case JobAssist.enTarget.PacsPlusV5141:
                            case JobAssist.enTarget.UBCare:
                            case JobAssist.enTarget.GePacs:
                                // These targets and the group at 701 pass the id with Key1 and
                                // Key2 to a query named "SQL_UpdSend". Targets not listed here get
                                // no source update at all.
                                Result.AddResult(JobAssist.SaveAccDB("SQL_UpdSend", sUID, JobAssist.SendID.Key1, JobAssist.SendID.Key2));
                                break;
                            case JobAssist.enTarget.KCCH:
                            case JobAssist.enTarget.BRASADEX:
                            case JobAssist.enTarget.HDXMSSQL:
                            case JobAssist.enTarget.AsanYD:
                                Result.AddResult(JobAssist.SaveLocalDB("SQL_UpdSend", sUID, JobAssist.SendID.Key1, JobAssist.SendID.Key2));
                                break;
                        }
                        #endregion

                        #region 전송로그
                        // The patient name for the log comes from the info.txt that SendAgent
                        // wrote. It falls back to "-" when the file is missing or the line has no
                        // value after the equals sign.
                        string sPatientName = "-";
                        string sInfo = string.Format("{0}\\info.txt", JobAssist.SendID.Folder);
                        if (File.Exists(sInfo))
                        {
                            // Only the first line that starts with "PatientName=" is used, and the
                            // match is case-sensitive.
                            string sLine = File.ReadAllLines(sInfo, Encoding.Default).FirstOrDefault(x => x.StartsWith("PatientName="));
                            if (sLine != null && sLine.Length > "PatientName=".Length)
                            {
                                sPatientName = sLine.Substring("PatientName=".Length);
                            }
                        }
                        // The file count is taken now, so it reflects the folder at the time the
                        // id arrives. It is 0 when the folder no longer exists.
                        int nFiles = Directory.Exists(JobAssist.SendID.Folder) ? Directory.GetFiles(JobAssist.SendID.Folder).Length : 0;
                        // The log runs from the launch time stored by SendAgent to now. An empty
                        // Key2 is logged as "-".
                        CLogFile.SetTransferLog(sUID, string.IsNullOrEmpty(JobAssist.SendID.Key2) ? "-" : JobAssist.SendID.Key2, sPatientName, JobAssist.AgentCallTime, DateTime.Now, nFiles);
                        #endregion

                        Result.AddInformation("SetSendUID", string.Format("uid:{0} Key1:{1}", sUID, JobAssist.SendID.Key1));
                    }

                    // SendID is cleared for every id, whether the id was good or a failure.
                    JobAssist.SendID.Clear();
                }

                JobAssist.ShowResult(Result);
            }
        }

        /// <summary>
        /// This is req.txt in Agent_Path, the file SendAgent deletes before starting the agent.
        /// </summary>
        private string GetReqTextFilePath()
        {
            return string.Format("{0}\\{1}", Properties.Settings.Default.Agent_Path, "req.txt");
        }

        /// <summary>
        /// Returns true when at least one process matches Agent_Check_Name, and shows found or not
        /// found either way.
        /// </summary>
        private bool AliveAgent()
        {
            bool ret = false;

            // GetProcessesByName expects the process name without the ".exe" extension.
            Process[] p = Process.GetProcessesByName(Properties.Settings.Default.Agent_Check_Name);
            if (p.Length > 0)
            {
                ret = true;
            }
            p = null;

            if (ret)
            {
                JobAssist.ShowResult(string.Format("{0} : found", Properties.Settings.Default.Agent_Check_Name), "AliveAgent", false);
            }
            else
            {
                JobAssist.ShowResult(string.Format("{0} : not found", Properties.Settings.Default.Agent_Check_Name), "AliveAgent", false);
            }

            return ret;
        }


        /// <summary>
        /// Returns the text as an array of lines, with the title as the first line when it is not
        /// blank. Any line over 200 UTF-8 bytes is broken at spaces into pieces that fit.
        /// </summary>
        private string[] GetLinePlacement(string sTitle, string sContents)
        {
            // A title that is only whitespace is dropped, not written as an empty first line.
            if (!sTitle.Trim().Equals(""))
            {
                sContents = string.Format("{0}\n{1}", sTitle, sContents);
            }

            // CRLF is turned into LF before splitting, so both line endings give the same result
            // and no CR is left at line ends. Empty lines are kept.
            sContents = sContents.Replace("\r\n", "\n");

            string[] arrLine = sContents.Split(new string[] { "\n" }, StringSplitOptions.None);
            List<string> list = new List<string>(arrLine);

            int i = 0;
            while (list.Count > i)
            {
                string sTitle_D = list[i];
                // The limit counts UTF-8 bytes, not characters. A Hangul syllable takes three
                // bytes, so about 66 of them fill a line.
                if (Encoding.UTF8.GetByteCount(sTitle_D) > 200)
                {
                    list.RemoveAt(i);

                    string sNewTitle = "";
                    // The long line is removed and rebuilt word by word. Each finished piece is
                    // inserted at i and i is moved past it, so the pieces keep their order and are
                    // not checked again.
                    string[] arrTitle = sTitle_D.Split(new string[] { " " }, StringSplitOptions.None);
                    for (int j = 0; j < arrTitle.Length; j++)
                    {
                        string sTmp = "";
                        string sSpace = "";
                        if (!sNewTitle.Equals(""))
                        {
                            sSpace = " ";
                        }
                        sTmp = sNewTitle + sSpace + arrTitle[j];

                        // When adding the next word would pass 200 bytes, the piece so far is
                        // written with a trailing space and the word starts a new piece. A single
                        // word longer than 200 bytes becomes its own over-long piece, since words
                        // are never split.
                        if (Encoding.UTF8.GetByteCount(sTmp) > 200)
                        {
                            list.Insert(i, sNewTitle + " ");
                            i = i + 1;
                            sNewTitle = arrTitle[j];
                        }
                        else
                        {
                            sNewTitle = sNewTitle + sSpace + arrTitle[j];
                        }
                    }
                    // The last piece is inserted without a trailing space. The i++ below then
                    // steps past it to the next original line.
                    if (!sNewTitle.Equals(""))
                    {
                        list.Insert(i, sNewTitle);
                    }
                }

                // Lines of 200 bytes or less are left as they are, and the loop moves on.
                i++;
            }

            return list.ToArray();
        }
    }
}
