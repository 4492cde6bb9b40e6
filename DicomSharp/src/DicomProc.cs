/*
 * Runs DICOM study searches and study retrievals against one remote node for a Windows Forms
 * application, and blanks identifying tags in saved files. Find and GetStudy each build a request
 * DicomSet, replace the previous DicomClient (aborting it first), connect, then spin a DoEvents
 * loop that lets a one-second Forms timer poll the client until the association closes or a
 * deadline passes. The timer handlers turn the closed connection into a final state. For searches
 * they also turn it into the DataTable that Find returns, and they report progress through
 * OnStateMessage. ServerIp, ServerPort and both AE titles must be set before either call; the
 * static Anonymous shares no state with the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;


namespace DicomSharp
{
    public class DicomProc
    {
        public delegate void FindResposeEvent(DataTable dt);
        public delegate void StateMessageEvent(string sUserMessage);

        /// <summary>
        /// Raised from the timer handlers with progress text such as "Searching..." or "Connection
        /// error"; every raise checks for null, so having no subscriber is allowed.
        /// </summary>
        public event StateMessageEvent OnStateMessage;

        /// <summary>
        /// States of a search: None before any call, Finding while FindIn's connection is open,
        /// then Completed from FindTimer_Tick, Timeout from Find's own 60-second guard, or
        /// ErrorConnect when Connect throws.
        /// </summary>
        public enum enFindState
        {
            ErrorConnect = -2,
            None = 0,
            Finding = 10,
            Timeout = 11,
            Completed = 12
        }

        /// <summary>
        /// Finish and Succeed are aliases of Completed, so all three compare equal; Getting is the
        /// only value that keeps GetStudy's wait loop running.
        /// </summary>
        public enum enGetState
        {
            Error = -1,
            ErrorConnect = -12,
            None = 0,
            Getting = 20,
            Timeout = 21,
            Completed = 22,
            Finish = Completed,
            Succeed = Completed
        }

        /// <summary>
        /// Deadline for GetStudy's wait loop: set 30 s ahead when the connection opens and pushed
        /// another 30 s on each received file, so the limit counts from the last file, not from the
        /// start.
        /// </summary>
        public DateTime CheckDate { get; set; }
        public string CallingAETitle { get; set; }
        public string CalledAETitle { get; set; }
        public string ServerIp { get; set; }
        public int ServerPort { get; set; }
        /// <summary>
        /// Defaults to 1024 in the constructor and is cast to uint when handed to each new client
        /// as MaximumLength.
        /// </summary>
        public long MaximumPDU { get; set; }

        /// <summary>
        /// Written by Find, FindIn and FindTimer_Tick; Find's wait loop ends only on Completed or
        /// on its own timeout.
        /// </summary>
        public enFindState FindState { get; set; }
        public enGetState GetState { get; set; }

        /// <summary>
        /// Holds the exception message, or "Connection error", from the last failed GetStudy; the
        /// search path never sets it.
        /// </summary>
        public string ErrorDesc { get; set; }

        private string m_sTargetFolder;
        /// <summary>
        /// Root under which GetStudy creates one folder per retrieval; the setter creates the
        /// directory when it is missing, so an invalid path throws from the assignment itself.
        /// </summary>
        public string TargetFolder
        {
            get
            {
                return m_sTargetFolder;
            }
            set
            {
                if (!System.IO.Directory.Exists(value))
                {
                    System.IO.Directory.CreateDirectory(value);
                }

                m_sTargetFolder = value;
            }
        }


        /// <summary>
        /// The single active association; each Find or GetStudy aborts the previous client before
        /// replacing it, so a new call cancels a search or retrieval still running.
        /// </summary>
        private DicomClient Client { get; set; }
        private Timer FindTimer { get; set; }
        private Timer GetTimer { get; set; }

        /// <summary>
        /// Result of the current Find: an empty table from the start of the call, replaced only
        /// when the search returns at least one set.
        /// </summary>
        private DataTable ResultData { get; set; }

        /// <summary>
        /// Defaults the download root to a Temp folder beside the executable (created through the
        /// TargetFolder setter) and wires both timers, which stay stopped until Find or GetStudy
        /// starts them.
        /// </summary>
        public DicomProc()
        {
            TargetFolder = string.Format("{0}\\Temp", System.Windows.Forms.Application.StartupPath);
            MaximumPDU = 1024;
            FindState = enFindState.None;

            FindTimer = new Timer();
            FindTimer.Tick += new EventHandler(FindTimer_Tick);

            GetTimer = new Timer();
            GetTimer.Tick += new EventHandler(GetTimer_Tick);
        }


        /// <summary>
        /// Polls a retrieval once per tick. The timer is stopped first so ticks cannot overlap, and
        /// is restarted at the end unless a closed association was just handled; a closed
        /// association becomes ErrorConnect when the network layer flags a connection error and
        /// Completed otherwise, and either one ends GetStudy's wait loop.
        /// </summary>
        private void GetTimer_Tick(object sender, EventArgs e)
        {
            GetTimer.Stop();
            bool bRetry = true;
            if (GetState == enGetState.Getting)
            {
                // Only a received file pushes the deadline (Client_OnReceiveFile), so a retrieve that
                // holds the association open with no data times out.
                if (Client.Connected)
                {
                    // While connected a tick only reports progress; the timeout itself is checked
                    // in GetStudy's loop, not here.
                    if (OnStateMessage != null) OnStateMessage("Getting...");
                }
                else
                {
                    // IsConnectionError is read through the Network type, so it is shared
                    // network-layer state rather than a field of this client.
                    if (Network.IsConnectionError)
                    {
                        GetState = enGetState.ErrorConnect;
                        ErrorDesc = "Connection error";
                        if (OnStateMessage != null) OnStateMessage(ErrorDesc);
                    }
                    else
                    {
                        GetState = enGetState.Completed;
                        if (OnStateMessage != null) OnStateMessage("Completed");
                    }

                    bRetry = false;
                }
            }

            if (bRetry) GetTimer.Start();
        }

        /// <summary>
        /// Retrieves one study into a new folder and blocks, while pumping UI messages, until the
        /// association closes or 30 s pass with no received file. Returns the folder path on
        /// completion and also on timeout; returns "" and sets GetState and ErrorDesc when building
        /// the request or connecting throws.
        /// </summary>
        public string GetStudy(string sStudyUID, string sAccessionNo)
        {
            string _result = "";

            try
            {
                // Folder name is the UID without dots plus a time stamp, e.g. UID "1.2.3" at
                // 14:05:09.123 gives "<TargetFolder>\123_140509123"; with an empty UID the
                // accession number takes its place.
                string sFolder = sStudyUID;
                if (sStudyUID.Equals(""))
                {
                    sFolder = sAccessionNo;
                }

                string sTarget = string.Format("{0}\\{1}_{2}", TargetFolder, sFolder.Replace(".", ""), DateTime.Now.ToString("HHmmssfff"));
                // A second retrieval of the same study within the same millisecond would reuse the
                // name, so "_1" is appended; only that one suffix is tried.
                if (Directory.Exists(sTarget))
                {
                    sTarget = sTarget + "_1";
                }

                // Study Root Query/Retrieve GET request (1.2.840.10008.5.1.4.1.2.2.3) in Implicit
                // VR Little Endian (1.2.840.10008.1.2). Rows are added in ascending tag order,
                // group 0008 then 0010 then 0020, and new tags must keep that order.
                DicomSet QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.2.2.3", "", "1.2.840.10008.1.2");
                DicomRow Row = new DicomRow(0x00080020, "", 0);
                QuerySet.Add(Row);

                Row = new DicomRow(0x00080030, "", 0);
                QuerySet.Add(Row);

                Row = new DicomRow(0x00080050, "", 0);
                Row.SetValue(sAccessionNo);
                QuerySet.Add(Row);

                // Query/Retrieve Level (0008,0052) is STUDY, matching the Study Root request
                // above.
                Row = new DicomRow(0x00080052, "", 0);
                Row.SetValue("STUDY");
                QuerySet.Add(Row);

                Row = new DicomRow(0x00100010, "", 0);
                QuerySet.Add(Row);

                Row = new DicomRow(0x00100020, "", 0);
                QuerySet.Add(Row);

                // Study Instance UID (0020,000D) carries the match value; when it is empty only
                // the accession number narrows the study.
                Row = new DicomRow(0x0020000D, "", 0);
                Row.SetValue(sStudyUID);
                QuerySet.Add(Row);

                Row = new DicomRow(0x00200010, "", 0);
                QuerySet.Add(Row);

                if (Client != null)
                {
                    Client.Abort();
                }

                Client = new DicomClient();
                Client.Destination = sTarget;
                // Each received file resets the 30-second deadline through Client_OnReceiveFile.
                Client.OnReceiveFile += new DicomClient.ReceiveFileEvent(Client_OnReceiveFile);
                // The GET request is the first set in the client's list; the storage class sets
                // below follow it.
                Client.AddData(QuerySet);
                Client.CalledEntityTitle = CalledAETitle;
                Client.CallingEntityTitle = CallingAETitle;
                Client.MaximumLength = (uint)MaximumPDU;

                #region P.C
                // Each set below pairs one storage SOP class UID under 1.2.840.10008.5.1.4.1.1
                // with Implicit VR Little Endian and carries no rows; another object class is
                // added with one more set of the same form.
                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.1.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.1.1.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.1.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.1.2.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.1.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.1.3.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.2.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.3.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.4", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.4.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.4.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.5", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.6", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.6.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.7", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.7.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.7.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.7.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.7.4", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.8", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.9", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.9.1.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.9.1.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.9.1.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.9.2.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.9.3.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.9.4.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.10", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.11", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.11.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.11.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.11.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.11.4", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.12.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.12.1.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.12.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.12.2.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.12.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.20", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.66", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.66.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.66.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.66.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.66.4", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.67", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.1.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.2.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.4", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.4.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.5.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.5.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.77.1.5.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.88.11", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.88.22", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.88.33", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.88.40", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.88.50", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.88.59", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.88.65", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.88.67", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.104.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.128", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.129", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.481.1", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.481.2", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.481.3", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.481.4", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.481.5", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.481.6", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.481.7", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.481.8", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);

                QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.1.481.9", "", "1.2.840.10008.1.2");
                Client.AddData(QuerySet);
                #endregion

                try
                {
                    // Connect throws on failure and lands in the inner catch as ErrorConnect; the
                    // outer catch covers failures while building the request or folder name.
                    Client.Connect(ServerIp, ServerPort);
                    GetState = enGetState.Getting;

                    // A Forms timer ticks on the UI thread, so it only fires while DoEvents in the
                    // loop below pumps messages.
                    GetTimer.Interval = 1000;
                    GetTimer.Start();
                    CheckDate = DateTime.Now.AddSeconds(30);

                    // Busy-waits on the UI thread; DoEvents also runs user input, so another Find
                    // or GetStudy call can start inside this loop and abort this client.
                    while (GetState == enGetState.Getting)
                    {
                        System.Windows.Forms.Application.DoEvents();

                        // The deadline moves with every received file, e.g. files at 10 s and 35 s
                        // push it to 65 s, so a steady stream never times out.
                        if (DateTime.Now > CheckDate)
                        {
                            GetState = enGetState.Timeout;

                            break;
                        }
                    }

                    // Returned even when the loop ended on Timeout; callers check GetState to tell
                    // a timed-out retrieval from a completed one.
                    _result = Client.Destination;
                }
                catch (Exception ex)
                {
                    _result = "";

                    GetState = enGetState.ErrorConnect;
                    ErrorDesc = ex.Message;
                }
            }
            catch (Exception ex)
            {
                _result = "";

                GetState = enGetState.Error;
                ErrorDesc = ex.Message;
            }

            return _result;
        }    

        /// <summary>
        /// Resets GetStudy's 30-second deadline and overwrites a log file beside the executable
        /// with the latest file name, so the log only ever holds the last one.
        /// </summary>
        private void Client_OnReceiveFile(string sFileName)
        {
            CheckDate = DateTime.Now.AddSeconds(30);

            System.IO.File.WriteAllText(Application.StartupPath + "\\Log_GetStyle.txt", sFileName);
        }
    
        /// <summary>
        /// Return DataTable (key -> (group, element), value -> rowvalue)
        /// </summary>
        /// <param name="sPatientId"></param>
        /// <param name="sPatientName"></param>
        /// <param name="sStudyDate"></param>
        /// <param name="sModality"></param>
        /// <param name="sStudyDesc"></param>
        /// <returns></returns>
        public DataTable Find(string sPatientId, string sPatientName,
                          string sStudyDate, string sModality,
                          string sStudyDesc)
        {
            // This empty table is what the caller gets back unless FindTimer_Tick replaces it;
            // after a connect failure, a timeout or an empty result it has no columns and no rows.
            ResultData = null;
            ResultData = new DataTable();

            // Only Finding starts the polling timer; ErrorConnect skips the wait and returns the
            // empty table at once.
            FindState = FindIn(sPatientId, sPatientName, sStudyDate, sModality, sStudyDesc);

            if (FindState == enFindState.Finding)
            {
                FindTimer.Interval = 1000;
                FindTimer.Start();

                // The 60-second search limit is fixed at the start and, unlike GetStudy's
                // deadline, is never extended.
                DateTime dtCheck = DateTime.Now.AddSeconds(60);
                // The loop waits only for Completed; DoEvents lets FindTimer_Tick run and set it.
                while (FindState != enFindState.Completed)
                {
                    System.Windows.Forms.Application.DoEvents();

                    //60초 넘어가면 종료
                    if (DateTime.Now > dtCheck)
                    {
                        // On timeout whatever ResultData holds is returned, normally the empty
                        // table.
                        FindState = enFindState.Timeout;

                        break;
                    }
                }
            }

            return ResultData;
        }

        /// <summary>
        /// Builds a Study Root C-FIND request at STUDY level, replaces the client and connects.
        /// Filters go into their matching keys, and every other listed attribute is sent empty so
        /// the server returns it. Returns Finding once Connect succeeds and ErrorConnect when it
        /// throws.
        /// </summary>
        private enFindState FindIn(string sPatientId, string sPatientName,
                          string sStudyDate, string sModality,
                          string sStudyDesc)
        {
            enFindState _result = enFindState.None;

            // Trim throws on null, so every argument must be non-null; "" is the value for an
            // unused filter.
            sPatientId = sPatientId.Trim();
            sPatientName = sPatientName.Trim();
            sStudyDate = sStudyDate.Trim();
            sModality = sModality.Trim();
            sStudyDesc = sStudyDesc.Trim();

            // Study Root C-FIND (1.2.840.10008.5.1.4.1.2.2.1) in Implicit VR Little Endian; rows
            // are added in ascending tag order, and new tags must keep that order.
            DicomSet QuerySet = new DicomSet("1.2.840.10008.5.1.4.1.2.2.1", "", "1.2.840.10008.1.2");
            DicomRow Row = new DicomRow(0x00080020, "", 0);
            Row.SetValue(sStudyDate);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00080030, "", 0);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00080050, "", 0);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00080052, "", 0);
            Row.SetValue("STUDY");
            QuerySet.Add(Row);

            // Modality (0008,0060) is only returned; the modality filter goes into Modalities in
            // Study (0008,0061) below.
            Row = new DicomRow(0x00080060, "", 0);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00080061, "", 0);
            Row.SetValue(sModality);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00081030, "", 0);
            // A non-empty description becomes a wildcard match, e.g. "chest" is sent as "*chest*";
            // an empty one stays unset and places no condition on the match.
            if (!sStudyDesc.Equals(""))
            {
                sStudyDesc = string.Format("*{0}*", sStudyDesc);

                Row.SetValue(sStudyDesc);
            }
            QuerySet.Add(Row);

            Row = new DicomRow(0x00100010, "", 0);
            Row.SetValue(sPatientName);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00100020, "", 0);
            Row.SetValue(sPatientId);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00100030, "", 0);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00100040, "", 0);
            QuerySet.Add(Row);

            Row = new DicomRow(0x0020000D, "", 0);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00200010, "", 0);
            QuerySet.Add(Row);

            Row = new DicomRow(0x00201208, "", 0);
            QuerySet.Add(Row);

            if (Client != null)
            {
                Client.Abort();
            }

            // The search client gets no Destination and no OnReceiveFile handler; results are read
            // from its data list after the association closes.
            Client = new DicomClient();
            Client.AddData(QuerySet);
            Client.CalledEntityTitle = CalledAETitle;
            Client.CallingEntityTitle = CallingAETitle;
            Client.MaximumLength = (uint)MaximumPDU;

            try
            {
                // Any exception from Connect, not only a refused connection, is mapped to
                // ErrorConnect and its details are discarded.
                Client.Connect(ServerIp, ServerPort);
                _result = enFindState.Finding;
            }
            catch
            {
                _result = enFindState.ErrorConnect;
            }

            return _result;
        }

        /// <summary>
        /// Polls a search once a second. While the association is open it only reports progress;
        /// once it has closed it converts the client's sets into ResultData and sets Completed,
        /// which releases Find's wait loop. Like GetTimer_Tick it stops itself first and restarts
        /// unless it has just finished.
        /// </summary>
        private void FindTimer_Tick(object sender, EventArgs e)
        {
            FindTimer.Stop();

            bool bRetry = true;
            if (FindState == enFindState.Finding)
            {
                if (Client.Connected)
                {
                    if (OnStateMessage != null) OnStateMessage("Searching...");
                }
                else
                {
                    if (OnStateMessage != null) OnStateMessage("Search complete");
                    // Reports how many sets the client holds, e.g. "Rows.5".
                    if (OnStateMessage != null) OnStateMessage(string.Format("Rows.{0}", Client.DataCount));

                    DataTable rtnTable = null;
                    // After a failed connect the list still holds the query, not a result.
                    if (Client.DataCount > 0 && !Network.IsConnectionError)
                    {
                        rtnTable = new DataTable();

                        // Columns come from the first set only; a tag found only in later sets
                        // gets no column and its value is dropped by the row loop below.
                        for (int i = 0; i < 1; i++)
                        {
                            DicomSet ds = Client.GetData(i);
                            foreach (DicomRow dr in ds)
                            {
                                // Column names are the hex group and element of the tag, e.g.
                                // group 0x0010 element 0x0020 gives "0010,0020".
                                string sHeader = string.Format("{0},{1}", dr.GroupNumber.ToString("X4"), dr.ElementNumber.ToString("X4"));
                                if (!rtnTable.Columns.Contains(sHeader))
                                {
                                    rtnTable.Columns.Add(sHeader);
                                }
                            }
                        }


                        // Each set the client holds becomes one DataTable row, in list order.
                        for (int j = 0; j < Client.DataCount; j++)
                        {
                            DicomSet ds = Client.GetData(j);

                            // A tag absent from a set leaves its cell DBNull; present values are
                            // stored as the text of DicomRow.ToString().
                            DataRow dRow = rtnTable.NewRow();
                            foreach (DicomRow dr in ds)
                            {
                                string sHeader = string.Format("{0},{1}", dr.GroupNumber.ToString("X4"), dr.ElementNumber.ToString("X4"));
                                if (rtnTable.Columns.Contains(sHeader))
                                {
                                    int nIndex = rtnTable.Columns.IndexOf(sHeader);
                                    dRow[nIndex] = dr.ToString();
                                }
                            }

                            rtnTable.Rows.Add(dRow);
                        }

                        ResultData = rtnTable;
                    }

                    // Completed is set even when no sets were returned or a connection error was
                    // flagged, so Find returns promptly with the empty table.
                    FindState = enFindState.Completed;

                    bRetry = false;
                }
            }

            if (bRetry) FindTimer.Start();
        }

        /// <summary>
        /// Blanks a fixed list of identifying tags with "-" and saves the result as sFile + ".dcm",
        /// e.g. "img.dcm" becomes "img.dcm.dcm". Returns "" on success or the full exception text
        /// on failure; the source file is deleted only after the save succeeded.
        /// </summary>
        public static string Anonymous(string sFile)
        {
            string _result = "";

            

            bool bAnonymitySuccess = false;
            DicomSet NewSet = null;
            try
            {

                // Tags as eight-digit hex strings, group then element, such as Patient's Name
                // "00100010"; each is parsed below to a uint, e.g. 0x00100010, for comparison with
                // NewSet[i].Tag.
                string[] sTagIDs = new string[] { "00080080", "00081040", "00100010", "00080090", "00080081", "00081070", "00100021", "00101040","00081090" };

                uint[] uTagIDs = new uint[sTagIDs.Length];

                for (int i = 0; i < sTagIDs.Length; i++)
                {
                    uTagIDs[i] = Convert.ToUInt32(sTagIDs[i], 16);
                }

                List<uint> listAnonymity = new List<uint>(uTagIDs);

                NewSet = DicomSet.FromFile(sFile);

                for (int i = 0; i < NewSet.Count; i++)
                {
                    if (listAnonymity.Contains(NewSet[i].Tag))
                    {
                        // Only tags already present in the file are changed; none are added.
                        NewSet[i].SetValue("-");
                    }
                }

                NewSet.Save((sFile  + ".dcm"));
                bAnonymitySuccess = true;
            }
            catch (Exception ex)
            {
                _result = ex.ToString();
            }
            finally
            {
                // Disposal sits in finally so it runs on both success and failure, and it runs
                // before the source file is deleted.
                if (NewSet != null)
                {
                    NewSet.Dispose();
                    NewSet = null;
                }

                if (bAnonymitySuccess)
                {
                    // An exception from this delete escapes Anonymous, since the finally block
                    // lies outside the catch.
                    File.Delete(sFile);
                }
            }

            return _result;
        }
    }
}
