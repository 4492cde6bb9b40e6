/*
 * Static helper that holds process-wide state: the selected target, tick-based timers, a pending
 * send table, server tokens and a remoting proxy. It runs SQL against an Access file, ODBC,
 * PostgreSQL or Oracle databases, using statements stored as application settings, and it
 * exchanges data with an HTTP server. It also keeps a wait list in a text file, reports results
 * through events and message boxes, and converts JPEG Process 14 DICOM files to uncompressed
 * pixels through a native library. SetTarget, SetRemoting and Init configure the shared state, and
 * the timers advance only through AddTime. GetSql turns a setting name into SQL for the
 * Load/Save/Get/Set wrappers, which return CResult objects that ShowResult reports and then
 * disposes.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Configuration;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Dicom;
using Dicom.IO.Buffer;
using Dicom.Imaging;
using Dicom.Imaging.Render;
using Dicom.Imaging.Codec;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess;
using Oracle.ManagedDataAccess.Client;
using Npgsql;
using System.Collections.Generic;
using RemoteClass;
using System.Windows.Forms;
using dorvevia.remote;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;
using DicomSharp;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using static RemoteClass.CResultElement;
using Newtonsoft.Json.Schema;

namespace SydeVo
{
    public partial class JobAssist
    {
        #region [SendMessage]
        /// <summary>
        /// Win32 message identifier for WM_COPYDATA, used with SendMessage to hand a data block to
        /// another window; it pairs with the user32 imports below.
        /// </summary>
        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Direct user32 import; the return value is whatever the receiving window procedure
        /// returns for the message.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// FindWindow returns IntPtr.Zero when no top-level window matches; either argument may be
        /// null to match any class or any title.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr FindWindow(String strClassName, String strWindowName);
        #endregion

        #region [Visibility]  private visibility
        /// <summary>
        /// Selected target, written only by SetTarget and read through GetTarget. GetData2 and
        /// SetData2 choose their database driver from it, and it stays None until a recognised name
        /// is given.
        /// </summary>
        private static JobAssist.enTarget m_eTarget = JobAssist.enTarget.None;
        /// <summary>
        /// Backing list for SendReturns; the setter swaps the list object itself, so a caller
        /// holding the previous reference keeps seeing the previous contents.
        /// </summary>
        private static List<string> m_lstSendReturns = new List<string>();
        private static bool m_bRunButton = false;
        /// <summary>
        /// Pending send identifier; IsRunning and IsWaitSendResult both treat a non-empty value as
        /// work still in progress.
        /// </summary>
        private static CWaitSendIDInfo m_oSendID = new CWaitSendIDInfo();
        /// <summary>
        /// Initialised when the type is first used; this file only stores and returns it.
        /// </summary>
        public static DateTime AgentCallTime { get; set;}  = DateTime.Now;
        /// <summary>
        /// Pending send table. Its columns come from whatever table is assigned to SendList, for
        /// example one built by SendListInit, and SendListNewRow and SendListAdd build rows against
        /// that schema.
        /// </summary>
        private static DataTable m_dtSendList = new DataTable();  // 전송리스트
        /// <summary>
        /// ServerToken is sent as the "token" header by SendValueToServer and as the token value by
        /// RadnetGetSentUID; ServerToken2 is only stored and returned in this file.
        /// </summary>
        private static String m_sServerToken = "";
        private static String m_sServerToken2 = "";

        /// <summary>
        /// Timers come in pairs: the field without a suffix holds an interval in ticks read from
        /// settings by Init, and the field ending in 2 counts ticks since the last run. AddTime
        /// raises every counter, and each IsPossible method compares a pair and resets its counter.
        /// </summary>
        private static Int32 m_nLoadSendListTime =0;
        private static Int32 m_nLoadSendListTime2 = 0;
        private static Int32 m_nLoadReceiveListTime = 0;
        private static Int32 m_nLoadReceiveListTime2 = 0;
        private static Int32 m_nCheckLiveAgentTime = 0;
        private static Int32 m_nCheckLiveAgentTime2 = 0;
        private static Int32 m_nCheckLocalDataTime = 0;
        private static Int32 m_nCheckLocalDataTime2 = 0;
        #endregion

        #region [Define]
        public const string ENGINE_VERSION = "1.5";

        #region [enTarget]  타겟
        /// <summary>
        /// Target systems accepted by SetTarget. KAHP is an alias with the same numeric value as
        /// ELTERA (23), so the two cannot be told apart once stored, and no member has the value
        /// 26.
        /// </summary>
        public enum enTarget
        {
            None = 0,
            EvdeLin = 1,
            TechheimOracle = 2,
            TELBEVEX = 3,
            TALLENIA = 4,
            FUJI = 5,
            WUXI = 6,
            HDXMSSQL = 7,
            UBCare = 8,
            PacsPlus = 9,
            Dirams = 10,
            TechheimMssql = 11,
            TechheimMssqlOld = 12,
            SynergyDental = 13,
            GePacs = 14,
            SView = 15,
            SynergyMedical = 16,
            Ozone = 17,
            Vatech = 18,
            PacsPlusV5141 = 19,
            BSCO = 20,
            Ray = 21,
            SCH = 22,
            ELTERA = 23,
            Wellazo = 24,
            NCC = 25,
            KAHP = ELTERA,
            KCCH = 27,
            AsanYD = 28,
            BRASADEX = 29,
        }
        #endregion

        #region [enDataBase]  데이타베이스
        /// <summary>
        /// Database kinds for GetData(enDataBase, ...); Oracle is the only member and the only case
        /// handled there.
        /// </summary>
        public enum enDataBase
        {
            Oracle = 0,
        }
        #endregion
        #endregion

        #region [Delegate]
        /// <summary>
        /// Handler signature for OnMessage; SetOnMessage builds the text, and eStatus is passed
        /// through unchanged.
        /// </summary>
        public delegate void OnMessageEventHandler(String sMessage, enStatus eStatus);
        public delegate void OnStatusMessageEventHandler(String sMessage);
        #endregion

        #region [Event]
        public static event OnMessageEventHandler OnMessage;
        /// <summary>
        /// Raises OnMessage only when a handler is attached, so messages sent before anyone
        /// subscribes are dropped. A non-empty title goes first in square brackets: title "DB" and
        /// message "fail" produce "[DB]\r\nfail". A null title throws, because its Length is read.
        /// </summary>
        public static void SetOnMessage(String sMessage, String sTitle, CResultElement.enStatus eStatus)
        {
            if (OnMessage != null)
            {
                if (sTitle.Length > 0)
                {
                    sMessage = String.Format("[{0}]\r\n{1}", sTitle, sMessage);
                }
                OnMessage(sMessage, eStatus);
            }
        }
        public static void SetOnMessage(String sMessage, enStatus eStatus)
        {
            SetOnMessage(sMessage, "", eStatus);
        }

        /// <summary>
        /// Raised by ShowStatusMessage with a plain status line, separate from the titled messages
        /// of OnMessage.
        /// </summary>
        public static event OnStatusMessageEventHandler OnStatusMessage;
        #endregion

        #region [SendReturn]
        public static List<string> SendReturns
        {
            set
            {
                m_lstSendReturns = value;
            }
            get
            {
                return m_lstSendReturns;
            }
        }

        #endregion

        #region [IsRunning]
        /// <summary>
        /// True while the run button state is on or a send ID is still waiting. Work therefore
        /// still counts as running after the button is turned off, until SendID becomes empty.
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                bool bReturn = false;
                if (IsRunButton || !SendID.IsEmpty())
                {
                    bReturn = true;
                }

                return bReturn;
            }
        }
        #endregion

        #region [IsRunButton] 계속 실행 버튼 상태
        public static bool IsRunButton
        {
            get
            {
                return m_bRunButton;
            }

            set
            {
                m_bRunButton = value;
            }
        }
        #endregion
        /// <summary>
        /// Assigning a new instance changes what IsRunning and IsWaitSendResult report at once,
        /// since both read this property on every call.
        /// </summary>
        public static CWaitSendIDInfo SendID
        {
            get
            {
                return m_oSendID;
            }

            set
            {
                m_oSendID = value;
            }
        }

        #region [IsWaitSendResult] SendID 존재여부
        /// <summary>
        /// Same test as the second half of IsRunning, without the run button state.
        /// </summary>
        public static bool IsWaitSendResult
        {
            get
            {
                return !SendID.IsEmpty();
            }
        }
        #endregion

        #region [SendList] 전송대기 리스트
        /// <summary>
        /// The setter replaces the table itself, so SendListNewRow, SendListAdd and SendListCount
        /// always work on the most recently assigned table.
        /// </summary>
        public static DataTable SendList
        {
            set
            {
                m_dtSendList = value;
            }

            get
            {
                return m_dtSendList;
            }
        }
        #endregion

        #region [SendListCount] 전송대기 리스트 Count
        public static int SendListCount
        {
            get
            {
                return SendList.Rows.Count;
            }
        }
        #endregion

        #region [SendListNewRow]  전송대기 리스트 NewRow
        /// <summary>
        /// Creates a detached row from SendList's schema and sets every column to an empty string,
        /// so columns left unassigned hold "" rather than DBNull. The row is not added to the table
        /// here; SendListAdd does that.
        /// </summary>
        public static DataRow SendListNewRow()
        {
            DataRow row = SendList.NewRow();
            for (int i = 0; i < SendList.Columns.Count; i++)
            {
                row[SendList.Columns[i].ColumnName] = "";
            }

            return row;
        }
        #endregion

        #region [SendListAdd]
        /// <summary>
        /// Copies each key of nvc into the matching column of a new row and always adds the row,
        /// even when some keys match no column. Unmatched keys are joined into a comma-terminated
        /// list for a warning: keys sid, name and foo against columns sid and name store two values
        /// and warn with "foo,". For a key repeated in nvc, the indexer returns its values joined
        /// by commas.
        /// </summary>
        public static CResult SendListAdd(NameValueCollection nvc)
        {
            string sNotExists = "";
            CResult ret = new CResult();
            DataRow row = SendListNewRow();

            for (int i = 0; i < nvc.Count; i++)
            {
                string sKey = nvc.GetKey(i);
                string sVal = nvc[sKey];
                if (SendList.Columns.Contains(sKey))
                {
                    row[sKey] = sVal;
                } else
                {
                    sNotExists += sKey + ",";
                }
            }

            if (!sNotExists.Equals(""))
            {
                ret.AddWarning("not exists columns : ", sNotExists);
            }

            SendList.Rows.Add(row);

            return ret;
        }
        #endregion

        #region [ServerToken]  서버 TOKEN
        public static string ServerToken
        {
            get
            {
                return m_sServerToken;
            }

            set
            {
                m_sServerToken = value;
            }
        }
        #endregion

        #region [ServerToken2] 서버 TOKEN 2
        public static string ServerToken2
        {
            get
            {
                return m_sServerToken2;
            }

            set
            {
                m_sServerToken2 = value;
            }
        }
        #endregion

        #region [LoadSendListTime] Property - 전송대기 리스트 갱신 시간
        private static int LoadSendListTime
        {
            set
            {
                m_nLoadSendListTime = value;
            }

            get
            {
                return m_nLoadSendListTime;
            }
        }
        #endregion

        #region [LoadSendListTime2] Property - 전송대기 리스트 갱신 시간2
        private static int LoadSendListTime2
        {
            set
            {
                m_nLoadSendListTime2 = value;
            }

            get
            {
                return m_nLoadSendListTime2;
            }
        }
        #endregion

        #region [LoadReceiveListTime] Property - 수신완료 리스트 갱신 시간
        private static int LoadReceiveListTime
        {
            set
            {
                m_nLoadReceiveListTime = value;
            }

            get
            {
                return m_nLoadReceiveListTime;
            }
        }
        #endregion

        #region [LoadReceiveListTime2] Property - 수신완료 리스트 갱신 시간2
        private static int LoadReceiveListTime2
        {
            set
            {
                m_nLoadReceiveListTime2 = value;
            }

            get
            {
                return m_nLoadReceiveListTime2;
            }
        }
        #endregion

        #region [CheckLiveAgentTime] Property - 생존체크 갱신시간
        private static int CheckLiveAgentTime
        {
            set
            {
                m_nCheckLiveAgentTime = value;
            }

            get
            {
                return m_nCheckLiveAgentTime;
            }
        }
        #endregion

        #region [CheckLiveAgentTime2] Property - 생존체크 갱신시간2
        private static int CheckLiveAgentTime2
        {
            set
            {
                m_nCheckLiveAgentTime2 = value;
            }

            get
            {
                return m_nCheckLiveAgentTime2;
            }
        }
        #endregion

        #region [CheckLocalDataTime] Property - 로컬DB 갱신시간
        private static int CheckLocalDataTime
        {
            set
            {
                m_nCheckLocalDataTime = value;
            }

            get
            {
                return m_nCheckLocalDataTime;
            }
        }
        #endregion

        #region [CheckLocalDataTime2] Property - 로컬DB 갱신시간2
        private static int CheckLocalDataTime2
        {
            set
            {
                m_nCheckLocalDataTime2 = value;
            }

            get
            {
                return m_nCheckLocalDataTime2;
            }
        }
        #endregion
        public static DicomProc DicomConn = new DicomProc();

        #region [CRemote]
        private static string RemotingUrl = "";
        private static CRemote m_oRemoteObject = null;

        /// <summary>
        /// Returns the cached proxy once one exists. Otherwise it calls ConnectRemoting, and if
        /// that throws it records the error and tries again inside the catch, with the loop
        /// allowing two passes. Collected errors go to ShowResult, which reports nothing when no
        /// error was added, and the field is returned even if it is still null.
        /// </summary>
        public static CRemote RemoteObject
        {
            get
            {
                CResult ret = new CResult();
                bool bExit = false;
                for (int i = 0; i < 2; i++)
                {
                    try
                    {
                        if (m_oRemoteObject != null)
                        {
                            return m_oRemoteObject;
                        }
                        ConnectRemoting();
                    }
                    catch (Exception ex)
                    {
                        ret.AddError(ex.Message, ex.ToString());
                        ConnectRemoting();
                    } 
                    if (bExit)
                    {
                        break;
                    }
                }

                if (!bExit)
                {
                    ShowResult(ret);
                }
                return m_oRemoteObject;
            }

            set
            {
                m_oRemoteObject = value;
            }
        }

        /// <summary>
        /// Activator.GetObject builds a client proxy without contacting the server, so connection
        /// problems surface on the first remote call rather than here. The as-cast leaves the field
        /// null if the proxy is not a CRemote.
        /// </summary>
        private static void ConnectRemoting()
        {
            m_oRemoteObject = Activator.GetObject(typeof(CRemote), RemotingUrl) as CRemote;
        }

        /// <summary>
        /// Only formats the address. An existing proxy is kept, so a new address takes effect only
        /// after RemoteObject has been set to null or reassigned.
        /// </summary>
        public static void SetRemoting(string sRemoteUrl, string sRemotePort, string sRemoteUri)
        {
            RemotingUrl = string.Format("tcp://{0}:{1}/{2}", sRemoteUrl, sRemotePort, sRemoteUri);
        }
        #endregion

        #region [Constructor, Destructor]
        public JobAssist()
        {

        }
        ~JobAssist()
        {

        }
        #endregion

        #region [IsErrorLoadResult]
        private static bool m_bErrorLoadResult = false;
        /// <summary>
        /// Setting true pushes the receive counter back by five intervals, so the receive list is
        /// not retried soon. With an interval of 10 the counter becomes -50;
        /// IsPossibleLoadReceiveList then turns true only after 60 AddTime calls, and
        /// GetLoadReceiveListRunTime reports 60. Setting false leaves the counter as it is.
        /// </summary>
        public static bool IsErrorLoadResult
        {
            get
            {
                return m_bErrorLoadResult;
            }
            set
            {
                m_bErrorLoadResult = value;
                if (m_bErrorLoadResult)
                {
                    LoadReceiveListTime2 = LoadReceiveListTime * 5 * -1;
                }
            }
        }
        #endregion

        #region [Target] 타겟
        /// <summary>
        /// Matches the name case-insensitively by upper-casing it. Any unknown name resets the
        /// target to None, and for None GetData2 and SetData2 run nothing. "ELTERA" and "KAHP" both
        /// store the value 23, and a null argument throws on ToUpper.
        /// </summary>
        public static void SetTarget(string target)
        {
            switch (target.ToUpper())
            {

                case "EVDELIN":
                    m_eTarget = enTarget.EvdeLin;
                    break;
                case "TECHHEIMORACLE":
                    m_eTarget = enTarget.TechheimOracle;
                    break;
                case "TELBEVEX":
                    m_eTarget = enTarget.TELBEVEX;
                    break;
                case "OZONE":
                    m_eTarget = enTarget.Ozone;
                    break;
                case "TALLENIA":
                    m_eTarget = enTarget.TALLENIA;
                    break;
                case "FUJI":
                    m_eTarget = enTarget.FUJI;
                    break;
                case "WUXI":
                    m_eTarget = enTarget.WUXI;
                    break;
                case "HDXMSSQL":
                    m_eTarget = enTarget.HDXMSSQL;
                    break;
                case "UBCARE":
                    m_eTarget = enTarget.UBCare;
                    break;
                case "GEPACS":
                    m_eTarget = enTarget.GePacs;
                    break;
                case "PACSPLUS":
                    m_eTarget = enTarget.PacsPlus;
                    break;
                case "DIRAMS":
                    m_eTarget = enTarget.Dirams;
                    break;
                case "SYNERGYDENTAL":
                    m_eTarget = enTarget.SynergyDental;
                    break;
                case "TECHHEIMMSSQL":
                    m_eTarget = enTarget.TechheimMssql;
                    break;
                case "TECHHEIMMSSQLOLD":
                    m_eTarget = enTarget.TechheimMssqlOld;
                    break;
                case "SVIEW":
                    m_eTarget = enTarget.SView;
                    break;
                case "SYNERGYMEDICAL":
                    m_eTarget = enTarget.SynergyMedical;
                    break;
                case "VATECH":
                    m_eTarget = enTarget.Vatech;
                    break;
                case "PACSPLUSV5141":
                    m_eTarget = enTarget.PacsPlusV5141;
                    break;
                case "BSCO":
                    m_eTarget = enTarget.BSCO;
                    break;
                case "RAY":
                    m_eTarget = enTarget.Ray;
                    break;
                case "SCH":
                    m_eTarget = enTarget.SCH;
                    break;
                case "ELTERA":
                    m_eTarget = enTarget.ELTERA;
                    break;
                case "WELLAZO":
                    m_eTarget = enTarget.Wellazo;
                    break;
                case "NCC":
                    m_eTarget = enTarget.NCC;
                    break;
                case "KAHP":
                    m_eTarget = enTarget.KAHP;
                    break;
                case "KCCH":
                    m_eTarget = enTarget.KCCH;
                    break;
                case "ASANYD":
                    m_eTarget = enTarget.AsanYD;
                    break;
                case "BRASADEX":
                    m_eTarget = enTarget.BRASADEX;
                    break;
                default:
                    m_eTarget = enTarget.None;
                    break;
            }
        }

        public static enTarget GetTarget()
        {
            return m_eTarget;
        }
        #endregion

        #region [Init] 초기화
        /// <summary>
        /// Reads the intervals from settings. The send list and receive counters start equal to
        /// their intervals, so both are due on the first check. The live check and local data
        /// counters start at 0 and wait one full interval.
        /// </summary>
        public static void Init()
        {
            LoadSendListTime = Properties.Settings.Default.Time_SendList;
            LoadSendListTime2 = LoadSendListTime;
            LoadReceiveListTime = Properties.Settings.Default.Time_Receive;
            LoadReceiveListTime2 = LoadReceiveListTime;
            InitCheckLiveAgent();
            CheckLocalDataTime = Properties.Settings.Default.Time_LocalData;
            CheckLocalDataTime2 = 0;
        }
        #endregion

        #region [InitCheckLiveAgent]
        /// <summary>
        /// Also usable on its own to restart the live check timer: it rereads the interval from
        /// settings and makes the next check wait a full interval.
        /// </summary>
        public static void InitCheckLiveAgent()
        {
            CheckLiveAgentTime = Properties.Settings.Default.Time_LiveAgent;
            CheckLiveAgentTime2 = 0;
        }
        #endregion

        #region [AddTime]
        /// <summary>
        /// Advances every counter by one; this is the only place the timers move. The length of a
        /// tick is therefore whatever spacing the caller keeps between calls, and every configured
        /// interval is counted in those ticks.
        /// </summary>
        public static void AddTime()
        {
            LoadSendListTime2++;
            LoadReceiveListTime2++;
            CheckLiveAgentTime2++;
            CheckLocalDataTime2++;
        }
        #endregion

        #region [IsPossibleLoadSendList] 전송대기 리스트 갱신 가능여부
        /// <summary>
        /// Returns true once the counter reaches the interval and resets it to 0 in the same call,
        /// so each due period is reported only once and an immediate second call returns false.
        /// With an interval of 30, the next true comes on the 30th AddTime after a reset.
        /// </summary>
        public static bool IsPossibleLoadSendList()
        {
            bool bReturn = false;

            if (LoadSendListTime2 >= LoadSendListTime)
            {
                bReturn = true;
                LoadSendListTime2 = 0;
            }

            return bReturn;
        }
        #endregion

        #region [GetLoadSendListRunTime]
        /// <summary>
        /// Ticks left until due: interval 30 and counter 12 give 18. The value is 0 or negative
        /// when the check is due but has not yet been taken.
        /// </summary>
        public static int GetLoadSendListRunTime()
        {
            int nReturn = 0;

            nReturn = LoadSendListTime - LoadSendListTime2;

            return nReturn;
        }
        #endregion

        #region [IsPossibleLoadReceiveList] 수신완료 리스트 갱신 가능여부
        /// <summary>
        /// Same due-and-reset rule as IsPossibleLoadSendList, applied to the receive counter, which
        /// IsErrorLoadResult may have pushed below zero.
        /// </summary>
        public static bool IsPossibleLoadReceiveList()
        {
            bool bReturn = false;

            if (LoadReceiveListTime2 >= LoadReceiveListTime)
            {
                bReturn = true;
                LoadReceiveListTime2 = 0;
            }

            return bReturn;
        }
        #endregion

        #region [GetLoadReceiveListRunTime]
        /// <summary>
        /// Can exceed the interval while the counter is negative after IsErrorLoadResult, for
        /// example 60 with an interval of 10.
        /// </summary>
        public static int GetLoadReceiveListRunTime()
        {
            int nReturn = 0;

            nReturn = LoadReceiveListTime - LoadReceiveListTime2;

            return nReturn;
        }
        #endregion

        #region [IsPossibleCheckLiveAgent] 생존체크 갱신 가능여부
        /// <summary>
        /// Same due-and-reset rule for the live check timer; InitCheckLiveAgent can also restart
        /// this counter from outside.
        /// </summary>
        public static bool IsPossibleCheckLiveAgent()
        {
            bool bReturn = false;

            if (CheckLiveAgentTime2 >= CheckLiveAgentTime)
            {
                bReturn = true;
                CheckLiveAgentTime2 = 0;
            }

            return bReturn;
        }
        #endregion

        #region [GetCheckLiveAgentRunTime]
        public static int GetCheckLiveAgentRunTime()
        {
            int nReturn = 0;

            nReturn = CheckLiveAgentTime - CheckLiveAgentTime2;

            return nReturn;
        }
        #endregion

        #region [IsPossibleCheckLocalData] 로컬DB 갱신 가능여부
        public static bool IsPossibleCheckLocalData()
        {
            bool bReturn = false;

            if (CheckLocalDataTime2 >= CheckLocalDataTime)
            {
                bReturn = true;
                CheckLocalDataTime2 = 0;
            }

            return bReturn;
        }
        #endregion

        #region [GetCheckLocalDataRunTime]
        public static int GetCheckLocalDataRunTime()
        {
            int nReturn = 0;

            nReturn = CheckLocalDataTime - CheckLocalDataTime2;

            return nReturn;
        }
        #endregion

        #region [SendListInit]   전송 리스트 초기화
        /// <summary>
        /// Builds an empty table whose columns are the trimmed field names, all of string type
        /// because no type is given. Null or empty input yields a table with no columns. Two names
        /// that are equal after trimming make Columns.Add throw a duplicate-name exception.
        /// </summary>
        public static DataTable SendListInit(string[] asFields)
        {
            DataTable dtReturn = new DataTable();

            if (asFields != null && asFields.Length > 0)
            {
                for (int i = 0; i < asFields.Length; i++)
                {
                    dtReturn.Columns.Add(asFields[i].Trim());
                }
            }

            return dtReturn;
        }
        #endregion

        #region [OpenAccDB]  DB 열기
        /// <summary>
        /// The connection string points the ACE OLE DB provider at the AccDbName setting in the
        /// application folder. On success the caller owns the open connection and must pass it to
        /// CloseAccDB; on failure the ref is set to null and the error text is returned.
        /// </summary>
        private static CResult OpenAccDB(ref OleDbConnection conn)
        {
            CResult ret = new CResult();
            String sConnString = String.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0}\\{1}", Application.StartupPath, Properties.Settings.Default.AccDbName);
            conn = new OleDbConnection(sConnString);

            try
            {
                conn.Open();
                ret.IsSucceed = true;
            }
            catch (Exception ex)
            {
                conn = null;
                ret.AddError("오류[OpenAccDB]", ex.ToString());
            }

            return ret;
        }
        #endregion

        #region [CloseAccDB]  DB 닫기
        /// <summary>
        /// Closes and disposes the connection, then clears the caller's variable through the ref,
        /// so a repeated call does nothing.
        /// </summary>
        private static void CloseAccDB(ref OleDbConnection conn)
        {

            if (conn != null)
            {
                conn.Close();
                conn.Dispose();
                conn = null;
            }
        }
        #endregion

        #region [LoadAccDB]   데이타베이스에서 쿼리를 읽어드림.
        /// <summary>
        /// Resolves sKind into SQL with GetSql and runs it as a query. If the SQL is missing or
        /// cannot be formatted, GetSql's warning or error is returned without touching the
        /// database.
        /// </summary>
        public static CResult LoadAccDB(String sKind, params String[] args)
        {
            CResult ret = GetSql(sKind, args);

            if (ret.IsSucceed)
            {
                String sSql = ret.Data.ToString();
                ret = LoadAccDB2(sSql);
            }

            return ret;
        }
        #endregion

        #region [LoadAccDB2]   데이타베이스에서 쿼리를 읽어드림.
        /// <summary>
        /// Opens a fresh connection on every call and closes it in finally, whether or not the fill
        /// worked. On success Data holds the filled table; in every case ret.SQL carries the
        /// statement, including when the open itself failed.
        /// </summary>
        public static CResult LoadAccDB2(String sSql)
        {
            CResult ret = new CResult();
            OleDbConnection conn = null;
            ret = OpenAccDB(ref conn);

            if (ret.IsSucceed)
            {
                DataTable dt = new DataTable();
                OleDbDataAdapter adapter = new OleDbDataAdapter(sSql, conn);

                try
                {
                    adapter.Fill(dt);
                    ret.SetData(CResult.enDataStyle.table, dt);
                }
                catch (Exception ex)
                {
                    ret.AddError("오류[LoadAccDB2]" + sSql, ex.Message);
                }
                finally
                {
                    adapter.Dispose();
                    CloseAccDB(ref conn);
                }
            }

            ret.SQL = sSql;
            return ret;
        }
        #endregion

        #region [SaveAccDB]
        /// <summary>
        /// ret.SQL is filled only when GetSql succeeded; otherwise GetSql's warning or error comes
        /// back as is.
        /// </summary>
        public static CResult SaveAccDB(String sKind, params String[] args)
        {
            CResult ret = GetSql(sKind, args);

            if (ret.IsSucceed)
            {
                String sSql = ret.Data.ToString();
                ret = SaveAccDB2(sSql);
                ret.SQL = sSql;
            }

            return ret;
        }
        #endregion

        #region [SaveAccDB2]
        /// <summary>
        /// The first CResult is replaced by the result of OpenAccDB, which is why SQL is assigned
        /// again at the end. On success Data holds the affected row count as text, for example "3".
        /// </summary>
        public static CResult SaveAccDB2(String sSql)
        {
            CResult ret = new CResult();
            ret.SQL = sSql;
            OleDbConnection conn = null;
            ret = OpenAccDB(ref conn);

            if (ret.IsSucceed)
            {
                OleDbCommand command = new OleDbCommand(sSql, conn);

                try
                {
                    int nRows = command.ExecuteNonQuery();
                    ret.SetData(CResult.enDataStyle.text, nRows.ToString());
                }
                catch (Exception ex)
                {
                    ret.AddError("오류[SaveAccDB2]", String.Format("{0}\n[{1}]", ex.Message, sSql));
                }
                finally
                {
                    command.Dispose();
                    CloseAccDB(ref conn);
                }
            }

            ret.SQL = sSql;
            return ret;
        }
        #endregion

        #region [MDB]
        /// <summary>
        /// Uses a fixed file name in the application folder, unlike OpenAccDB, which reads the name
        /// from settings. The caller must pass an existing connection object, because only its
        /// ConnectionString is set here; on failure the caller's variable is set to null.
        /// </summary>
        private static CResult MdbOpen(ref OleDbConnection conn)
        {
            CResult ret = new CResult();

            String sConn = String.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0}\\radnet.accdb", Application.StartupPath);

            try
            {
                conn.ConnectionString = sConn;
                conn.Open();
                ret.IsSucceed = true;
            }
            catch (Exception ex)
            {
                conn = null;
                ret.AddError("오류[MdbOpen]", ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Closes and disposes a connection opened by MdbOpen; null is ignored.
        /// </summary>
        private static void MdbClose(OleDbConnection conn)
        {
            if (conn != null)
            {
                conn.Close();
                conn.Dispose();
                conn = null;
            }
        }

        /// <summary>
        /// Runs a query against the fixed Access file; the adapter is disposed and the connection
        /// closed in finally, whether the fill succeeded or failed.
        /// </summary>
        public static CResult LoadMdb(String sql)
        {
            OleDbConnection conn = new OleDbConnection();
            CResult ret = MdbOpen(ref conn);

            if (ret.IsSucceed)
            {
                OleDbDataAdapter adapter = new OleDbDataAdapter(sql, conn);
                DataTable dt = new DataTable();

                try
                {
                    adapter.Fill(dt);
                    ret.SetData(CResult.enDataStyle.table, dt);
                }
                catch (Exception ex)
                {
                    ret.AddError("오류[LoadMdb]", ex.ToString());
                }
                finally
                {
                    adapter.Dispose();
                    MdbClose(conn);
                }
            }

            return ret;
        }
        #endregion

        #region [GetData]
        /// <summary>
        /// Dispatches on database kind. Only Oracle is handled; any other value produces a warning
        /// and no data.
        /// </summary>
        public static CResult GetData(enDataBase eDB, string sConnection, string sQuery)
        {
            CResult ret = new CResult();
            switch (eDB)
            {
                case enDataBase.Oracle:
                    ret = GetDataOracle(sConnection, sQuery);
                    break;

                default:
                    ret.AddWarning(string.Format("Database is not defined.", eDB.ToString()));
                    break; 
            }

            return ret;
        }

        /// <summary>
        /// Turns a query result into a yes/no answer: Data becomes true when at least one row came
        /// back and false for an empty table, with style empty. The fetched table is disposed, and
        /// failures from GetData pass through unchanged.
        /// </summary>
        public static CResult GetDataExists(enDataBase eDB, string sConnection, string sQuery)
        {
            CResult ret = GetData(eDB, sConnection, sQuery);
            if (ret.IsSucceed)
            {
                bool bExists = false;
                System.Data.DataTable dt = ret.Data as System.Data.DataTable;
                if (dt != null && dt.Rows.Count > 0)
                {
                    bExists = true;
                }
                dt.Dispose();
                ret.SetData(CResult.enDataStyle.empty, bExists);
            }

            return ret;
        }

        #region [GetDataOracle]
        /// <summary>
        /// Each stage (open, command, fill) has its own catch, so the error subject names the stage
        /// that failed. The using blocks dispose the command, adapter and connection, and finally
        /// also closes the connection. If Open returns without throwing but the state is not Open,
        /// no query runs and no error is added.
        /// </summary>
        private static CResult GetDataOracle(string sConnection, string sQuery)
        {
            CResult ret = new CResult();

            using (OracleConnection oConnection = new OracleConnection(sConnection))
            {
                try
                {
                    oConnection.Open();

                    if (oConnection.State == ConnectionState.Open)
                    {
                        using (OracleCommand oCommand = new OracleCommand())
                        {
                            try
                            {
                                oCommand.CommandText = sQuery;
                                oCommand.Connection = oConnection;

                                using (OracleDataAdapter oAdapter = new OracleDataAdapter(oCommand))
                                {
                                    try
                                    {
                                        DataTable dt = new DataTable();
                                        oAdapter.Fill(dt);

                                        ret.SetData(CResult.enDataStyle.table, dt);
                                    }
                                    catch (Exception exp)
                                    {
                                        ret.AddError("[Error] GetDataOracle : OracleDataAdapter", exp.ToString());
                                    }
                                } // end of using (OracleDataAdapter oAdapter = new OracleDataAdapter(oCommand))
                            }
                            catch (Exception exp)
                            {
                                ret.AddError("[Error] GetDataOracle : OracleCommand", exp.ToString());
                            }
                        }// end of using (OracleCommand oCommand = new OracleCommand())
                    }
                }
                catch (Exception exp)
                {
                    ret.AddError("[Error] GetDataOracle : OracleConnection", exp.ToString());
                }
                finally
                {
                    oConnection.Close();
                }
            }// end of using (OracleConnection oConnection = new OracleConnection(connstring))
            return ret;
        }
        #endregion
        #endregion

        #region [GetData] Remote 데이타베이스에서 쿼리를 읽어드림.
        /// <summary>
        /// Same resolve-then-execute pattern as LoadAccDB, but the SQL goes to the target's
        /// database through GetData2.
        /// </summary>
        public static CResult GetData(String sKind, params String[] asArgs)
        {
            CResult cReturn = GetSql(sKind, asArgs);
            if (cReturn.IsSucceed)
            {
                String sSql = cReturn.Data.ToString();
                cReturn = GetData2(sSql);
            }
            return cReturn;
        }
        #endregion

        #region [GetData2] Remote 데이타베이스에서 쿼리를 읽어드림.
        /// <summary>
        /// The driver depends on the target: four targets use ODBC and one uses Npgsql, all with
        /// the DB_ConnectionString setting. For any other target the switch matches nothing, and a
        /// fresh CResult with no data is returned. Errors carry the message followed by the SQL in
        /// brackets.
        /// </summary>
        public static CResult GetData2(String sSql)
        {
            CResult cReturn = new CResult();

            switch (GetTarget())
            {
                case enTarget.PacsPlus:
                case enTarget.SView:
                case enTarget.Vatech:
                case enTarget.PacsPlusV5141:
                    OdbcConnection dbConn = null;

                    try
                    {
                        dbConn = new OdbcConnection();
                        dbConn.ConnectionString = Properties.Settings.Default.DB_ConnectionString;
                        dbConn.Open();
                        // The inner try reports fill failures as [오류1], while the outer try
                        // reports open failures as [오류2]; in both cases the connection is closed
                        // and disposed in the outer finally.
                        OdbcDataAdapter adapter = new OdbcDataAdapter(sSql, dbConn);

                        try
                        {
                            DataTable dt = new DataTable();
                            adapter.Fill(dt);
                            cReturn.Data = dt;
                            cReturn.DataStyle = CResult.enDataStyle.table;
                        }
                        catch (Exception ex)
                        {
                            cReturn.AddError("[오류1]GetData2", String.Format("{0}\n[{1}]", ex.Message, sSql));
                        }
                        finally
                        {
                            adapter.Dispose();
                            adapter = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        cReturn.AddError("[오류2]GetData2", String.Format("{0}\n[{1}]", ex.Message, sSql));
                    }
                    finally
                    {
                        if (dbConn != null)
                        {
                            dbConn.Close();
                            dbConn.Dispose();
                            dbConn = null;
                        }
                    }
                    break;
                case enTarget.Ray:
                    // The PostgreSQL connection is not opened here: DbDataAdapter.Fill opens a
                    // closed connection itself and closes it afterwards, and the using block
                    // disposes it.
                    using (NpgsqlConnection conn = new NpgsqlConnection(Properties.Settings.Default.DB_ConnectionString))
                    {
                        try
                        {
                            DataTable dt = new DataTable();
                            new NpgsqlDataAdapter(sSql, conn).Fill(dt);
                            cReturn.Data = dt;
                            cReturn.DataStyle = CResult.enDataStyle.table;
                        }
                        catch (Exception ex)
                        {
                            cReturn.AddError("[오류1]GetData2", String.Format("{0}\n[{1}]", ex.Message, sSql));
                        }
                    }
                    break;
            }

            return cReturn;
        }
        #endregion

        #region [SetData] Remote 데이타베이스에 쿼리를 실행함. (저장, 생성, 변경)
        public static CResult SetData(String sKind, params String[] asArgs)
        {
            CResult cReturn = GetSql(sKind, asArgs);
            if (cReturn.IsSucceed)
            {
                String sSql = cReturn.Data.ToString();
                cReturn = SetData2(sSql);
            }

            return cReturn;
        }
        #endregion

        #region [SetData2] Remote 데이타베이스에 쿼리를 실행함. (저장, 생성, 변경)
        /// <summary>
        /// Writes cover three ODBC targets plus the Npgsql target, each with the
        /// DB_ConnectionString setting; any other target runs nothing and returns no data. On
        /// success Data is the affected row count as an int, with style execute.
        /// </summary>
        public static CResult SetData2(String sSql)
        {
            CResult cReturn = new CResult();

            switch (GetTarget())
            {
                case enTarget.PacsPlus:
                case enTarget.SView:
                case enTarget.PacsPlusV5141:
                    OdbcConnection dbConn = null;

                    try
                    {
                        dbConn = new OdbcConnection();
                        dbConn.ConnectionString = Properties.Settings.Default.DB_ConnectionString;
                        dbConn.Open();
                        OdbcCommand command = new OdbcCommand(sSql, dbConn);

                        try
                        {
                            int nResult = command.ExecuteNonQuery();
                            cReturn.DataStyle = CResult.enDataStyle.execute;
                            cReturn.Data = nResult;
                        }
                        catch (Exception ex)
                        {
                            cReturn.AddError("[오류]SetData2", String.Format("{0}\n[{1}]", ex.Message, sSql));
                        }
                        finally
                        {
                            command.Dispose();
                            command = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        cReturn.AddError("[오류]SetData2", String.Format("{0}\n[{1}]", ex.Message, sSql));
                    }
                    finally
                    {
                        if (dbConn != null)
                        {
                            dbConn.Close();
                            dbConn.Dispose();
                            dbConn = null;
                        }
                    }
                    break;
                case enTarget.Ray:
                    using (NpgsqlConnection conn = new NpgsqlConnection(Properties.Settings.Default.DB_ConnectionString))
                    {
                        try
                        {
                            // Unlike the read path, an explicit Open is needed here, because
                            // ExecuteNonQuery does not open the connection itself.
                            conn.Open();
                            cReturn.Data = new NpgsqlCommand(sSql, conn).ExecuteNonQuery();
                            cReturn.DataStyle = CResult.enDataStyle.execute;
                        }
                        catch (Exception ex)
                        {
                            cReturn.AddError("[오류]SetData2", String.Format("{0}\n[{1}]", ex.Message, sSql));
                        }
                    }
                    break;
            }

            return cReturn;
        }
        #endregion

        #region [LoadLocalDB2]   LOCAL 데이타베이스에서 쿼리를 읽어드림.
        /// <summary>
        /// Reads through ODBC with the same DB_ConnectionString setting as GetData2, whatever the
        /// target. The adapter is disposed only on the success path; the connection is closed and
        /// disposed in finally either way. A failure puts the SQL into the error subject.
        /// </summary>
        public static CResult LoadLocalDB2(String sSql)
        {
            CResult ret = new CResult();
            OdbcConnection conn = new OdbcConnection(Properties.Settings.Default.DB_ConnectionString);
            try
            {
                OdbcDataAdapter adapter = new OdbcDataAdapter(sSql, conn);
                conn.Open();
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                adapter.Dispose();

                ret.SetData(CResult.enDataStyle.table, dt);
            }
            catch (Exception ex)
            {
                ret.AddError("Local DB 오류 | " + sSql, ex.Message);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return ret;
        }
        #endregion

        #region [LoadLocalDB]   LOCAL 데이타베이스에서 쿼리를 읽어드림.
        /// <summary>
        /// Resolves sKind with GetSql and passes the SQL to LoadLocalDB2; a GetSql warning or error
        /// is returned without opening a connection.
        /// </summary>
        public static CResult LoadLocalDB(String sKind, params String[] args)
        {
            CResult ret = GetSql(sKind, args);

            if (ret.IsSucceed)
            {
                String sSql = ret.Data.ToString();
                ret = LoadLocalDB2(sSql);
            }

            return ret;
        }
        #endregion

        #region [SaveLocalDB]   LOCAL 데이타베이스에 쿼리실행

        /// <summary>
        /// Resolves sKind with GetSql and passes the SQL to SaveLocalDB2 as a statement that
        /// returns no rows.
        /// </summary>
        public static CResult SaveLocalDB(String sKind, params String[] args)
        {
            CResult ret = GetSql(sKind, args);

            if (ret.IsSucceed)
            {
                String sSql = ret.Data.ToString();
                ret = SaveLocalDB2(sSql);
            }

            return ret;
        }
        #endregion

        #region [SaveLocalDB2]   LOCAL 데이타베이스에 쿼리실행
        /// <summary>
        /// Same connection handling as LoadLocalDB2. On success Data is the affected row count as
        /// text; ret.SQL is set first, so it is present even when execution fails.
        /// </summary>
        public static CResult SaveLocalDB2(String sSql)
        {
            CResult ret = new CResult();
            ret.SQL = sSql;
            OdbcConnection conn = new OdbcConnection(Properties.Settings.Default.DB_ConnectionString);
            try
            {
                OdbcCommand command = new OdbcCommand(sSql, conn);
                conn.Open();
                int nRows = command.ExecuteNonQuery();
                command.Dispose();
                ret.SetData(CResult.enDataStyle.text, nRows.ToString());
            }
            catch (Exception ex)
            {
                ret.AddError("Save DB 오류2", String.Format("{0}\n[{1}]", ex.Message, sSql));
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return ret;
        }
        #endregion

        #region [GetSql]   Query 얻기
        /// <summary>
        /// Looks up the settings property named sKind and uses its value as the SQL text. With
        /// arguments, String.Format fills the placeholders as plain text: "DELETE FROM T WHERE
        /// ID='{0}'" with "7" gives ID='7'. Without arguments the text is returned untouched, so
        /// literal braces survive. With arguments, a stray brace or a missing argument raises a
        /// FormatException, reported as an error. An unknown name or an empty value yields a
        /// warning.
        /// </summary>
        public static CResult GetSql(String sKind, params String[] args)
        {
            CResult ret = new CResult();
            SettingsPropertyValue oValue = Properties.Settings.Default.PropertyValues[sKind];

            if (oValue != null)
            {
                String sSql = oValue.PropertyValue.ToString();
                if (!sSql.Equals(""))
                {

                    try
                    {
                        if (args != null && args.Length > 0)
                        {
                            sSql = String.Format(sSql, args);
                        }
                        ret.SetData(CResult.enDataStyle.text, sSql);
                    }
                    catch (Exception ex)
                    {
                        ret.AddError("오류가 발생했습니다.", ex.Message);
                    }
                }
                else
                {
                    ret.AddWarning("등록된 SQL이 없습니다.", "SQL Code : " + sKind);
                }
            }
            else
            {
                ret.AddWarning("등록된 SQL이 없습니다.", "SQL Code : " + sKind);
            }

            return ret;
        }
        #endregion

        #region [GetLocalWaitListFileName]
        /// <summary>
        /// WaitList.txt in the application folder, shared by LoadLocalWaitList, LoadWaitListSortSid
        /// and SaveLocalWaitList.
        /// </summary>
        private static string GetLocalWaitListFileName()
        {
            return string.Format("{0}\\{1}", Application.StartupPath, "WaitList.txt");
        }
        #endregion

        #region [LoadLocalWaitList] 대기리스트 읽기
        /// <summary>
        /// Reads the wait list into a Hashtable mapping the first field of each line to the second.
        /// Each line is split on "|^@^|" with empty pieces dropped, and is kept only when exactly
        /// two non-blank pieces remain. Keys and values are trimmed, and for a repeated key the
        /// first line wins. "A|^@^|B" gives A→B, while "A|^@^|B|^@^|C" is skipped. A missing file
        /// yields an empty table.
        /// </summary>
        public static CResult LoadLocalWaitList()
        {
            CResult ret = new CResult(true);
            Hashtable ht = new Hashtable();
            try
            {
                String fileWaitList = GetLocalWaitListFileName();
                if (File.Exists(fileWaitList))
                {
                    String[] asRows = null;
                    // Retries the read once a second with no upper limit, reporting each failure
                    // without a message box. A file that stays unreadable therefore blocks this
                    // call until a read succeeds.
                    while (true)
                    {
                        try
                        {
                            asRows = File.ReadAllLines(fileWaitList);
                            break;
                        }
                        catch (Exception ex)
                        {
                            JobAssist.ShowResult(ex.Message, "Error : LoadLocalWaitList2", ex.ToString(), false);
                            Thread.Sleep(1000);
                        }
                    }
                    if (asRows != null && asRows.Length > 0)
                    {
                        for (int i = 0; i < asRows.Length; i++)
                        {
                            String[] asCols = asRows[i].Split(new string[] { "|^@^|" }, StringSplitOptions.RemoveEmptyEntries);
                            if (asCols.Length.Equals(2) && !asCols[0].Trim().Equals("") && !asCols[1].Trim().Equals(""))
                            {
                                String sSID = asCols[0].Trim();
                                String sUID = asCols[1].Trim();
                                if (!ht.ContainsKey(sSID))
                                {
                                    ht.Add(sSID, sUID);
                                }
                            }
                        }
                    }
                }

                ret.DataStyle = CResult.enDataStyle.hashtable;
                ret.Data = ht;
            }
            catch (Exception ex)
            {
                ret.AddError("Error:LoadLocalWaitList1", ex.ToString());
            }
            return ret;
        }
        #endregion

        #region [LoadWaitListSortSid] 대기리스트 읽기
        /// <summary>
        /// Same parsing as LoadLocalWaitList, except that the value is cut at "___" and only the
        /// first piece is kept: "S1|^@^|U1___U2" maps S1 to U1. A value made only of "___"
        /// separators leaves no piece, and the resulting index exception ends the whole load
        /// through the outer catch with an error.
        /// </summary>
        public static CResult LoadWaitListSortSid()
        {
            CResult ret = new CResult(true);
            Hashtable ht = new Hashtable();
            try
            {
                String fileWaitList = GetLocalWaitListFileName();
                if (File.Exists(fileWaitList))
                {
                    string[] asRows = null;
                    while (true)
                    {
                        try
                        {
                            asRows = File.ReadAllLines(fileWaitList);
                            break;
                        }
                        catch (Exception ex)
                        {
                            JobAssist.ShowResult(ex.Message, "Error : LoadWaitListSortSid2", ex.ToString(), false);
                            Thread.Sleep(1000);
                        }
                    }
                    if (asRows != null && asRows.Length > 0)
                    {
                        for (int i = 0; i < asRows.Length; i++)
                        {
                            String[] asCols = asRows[i].Split(new string[] { "|^@^|" }, StringSplitOptions.RemoveEmptyEntries);
                            if (asCols.Length.Equals(2) && !asCols[0].Trim().Equals("") && !asCols[1].Trim().Equals(""))
                            {
                                String[] sSIDS = asCols[1].Split(new string[] { "___" }, StringSplitOptions.RemoveEmptyEntries);
                                String sSIDS0 = sSIDS[0].Trim();
                                if (!ht.ContainsKey(asCols[0].Trim()))
                                {
                                    ht.Add(asCols[0].Trim(), sSIDS0);
                                }
                            }
                        }
                    }
                }

                ret.DataStyle = CResult.enDataStyle.hashtable;
                ret.Data = ht;
            }
            catch (Exception ex)
            {
                ret.AddError("Error:LoadWaitListSortSid1", ex.ToString());
            }
            return ret;
        }
        #endregion

        #region [SaveLocalWaitList] 대기리스트 저장
        /// <summary>
        /// Writes one line per entry as key|^@^|value, using each value's ToString, in the
        /// Hashtable's enumeration order rather than insertion order. An empty table overwrites an
        /// existing file with nothing but creates no file when none exists. A null value throws and
        /// is reported as an error, and failed writes are retried every second without limit.
        /// </summary>
        public static CResult SaveLocalWaitList(Hashtable ht)
        {
            CResult ret = new CResult(true);
            try
            {
                String fileWaitList = GetLocalWaitListFileName();
                String[] asKeys = new String[ht.Keys.Count];
                ht.Keys.CopyTo(asKeys, 0);
                String sRowString = "{0}|^@^|{1}";
                String[] rows = new String[asKeys.Length];
                for (int i = 0; i < asKeys.Length; i++)
                {
                    rows[i] = string.Format(sRowString, asKeys[i], ht[asKeys[i]].ToString());
                }
                if (rows.Length > 0 || File.Exists(fileWaitList))
                {
                    while (true)
                    {
                        try
                        {
                            File.WriteAllLines(fileWaitList, rows);
                            break;
                        }
                        catch (Exception ex)
                        {
                            JobAssist.ShowResult(ex.Message, "Error : SaveLocalWaitList2", ex.ToString(), false);
                            Thread.Sleep(1000);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ret.AddError("Error:SaveLocalWaitList1", ex.ToString());
            }
            return ret;
        }
        #endregion

        #region [GetSettingText]
        /// <summary>
        /// Lists settings as "name|^@^|value" lines, each ending in CRLF. It reflects over the
        /// public properties of the Settings class and keeps only names that also have an entry in
        /// PropertyValues, so properties that are not settings drop out. A null value becomes an
        /// empty string through Convert.ToString.
        /// </summary>
        public static string GetSettingText()
        {
            string sOut = "";
            var propeties = Properties.Settings.Default.GetType().GetProperties();
            foreach (var property in propeties)
            {
                string sKey = property.Name;
                SettingsPropertyValue oValue = Properties.Settings.Default.PropertyValues[sKey];
                if (oValue != null)
                {
                    string sValue = Convert.ToString(oValue.PropertyValue);
                    sOut += String.Format("{0}|^@^|{1}\r\n", sKey, sValue);
                }
            }
            return sOut;
        }
        #endregion

        #region [GetServerValue] : 서버값 얻기
        #region [Server Connecttion]
        public static CResult GetServerValue(String sKind, JObject jsColls)
        {
            return GetServerValue(sKind, jsColls, null);
        }
        public static CResult GetServerValue(String sKind, NameValueCollection nvColls)
        {
            return GetServerValue(sKind, null, nvColls);
        }
        /// <summary>
        /// A JObject takes precedence over nvColls and is sent as the POST body. With nvColls,
        /// seven kinds fill positional placeholders in the URL template from fixed keys;
        /// URL_REQUEST, for example, takes reqid and then token. Any other kind gets the pairs
        /// appended as a query string: token=abc and id=5 add "?token=abc&amp;id=5", with values
        /// inserted as given. With neither argument, the plain URL is fetched.
        /// </summary>
        public static CResult GetServerValue(String sKind, JObject jsColls, NameValueCollection nvColls)
        {
            CResult ret = new CResult();
            string sURL = GetServerURL(sKind);
            string postData = "";
            if (jsColls != null)
            {
                postData = jsColls.ToString();
            } 
            else if (nvColls != null)
            {
                if (sKind.ToUpper().Equals("URL_REQUEST"))
                {
                    sURL = string.Format(sURL, nvColls["reqid"], nvColls["token"]);
                }
                else if (sKind.ToUpper().Equals("URL_STUDYUID"))
                {
                    sURL = string.Format(sURL, nvColls["token"], nvColls["patentid"]);
                }
                else if (sKind.ToUpper().Equals("URL_IS_NIGHTTIME"))
                {
                    sURL = string.Format(sURL, nvColls["time"], nvColls["token"]);
                }
                else if (sKind.ToUpper().Equals("URL_SERVICESCALL"))
                {
                    sURL = string.Format(sURL, nvColls["token"]);
                }
                else if (sKind.ToUpper().Equals("URL_SPECIFIY_OPINION"))
                {
                    sURL = string.Format(sURL, nvColls["reqid"], nvColls["token"]);
                }
                else if (sKind.ToUpper().Equals("URL_SELECT_SCU"))
                {
                    sURL = string.Format(sURL, nvColls["token"]);
                }
                else if (sKind.ToUpper().Equals("URL_CANCEL_LIST"))
                {
                    sURL = string.Format(sURL, nvColls["token"], nvColls["starttime"], nvColls["endtime"]);
                }
                else
                {
                    postData = "?";
                    for (int i = 0; i < nvColls.Count; i++)
                    {
                        if (i > 0)
                        {
                            postData += "&";
                        }
                        postData += string.Format("{0}={1}", nvColls.GetKey(i), nvColls[i]);

                    }
                    sURL += postData;
                    postData = "";
                }
            }

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sURL);
                // When logging is on, the URL is appended to a monthly file, ResultRequest plus
                // yyyyMM, in the application folder, with every occurrence of the token value
                // replaced by ****.
                if (Properties.Settings.Default.WriteLogFile)
                {
                    string sLogURL = sURL;
                    if (nvColls != null && !String.IsNullOrEmpty(nvColls["token"]))
                    {
                        sLogURL = sLogURL.Replace(nvColls["token"], "****");
                    }
                    File.AppendAllText(String.Format("{0}\\ResultRequest{1}.txt", Application.StartupPath, DateTime.Now.ToString("yyyyMM")), sLogURL + "\r\n");
                }

                // POST is used only when a body exists, which happens only for a JObject.
                // Query-string parameters leave postData empty and produce a GET, and the content
                // type is JSON in both cases.
                if (postData.Length > 0)
                {
                    request.Method = "post";
                }
                else
                {
                    request.Method = "get";
                }
                request.ContentType = "application/json";
                if (postData.Length > 0)
                {
                    TextWriter tw = new StreamWriter(request.GetRequestStream());
                    tw.Write(postData);
                    tw.Close();
                }
 
                WebResponse response = request.GetResponse();
                HttpWebResponse res = (HttpWebResponse)response;
                TextReader tr = new StreamReader(res.GetResponseStream());
                String sResult = tr.ReadToEnd();
                if (Properties.Settings.Default.WriteLogFile)
                {
                    File.AppendAllText(String.Format("{0}\\Result{1}.txt", Application.StartupPath, DateTime.Now.ToString("yyyyMM")), "---" + DateTime.Now.ToString("dd HH:mm:ss") + "--------------------\r\n" + sResult + "\r\n\r\n");
                }
                tr.Close();
                res.Close();

                // Trimmed "", "{}" or "[]" yield style empty with an empty string. URL_REQUEST
                // must parse as an object, URL_STUDYUID as an array, and URL_IS_NIGHTTIME is kept
                // as raw text. Other kinds are parsed according to their first non-space
                // character; a response starting with anything else sets no data. Parse failures
                // become a JSON error, and network or HTTP failures a connection error.
                try
                {
                    if (!(sResult.Trim().Equals("{}") || sResult.Trim().Equals("[]") || (sResult.Trim().Equals(""))))
                    {
                        if (sKind.ToUpper().Equals("URL_REQUEST"))
                        {
                            JObject jsObject = JObject.Parse(sResult);
                            ret.SetData(CResult.enDataStyle.json, jsObject);
                        }
                        else if (sKind.ToUpper().Equals("URL_STUDYUID"))
                        {
                            JArray jaResult = JArray.Parse(sResult);
                            ret.SetData(CResult.enDataStyle.jsonarr, jaResult);
                        }
                        else if (sKind.ToUpper().Equals("URL_IS_NIGHTTIME"))
                        {
                            ret.SetData(CResult.enDataStyle.text, sResult);
                        }
                        else if (sResult.Trim().Substring(0, 1) == "{")
                        {
                            JObject jsObject = JObject.Parse(sResult);
                            ret.SetData(CResult.enDataStyle.json, jsObject);
                        }
                        else if (sResult.Trim().Substring(0, 1) == "[")
                        {
                            // Every pair of backslash characters is removed before parsing, so an
                            // escaped backslash inside a string value disappears from the parsed
                            // text.
                            sResult = sResult.Replace("\\\\", "");
                            JArray jaResult = JArray.Parse(sResult);
                            ret.SetData(CResult.enDataStyle.jsonarr, jaResult);
                        }
                    }
                    else
                    {
                        ret.SetData(CResult.enDataStyle.empty, "");
                    }
                }
                catch (Exception ex)
                {
                    ret.AddError("Json 변환 오류", ex.Message);
                }
            }
            catch (Exception ex)
            {
                ret.AddError("서버 접속 오류", ex.Message);
            }

            return ret;
        }
        #endregion

        #region [GetServerURL]
        /// <summary>
        /// Upper-cases the kind, looks it up in the project resources and joins the result to the
        /// ServerURL setting with a slash: base "base" and resource "list" give "base/list". A
        /// missing resource formats as empty, so the URL then ends with the slash.
        /// </summary>
        public static string GetServerURL(String skind)
        {
            string sURL = "";
            skind = skind.ToUpper();
            string sService = Properties.Settings.Default.ServerURL;
            string sFunc = SydeVo.Properties.Resources.ResourceManager.GetString(skind);
            sURL = String.Format("{0}/{1}", sService, sFunc);
            return sURL;
        }
        #endregion

        #region [GetServerUri]
        /// <summary>
        /// Joins the ServerURL setting and the sub path with one slash, without checking for
        /// slashes already present on either side.
        /// </summary>
        public static string GetServerUri(string strSubUri)
        {
            string sMainUri = Properties.Settings.Default.ServerURL;
            string sUri = String.Format("{0}/{1}", sMainUri, strSubUri);

            return sUri;
        }

        /// <summary>
        /// Uploads each byte array as a multipart part named "files", with its key as the file
        /// name, and sends ServerToken in a "token" header. The body is written only when strMethod
        /// is exactly "post" in lower case. Returns 0 with the response text in strRsp, or -1 on a
        /// WebException, leaving strRsp unchanged; other exceptions propagate to the caller.
        /// </summary>
        public static int SendValueToServer(List<KeyValuePair<String, byte[]>> ls_data, ref string strRsp, string strSubUri, string strMethod)
        {
            int nResult;
            string sUri = GetServerUri(strSubUri);
            string sBoundary = "----WebKitFormBoundary7MA4YWxkTrZu0gW";

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sUri);
                request.Method = strMethod;
                request.ContentType = "multipart/form-data; boundary=" + sBoundary;
                request.Headers.Add("token", JobAssist.ServerToken);

                // Each part is preceded by CRLF, two dashes and the boundary. The closing trailer
                // adds two dashes after the boundary, which marks the end of a multipart body.
                byte[] boundarybytes = Encoding.UTF8.GetBytes("\r\n--" + sBoundary + "\r\n");
                if (strMethod == "post")
                {
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        foreach (var data in ls_data)
                        {
                            string sHeaderTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                            sHeaderTemplate = string.Format(sHeaderTemplate, "files", data.Key);
                            var header = Encoding.UTF8.GetBytes(sHeaderTemplate);
                            requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                            requestStream.Write(header, 0, header.Length);
                            requestStream.Write(data.Value, 0, data.Value.Length);
                        }

                        var trailer = Encoding.UTF8.GetBytes("\r\n--" + sBoundary + "--");
                        requestStream.Write(trailer, 0, trailer.Length);
                        requestStream.Close();
                    }
                }

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                TextReader tr = new StreamReader(response.GetResponseStream());
                strRsp = tr.ReadToEnd();
                tr.Close();

                nResult = 0;
            }
            catch (WebException ex)
            {
                String sMessage = ex.Message;
                nResult = -1;
            }

            return nResult;
        }
        /// <summary>
        /// Sends the JObject as a JSON body only for lower-case "post", so jocReq is read only in
        /// that case. The response text comes back through strRsp, and only a WebException is
        /// caught and recorded in the result.
        /// </summary>
        public static CResult GetValueFromServer(JObject jocReq, ref string strRsp, string strSubUri, string strMethod)
        {
            CResult ret = new CResult();
            string sUri = GetServerUri(strSubUri);

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sUri);
                request.Method = strMethod;
                request.ContentType = "application/json";

                if (strMethod == "post")
                {
                    TextWriter tw = new StreamWriter(request.GetRequestStream());
                    tw.Write(jocReq.ToString());
                    tw.Close();
                }

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                TextReader tr = new StreamReader(response.GetResponseStream());
                strRsp = tr.ReadToEnd();

                tr.Close();
            }
            catch (WebException ex)
            {
                ret.AddError(ex.Message, ex.ToString() );
            }

            return ret;
        }

        /// <summary>
        /// Asks the server for a patient's study UIDs through the URL_STUDYUID template (token
        /// first, then patient ID). A non-empty array is replaced by a List of upper-cased strings
        /// with style list; any other outcome from GetServerValue is returned as is.
        /// </summary>
        public static CResult RadnetGetSentUID(string sPatientID)
        {
            CResult ret = new CResult();

            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("token", JobAssist.ServerToken);
            nvc.Add("patentid", sPatientID);

            ret = GetServerValue("URL_STUDYUID", nvc);
            if (ret.IsSucceed)
            {
                if (ret.DataStyle == CResult.enDataStyle.jsonarr)
                {
                    JArray jaTemp = ret.Data as JArray;
                    if (jaTemp.Count > 0)
                    {
                        List<string> lstResult = new List<string>();
                        for (int i = 0; i < jaTemp.Count; i++)
                        {
                            string sTemp = jaTemp[i].ToString().ToUpper();
                            lstResult.Add(sTemp);
                        }

                        ret.Data = lstResult;
                        ret.DataStyle = CResult.enDataStyle.list;
                    }
                }
            }

            return ret;
        }
        #endregion

        #endregion

        #region [ShowStatusMessage] Event 상태바 표시
        /// <summary>
        /// Invokes OnStatusMessage only when a handler is attached; otherwise the text is dropped.
        /// </summary>
        public static void ShowStatusMessage(String sMessage)
        {
            if (OnStatusMessage != null)
            {
                OnStatusMessage.Invoke(sMessage);
            }
        }
        #endregion

        #region [ShowResult] CResult 결과 보기
        /// <summary>
        /// Wraps one message in a new CResult with an OK button and passes it to ShowResult;
        /// showBox decides whether a message box appears in addition to the OnMessage event.
        /// </summary>
        public static void ShowResult(string subject, string title, string detail, bool showBox)
        {
            CResult ret = new CResult();
            CResultElement oElement = new CResultElement();

            oElement.Buttons = enButtons.OK;
            oElement.Subject = subject;
            oElement.Title = title;
            oElement.Detail = detail;
            oElement.IsShowBox = showBox;
            ret.Messages.Add(oElement);
            ShowResult(ret);
        }
        public static void ShowResult(string subject, string title, bool showBox)
        {
            CResult ret = new CResult();
            CResultElement oElement = new CResultElement();

            oElement.Buttons = enButtons.OK;
            oElement.Subject = subject;
            oElement.Title = title;
            oElement.IsShowBox = showBox;
            ret.Messages.Add(oElement);
            ShowResult(ret);
        }
        public static void ShowResult(string subject, string title)
        {
            ShowResult(subject, title, false);
        }
        /// <summary>
        /// For each message with a non-blank subject, it appends the detail after "\r\n:: " when
        /// there is one, raises OnMessage with the title, and shows a modal box when IsShowBox is
        /// set. Messages with a blank subject are skipped. The CResult is disposed at the end, so
        /// callers must not use it afterwards.
        /// </summary>
        public static void ShowResult(CResult ret)
        {
            if (ret.Messages.Count > 0)
            {
                for (int i = 0; i < ret.Messages.Count; i++)
                {
                    CResultElement oMessage = ret.Messages[i];

                    if (!oMessage.Subject.Trim().Equals(""))
                    {
                        string str = oMessage.Subject;
                        if (!oMessage.Detail.Trim().Equals(""))
                        {
                            str = string.Format("{0}\r\n:: {1}", str, oMessage.Detail);
                        }

                        SetOnMessage(str, oMessage.Title, oMessage.Status);

                        if (oMessage.IsShowBox)
                        {
                            MessageBox.Show(str, oMessage.Title);
                        }
                    }
                }
            }

            ret.Dispose();
            ret = null;
        }
        #endregion

        #region [GetTempFolder]
        /// <summary>
        /// Returns the Temp folder under the application folder, creating it on first use so
        /// callers can write into it straight away.
        /// </summary>
        public static string GetTempFolder()
        {
            string sFolder = string.Format("{0}\\Temp", Application.StartupPath);
            if (!Directory.Exists(sFolder))
            {
                Directory.CreateDirectory(sFolder);
            }

            return sFolder;
        }
        #endregion

        #region [Copy]
        /// <summary>
        /// Clone copies only the schema; each source row's values are then added as a new row. The
        /// copy's rows are therefore in the Added state and independent of the source rows.
        /// </summary>
        public static DataTable Copy(DataTable dtSource)
        {
            DataTable dtReturn = new DataTable();

            dtReturn = dtSource.Clone();

            for (int i = 0; i < dtSource.Rows.Count; i++)
            {
                dtReturn.Rows.Add(dtSource.Rows[i].ItemArray);
            }

            return dtReturn;
        }
        #endregion

        #region [CopyRows]
        /// <summary>
        /// Adds rows by position through ItemArray, so the target's columns must match the source's
        /// in order and compatible type; the source is left unchanged.
        /// </summary>
        public static void CopyRows(DataTable dtSource, DataTable dtTarget)
        {
            for (int i = 0; i < dtSource.Rows.Count; i++)
            {
                dtTarget.Rows.Add(dtSource.Rows[i].ItemArray);
            }
        }
        #endregion

        #region [GetUtcMilliseconds]
        /// <summary>
        /// Shifts the time back by the UTC setting in hours and counts milliseconds from the Unix
        /// epoch. Subtract ignores DateTimeKind, so a wall-clock time nine hours past epoch
        /// midnight with UTC set to 9 gives "0". The cast truncates fractions of a millisecond.
        /// </summary>
        public static string GetUtcMilliseconds(DateTime dtt)
        {
            dtt = dtt.AddHours(-1 * Properties.Settings.Default.UTC);
            long utcMilliseconds = (long)(dtt.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))).TotalMilliseconds;

            return utcMilliseconds.ToString();
        }
        #endregion

        #region [ConvertMilliseconds]
        /// <summary>
        /// Reverses GetUtcMilliseconds: epoch plus the milliseconds plus the UTC setting in hours,
        /// so 0 with UTC set to 9 gives nine hours after epoch midnight.
        /// </summary>
        public static DateTime ConvertMilliseconds(long nUtcMilliseconds)
        {
            DateTime dttReturn = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dttReturn = dttReturn.AddMilliseconds(nUtcMilliseconds);
            dttReturn = dttReturn.AddHours(Properties.Settings.Default.UTC);

            return dttReturn;
        }
        #endregion

        #region [ToString]
        /// <summary>
        /// Formats seconds as hours, minutes and seconds, leaving out zero parts. 3725 gives
        /// "1시간2분5초", or "1 Hour 2 Min 5 Sec" when the Language setting is English. Exactly 0 gives
        /// an empty string, and any negative input is shown as one second.
        /// </summary>
        public static string ToString(int nSeconds)
        {
            string sReturn = "";

            if (nSeconds > -1)
            {
                int nHour = nSeconds / 3600;
                nSeconds = nSeconds % 3600;
                int nMinute = nSeconds / 60;
                nSeconds = nSeconds % 60;

                if (nHour > 0)
                {
                    if(!Properties.Settings.Default.Language.Equals(LANGUAGE.English)) sReturn += string.Format("{0}시간", nHour);
                    else sReturn += string.Format("{0} Hour", nHour);
                }
                if (nMinute > 0)
                {
                    if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English)) sReturn += string.Format("{0}분", nMinute);
                    else sReturn += string.Format(" {0} Min", nMinute);
                }
                if (nSeconds > 0)
                {
                    if(!Properties.Settings.Default.Language.Equals(LANGUAGE.English)) sReturn += string.Format("{0}초", nSeconds);
                    else sReturn += string.Format(" {0} Sec", nSeconds);
                }
            }
            else
            {
                if (!Properties.Settings.Default.Language.Equals(LANGUAGE.English)) sReturn = "1초";
                else sReturn = " 1 Sec";
            }

            return sReturn;
        }
        #endregion

        #region [Dicom 변환]

        #region [GetRawData]
        /// <summary>
        /// Native decoder; GetRaw treats an IntPtr.Zero return as no output and releases any
        /// returned block with MemFree.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("jpeg2raw.dll", EntryPoint = "GetRawData", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern IntPtr GetRawData(IntPtr pb, uint dwLen);
        #endregion

        #region [MemAlloc]
        [System.Runtime.InteropServices.DllImport("jpeg2raw.dll", EntryPoint = "MemAlloc", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr MemAlloc(uint size);
        #endregion

        #region [MemFree]
        [System.Runtime.InteropServices.DllImport("jpeg2raw.dll", EntryPoint = "MemFree", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void MemFree(IntPtr pb);
        #endregion

        #region [JPEG to RAW Converting]
        /// <summary>
        /// 헤더가 존재하지 않는 시즌2  이미지 raw 변환 함수
        /// </summary>
        /// <param name="abJpeg"></param>
        /// <param name="nRetLength">
        /// 반환하고자 하는 raw 길이
        /// 필요이상으로 길게 할당될 경우 이미징에 필요한 raw 이외의 Null 데이터가 붙음
        /// 이 경우 이미징이 불가능
        /// </param>
        /// <returns></returns>
        public static byte[] GetRaw(byte[] abJpeg, int nRetLength)
        {
            // Copies the JPEG bytes into unmanaged memory for the decoder and copies exactly
            // nRetLength bytes back, so the caller has to compute the length from the image
            // geometry. When the decoder returns IntPtr.Zero, the result stays zero-filled. An
            // exception from the native call is rethrown as a plain Exception carrying the full
            // original text.
            byte[] abRaw = new byte[nRetLength];

            IntPtr pBlock = System.Runtime.InteropServices.Marshal.AllocHGlobal(abJpeg.Length);
            System.Runtime.InteropServices.Marshal.Copy(abJpeg, 0, pBlock, abJpeg.Length);
            IntPtr pRaw = IntPtr.Zero;

            try
            {
                pRaw = GetRawData(pBlock, (uint)abJpeg.Length);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }


            if (pRaw != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(pRaw, abRaw, 0, abRaw.Length);
            }

            // Both unmanaged blocks are released before returning: the input block through
            // FreeHGlobal, and the decoder's output through the library's own MemFree.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(pBlock);
            MemFree(pRaw); 
            
            return abRaw;
        }


        /// <summary>
        /// Computes the expected raw size. Three-sample images use rows padded to a multiple of
        /// four bytes and set sPhotometric to "BGR": 101 columns give 303 bytes, and (303+3)&amp;~3
        /// = 304, so 50 rows give 15200 bytes. Other images use whole bytes per sample: 512×512
        /// with 12 or 16 bits allocated gives 2 bytes each, 524288 bytes.
        /// </summary>
        public static byte[] GetRaw(byte[] abJpeg, int nSamplesPerPixel, int nRows, int nColumns, int nBitsAllocated, out string sPhotometric)
        {
            int nRetLength = 0;
            sPhotometric = "";
            if (nSamplesPerPixel.Equals(3))
            {
                nRetLength = ((nColumns * nSamplesPerPixel + 3) & ~3) * nRows;
                sPhotometric = "BGR";
            }
            else
            {
                nRetLength = nColumns * nRows * ((nBitsAllocated + 7) / 8);
            }

            return GetRaw(abJpeg, nRetLength);
        }
        #endregion
        #region [JpegLs14Transcode]
        /// <summary>
        /// Rewrites a JPEG Process 14 DICOM file in place as uncompressed Implicit VR Little
        /// Endian. When a backup path is given, the original is first copied there, overwriting any
        /// earlier backup and creating the folder if needed. The backup is made even when the file
        /// then turns out not to be Process 14. Any other transfer syntax leaves the file untouched
        /// with a warning, and exceptions become errors.
        /// </summary>
        public static CResult JpegLs14Transcode(string sFilePath, string sBackupFilePath = "")
        {
            CResult ret = new CResult();

            try
            {
                IByteBuffer pixelBuffer = null;
                DicomPixelData pPixelData = null; ;

                #region [origonal backup]
                if (!sBackupFilePath.Equals(""))
                {
                    string sDir = Path.GetDirectoryName(sBackupFilePath);
                    if (!Directory.Exists(sDir))
                    {
                        Directory.CreateDirectory(sDir);
                    }
                    if (Directory.Exists(sDir))
                    {
                        File.Copy(sFilePath, sBackupFilePath, true);
                    }
                }
                #endregion

                var originFile = DicomFile.Open(sFilePath);
                DicomDataset dataSet = null;

                if (originFile.Dataset.InternalTransferSyntax == Dicom.DicomTransferSyntax.JPEGProcess14)
                {
                    // Only frame 0 is decoded and written back, so a multi-frame file ends up with
                    // a single frame.
                    pPixelData = DicomPixelData.Create(originFile.Dataset);
                    pixelBuffer = pPixelData.GetFrame(0);

                    // The pixel data is removed before cloning, so the clone to Explicit VR Little
                    // Endian carries no compressed pixels. A new pixel data element is then
                    // created on the clone and filled with the decoded bytes.
                    dataSet = originFile.Dataset.Remove(DicomTag.PixelData);
                    DicomDataset cloneDataSet = dataSet.Clone(Dicom.DicomTransferSyntax.ExplicitVRLittleEndian, null);

                    byte[] rawData;
                    string sPhotometric;

                    rawData = GetRaw(pixelBuffer.Data, pPixelData.SamplesPerPixel, pPixelData.Height, pPixelData.Width, pPixelData.BitsAllocated, out sPhotometric);
                    MemoryByteBuffer buff = new MemoryByteBuffer(rawData);
                    DicomPixelData npPixel = DicomPixelData.Create(cloneDataSet, true);
                    // Sample layout attributes are copied from the source pixel data so the raw
                    // frame is described with the same bit depth, sign and planar layout.
                    npPixel.BitsStored = pPixelData.BitsStored;
                    npPixel.SamplesPerPixel = pPixelData.SamplesPerPixel;
                    npPixel.HighBit = pPixelData.HighBit;
                    npPixel.PixelRepresentation = pPixelData.PixelRepresentation;
                    npPixel.PlanarConfiguration = pPixelData.PlanarConfiguration;
                    npPixel.AddFrame(buff);
                    // For three-sample images, the photometric interpretation of the new dataset
                    // is set to RGB.
                    if (sPhotometric.Equals("BGR"))
                    {
                        npPixel.PhotometricInterpretation = PhotometricInterpretation.Rgb;
                    }

                    buff = null;
                    originFile = null;
                    // A second clone changes the transfer syntax to Implicit VR Little Endian, and
                    // saving to sFilePath replaces the source file with the uncompressed version.
                    DicomDataset cloneDatasetTrans = cloneDataSet.Clone(Dicom.DicomTransferSyntax.ImplicitVRLittleEndian);

                    DicomFile newDicomFile = new DicomFile(cloneDatasetTrans);
                    newDicomFile.Save(sFilePath);

                    newDicomFile = null;
                }
                else
                {
                    ret.AddWarning("Only in JPEGProcess14 format");
                }
            }
            catch (Exception ex)
            {
                ret.AddError(ex.Message, ex.ToString());
            }

            return ret;
        }
        #endregion
        #endregion [Dicom 변환] end
    }
}
