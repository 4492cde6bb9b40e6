/*
 * Collects the outcome of an operation: a success flag, an optional return value with its kind,
 * and an ordered list of messages (errors, warnings, information, questions), each stamped with a
 * time and a source location. Every AddXxx overload builds an item and funnels it into
 * Add(CResultItem). That method copies the item, records the last non-blank query, derives a
 * location from the call stack when none is given, appends the copy, and turns IsSucceed false on
 * the first error or warning. Add(CResult) merges another result by taking its value and replaying
 * its messages. Result and ToJson read the accumulated list, and Dispose drops it, so Dispose must
 * come last.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using DevExpress.XtraEditors;
using System.Collections.Generic;
using System.Collections;
using dorvevia.resource;

namespace dorvevia.basic
{
    /// <summary>実行結果クラス</summary>
    /// <remarks>ユーザーに送る文言やシステムに開発者向けデバッグメッセージ、戻り値として利用</remarks>
    [Serializable()]
    public class CResult
    { /// <summary>成否（True=成功）失敗のみ設定可</summary>
        /// <remarks>失敗がひとつでもあるとfalseになる</remarks>
        public bool IsFailed
        {
            get { return !IsSucceed; }
            // The two flags are one stored value seen from both sides, so assigning IsFailed =
            // false makes IsSucceed true again. Add and Clear never restore success; only direct
            // assignment to either flag undoes a recorded failure.
            set { IsSucceed = !value; }
        }
        /// <summary>成功・失敗</summary>
        /// <remarks>一度でも失敗が記録されるとFalse、記録されないとTrueになる</remarks>
        public bool IsSucceed { get; set; } = true;


        /// <summary>値の種類（設定値より変換されてセットされる）</summary>
        public enValueStyle ValueStyle { get; set; } = enValueStyle.None;


        /// <summary>ボタンの種類</summary>
        public enum enButtons
        {
            /// <summary>選択肢なし</summary>
            None = 0,
            /// <summary>OK=1</summary>
            OK = 1,
            /// <summary>Cancel=2</summary>
            Cancel = 2,
            /// <summary>OK+Cancel=3</summary>
            OKCancel = 3,
            /// <summary>Abort=4</summary>
            Abort = 4,
            /// <summary>Retry=8</summary>
            Retry = 8,
            /// <summary>Ignore=16</summary>
            Ignore = 16,
            /// <summary>Abort+Retry+Ignore=28</summary>
            AbortRetryIgnore = 28,
            /// <summary>Yes=32</summary>
            Yes = 32,
            /// <summary>No=64</summary>
            No = 64,
            /// <summary>Yes/No=96</summary>
            YesNo = 96,
            /// <summary>Yes/No/Cancel=98</summary>
            YesNoCancel = 98,
            /// <summary>前へ=128</summary>
            Fore = 128,
            /// <summary>戻る=256</summary>
            Back = 256,
            /// <summary>Yes/No/Fore/Back=480</summary>
            YesNoForeBack = 480,
            /// <summary>Yes/No/Cancel/Fore/Back=482</summary>
            YesNoCancelForeBack = 482
        }
        /// <summary>デフォルトボタン</summary>
        public enum enDefault
        {
            /// <summary>ボタン1=1</summary>
            Button1 = 1,
            /// <summary>ボタン2=2</summary>
            Button2 = 2,
            /// <summary>ボタン3=3</summary>
            Button3 = 3,
            /// <summary>ボタン4=4</summary>
            Button4 = 4,
            /// <summary>ボタン5=5</summary>
            Button5 = 5
        }
        /// <summary>プログラム実行結果</summary>
        public enum enResult
        {
            /// <summary>設定なし</summary>
            None = 0,
            /// <summary>OK</summary>
            OK = (int)enButtons.OK,
            /// <summary>Cancel</summary>
            Cancel = (int)enButtons.Cancel,
            /// <summary>Abort=4</summary>
            Abort = (int)enButtons.Abort,
            /// <summary>Retry=8</summary>
            Retry = (int)enButtons.Retry,
            /// <summary>Ignore=16</summary>
            Ignore = (int)enButtons.Ignore,
            /// <summary>Yes=32</summary>
            Yes = (int)enButtons.Yes,
            /// <summary>No=64</summary>
            No = (int)enButtons.No,
            /// <summary>Fore=128</summary>
            Fore = (int)enButtons.Fore,
            /// <summary>Back=256</summary>
            Back = (int)enButtons.Back
        }
        /// <summary>メッセージのステータス</summary>
        public enum enStatus
        {
            /// <summary>設定なし</summary>
            None = 0,
            /// <summary>Error=1</summary>
            Error = 1,
            /// <summary>Warning=2</summary>
            Warning = 2,
            /// <summary>Question=4</summary>
            Question = 4,
            /// <summary>Information=8</summary>
            Information = 8
        }

        /// <summary>値の種類</summary>
        /// <example>(処理）引数解析時に引数の種類をsetValue使ってセットする。(通知）呼出元に結果を返却する。</example>
        public enum enValueStyle
        {
            /// <summary>なし</summary>
            None = 0,
            /// <summary>整数</summary>
            Int = 1,
            /// <summary>文字列</summary>
            Text = 2,
            /// <summary> JSON</summary>
            Json = 3,
            /// <summary>DataTable</summary>
            DataTable = 4,
            /// <summary>Hashtable</summary>
            Hashtable = 5,
            /// <summary>文字列のリスト</summary>
            StringList = 6,
            /// <summary>DICOMデータセット</summary>
            DicomDataSet = 7,
            /// <summary>DICOMファイル</summary>
            DicomFile = 8,
            /// <summary>JSONリスト</summary>
            ListJson = 9,
            /// <summary>BSONリスト</summary>
            ListBson = 10,

            /// <summary>CList(ValueStyle.dll))</summary>
            CList = 11,

            /// <summary>JSON文字列</summary>
            JsonString = 12,
            /// <summary>JsonArray</summary>
            JsonArray = 13
        }


        /// <summary>戻り値格納用領域</summary>
        public object Value { get; set; } = null;
        /// <summary>戻り値格納用領域</summary>
        public object Value2 { get; set; } = null;

        /// <summary>JSON化で利用する最終クエリ</summary>
        public string LastQuery { get; set; } = "";

        /// <summary>SQLからのメッセージ</summary>
        public string SqlCode { get; set; } = "";

        /// <summary>SQL番号</summary>
        public int SqlNo { get; set; } = 0;

        /// <summary>引数の数</summary>
        public int ArgCount { get; set; } = 0;
        /// <summary>メッセージリスト</summary>
        private List<CResultItem> MessageList = new List<CResultItem>();
        //=======================================
        // メソッド
        //=======================================
        /// <summary>コンストラクタ</summary>
        public CResult() { }
        /// <summary>デストラクタ</summary>
        ~CResult()
        {
            // Finalization reuses Dispose, which only drops references held by this instance.
            Dispose();
        }
        /// <summary>破棄する</summary>
        public void Dispose()
        {
            Value = null;
            Value2 = null;
            // Once the list is null, Count, Result, every Add overload, GetItem, Clear and ToJson
            // throw NullReferenceException, so Dispose must be the last call on an instance.
            MessageList = null;
        }




        /// <summary>値を設定する</summary>
        /// <param name="style">型</param>
        /// <param name="oValue">値</param>
        /// <remarks>戻り値で利用可</remarks>
        public void SetValue(enValueStyle style, object oValue)
        {
            // Kind and value are stored together so readers can switch on ValueStyle before
            // casting Value. Value2 is not touched and keeps any earlier content.
            ValueStyle = style;
            Value = oValue;
        }
        /// <summary>値が設定されていない状態</summary>
        /// <returns>True=なし</returns>
        public bool IsEmptyValue
        {
            get
            {
                bool bCheck = true;
                // Empty means Value is null or its ToString() is the empty string. SetValue(Text,
                // "") counts as empty, while SetValue(Int, 0) does not, because 0 prints as "0".
                if (Value != null)
                {
                    if (!Value.ToString().Equals(""))
                    { bCheck = false; }
                }
                return bCheck;
            }
        }
        /// <summary>最終結果</summary>
        /// <return>最後に記録された最終結果</return>
        public enResult Result
        {
            get
            {
                enResult result = enResult.None;
                if (MessageList.Count > 0)
                {
                    // Only the newest item decides. If the items' Results are Yes and then None,
                    // this returns None, and an empty list also returns None instead of failing.
                    result = MessageList[Count - 1].Result;
                }
                return result;
            }
        }

        /// <summary>確認メッセージ</summary>
        /// <param name="eMessage">メッセージ(messageクラスの標準メッセージ)</param>
        /// <param name="eButtons">選択肢</param>
        /// <param name="sLocation">発生場所</param>
        /// <param name="sQuery">DBから取得したSQL等のクエリ</param>
        /// <param name="sDetail">開発者用の詳しい情報</param>
        /// <param name="nLifetime">表示時間(ミリ秒)</param>
        /// <returns>記録件数</returns>
        public int AddQuestion(CResources.enMesasge eMessage, enButtons eButtons, string sLocation, string sQuery = "", string sDetail = "", int nLifetime = 0)
        {
            // The enum overloads resolve their text through CResources.GetMessage and then behave
            // exactly like the string overloads.
            string sSubject = CResources.GetMessage(eMessage);
            return AddQuestion(sSubject, eButtons, sLocation, sQuery, sDetail, nLifetime);
        }
        /// <summary>確認メッセージ</summary>
        /// <param name="sSubject">メッセージ</param>
        /// <param name="eButtons">選択肢</param>
        /// <param name="sLocation">発生場所</param>
        /// <param name="sQuery">DBから取得したSQL等のクエリ</param>
        /// <param name="sDetail">開発者用の詳しい情報</param>
        /// <param name="nLifetime">表示時間(ミリ秒)</param>
        /// <returns>記録件数</returns>
        public int AddQuestion(string sSubject, enButtons eButtons, string sLocation, string sQuery = "", string sDetail = "", int nLifetime = 0)
        {
            // eButtons may be a combined value such as YesNo (96 = Yes 32 + No 64) or YesNoCancel
            // (98 = 96 + Cancel 2); it is stored unchanged. A question never marks the result as
            // failed.
            CResultItem Item = new CResultItem()
            {
                Buttons = eButtons,
                Status = enStatus.Question,
                Subject = sSubject,
                Location = sLocation,
                Query = sQuery,
                Detail = sDetail,
                LifeTime = nLifetime
            };
            Add(Item);
            // Add appends, so the returned count is the new item's index plus one, and
            // GetItem(returned - 1) reads it back.
            return Count;
        }

        /// <summary>情報メッセージ</summary>
        /// <param name="eMessage">メッセージ(enMessage)</param>
        /// <param name="sQuery">DBから取得したSQL等のクエリ</param>
        /// <param name="sDetail">開発者用の詳しい情報</param>
        /// <param name="nLifetime">表示時間(ミリ秒)</param>
        /// <param name="sLocation">発生場所</param>
        /// <returns>記録件数</returns>
        /// <remarks>ボタンはOK固定</remarks>
        public int AddInformation(CResources.enMesasge eMessage, string sQuery = "", string sDetail = "", int nLifetime = 0, string sLocation = "")
        {
            string sSubject = CResources.GetMessage(eMessage);
            return AddInformation(sSubject, sQuery, sDetail, nLifetime, sLocation);
        }
        /// <summary>情報メッセージ</summary>
        /// <param name="sSubject">メッセージ</param>
        /// <param name="sQuery">DBから取得したSQL等のクエリ</param>
        /// <param name="sDetail">開発者用の詳しい情報</param>
        /// <param name="nLifetime">表示時間(ミリ秒)</param>
        /// <param name="sLocation">発生場所</param>
        /// <returns>記録件数</returns>
        /// <remarks>ボタンはOK固定</remarks>
        public int AddInformation(string sSubject, string sQuery = "", string sDetail = "", int nLifetime = 0, string sLocation = "")
        {
            // Information items always get the OK button and leave IsSucceed unchanged.
            CResultItem Item = new CResultItem()
            {
                Buttons = enButtons.OK,
                Status = enStatus.Information,
                Subject = sSubject,
                Location = sLocation,
                Query = sQuery,
                Detail = sDetail,
                LifeTime = nLifetime
            };
            Add(Item);
            return Count;
        }
        /// <summary>警告メッセージ（メッセージクラスの参照）</summary>
        /// <param name="eMessage">標準の警告メッセージ</param>
        /// <param name="sQuery">DBから取得したSQL等のクエリ</param>
        /// <param name="sDetail">開発者用の詳しい情報</param>
        /// <param name="nLifetime">表示時間(ミリ秒)</param>
        /// <param name="sLocation">発生場所</param>
        /// <returns>記録件数</returns>
        public int AddWarning(CResources.enMesasge eMessage, string sQuery = "", string sDetail = "", int nLifetime = 0, string sLocation = "")
        {
            string sSubject = CResources.GetMessage(eMessage);
            return AddWarning(sSubject, sQuery, sDetail, nLifetime, sLocation);
        }
        /// <summary>
        /// Does the same as AddWarning with the enum, but takes location, detail and query first.
        /// The arguments are reordered when forwarding, so using named arguments avoids mixing up
        /// the two signatures.
        /// </summary>
        public int AddWarning2(CResources.enMesasge eMessage, string sLocation = "", string sDetail = "", string sQuery = "",int nLifetime = 0)
        {
            string sSubject = CResources.GetMessage(eMessage);
            return AddWarning(sSubject, sQuery, sDetail, nLifetime, sLocation);
        }
        /// <summary>警告メッセージ（直接の文字列）</summary>
        /// <param name="sSubject">標準の警告メッセージ</param>
        /// <param name="sQuery">DBから取得したSQL等のクエリ</param>
        /// <param name="sDetail">開発者用の詳しい情報</param>
        /// <param name="nLifetime">表示時間(ミリ秒)</param>
        /// <param name="sLocation">発生場所</param>
        /// <returns>記録件数</returns>
        public int AddWarning(string sSubject, string sQuery = "", string sDetail = "", int nLifetime = 0, string sLocation = "")
        {
            // A warning counts as a failure: Add turns IsSucceed false just as it does for an
            // error.
            CResultItem Item = new CResultItem()
            {
                Buttons = enButtons.OK,
                Status = enStatus.Warning,
                Subject = sSubject,
                Location = sLocation,
                Query = sQuery,
                Detail = sDetail,
                LifeTime = nLifetime
            };
            Add(Item);
            return Count;
        }
        /// <summary>エラーメッセージ</summary>
        /// <param name="eMessage">messageクラスの標準エラーメッセージ</param>
        /// <param name="sQuery">DBから取得したSQL等のクエリ</param>
        /// <param name="sDetail">開発者用の詳しい情報</param>
        /// <param name="nLifetime">表示時間(ミリ秒)</param>
        /// <param name="sLocation">発生場所</param>
        /// <returns >記録件数</returns>
        public int AddError(CResources.enMesasge eMessage, string sQuery = "", string sDetail = "", int nLifetime = 0, string sLocation = "")
        {
            // This overload has no SQL-code parameter, so items created through it carry an empty
            // SqlCode.
            string sSubject = CResources.GetMessage(eMessage);
            return AddError(sSubject, sQuery, sDetail, nLifetime, sLocation);
        }
        /// <summary>エラーメッセージ</summary>
        /// <param name="sSubject">文字列</param>
        /// <param name="sQuery">DBから取得したSQL等のクエリ</param>
        /// <param name="sDetail">開発者用の詳しい情報</param>
        /// <param name="nLifetime">表示時間(ミリ秒)</param>
        /// <param name="sLocation">発生場所</param>
        /// <returns>記録件数</returns>
        public int AddError(string sSubject, string sQuery = "", string sDetail = "", int nLifetime = 0, string sLocation = "", string sSqlCode = "")
        {
            // Only this overload and those that call it fill SqlCode on the item. ToJson does not
            // write SqlCode.
            CResultItem Item = new CResultItem()
            {
                Buttons = enButtons.OK,
                Status = enStatus.Error,
                Subject = sSubject,
                Location = sLocation,
                Query = sQuery,
                Detail = sDetail,
                LifeTime = nLifetime,
                SqlCode = sSqlCode
            };
            Add(Item);
            return Count;
        }
        /// <summary>エラーメッセージ</summary>
        /// <param name="ec">例外処理( catch ( Exception ec ) )</param>
        /// <param name="sQuery">DBから取得したSQL等のクエリ</param>
        /// <param name="sSqlCode">SQLコード</param>
        /// <returns>記録件数</returns>
        /// <example>AddError( ec, Query, (Int)SqlErr.Number );</example>
        public int AddError(Exception ec, string sQuery = "", string sSqlCode = "")
        {
            // Uses the exception message as the subject and ec.ToString() (type, message and stack
            // trace) as the detail, with lifetime 0 and a blank location, so Add fills the
            // location from the call stack.
            return AddError(ec.Message, sQuery, ec.ToString(), 0, "", sSqlCode);
        }
        /// <summary>例外エラー</summary>
        /// <param name="ec">例外処理( catch ( Exception ec ) )</param>
        /// <param name="sQuery">クエリ</param>
        /// <param name="sLocation">発生場所</param>
        /// <returns>記録件数</returns>
        public int Add(Exception ec, string sQuery = "", string sLocation = "")
        {
            // Unlike AddError(Exception), this overload also sets DefaultButton, Result None and a
            // Title, and it has no SqlCode parameter.
            CResultItem Item = new CResultItem()
            {
                Buttons = enButtons.OK,
                DefaultButton = enDefault.Button1,
                Detail = ec.ToString(),
                Location = sLocation,
                Query = ""
            };
            // This replaces the empty query from the initializer; a non-blank query also becomes
            // LastQuery inside Add.
            Item.Query = sQuery;
            Item.Result = enResult.None;
            Item.Status = enStatus.Error;
            Item.Subject = ec.Message;
            // CUserMessage.Get returns the enum member's name, so the title is "Error".
            Item.Title = CUserMessage.Get(CUserMessage.enMessage.Error);
            Add(Item);
            return Count;
        }
        /// <summary>記録から記録の追加</summary>
        /// <param name="ret">記録</param>
        /// <returns>記録件数</returns>
        public int Add(CResult ret)
        {
            // Merging overwrites this result's Value, Value2 and ValueStyle with the other
            // result's, even when the other Value is null. SqlCode, SqlNo, ArgCount and LastQuery
            // are not copied directly.
            Value = ret.Value;
            Value2 = ret.Value2;
            ValueStyle = ret.ValueStyle;

            // Messages are replayed through Add, so each copy gets a new CreateTime, and the other
            // result's errors or warnings mark this result failed. The other result's IsSucceed
            // flag itself is never read.
            Add(ret.MessageList);
            return Count;
        }
        /// <summary>メッセージのリストを登録</summary>
        /// <param name="items">登録するメッセージのリスト</param>
        /// <returns>記録件数</returns>
        public int Add(List<CResultItem> items)
        {
            // Items are appended in list order, each through Add(CResultItem), so the returned
            // count also includes entries recorded earlier.
            for (int i = 0; i < items.Count; i++)
            {
                Add(items[i]);
            }
            return Count;
        }
        /// <summary>エラーの記録</summary>
        /// <param name="item">記録</param>
        /// <returns>記録件数</returns>
        /// <remarks>ここがすべての元になる</remarks>
        public int Add(CResultItem item)
        {
            // The stored item is a fresh copy, so later changes to the caller's item do not alter
            // the list. CreateTime is always the moment of this call, not the source item's time.
            CResultItem Item = new CResultItem()
            {
                Buttons = item.Buttons,
                DefaultButton = item.DefaultButton,
                Detail = item.Detail,
                Result = item.Result,
                Status = item.Status,
                Subject = item.Subject,
                Title = item.Title,
                Location = item.Location,
                Query = item.Query,
                SqlCode = item.SqlCode,
                LifeTime = item.LifeTime,
                CreateTime = DateTime.Now
            };
            // Only a non-blank query replaces LastQuery, so an item without a query keeps the
            // previous value for ToJson.
            if (!item.Query.Trim().Equals(""))
            {
                LastQuery = item.Query;
            }
            // 情報設定
            if (Item.Location.Trim().Equals(""))
            {
                // When no location is given, the call stack is walked from frame 1 outward to
                // build one; frame 0 is this method.
                StackTrace objStackTrace = new StackTrace();
                string sLoc = "";
                for (int i = 1; i < objStackTrace.FrameCount; i++)
                {
                    StackFrame objFrame = objStackTrace.GetFrame(i);
                    string sClassName = objFrame.GetMethod().ReflectedType.Name;
                    // Matching tests whether the name occurs as a substring of these literal
                    // lists, not whether the names are equal. The walk stops at the first frame
                    // whose upper-cased class name occurs in "CONTROL,", for example a Control
                    // frame.
                    if ("CONTROL,".IndexOf(sClassName.ToUpper()) == -1)
                    {
                        // Frames of CResult and CMessageBox are skipped, as are methods whose
                        // names occur in "SHOWMESSAGE". Because any substring matches, a class
                        // named Result or Box is skipped too.
                        if ("CRESULT,CMESSAGEBOX".IndexOf(sClassName.ToUpper()) == -1)
                        {
                            string sMethodName = objFrame.GetMethod().Name;
                            if ("SHOWMESSAGE".IndexOf(sMethodName.ToUpper()) == -1)
                            {
                                if (!sLoc.Equals(""))
                                {
                                    sLoc += "\r\n";
                                }
                                // Example: Form1.btnSave_Click calls AddError with an enum. The
                                // CResult frames are skipped, Form1.btnSave_Click is recorded, and
                                // a following Control frame stops the walk, leaving Location
                                // "Form1.btnSave_Click". Further qualifying frames are added on
                                // new lines, innermost first.
                                sLoc += string.Format("{0}.{1}", sClassName, sMethodName);
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // If every frame was skipped, the location stays empty and ToJson writes it that
                // way.
                Item.Location = sLoc;
            }
            MessageList.Add(Item);
            // Failure is sticky: once an error or warning has set IsFailed, later items of any
            // status leave it that way.
            if (IsSucceed)
            {
                if (Item.Status == enStatus.Error || Item.Status == enStatus.Warning)
                { IsFailed = true; }
            }
            return Count;
        }
        /// <summary>件数（結果寄録の行数）</summary>
        public int Count { get { return MessageList.Count; ; } }
        /// <summary>記録をクリア</summary>
        public void Clear()
        {
            // Only the messages are emptied. IsSucceed, LastQuery and the values stay, so a
            // cleared result that had failed still reports failure while Result returns None.
            MessageList.Clear();
        }
        /// <summary>指定記録の要素の取得</summary>
        /// <param name="nIndex">位置（行数）を0からの数で指定</param>
        /// <returns>指定要素位置の記録内容</returns>
        public CResultItem GetItem(int nIndex)
        {
            // The index counts from 0 in insertion order. An index outside 0..Count-1 throws
            // ArgumentOutOfRangeException from the list.
            return MessageList[nIndex];
        }



        /// <summary>記録をJSON化する</summary>
        /// <returns>Json</returns>
        public string ToJson()
        {
            string sJson = "";
            // The top level holds the overall flag, the name of the last item's Result, and a
            // fixed TimeZone label that matches the UTC conversion applied to every timestamp
            // below.
            JObject objJson = new JObject()
            {
                { "Succeed", IsSucceed },
                { "Result", Result.ToString() },
                { "TimeZone", "UTC" }
            };
            string sDate;
            // WriteTime is the moment of serialization, converted with CConvert.GetUtcDateTime and
            // formatted to millisecond precision.
            sDate = CConvert.GetDateTimeToString(CConvert.GetUtcDateTime(DateTime.Now), "yyyy-MM-dd HH:mm:ss.fff");
            objJson.Add("WriteTime", sDate);

            // 最後のクエリを記録
            objJson.Add("LastQuery", LastQuery);
            JArray objArray = new JArray();
            for (int i = 0; i < Count; i++)
            {
                CResultItem Item = MessageList[i];

                // Enum fields are written as names, such as Status "Error" or Buttons "YesNo". A
                // combined value with no member of its own is written as its number.
                JObject objObj = new JObject()
                {
                    { "Status", Item.Status.ToString() },
                    { "Subject", Item.Subject },
                    { "Title", Item.Title },
                    { "Buttons", Item.Buttons.ToString() },
                    { "DefaultButton", Item.DefaultButton.ToString() },
                    { "Detail", Item.Detail },
                    { "LifeTime", Item.LifeTime },
                    { "Location", Item.Location },
                    { "Query", Item.Query },
                    { "Result", Item.Result.ToString() }
                };
                // CreateTime was taken with DateTime.Now in Add and is converted the same way as
                // WriteTime, so the entries and the header share one time basis.
                sDate = CConvert.GetDateTimeToString(CConvert.GetUtcDateTime(Item.CreateTime), "yyyy-MM-dd HH:mm:ss.fff");
                objObj.Add("CreateTime", sDate);
                objArray.Add(objObj);
            }
            objJson.Add("Items", objArray);
            // JObject.ToString() produces indented JSON.
            sJson = objJson.ToString();
            return sJson;
        }


    }
}
