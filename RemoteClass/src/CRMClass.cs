/*
 * Defines result objects that carry a success flag, a list of dialog-style messages and a typed
 * data payload, plus a message hub that callers register with and poll. CResult collects
 * CResultElement entries through AddMessage and its wrappers, each of which overwrites the success
 * flag, and AddResult folds another result's messages into this one. CRMClass keeps a list of
 * CRMClient records under one lock: ClientAdd issues a random key, SetMessage appends a string to
 * the queue of every ReceiveClient, and GetMessage pops that client's oldest string. A caller must
 * hold the key from ClientAdd before GetMessage, ClientGet or ClientRemote can find its record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RemoteClass
{
    /// <summary>
    /// Marked serializable so a result can be copied across a serialization boundary with its
    /// messages and payload; whatever is stored in Data must itself be serializable for binary
    /// serialization to succeed.
    /// </summary>
    [Serializable]
    public class CResult
    {
        /// <summary>
        /// 訊息列表
        /// </summary>
        public List<CResultElement> Messages
        {
            set { m_aoList = value; }
            get { return m_aoList; }
        }

        /// <summary>
        /// 是否成功
        /// </summary>
        public Boolean IsSucceed
        {
            set { m_bSucceed = value; }
            get { return m_bSucceed; }
        }

        /// <summary>
        /// Inverse view of IsSucceed with no field of its own: setting IsFailed to true stores
        /// IsSucceed as false.
        /// </summary>
        public Boolean IsFailed
        {
            set { IsSucceed = !value; }
            get { return !IsSucceed; }
        }

        /// <summary>
        /// 內容
        /// </summary>
        public object Data
        {
            set { m_oData = value; }
            get { return m_oData; }
        }

        /// <summary>
        /// 數據類型
        /// </summary>
        public enDataStyle DataStyle
        {
            get { return m_eDataStyle; }
            set { m_eDataStyle = value; }
        }

        /// <summary>
        /// Sets style and payload together so a reader can switch on DataStyle before casting Data;
        /// the style is not checked against the payload's actual type.
        /// </summary>
        public void SetData(enDataStyle eStyle, object oData)
        {
            this.DataStyle = eStyle;
            this.Data = oData;
        }

        public string SQL
        {
            get { return m_sSql; }
            set { m_sSql = value; }
        }

        #region 定義成員變數
        private object m_oData;//傳出到每一個格式類別的內容
        
        private List<CResultElement> m_aoList = new List<CResultElement>();
        /// <summary>
        /// Starts true, so a result with no messages reports success until a setter or an Add call
        /// changes it.
        /// </summary>
        private Boolean m_bSucceed = true;
        private enDataStyle m_eDataStyle;
        private string m_sSql = "";

        /// <summary>
        /// Several names below are aliases that share a value with a main member, so they compare
        /// equal: table == DataTable and execute == Int. Enum.ToString on an aliased value may
        /// return either name, so compare values rather than strings.
        /// </summary>
        public enum enDataStyle
        {
            None,
            Text,
            DataTable,
            JsonCollection,
            JsonArrayCollection,
            Hashtable,
            StringList,
            Int,
            empty,
            // Callers read and set the same styles under these names too.
            text = Text, String = Text,
            table = DataTable, Table = DataTable,
            json = JsonCollection, JSON = JsonCollection,
            jsonarr = JsonArrayCollection, JObject = JsonArrayCollection,
            hashtable = Hashtable,
            list = StringList, List = StringList, ListString = StringList, List_string = StringList,
            execute = Int
        }

        
        #endregion
        /// <summary>
        /// Both constructors rely on the field initializers for an empty message list and IsSucceed
        /// = true; the Boolean overload only replaces the flag.
        /// </summary>
        public CResult()
        {
            InitMember();
        }

        public CResult(Boolean bSucceed)
        {
            this.IsSucceed = bSucceed;
        }

        private void InitMember()
        {
        }

        /// <summary>
        /// The finalizer runs Dispose, which sets Messages and Data to null; any Add call on a
        /// disposed instance throws NullReferenceException because Messages is used directly.
        /// </summary>
        ~CResult()
        {
            Dispose();
        }

        public void Dispose()
        {
            Messages = null;
            Data = null;
        }

        #region 與CResultElement類別合作的函數(注意:所有操作皆會影響IsSucceed之數值,以使最外層的結果不確定)
        /// <summary>
        /// 將前一次返回結果做合併
        /// </summary>
        /// <param name="ret">要合併的結果</param>
        /// <returns>回傳合併後總回應數目</returns>
        public int AddResult(CResult ret)
        {
            // Success can only be lowered here: once this result is false it stays false,
            // otherwise it takes ret's flag. Example: true merged with a failed ret gives false;
            // false merged with a successful ret stays false.
            if (IsSucceed)
            {
                IsSucceed = ret.IsSucceed;
            }

            // Each message is re-created through AddMessage with the current IsSucceed, so the
            // flag set above is kept. Title and IsShowBox are not copied and fall back to the
            // element defaults. ret.Messages must not be null.
            for (int i = 0; i < ret.Messages.Count; i++)
            {
                CResultElement element = ret.Messages[i];
                // Elements whose Subject is empty or whitespace are dropped, and a null Subject
                // throws here. Example: merging three messages where one subject is "  " adds two.
                if (!element.Subject.Trim().Equals(""))
                {
                    AddMessage(IsSucceed, element.Subject, element.Detail, element.Status, element.Buttons, element.DefaultButton, element.Result);
                }
            }

            // Returns the total count on this result, not the number just merged.
            return Messages.Count;
        }

        /// <summary>
        /// 加入一個回應結果
        /// </summary>
        /// <param name="bSuccess">執行結果</param>
        /// <param name="sSubject">錯誤訊息</param>
        /// <param name="sDetail">錯誤詳細訊息</param>
        /// <param name="eStatus">圖示</param>
        /// <param name="eButtons">鍵組合</param>
        /// <param name="eDefault">預設按鍵</param>
        /// <param name="eResult">回應的實際按鍵</param>
        /// <returns>回應數量</returns>
        public int AddMessage(Boolean bSuccess, string sSubject, string sDetail, CResultElement.enStatus eStatus, CResultElement.enButtons eButtons, CResultElement.enDefaultButton eDefault, CResultElement.enResult eResult)
        {
            // The flag is overwritten, not combined: adding a message with true after an error
            // resets IsSucceed to true.
            this.IsSucceed = bSuccess;

            CResultElement oElement = new CResultElement(sSubject, sDetail, eStatus, eButtons, eDefault, eResult);
            this.Messages.Add(oElement);

            return this.Messages.Count;
        }

        /// <summary>
        /// 加入一個警示
        /// </summary>
        /// <param name="sSubject">錯誤訊息</param>
        /// <param name="sDetail">錯誤詳細訊息</param>
        /// <returns>回應數量</returns>
        public int AddWarning(string sSubject, string sDetail)
        {
            return AddMessage(false, sSubject, sDetail, CResultElement.enStatus.Warning, CResultElement.enButtons.OK, CResultElement.enDefaultButton.Button1, CResultElement.enResult.None);
        }

        /// <summary>
        /// 加入一個警示
        /// </summary>
        /// <param name="sSubject">錯誤訊息</param>
        /// <returns>回應數量</returns>
        public int AddWarning(string sSubject)
        {
            // Detail becomes an empty string rather than null.
            return AddWarning(sSubject, "");
        }

        /// <summary>
        /// 加入一個錯誤
        /// </summary>
        /// <param name="sSubject">錯誤訊息</param>
        /// <param name="sDetail">錯誤詳細訊息</param>
        /// <returns>回應數量</returns>
        public int AddError(string sSubject, string sDetail)
        {
            return AddMessage(false, sSubject, sDetail, CResultElement.enStatus.Error, CResultElement.enButtons.OK, CResultElement.enDefaultButton.Button1, CResultElement.enResult.None);
        }

        /// <summary>
        /// 加入一個說明
        /// </summary>
        /// <param name="sSubject">錯誤訊息</param>
        /// <param name="sDetail">錯誤詳細訊息</param>
        /// <returns>回應數量</returns>
        public int AddInformation(string sSubject, string sDetail)
        {
            // Passes false like the warning and error helpers, so recording information also marks
            // the result as failed.
            return AddMessage(false, sSubject, sDetail, CResultElement.enStatus.Information, CResultElement.enButtons.OK, CResultElement.enDefaultButton.Button1, CResultElement.enResult.None);
        }

        #endregion
    }


    /// <summary>
    /// 每一個操作的返回結果均以CResultElement儲存，這樣不同的結果可以分別反映使用者選取的按鍵
    /// </summary>
    [Serializable]
    public class CResultElement
    {
        /// <summary>
        /// 返回結果的狀態(分為無狀態、錯誤、疑問、警告、資訊)
        /// </summary>
        public enStatus Status
        {
            set { m_eStatus = value; }
            get { return m_eStatus; }
        }

        /// <summary>
        /// 返回結果的使用按鍵
        /// </summary>
        public enButtons Buttons
        {
            set { m_eButtons = value; }
            get { return m_eButtons; }
        }

        public enDefaultButton DefaultButton
        {
            set { m_eDefaultButton = value; }
            get { return m_eDefaultButton; }
        }

        /// <summary>
        /// 返回結果
        /// </summary>
        public enResult Result
        {
            set { m_eResult = value; }
            get { return m_eResult; }
        }

        /// <summary>
        /// 返回結果訊息
        /// </summary>
        public string Subject
        {
            set { m_sSubject = value; }
            get { return m_sSubject; }
        }

        /// <summary>
        /// 返回結果訊息抬頭
        /// </summary>
        public string Title
        {
            set { m_sTitle = value; }
            get { return m_sTitle; }
        }

        /// <summary>
        /// 返回結果之細節訊息
        /// </summary>
        public string Detail
        {
            set { m_sDetail = value; }
            get { return m_sDetail; }
        }

        /// <summary>
        /// 是否應做彈出警告視窗
        /// </summary>
        public Boolean IsShowBox
        {
            set { m_bShowBox = value; }
            get { return m_bShowBox; }
        }

        #region 定義成員變數
        private enStatus m_eStatus;
        private enButtons m_eButtons;
        /// <summary>
        /// Set explicitly because enDefaultButton has no member with value 0; without it an element
        /// from the parameterless constructor would hold an unnamed value. Status and Buttons start
        /// at their zero members None and OK.
        /// </summary>
        private enDefaultButton m_eDefaultButton = enDefaultButton.Button1;
        private enResult m_eResult = enResult.OK;
        private string m_sSubject = "";
        private string m_sTitle = "";
        private string m_sDetail = "";
        private Boolean m_bShowBox = false;

        public enum enStatus
        {
            None = 0x0,
            Error = 0x10,
            Question = 0x20,
            Warning = 0x30,
            Information = 0x40,
            Receive = 0x50
        };

        public enum enButtons
        {
            OK = 0,
            OKCancel = 1,
            AbortRetryIgnore = 2,
            YesNo = 3,
            YesNoCancel = 4,
            RetryCancel = 5
        };

        public enum enDefaultButton
        {
            Button1 = 1,
            Button2 = 2,
            Button3 = 3
        };

        public enum enResult
        {
            None = 0,
            OK = 1,
            Cancel = 2,
            Abort = 3,
            Retry = 4,
            Ignore = 5,
            Yes = 6,
            No = 7,
            Fore = 8,
            Back = 9
        };

        #endregion

        #region 建構函式與解構函式
        /// <param name="sSubject">回應結果訊息</param>
        /// <param name="sDetail">回應結果訊息之細項</param>
        /// <param name="eStatus">訊息圖示</param>
        /// <param name="eButtons">訊息匡之按鍵配置</param>
        /// <param name="eDefault">回應結果時，預設採用的按鍵</param>
        /// <param name="eResult">回應結果</param>
        public CResultElement(string sSubject, string sDetail, enStatus eStatus, enButtons eButtons, enDefaultButton eDefault, enResult eResult)
        {
            this.Subject = sSubject;
            this.Detail = sDetail;
            this.Status = eStatus;
            this.Buttons = eButtons;
            this.DefaultButton = eDefault;
            // Writes the field directly, which has the same effect as the Result setter, so the OK
            // default is replaced by eResult.
            m_eResult = eResult;
        }

        public CResultElement()
        {
        }

        ~CResultElement()
        {
            Dispose();
        }

        /// <summary>
        /// Blanks Subject and Detail to empty strings instead of null, so AddResult's Trim check
        /// still works on a disposed element and simply skips it.
        /// </summary>
        public void Dispose()
        {
            this.Subject = string.Empty;
            this.Detail = string.Empty;
        }
        #endregion
    }
    
    
    
    /// <summary>
    /// Derives from MarshalByRefObject so remote callers reach one server-side instance through a
    /// proxy, and every client's queue lives in that instance rather than in the callers.
    /// </summary>
    public class CRMClass : MarshalByRefObject
    {

        public List<CRMClient> Clients
        {
            set { m_lstClients = value; }
            get { return m_lstClients; }
        }

        /// <summary>
        /// Holds registered clients in insertion order; every lookup scans it by key, so each call
        /// costs time proportional to the number of clients.
        /// </summary>
        List<CRMClient> m_lstClients = new List<CRMClient>();
        // Remote callers run on their own threads: the client list and its queues change only under this lock.
        readonly object m_oLock = new object();

        /// <summary>
        /// Converts text to UTF-8 bytes and then to Base64; Base64Decoding reverses this and throws
        /// FormatException when the input is not valid Base64.
        /// </summary>
        private string Base64Encoding(string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            return Convert.ToBase64String(bytes);
        }

        private string Base64Decoding(string str)
        {
            byte[] buffer = Convert.FromBase64String(str);
            return Encoding.UTF8.GetString(buffer);
        }

        public void SetMessage(string message)
        {
            // Empty or whitespace-only messages are dropped, but an accepted message is queued
            // untrimmed; a null message throws NullReferenceException.
            if (message.Trim().Length > 0)
            {
                lock (m_oLock)
                {
                    for (int i = 0; i < Clients.Count; i++)
                    {
                        CRMClient mClient = Clients[i];
                        // Only ReceiveClient registrations get broadcasts; SetMessage queues
                        // nothing for SendClient, ServerClient or None clients.
                        if (mClient.State == CRMClient.enState.ReceiveClient)
                        {
                            // The same string is appended to each receiving client's queue, so
                            // each reads its own copy of every broadcast in order.
                            mClient.Messages.Add(message);
                        }
                    }
                }
            }
        }

        #region 註冊服務器功能
        /// <summary>
        /// 此函數功能主要為加入一個客戶端List中
        /// </summary>
        /// <param name="state">CRMClient.enState</param>
        /// <param name="clientName">客戶操作端名稱</param>
        /// <returns></returns>
        public string ClientAdd(CRMClient.enState state, string clientName)
        {
            string key = "";
            DateTime create = DateTime.Now;
            // 32 bytes from the cryptographic generator give a 44-character Base64 key (eleven
            // 4-character groups, the last ending in one '=' pad). Names are not checked, so one
            // name can register many times under different keys.
            byte[] keyBytes = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(keyBytes);
            }
            key = Convert.ToBase64String(keyBytes);
            CRMClient mClient = new CRMClient(state, clientName, key, create);
            // Only the list insert is locked; key generation runs before it, so concurrent
            // registrations do not wait on the generator.
            lock (m_oLock)
            {
                Clients.Add(mClient);
            }
            return key;
        }

        /// <summary>
        /// Returns true when any registered client holds the key; the string comparison is exact
        /// and case-sensitive, as in the other lookups.
        /// </summary>
        private Boolean ClientExists(string clientKey)
        {
            Boolean isexists = false;
            lock (m_oLock)
            {
                for (int i = 0; i < Clients.Count; i++)
                {
                    CRMClient mClient = Clients[i];
                    if (mClient.ClientKey == clientKey)
                    {
                        isexists = true;
                        break;
                    }
                }
            }
            return isexists;
        }

        /// <summary>
        /// Returns the first client with the key, or null when none matches. A remote caller
        /// receives a serialized copy, since CRMClient is Serializable rather than
        /// MarshalByRefObject, so changes made to that copy do not reach the server's list.
        /// </summary>
        public CRMClient ClientGet(string clientKey)
        {
            CRMClient mClient = null;
            lock (m_oLock)
            {
                for (int i = 0; i < Clients.Count; i++)
                {
                    CRMClient mc = Clients[i];
                    if (mc.ClientKey == clientKey)
                    {
                        mClient = mc;
                        break;
                    }

                }
            }
            return mClient;
        }

        /// <summary>
        /// Removes the first client with the key and returns true, or returns false for an unknown
        /// key; messages still queued for that client are discarded with it.
        /// </summary>
        public Boolean ClientRemote(string clientKey)
        {
            Boolean issucceed = false;
            lock (m_oLock)
            {
                for (int i = 0; i < Clients.Count; i++)
                {
                    CRMClient mClient = Clients[i];
                    if (mClient.ClientKey == clientKey)
                    {
                        // Breaking right after RemoveAt keeps the loop from reading the index that
                        // the removal shifted.
                        Clients.RemoveAt(i);
                        mClient = null;
                        issucceed = true;
                        break;
                    }
                }
            }
            return issucceed;
        }

        /// <summary>
        /// Pops one message per call, oldest first; it returns an empty string both for an unknown
        /// key and for an empty queue, so the caller cannot tell these apart from the result alone.
        /// </summary>
        public string GetMessage(string clientKey)
        {
            string message = "";
            lock (m_oLock)
            {
                for (int i = 0; i < Clients.Count; i++)
                {
                    CRMClient mClient = Clients[i];
                    if (mClient.ClientKey == clientKey)
                    {
                        if (mClient.Messages.Count <= 0)
                        {
                            break;
                        }
                        // Reading index 0 and removing it under the same lock makes them one step,
                        // so two concurrent GetMessage calls with one key cannot both return the
                        // same message.
                        message = mClient.Messages[0];
                        mClient.Messages.RemoveAt(0);
                        break;
                    }
                }
            }
            return message;
        } 
        #endregion
    }

    /// <summary>
    /// Record of one registration: ClientKey is the value CRMClass matches on, and Messages is the
    /// first-in, first-out queue that SetMessage fills and GetMessage drains.
    /// </summary>
    [Serializable]
    public class CRMClient
    {
        public string ClientName
        {
            set { m_sClientName = value; }
            get { return m_sClientName; }
        }

        public string ClientKey
        {
            set { m_sClientKey = value; }
            get { return m_sClientKey; }
        }

        public DateTime CreateDate
        {
            set { m_dttCreate = value; }
            get { return m_dttCreate; }
        }

        public enState State
        {
            set { m_eState = value; }
            get { return m_eState; }
        }


        public List<string> Messages
        {
            set { m_lstMessages = value; }
            get { return m_lstMessages; }
        }


        string m_sClientName, m_sClientKey;
        DateTime m_dttCreate;
        enState m_eState;
        List<string> m_lstMessages = new List<string>();


        /// <summary>
        /// ConnAccept and Linked share the values of ServerClient and SendClient, so a client
        /// registered as Linked is treated exactly like SendClient and receives no broadcasts.
        /// </summary>
        public enum enState
        {
            None = 0,
            SendClient = 1,
            ReceiveClient = 2, //可接收可發送
            ServerClient = 3,
            ConnAccept = ServerClient,
            Linked = SendClient
        };

        #region 建構函式與解構函式
        /// <summary>
        /// Leaves name and key null and State None, while Messages still starts as an empty list
        /// from its initializer.
        /// </summary>
        public CRMClient() { }
        public CRMClient(enState state, string name, string key, DateTime create)
        {
            m_eState = state;
            m_sClientName = name;
            m_sClientKey = key;
            m_dttCreate = create;
        }
        #endregion

    }
}
