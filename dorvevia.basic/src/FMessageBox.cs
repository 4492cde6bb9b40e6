/*
 * Shows a set of result entries and lets the user step through them and answer each one. SetResult
 * copies the entries into Value and into the list box in the same order, so list index i and Value
 * index i always name the same entry. Changing the list selection runs SetMessage, which fills the
 * caption, icon, text, paging status and bottom buttons for that entry. A bottom button stores its
 * answer on the selected entry and moves to the next unanswered entry after it, closing the form
 * when there is none. The toolbar arrows go through SetCommand, and IsReady keeps SetMessage idle
 * while entries are being loaded.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using dorvevia.resource;
using System;
using System.Windows.Forms;

namespace dorvevia.basic {
  /// <summary>
  /// Message Box - 처리 결과
  /// </summary>
  public partial class FMessageBox : XtraForm {
    #region << Property >>

    /// <summary>
    /// 준비 상태
    /// </summary>
    private bool IsReady { get; set; } = false;

    /// <summary>
    /// 결과
    /// </summary>
    private CResult Value { get; set; } = new CResult();

    /// <summary>
    /// 하단 버튼 뷰어 
    /// </summary>
    private LayoutControlItem[] ViewButtons { get; set; } = null;

    /// <summary>
    /// 하단 버튼 클릭
    /// </summary>
    private SimpleButton[] ClickButtons { get; set; } = null;

    #endregion


    /// <summary>
    /// FMessageBox - 생성자
    /// </summary>
    public FMessageBox() {
      // InitializeComponent must run first, because InitializeMember reads the designer-created
      // controls and would otherwise set images on null fields and fill the arrays with nulls.
      InitializeComponent();
      InitializeMember();
    }

    /// <summary>
    /// 멤버 초기화
    /// </summary>
    private void InitializeMember() {
      this.sbarbNext.ImageOptions.Image = CResources.GetImage(CResources.enImage.QueryNext);
      this.sbarbPrev.ImageOptions.Image = CResources.GetImage(CResources.enImage.QueryPrevious);

      // The two arrays are parallel: ViewButtons[i] is the layout item hosting ClickButtons[i].
      // SetMessage relies on this to focus the default button.
      this.ViewButtons = new LayoutControlItem[] { this.lbtn1, this.lbtn2, this.lbtn3, this.lbtn4, this.lbtn5 };
      this.ClickButtons = new SimpleButton[] { this.btn1, this.btn2, this.btn3, this.btn4, this.btn5 };
    }

    #region << Event - MessageBox >>

    /// <summary>
    /// FMessageBox - 로드
    /// </summary>
    private void FMessageBox_Load(object sender, EventArgs e) {
    }

    /// <summary>
    /// 메시지 결과
    /// </summary>
    /// <returns>TRUE or FALSE</returns>
    public bool SetResult(CResult ret, bool bClear = true) {
      // Returns false and changes nothing when ret is null or empty; otherwise it returns true.
      bool bRet = false;
      if (ret != null) {
        if (ret.Count > 0) {
          // With IsReady off, any SelectedIndexChanged raised while the list is rebuilt is
          // ignored, so SetMessage never reads a half-filled Value.
          this.IsReady = false;
          bRet = true;
          // With bClear true the contents are replaced. With false the new entries are appended
          // after the existing ones, keeping list and Value indices aligned.
          if (bClear) {
            this.Clear();
            this.Value.Clear();
          }

          for (int i = 0; i < ret.Count; i++) {
            CResultItem iobj = ret.GetItem(i);

            // Image index into the list box images: 3 for Error, 1 for Question, 2 for Warning,
            // and 0 for any other status.
            int nImageIndex = 0;
            switch (iobj.Status) {
              case CResult.enStatus.Error:
                nImageIndex = 3; break;
              case CResult.enStatus.Question:
                nImageIndex = 1; break;
              case CResult.enStatus.Warning:
                nImageIndex = 2; break;
            }

            // Value and the list box grow in the same loop step, which keeps their indices matched
            // for SetMessage and Button_Click.
            this.Value.Add(iobj);

            this.lbMessages.Items.Add(iobj.Subject, nImageIndex);
          }

          // Shows the list pane next to the message pane when there are entries, otherwise only
          // the message pane.
          if (this.lbMessages.Items.Count > 0) {
            this.splcMessage.PanelVisibility = SplitPanelVisibility.Both;
          } else {
            this.splcMessage.PanelVisibility = SplitPanelVisibility.Panel2;
          }

          if (bClear) {
            // Going through -1 makes the move to 0 a real change. SelectedIndexChanged then fires
            // and, with IsReady now true, shows the first entry.
            this.lbMessages.SelectedIndex = -1;
            this.IsReady = true;
            this.lbMessages.SelectedIndex = 0;
          } else {
            this.IsReady = true;
            // The shown entry stays; its paging caption and buttons now count the appended items.
            if (this.lbMessages.SelectedIndex >= 0) {
              // A selection of -1 is skipped, since SetMessage would otherwise look up Value with
              // that index.
              this.SetMessage(this.lbMessages.SelectedIndex, this.lbMessages.Items.Count);
            }
          }
        }
      }
      return bRet;
    }

    /// <summary>
    /// Clear Message
    /// </summary>
    private void Clear() {
      // Only the list box entries are removed; SetResult clears Value separately.
      this.lbMessages.Items.Clear();
    }

    /// <summary>
    /// 표시 메시지 설정
    /// </summary>
    private void SetMessage(int nIndex, int nCount) {
      // Does nothing while IsReady is false, so calls made during loading have no effect.
      if (this.IsReady) {
        // The index is zero-based, so it is shown plus one. For example, nIndex 1 and nCount 1234
        // give "2/1,234".
        this.sbarlPaging.Caption = string.Format("{0:#,##0}/{1:#,##0}", nIndex + 1, nCount);
        // With 3 entries: index 0 enables only next, index 2 only prev, and index 1 both. A single
        // entry disables both.
        if (nCount > 1) {
          if (nIndex == 0) {
            this.sbarbNext.Enabled = true;
            this.sbarbPrev.Enabled = false;
          } else if (nIndex + 1 == nCount) {
            this.sbarbNext.Enabled = false;
            this.sbarbPrev.Enabled = true;
          } else {
            this.sbarbNext.Enabled = true;
            this.sbarbPrev.Enabled = true;
          }
        } else {
          this.sbarbNext.Enabled = false;
          this.sbarbPrev.Enabled = false;
        }

        // 메시지 정보
        CResultItem iobj = this.Value.GetItem(nIndex);

        // A green check is the fallback for any status other than Error, Question or Warning.
        CResources.enIcon enIcon = CResources.enIcon.CheckGreen;
        CResources.enImage enImage = CResources.enImage.CheckGreen;
        switch (iobj.Status) {
          case CResult.enStatus.Error:
            enIcon = CResources.enIcon.ErrorRed; enImage = CResources.enImage.ErrorRed;
            break;
          case CResult.enStatus.Question:
            enIcon = CResources.enIcon.HelpBlue; enImage = CResources.enImage.HelpBlue;
            break;
          case CResult.enStatus.Warning:
            enIcon = CResources.enIcon.WarningYellow; enImage = CResources.enImage.WarningYellow; ;
            break;
        }
        // Both the window icon and the large image beside the text follow the shown entry's
        // status.
        this.Icon = CResources.GetIcon(enIcon);
        this.lblIcon.Appearance.Image = CResources.GetImage(enImage);

        // A blank Title (after trimming) falls back to Subject for the form caption.
        if (iobj.Title.Trim().Equals("")) {
          this.Text = iobj.Subject;
        } else {
          this.Text = iobj.Title;
        }

        // The caption is cut to its first 30 characters; a 45-character title keeps only
        // characters 0 to 29.
        if (this.Text.Length > 30) {
          this.Text = this.Text.Substring(0, 30);
        }

        // The text starts with Subject. Then each non-blank field among Detail, Query, SqlCode and
        // Location is appended trimmed, in that order, after a blank line made by the repeated
        // "\r\n".
        string sMessage = iobj.Subject;
        if (!iobj.Detail.Trim().Equals("")) {
          sMessage = string.Format("{0}{1}{1}{2}", sMessage, "\r\n", iobj.Detail.Trim());
        }

        if (!iobj.Query.Trim().Equals("")) {
          sMessage = string.Format("{0}{1}{1}{2}", sMessage, "\r\n", iobj.Query.Trim());
        }

        if (!iobj.SqlCode.Trim().Equals("")) {
          sMessage = string.Format("{0}{1}{1}{2}", sMessage, "\r\n", iobj.SqlCode.Trim());
        }

        if (!iobj.Location.Trim().Equals("")) {
          sMessage = string.Format("{0}{1}{1}{2}", sMessage, "\r\n", iobj.Location.Trim());
        }

        this.tbMessage.Text = sMessage;

        // Buttons
        switch (iobj.Buttons) {
          case CResult.enButtons.YesNoCancelForeBack:
            this.lbtn1.Visibility = LayoutVisibility.Always;
            this.lbtn2.Visibility = LayoutVisibility.Always;
            this.lbtn3.Visibility = LayoutVisibility.Always;
            this.lbtn4.Visibility = LayoutVisibility.Always;
            this.lbtn5.Visibility = LayoutVisibility.Always;

            this.btn1.Tag = (int)CResult.enResult.Yes;
            this.btn2.Tag = (int)CResult.enResult.No;
            this.btn3.Tag = (int)CResult.enResult.Cancel;
            this.btn4.Tag = (int)CResult.enResult.Fore;
            this.btn5.Tag = (int)CResult.enResult.Back;

            this.btn1.Text = CResult.enResult.Yes.ToString();
            this.btn2.Text = CResult.enResult.No.ToString();
            this.btn3.Text = CResult.enResult.Cancel.ToString();
            this.btn4.Text = CResult.enResult.Fore.ToString();
            this.btn5.Text = CResult.enResult.Back.ToString();
            break;
          case CResult.enButtons.YesNoForeBack:
            this.lbtn1.Visibility = LayoutVisibility.Never;
            this.lbtn2.Visibility = LayoutVisibility.Always;
            this.lbtn3.Visibility = LayoutVisibility.Always;
            this.lbtn4.Visibility = LayoutVisibility.Always;
            this.lbtn5.Visibility = LayoutVisibility.Always;

            this.btn2.Tag = (int)CResult.enResult.Yes;
            this.btn3.Tag = (int)CResult.enResult.No;
            this.btn4.Tag = (int)CResult.enResult.Fore;
            this.btn5.Tag = (int)CResult.enResult.Back;

            this.btn2.Text = CResult.enResult.Yes.ToString();
            this.btn3.Text = CResult.enResult.No.ToString();
            this.btn4.Text = CResult.enResult.Fore.ToString();
            this.btn5.Text = CResult.enResult.Back.ToString();
            break;
          case CResult.enButtons.AbortRetryIgnore:
            this.lbtn1.Visibility = LayoutVisibility.Never;
            this.lbtn2.Visibility = LayoutVisibility.Never;
            this.lbtn3.Visibility = LayoutVisibility.Always;
            this.lbtn4.Visibility = LayoutVisibility.Always;
            this.lbtn5.Visibility = LayoutVisibility.Always;

            this.btn3.Tag = (int)CResult.enResult.Abort;
            this.btn4.Tag = (int)CResult.enResult.Retry;
            this.btn5.Tag = (int)CResult.enResult.Ignore;

            this.btn3.Text = CResult.enResult.Abort.ToString();
            this.btn4.Text = CResult.enResult.Retry.ToString();
            this.btn5.Text = CResult.enResult.Ignore.ToString();
            break;
          case CResult.enButtons.YesNoCancel:
            this.lbtn1.Visibility = LayoutVisibility.Never;
            this.lbtn2.Visibility = LayoutVisibility.Never;
            this.lbtn3.Visibility = LayoutVisibility.Always;
            this.lbtn4.Visibility = LayoutVisibility.Always;
            this.lbtn5.Visibility = LayoutVisibility.Always;

            this.btn3.Tag = (int)CResult.enResult.Yes;
            this.btn4.Tag = (int)CResult.enResult.No;
            this.btn5.Tag = (int)CResult.enResult.Cancel;

            this.btn3.Text = CResult.enResult.Yes.ToString();
            this.btn4.Text = CResult.enResult.No.ToString();
            this.btn5.Text = CResult.enResult.Cancel.ToString();
            break;
          case CResult.enButtons.YesNo:
            this.lbtn1.Visibility = LayoutVisibility.Never;
            this.lbtn2.Visibility = LayoutVisibility.Never;
            this.lbtn3.Visibility = LayoutVisibility.Never;
            this.lbtn4.Visibility = LayoutVisibility.Always;
            this.lbtn5.Visibility = LayoutVisibility.Always;

            this.btn4.Tag = (int)CResult.enResult.Yes;
            this.btn5.Tag = (int)CResult.enResult.No;

            this.btn4.Text = CResult.enResult.Yes.ToString();
            this.btn5.Text = CResult.enResult.No.ToString();
            break;
          case CResult.enButtons.OKCancel:
            this.lbtn1.Visibility = LayoutVisibility.Never;
            this.lbtn2.Visibility = LayoutVisibility.Never;
            this.lbtn3.Visibility = LayoutVisibility.Never;
            this.lbtn4.Visibility = LayoutVisibility.Always;
            this.lbtn5.Visibility = LayoutVisibility.Always;

            this.btn4.Tag = (int)CResult.enResult.OK;
            this.btn5.Tag = (int)CResult.enResult.Cancel;

            this.btn4.Text = CResult.enResult.OK.ToString();
            this.btn5.Text = CResult.enResult.Cancel.ToString();
            break;
          default:
            this.lbtn1.Visibility = LayoutVisibility.Never;
            this.lbtn2.Visibility = LayoutVisibility.Never;
            this.lbtn3.Visibility = LayoutVisibility.Never;
            this.lbtn4.Visibility = LayoutVisibility.Never;
            this.lbtn5.Visibility = LayoutVisibility.Always;

            // The fallback shows only btn5 as OK; its Tag text still parses as an int in
            // Button_Click.
            this.btn5.Tag = (uint)CResult.enResult.OK;
            this.btn5.Text = CResult.enResult.OK.ToString();
            break;
        }

        // Default
        int nDefault = (int)iobj.DefaultButton;
        // DefaultButton is matched against a 1-based count of visible buttons from the left. With
        // YesNo, a value of 2 reaches btn5 (No) and focuses it. A value that matches no visible
        // button focuses nothing.
        int nVisble = 0;
        for (int i = 0; i < this.ViewButtons.Length; i++) {
          if (this.ViewButtons[i].Visible) {
            nVisble++;
            if (nDefault.Equals(nVisble)) {
              this.ClickButtons[i].Focus();
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// 리스트 박스 선택 변경
    /// </summary>
    private void lbMessages_SelectedIndexChanged(object sender, EventArgs e) {
      // Runs on every selection change, from a click or from code, and passes the current index
      // and total count.
      this.SetMessage(this.lbMessages.SelectedIndex, this.lbMessages.Items.Count);
    }

    #endregion

    #region << Event - Tool Button Click >>

    /// <summary>
    /// 도구 막대 버튼 클릭
    /// </summary>
    private void ToolStripItem_Click(object sender, ItemClickEventArgs e) {
      // Toolbar items carry a command word in Tag ("MESSAGE_PREV" or "MESSAGE_NEXT"); items with a
      // missing or blank Tag are ignored.
      if (e.Item.Tag != null && e.Item.Tag.ToString().Trim().Length > 0) {
        string sCmd = e.Item.Tag.ToString().Trim();

        CResult cResult = this.SetCommand(sCmd);
        // SetCommand returns an empty CResult, so this SetResult call returns false and leaves the
        // entries alone. The navigation already happened through the selection change inside
        // SetCommand.
        this.SetResult(cResult, false);
      }
    }

    /// <summary>
    /// 버튼 클릭
    /// </summary>
    private void Button_Click(object sender, EventArgs e) {
      SimpleButton sBtn = sender as SimpleButton;
      if (sBtn != null) {
        if(sBtn.Tag != null && sBtn.Tag.ToString().Length > 0) {
          // Tag holds the enResult number set by SetMessage. The answer is stored on the Value
          // entry at the selected list index.
          CResult.enResult enResult = (CResult.enResult)int.Parse(sBtn.Tag.ToString());
          this.Value.GetItem(this.lbMessages.SelectedIndex).Result = enResult;
          bool bEnd = true;
          // Searches only forward for an entry still at None, and selecting it redraws via
          // SetMessage. For example, with 3 entries where index 1 is answered, answering index 0
          // jumps to 2, and answering 2 then closes the form.
          for (int i = this.lbMessages.SelectedIndex + 1; i < this.lbMessages.ItemCount; i++) {
            if (this.Value.GetItem(i).Result == CResult.enResult.None) {
              this.lbMessages.SelectedIndex = i;
              bEnd = false;
              break;
            }
          }

          if (bEnd) {
            // No DialogResult is set here; each entry's Result field in Value holds the answers.
            this.Close();
          }
        }
      }
    }

    /// <summary>
    /// Command 설정
    /// </summary>
    private CResult SetCommand(string sCmd) {
      CResult cResult = new CResult();

      // Upper-casing makes the command match case-insensitive.
      sCmd = sCmd.ToUpper();
      switch (sCmd) {
        case "MESSAGE_NEXT":
          // Next stops at the last entry and prev at the first. Each change of SelectedIndex
          // refreshes the view through SelectedIndexChanged.
          if (this.lbMessages.ItemCount > this.lbMessages.SelectedIndex + 1) {
            this.lbMessages.SelectedIndex++;
          }
          break;
        case "MESSAGE_PREV":
          if (this.lbMessages.SelectedIndex > 0) {
            this.lbMessages.SelectedIndex--;
          }
          break;
      }

      return cResult;
    }

    #endregion
  }
}
