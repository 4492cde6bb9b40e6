/*
 * Collects the outcome of an operation in one object: a success flag, an ordered list of message
 * items, and a returned payload tagged with its shape. The error, warning and information helpers
 * all go through AddMessage, which builds a CResultItem and appends it. AddResult folds another
 * result's flag and messages into this one. Show presents only the first message in a message box.
 * Dispose clears the list and payload references, so it must follow every add and Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Newtonsoft.Json;
namespace DORVEVIA.Cysania
{	
	/// <summary>
	/// 시스템 처리 결과를 반환할때 사용.
	/// </summary>
	[Serializable]
	public class CResult
	{
		public enum enButtons {OK,OKCancel,AbortRetryIgnore,YesNo,YesNoCancel,RetryCancel}
		/// <summary>
		/// Tags what kind of object Data holds, so a caller knows how to cast it; SetData sets the
		/// tag and the value together.
		/// </summary>
		public enum enDataStyle
		{
			None,
			Text,			//Text
			DataTable,		//DataTable
			JsonObject,		//Newtonsoft.Json.Linq.JObject
			JsonCollection,	//Newtonsoft.Json.Linq.JObject Collection
			JsonArrayCollection,	//Newtonsoft.Json.Linq.JObject Collection
			JsonObjectCollection,	//Newtonsoft.Json.Linq.JObject Collection
			Hashtable,				//Hash
			StringList,		//string List
			Int,
			
			StudyContents
		}
		/// <summary>
		/// Numbering starts at 1, so the first button has the value 1 rather than 0.
		/// </summary>
		public enum enDefaultButton {Button1=1,Button2,Button3}
		public enum enResult{None,/*일반*/OK,Cancel,/*오류시*/Abort,Retry,Ignore,/*질문일때*/Yes,No,Fore,Back}
		public enum enStatus{None,Error=0x10,Question=0x20,Warning=0x30,Information=0x40}
		private List<CResultItem> m_aoList = new List<CResultItem>();
		/// <summary>
		/// 처리 결과 목록
		/// </summary>
		public List<CResultItem> Items
		{
			get {return m_aoList;}
			set { m_aoList = value;}
		}
		
		
		/// <summary>
		/// Starts true, so a result that never received a message counts as a success.
		/// </summary>
		private bool m_bSucceed = true;
		public bool IsSucceed
		{
			get { return m_bSucceed;}
			set { m_bSucceed = value;}			
		}
		
		public bool IsFailed
		{
			get { return !IsSucceed; }
			// Setting IsFailed to true stores false in IsSucceed, and the reverse.
			set { IsSucceed = !value; }
		}
		private object m_oData;
		/// <summary>
		/// 처리 후 반환 데이터
		/// </summary>
		public object Data
		{
			get { return m_oData; }
			set { m_oData = value; }
		}
		private enDataStyle m_eDataStyle = enDataStyle.None;
		/// <summary>
		/// 반환되는 Data의 형태
		/// </summary>
		public enDataStyle DataStyle
		{
			get { return m_eDataStyle; }
			set { m_eDataStyle = value; }
		}
		/// <summary>
		/// 반환 데이터 쓰기
		/// </summary>
		public void SetData(enDataStyle eStyle,object oData)
		{
			DataStyle = eStyle;
			Data = oData;
		}
		private string m_sSql = "";
		public string SQL
		{
			get { return m_sSql;}
			set { m_sSql = value;}
		}
		public CResult()
		{
			InitMember();
		}
		/// <summary>
		/// Unlike the parameterless constructor, this one skips InitMember, which has no body, so
		/// the two differ only in the starting flag.
		/// </summary>
		public CResult(bool bSucceed)
		{
			IsSucceed = bSucceed;
		}
		private void InitMember()
		{
		}
		~CResult()
		{
			Dispose();
		}
		/// <summary>
		/// Sets Items to null, so this must be the last call made on the object; the finalizer also
		/// calls it.
		/// </summary>
		public void Dispose()
		{
			Items = null;
			Data = null;
		}
		/// <summary>
		/// 다른 처리 결과를 현재 객체에 추가한다.
		/// </summary>
		public int AddResult(CResult ret)
		{
			if(IsSucceed) IsSucceed = ret.IsSucceed;
			for(int i=0;i<ret.Items.Count;i++)
			{
				CResultItem oItem = ret.Items[i];
				if(!oItem.Subject.Trim().Equals(""))
				{
					AddMessage(IsSucceed,oItem.Title,oItem.Subject,oItem.Detail,oItem.Status,oItem.Buttons,oItem.DefaultButton,oItem.Result);
				}
			}
			return Items.Count;
		}
		/// <summary>
		/// Returns the item count after the add, which every helper hands back to its caller.
		/// </summary>
		public int AddMessage(bool bSuccess,string sTitle,string sSubject,string sDetail,enStatus eStatus,enButtons eButtons,enDefaultButton eDefault,enResult eResult)
		{
			// This overwrites the success flag, so the last message added decides it. The warning
			// and error helpers below pass false; AddInformation passes the current flag on.
			IsSucceed = bSuccess;
			CResultItem oItem = new CResultItem(sTitle,sSubject,sDetail,eStatus,eButtons,eDefault,eResult);
			Items.Add(oItem);
			return Items.Count;
		}
		public int AddWarning(string sSubject,string sDetail)
		{
			return AddMessage(false,"",sSubject,sDetail,enStatus.Warning,enButtons.OK,enDefaultButton.Button1,enResult.None);
		}
		public int AddWarning(string sSubject)
		{
			return AddWarning(sSubject,"");
		}
		public int AddError(string sSubject, string sDetail)
		{
			return AddMessage(false, "", sSubject, sDetail, enStatus.Error, enButtons.OK, enDefaultButton.Button1, enResult.None);
		}
		/// <summary>
		/// Subject gets the short exception message and Detail gets the full ToString text, which
		/// includes the exception type and stack trace.
		/// </summary>
		public int AddError(System.Exception e)
		{
			return AddMessage(false, "", e.Message, e.ToString(), enStatus.Error, enButtons.OK, enDefaultButton.Button1, enResult.None);
		}
		public int AddError(string sTitle, System.Exception e)
		{
			return AddMessage(false, sTitle, e.Message, e.ToString(), enStatus.Error, enButtons.OK, enDefaultButton.Button1, enResult.None);
		}
		/// <summary>
		/// 정보 메시지를 추가한다.
		/// </summary>
		public int AddInformation(string sSubject, string sDetail)
		{
			// An earlier failure or success is therefore left exactly as it was.
			return AddMessage(IsSucceed, "", sSubject, sDetail, enStatus.Information, enButtons.OK, enDefaultButton.Button1, enResult.None);
		}
		/// <summary>
		/// 결과를 표시한다.
		/// </summary>
		public enResult Show()
		{
			if(Items.Count >0)System.Windows.Forms.MessageBox.Show(Items[0].Subject + "\r\n" + Items[0].Detail, Items[0].Title);
			
			return enResult.OK;
		}
		
	}
	[Serializable]
	public class CResultItem
	{
		public CResult.enStatus Status { get; set; }
		public CResult.enButtons Buttons { get; set; }
		public CResult.enDefaultButton DefaultButton { get; set; }
		public CResult.enResult Result { get; set; }
		public string Subject { get; set; }
		public string Title { get; set; }
		public string Detail { get; set; }
		public bool IsShowBox { get; set; }
		public CResultItem(string sTitle,string sSubject, string sDetail, CResult.enStatus eStatus, CResult.enButtons eButtons, CResult.enDefaultButton eDefault,CResult.enResult eResult)
		{
			Title = sTitle;
			Subject = sSubject;
			Detail = sDetail;
			Status = eStatus;
			Buttons = eButtons;
			DefaultButton = eDefault;
			Result = eResult;
		}
		/// <summary>
		/// Leaves Title null and IsShowBox false, while Subject and Detail get empty strings and
		/// the enums get their first choices.
		/// </summary>
		public CResultItem()
		{
			Subject = "";
			Detail = "";
			Status = CResult.enStatus.None;
			Buttons = CResult.enButtons.OK;
			DefaultButton = CResult.enDefaultButton.Button1;
			Result = CResult.enResult.None;
		}
		~CResultItem()
		{
			Dispose();
		}
		/// <summary>
		/// Clears only Subject and Detail; the other fields keep their values.
		/// </summary>
		public void Dispose()
		{
			Subject = string.Empty;
			Detail = string.Empty;
		}
	}
}
