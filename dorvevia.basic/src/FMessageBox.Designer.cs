namespace dorvevia.basic {
  partial class FMessageBox {
    private DevExpress.XtraBars.BarManager barManager1;
    private DevExpress.XtraBars.Bar bar3;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem sbarbPrev;
    private DevExpress.XtraBars.BarStaticItem sbarlPaging;
    private DevExpress.XtraBars.BarButtonItem sbarbNext;
    private DevExpress.XtraBars.BarStaticItem sbarMessage;
    private DevExpress.XtraEditors.SplitContainerControl splcMessage;
    private DevExpress.XtraEditors.ImageListBoxControl lbMessages;
    private DevExpress.XtraEditors.LabelControl lblIcon;
    private DevExpress.XtraEditors.PanelControl panelControl1;
    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraEditors.SimpleButton btn4;
    private DevExpress.XtraEditors.SimpleButton btn3;
    private DevExpress.XtraEditors.SimpleButton btn2;
    private DevExpress.XtraEditors.SimpleButton btn1;
    private DevExpress.XtraEditors.SimpleButton btn5;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private DevExpress.XtraLayout.LayoutControlItem lbtn4;
    private DevExpress.XtraLayout.LayoutControlItem lbtn3;
    private DevExpress.XtraLayout.LayoutControlItem lbtn2;
    private DevExpress.XtraLayout.LayoutControlItem lbtn1;
    private DevExpress.XtraLayout.LayoutControlItem lbtn5;
    private DevExpress.XtraEditors.MemoEdit tbMessage;
    private DevExpress.XtraBars.BarEditItem barEditItem1;
    private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;
    private DevExpress.XtraBars.BarStaticItem barStaticItem1;

    /// <summary>
    /// 필요한 디자이너 변수입니다.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// 사용 중인 모든 리소스를 정리합니다.
    /// </summary>
    /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// 디자이너 지원에 필요한 메서드입니다.
    /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
    /// </summary>
    private void InitializeComponent() {
      DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
      DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
      DevExpress.XtraLayout.ColumnDefinition columnDefinition3 = new DevExpress.XtraLayout.ColumnDefinition();
      DevExpress.XtraLayout.ColumnDefinition columnDefinition4 = new DevExpress.XtraLayout.ColumnDefinition();
      DevExpress.XtraLayout.ColumnDefinition columnDefinition5 = new DevExpress.XtraLayout.ColumnDefinition();
      DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FMessageBox));
      this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
      this.bar3 = new DevExpress.XtraBars.Bar();
      this.sbarMessage = new DevExpress.XtraBars.BarStaticItem();
      this.sbarbPrev = new DevExpress.XtraBars.BarButtonItem();
      this.sbarlPaging = new DevExpress.XtraBars.BarStaticItem();
      this.sbarbNext = new DevExpress.XtraBars.BarButtonItem();
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
      this.barEditItem1 = new DevExpress.XtraBars.BarEditItem();
      this.repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
      this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
      this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
      this.btn4 = new DevExpress.XtraEditors.SimpleButton();
      this.btn3 = new DevExpress.XtraEditors.SimpleButton();
      this.btn2 = new DevExpress.XtraEditors.SimpleButton();
      this.btn1 = new DevExpress.XtraEditors.SimpleButton();
      this.btn5 = new DevExpress.XtraEditors.SimpleButton();
      this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
      this.lbtn4 = new DevExpress.XtraLayout.LayoutControlItem();
      this.lbtn3 = new DevExpress.XtraLayout.LayoutControlItem();
      this.lbtn2 = new DevExpress.XtraLayout.LayoutControlItem();
      this.lbtn1 = new DevExpress.XtraLayout.LayoutControlItem();
      this.lbtn5 = new DevExpress.XtraLayout.LayoutControlItem();
      this.splcMessage = new DevExpress.XtraEditors.SplitContainerControl();
      this.lbMessages = new DevExpress.XtraEditors.ImageListBoxControl();
      this.tbMessage = new DevExpress.XtraEditors.MemoEdit();
      this.lblIcon = new DevExpress.XtraEditors.LabelControl();
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
      this.layoutControl1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn4)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn5)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splcMessage)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splcMessage.Panel1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splcMessage.Panel2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbMessages)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbMessage.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // barManager1
      // 
      this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar3});
      this.barManager1.DockControls.Add(this.barDockControlTop);
      this.barManager1.DockControls.Add(this.barDockControlBottom);
      this.barManager1.DockControls.Add(this.barDockControlLeft);
      this.barManager1.DockControls.Add(this.barDockControlRight);
      this.barManager1.Form = this;
      this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.sbarbPrev,
            this.sbarbNext,
            this.sbarlPaging,
            this.sbarMessage,
            this.barStaticItem1,
            this.barEditItem1});
      this.barManager1.MaxItemId = 8;
      this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemProgressBar1});
      this.barManager1.StatusBar = this.bar3;
      // 
      // bar3
      // 
      this.bar3.BarName = "Status bar";
      this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
      this.bar3.DockCol = 0;
      this.bar3.DockRow = 0;
      this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
      this.bar3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.sbarMessage),
            new DevExpress.XtraBars.LinkPersistInfo(this.sbarbPrev),
            new DevExpress.XtraBars.LinkPersistInfo(this.sbarlPaging),
            new DevExpress.XtraBars.LinkPersistInfo(this.sbarbNext)});
      this.bar3.OptionsBar.AllowQuickCustomization = false;
      this.bar3.OptionsBar.DrawDragBorder = false;
      this.bar3.OptionsBar.UseWholeRow = true;
      this.bar3.Text = "Status bar";
      // 
      // sbarMessage
      // 
      this.sbarMessage.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
      this.sbarMessage.Id = 5;
      this.sbarMessage.Name = "sbarMessage";
      // 
      // sbarbPrev
      // 
      this.sbarbPrev.Caption = "<";
      this.sbarbPrev.Id = 0;
      this.sbarbPrev.Name = "sbarbPrev";
      this.sbarbPrev.Tag = "MESSAGE_PREV";
      this.sbarbPrev.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ToolStripItem_Click);
      // 
      // sbarlPaging
      // 
      this.sbarlPaging.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.sbarlPaging.Caption = "1/1";
      this.sbarlPaging.Id = 4;
      this.sbarlPaging.Name = "sbarlPaging";
      // 
      // sbarbNext
      // 
      this.sbarbNext.Caption = ">";
      this.sbarbNext.Id = 3;
      this.sbarbNext.Name = "sbarbNext";
      this.sbarbNext.Tag = "MESSAGE_NEXT";
      this.sbarbNext.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ToolStripItem_Click);
      // 
      // barDockControlTop
      // 
      this.barDockControlTop.CausesValidation = false;
      this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
      this.barDockControlTop.Manager = this.barManager1;
      this.barDockControlTop.Size = new System.Drawing.Size(557, 0);
      // 
      // barDockControlBottom
      // 
      this.barDockControlBottom.CausesValidation = false;
      this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.barDockControlBottom.Location = new System.Drawing.Point(0, 339);
      this.barDockControlBottom.Manager = this.barManager1;
      this.barDockControlBottom.Size = new System.Drawing.Size(557, 0);
      // 
      // barDockControlLeft
      // 
      this.barDockControlLeft.CausesValidation = false;
      this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
      this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
      this.barDockControlLeft.Manager = this.barManager1;
      this.barDockControlLeft.Size = new System.Drawing.Size(0, 339);
      // 
      // barDockControlRight
      // 
      this.barDockControlRight.CausesValidation = false;
      this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
      this.barDockControlRight.Location = new System.Drawing.Point(557, 0);
      this.barDockControlRight.Manager = this.barManager1;
      this.barDockControlRight.Size = new System.Drawing.Size(0, 339);
      // 
      // barStaticItem1
      // 
      this.barStaticItem1.Caption = "barStaticItem1";
      this.barStaticItem1.Id = 6;
      this.barStaticItem1.Name = "barStaticItem1";
      // 
      // barEditItem1
      // 
      this.barEditItem1.Caption = "barEditItem1";
      this.barEditItem1.Edit = this.repositoryItemProgressBar1;
      this.barEditItem1.Id = 7;
      this.barEditItem1.Name = "barEditItem1";
      // 
      // repositoryItemProgressBar1
      // 
      this.repositoryItemProgressBar1.Minimum = 10;
      this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
      // 
      // panelControl1
      // 
      this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.panelControl1.Controls.Add(this.layoutControl1);
      this.panelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelControl1.Location = new System.Drawing.Point(0, 304);
      this.panelControl1.Name = "panelControl1";
      this.panelControl1.Padding = new System.Windows.Forms.Padding(0, 5, 2, 5);
      this.panelControl1.Size = new System.Drawing.Size(557, 35);
      this.panelControl1.TabIndex = 10;
      // 
      // layoutControl1
      // 
      this.layoutControl1.AutoScroll = false;
      this.layoutControl1.Controls.Add(this.btn4);
      this.layoutControl1.Controls.Add(this.btn3);
      this.layoutControl1.Controls.Add(this.btn2);
      this.layoutControl1.Controls.Add(this.btn1);
      this.layoutControl1.Controls.Add(this.btn5);
      this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Right;
      this.layoutControl1.Location = new System.Drawing.Point(205, 5);
      this.layoutControl1.Name = "layoutControl1";
      this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(918, 61, 1118, 1030);
      this.layoutControl1.Root = this.layoutControlGroup1;
      this.layoutControl1.Size = new System.Drawing.Size(350, 25);
      this.layoutControl1.TabIndex = 0;
      this.layoutControl1.Text = "layoutControl1";
      // 
      // btn4
      // 
      this.btn4.Location = new System.Drawing.Point(212, 2);
      this.btn4.Name = "btn4";
      this.btn4.Size = new System.Drawing.Size(66, 20);
      this.btn4.StyleController = this.layoutControl1;
      this.btn4.TabIndex = 5;
      this.btn4.Click += new System.EventHandler(this.Button_Click);
      // 
      // btn3
      // 
      this.btn3.Location = new System.Drawing.Point(142, 2);
      this.btn3.Name = "btn3";
      this.btn3.Size = new System.Drawing.Size(66, 20);
      this.btn3.StyleController = this.layoutControl1;
      this.btn3.TabIndex = 6;
      this.btn3.Click += new System.EventHandler(this.Button_Click);
      // 
      // btn2
      // 
      this.btn2.Location = new System.Drawing.Point(72, 2);
      this.btn2.Name = "btn2";
      this.btn2.Size = new System.Drawing.Size(66, 20);
      this.btn2.StyleController = this.layoutControl1;
      this.btn2.TabIndex = 7;
      this.btn2.Click += new System.EventHandler(this.Button_Click);
      // 
      // btn1
      // 
      this.btn1.Location = new System.Drawing.Point(2, 2);
      this.btn1.Name = "btn1";
      this.btn1.Size = new System.Drawing.Size(66, 20);
      this.btn1.StyleController = this.layoutControl1;
      this.btn1.TabIndex = 8;
      this.btn1.Click += new System.EventHandler(this.Button_Click);
      // 
      // btn5
      // 
      this.btn5.Location = new System.Drawing.Point(282, 2);
      this.btn5.Name = "btn5";
      this.btn5.Size = new System.Drawing.Size(66, 20);
      this.btn5.StyleController = this.layoutControl1;
      this.btn5.TabIndex = 9;
      this.btn5.Click += new System.EventHandler(this.Button_Click);
      // 
      // layoutControlGroup1
      // 
      this.layoutControlGroup1.DefaultLayoutType = DevExpress.XtraLayout.Utils.LayoutType.Horizontal;
      this.layoutControlGroup1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
      this.layoutControlGroup1.GroupBordersVisible = false;
      this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lbtn4,
            this.lbtn3,
            this.lbtn2,
            this.lbtn1,
            this.lbtn5});
      this.layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
      this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
      this.layoutControlGroup1.Name = "Root";
      columnDefinition1.SizeType = System.Windows.Forms.SizeType.Absolute;
      columnDefinition1.Width = 70D;
      columnDefinition2.SizeType = System.Windows.Forms.SizeType.Absolute;
      columnDefinition2.Width = 70D;
      columnDefinition3.SizeType = System.Windows.Forms.SizeType.Absolute;
      columnDefinition3.Width = 70D;
      columnDefinition4.SizeType = System.Windows.Forms.SizeType.Absolute;
      columnDefinition4.Width = 70D;
      columnDefinition5.SizeType = System.Windows.Forms.SizeType.Absolute;
      columnDefinition5.Width = 70D;
      this.layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2,
            columnDefinition3,
            columnDefinition4,
            columnDefinition5});
      rowDefinition1.Height = 25D;
      rowDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
      this.layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1});
      this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(1, 1, 1, 1);
      this.layoutControlGroup1.Size = new System.Drawing.Size(350, 25);
      this.layoutControlGroup1.StartNewLine = true;
      this.layoutControlGroup1.TextVisible = false;
      // 
      // lbtn4
      // 
      this.lbtn4.Control = this.btn4;
      this.lbtn4.Location = new System.Drawing.Point(210, 0);
      this.lbtn4.Name = "lbtn4";
      this.lbtn4.OptionsTableLayoutItem.ColumnIndex = 3;
      this.lbtn4.Size = new System.Drawing.Size(70, 25);
      this.lbtn4.TextSize = new System.Drawing.Size(0, 0);
      this.lbtn4.TextVisible = false;
      // 
      // lbtn3
      // 
      this.lbtn3.Control = this.btn3;
      this.lbtn3.Location = new System.Drawing.Point(140, 0);
      this.lbtn3.Name = "lbtn3";
      this.lbtn3.OptionsTableLayoutItem.ColumnIndex = 2;
      this.lbtn3.Size = new System.Drawing.Size(70, 25);
      this.lbtn3.TextSize = new System.Drawing.Size(0, 0);
      this.lbtn3.TextVisible = false;
      // 
      // lbtn2
      // 
      this.lbtn2.Control = this.btn2;
      this.lbtn2.Location = new System.Drawing.Point(70, 0);
      this.lbtn2.Name = "lbtn2";
      this.lbtn2.OptionsTableLayoutItem.ColumnIndex = 1;
      this.lbtn2.Size = new System.Drawing.Size(70, 25);
      this.lbtn2.TextSize = new System.Drawing.Size(0, 0);
      this.lbtn2.TextVisible = false;
      // 
      // lbtn1
      // 
      this.lbtn1.Control = this.btn1;
      this.lbtn1.Location = new System.Drawing.Point(0, 0);
      this.lbtn1.Name = "lbtn1";
      this.lbtn1.Size = new System.Drawing.Size(70, 25);
      this.lbtn1.TextSize = new System.Drawing.Size(0, 0);
      this.lbtn1.TextVisible = false;
      // 
      // lbtn5
      // 
      this.lbtn5.Control = this.btn5;
      this.lbtn5.Location = new System.Drawing.Point(280, 0);
      this.lbtn5.Name = "lbtn5";
      this.lbtn5.OptionsTableLayoutItem.ColumnIndex = 4;
      this.lbtn5.Size = new System.Drawing.Size(70, 25);
      this.lbtn5.TextSize = new System.Drawing.Size(0, 0);
      this.lbtn5.TextVisible = false;
      // 
      // splcMessage
      // 
      this.splcMessage.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splcMessage.Location = new System.Drawing.Point(0, 0);
      this.splcMessage.Name = "splcMessage";
      // 
      // splcMessage.Panel1
      // 
      this.splcMessage.Panel1.Controls.Add(this.lbMessages);
      this.splcMessage.Panel1.Text = "Panel1";
      // 
      // splcMessage.Panel2
      // 
      this.splcMessage.Panel2.Appearance.BackColor = System.Drawing.Color.White;
      this.splcMessage.Panel2.Appearance.Options.UseBackColor = true;
      this.splcMessage.Panel2.Controls.Add(this.tbMessage);
      this.splcMessage.Panel2.Controls.Add(this.lblIcon);
      this.splcMessage.Panel2.Padding = new System.Windows.Forms.Padding(5);
      this.splcMessage.Panel2.Text = "Panel2";
      this.splcMessage.Size = new System.Drawing.Size(557, 304);
      this.splcMessage.TabIndex = 11;
      this.splcMessage.Text = "splitContainerControl1";
      // 
      // lbMessages
      // 
      this.lbMessages.Appearance.Options.UseImage = true;
      this.lbMessages.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.lbMessages.Cursor = System.Windows.Forms.Cursors.Default;
      this.lbMessages.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbMessages.Location = new System.Drawing.Point(0, 0);
      this.lbMessages.Name = "lbMessages";
      this.lbMessages.Size = new System.Drawing.Size(100, 304);
      this.lbMessages.TabIndex = 2;
      this.lbMessages.SelectedIndexChanged += new System.EventHandler(this.lbMessages_SelectedIndexChanged);
      // 
      // tbMessage
      // 
      this.tbMessage.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tbMessage.Location = new System.Drawing.Point(40, 5);
      this.tbMessage.MenuManager = this.barManager1;
      this.tbMessage.Name = "tbMessage";
      this.tbMessage.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.tbMessage.Properties.ReadOnly = true;
      this.tbMessage.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
      this.tbMessage.Size = new System.Drawing.Size(407, 294);
      this.tbMessage.TabIndex = 1;
      // 
      // lblIcon
      // 
      this.lblIcon.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
      this.lblIcon.Appearance.Options.UseImage = true;
      this.lblIcon.Appearance.Options.UseImageAlign = true;
      this.lblIcon.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lblIcon.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblIcon.Location = new System.Drawing.Point(5, 5);
      this.lblIcon.Name = "lblIcon";
      this.lblIcon.Size = new System.Drawing.Size(35, 294);
      this.lblIcon.TabIndex = 0;
      // 
      // FMessageBox
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(557, 339);
      this.Controls.Add(this.splcMessage);
      this.Controls.Add(this.panelControl1);
      this.Controls.Add(this.barDockControlLeft);
      this.Controls.Add(this.barDockControlRight);
      this.Controls.Add(this.barDockControlBottom);
      this.Controls.Add(this.barDockControlTop);
      this.DoubleBuffered = true;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FMessageBox";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "FMessageBox";
      this.Load += new System.EventHandler(this.FMessageBox_Load);
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
      this.layoutControl1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn4)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbtn5)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.splcMessage.Panel1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.splcMessage.Panel2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.splcMessage)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbMessages)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbMessage.Properties)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
