/*
 * Collects files for a request in two lists: one for images and DICOM files, one for attachments.
 * Each file is classified by its header, and plain images are turned into DICOM files, written
 * byte by byte, that carry the typed patient and study fields. Pressing Request validates the
 * inputs, writes or copies every usable row of listFiles into a new timestamped folder, starts an
 * external agent on that folder and then polls JobAssist.SendReturns once a second. When the agent
 * reports back, the attachment bytes held in ls_attach are uploaded and the whole form is reset.
 * The list that last took focus decides where Open, Delete, Clear and paste act.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Security.Principal;

namespace SydeVo
{
    public partial class ucCreateDcm : UserControl
    {
        /// <summary>
        /// The list view that Open, Delete, Clear and paste act on. Each list's Enter handler sets
        /// it, and it goes back to null when focus moves to anything other than the other list or
        /// those three buttons.
        /// </summary>
        ListView lv_focusView = null;
        /// <summary>
        /// Attachment names and bytes, one entry per row of lv_attach in the same order, so row i
        /// and entry i describe the same attachment. DeleteSelectedItems, btnClear_Click and
        /// ContentsClear keep the two in step, and upload_attachment posts the whole list.
        /// </summary>
        List<KeyValuePair<string, byte[]>> ls_attach = new List<KeyValuePair<string, byte[]>>();

        /// <summary>
        /// Patient fields start disabled here because listFiles is still empty. Columns are only
        /// added later, in ucCreateDcm_Load.
        /// </summary>
        public ucCreateDcm()
        {
            InitializeComponent();
            
            //리스트
            SetEnabledPatient();
        }

        //폼로드
        private void ucCreateDcm_Load(object sender, EventArgs e)
        {
            // Columns are added once, on load. Rows created by AddFileList already carry their
            // sub-items, so the type and path columns are read by index: 2 and 3 in listFiles, 2
            // in lv_attach.
            InitFileListView();
        }

        /// <summary>
        /// Removes the selected rows of either list. For lv_attach the matching ls_attach entries
        /// go first, by index from highest to lowest. With rows 1 and 3 selected, removing 3 and
        /// then 1 leaves both targets where they were, whereas removing 1 first would shift row 3
        /// to 2.
        /// </summary>
        private void DeleteSelectedItems(ListView thisview)
        {
            if (thisview.SelectedItems.Count > 0)
            {
                int[] indices = thisview.SelectedIndices.Cast<int>().OrderByDescending(x => x).ToArray();

                //첨부파일 배열에서 삭제
                if (thisview.Equals(lv_attach))
                {
                    foreach (var ee in indices)
                        ls_attach.RemoveAt(ee);
                }

                foreach (ListViewItem item in thisview.SelectedItems)
                {
                    thisview.Items.Remove(item);
                }
            }

            // Deleting from listFiles may remove the last Image row, so the patient fields are
            // re-evaluated.
            if (thisview.Equals(listFiles))
                SetEnabledPatient();
        }

        //Request 진행할 때 컨트롤 비활성화 처리, 종료여부 false : true
        private void ControlEnableWhileRequest(bool bStatus)
        {
            // Everything the request reads stays locked until EndRequest, or until btnRequest_Click
            // finds that no agent was started. This includes ls_attach, through the attachment
            // list, which is uploaded only after the agent reports back.
            btnFileOpen.Enabled = bStatus;
            btnDelete.Enabled = bStatus;
            btnClear.Enabled = bStatus;
            btnRequest.Enabled = bStatus;
            listFiles.Enabled = bStatus;
            lv_attach.Enabled = bStatus;
            tbPatientID.Enabled = bStatus;
            tbPatientName.Enabled = bStatus;
            tbPatientBirthDate.Enabled = bStatus;
            rdPatientSexMan.Enabled = bStatus;
            rdPatientSexWoman.Enabled = bStatus;
            tbStudyDate.Enabled = bStatus;
            tbChiefComplaint.Enabled = bStatus;
            cboStudyDesc.Enabled = bStatus;
        }
        //폴더 생성
        private bool CreateDirectory(string strPath)
        {
            // A failure to create the folder is reported through JobAssist.ShowResult, not thrown.
            // The return value is whether the folder exists after the attempt, so a folder that
            // was already there counts as success.
            if (!Directory.Exists(strPath))
            {
                try
                {
                    Directory.CreateDirectory(strPath);
                }
                catch (Exception ex)
                {
                    JobAssist.ShowResult(ex.Message, "CreateDirectory", ex.ToString(), true);
                }                
            }

            if (Directory.Exists(strPath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        //Spinner gif를 표시/종료
        private void PlaySpinner(bool bStatus)
        {
            pictureBoxStatus.Visible = bStatus;
            pictureBoxStatus.Enabled = bStatus;
        }
        //에이전트 실행
        private void ExcuteAgent(string strPath)
        {
            // The executable path is Agent_Path, a backslash and Agent_File, all from settings;
            // only its existence is checked before launch.
            string strAgentExe = String.Format("{0}\\{1}", Properties.Settings.Default.Agent_Path, Properties.Settings.Default.Agent_File);
            if (File.Exists(strAgentExe))
            {
                // Emptied before launch so that the timer's Count > 0 test reacts only to answers
                // for this request, not to values left from an earlier run.
                JobAssist.SendReturns.Clear();

                string strArgs = Properties.Settings.Default.Agent_Args;
                // Agent_Args is a format string: {0} is the server token, {1} the folder holding
                // the DICOM files, {2} the clinical information text, and {3} to {5} the fixed
                // values "O", "N" and an empty string. A placeholder beyond {5} would make
                // String.Format throw.
                strArgs = string.Format(strArgs, JobAssist.ServerToken, strPath, tbChiefComplaint.Text, "O", "N", "");

                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(strAgentExe, strArgs);
                System.Diagnostics.Process proc1 = System.Diagnostics.Process.Start(psi);                
                // The timer, at a 1000 ms interval, is started only after the launch.
                // btnRequest_Click reads its Enabled state to tell whether the request is now
                // waiting on the agent.
                timerConfirmAgent.Start();
            }
            else
            {
                // No timer is started on this path, so btnRequest_Click gives the controls back
                // afterwards.
                JobAssist.ShowResult("Agent not found : " + strAgentExe, "ExcuteAgent", true);
            }
        }
        /// <summary>
        /// The order matters. The timer stops first so no later tick starts another upload.
        /// ContentsClear runs last because it empties ls_attach, which the tick handler has already
        /// passed to upload_attachment by the time this runs.
        /// </summary>
        private void EndRequest()
        {
            timerConfirmAgent.Stop();
            ControlEnableWhileRequest(true);
            PlaySpinner(false);
            ContentsClear();
        }
        //리스트 및 콘트롤 컨텐츠 초기화
       private void ContentsClear()
        {
            // Resets both lists, the attachment bytes and every input. Both radio buttons are
            // unchecked, so no sex is preselected for the next request.
            listFiles.Items.Clear();
            lv_attach.Items.Clear();
            ls_attach.Clear();
            tbPatientID.Clear();
            tbPatientName.Clear();
            tbPatientBirthDate.Clear();
            tbStudyDate.Clear();
            cboStudyDesc.Text = "";
            tbChiefComplaint.Clear();
            rdPatientSexMan.Checked = false;
            rdPatientSexWoman.Checked = false;
        }
        //ListView에 파일리스트 추가
        private void AddFileList(string strPath, ListView thisview, byte[] data = null)
        {
            JobAssist.ShowStatusMessage("Checking file :" + strPath);
            // A path already in the target list is skipped. listFiles keeps the path in sub-item 3
            // and lv_attach in sub-item 2, and the comparison is an exact, case-sensitive string
            // match.
            bool bAdd = true;
            //추가스킵(현재 리스트에 경로가 존재할때)
            for (int a = 0; a < thisview.Items.Count; a++)
            {
                string path = "";

                if (thisview.Equals(listFiles)) path = thisview.Items[a].SubItems[3].Text;
                else path = thisview.Items[a].SubItems[2].Text;

                if (path.Equals(strPath))
                {
                    bAdd = false;
                    break;
                }
            }
            //리스트 추가
            if (bAdd)
            {
                // Classifies the file. Because bToJpg is true, strPath may be replaced with a
                // temporary JPEG copy, and from here on the row, the shown name and the attachment
                // bytes refer to that copy. A path naming no file, such as a pasted clipboard
                // name, comes back as Except and unchanged.
                enFileType eFileType = IsDicomFile(ref strPath, true);
                FileInfo file = new FileInfo(strPath);
                ListViewItem item = new ListViewItem("");
                if (thisview.Equals(listFiles))
                {
                    // Row layout for listFiles: sub-item 0 is empty, 1 is the file name, 2 is the
                    // enFileType name as text (matched by GetListFileCount, ExistListFile and
                    // CreateDicom), and 3 is the full path.
                    item.SubItems.AddRange(new ListViewItem.ListViewSubItem[] { new ListViewItem.ListViewSubItem(item, file.Name),
                                               new ListViewItem.ListViewSubItem(item, eFileType.ToString()),
                                               new ListViewItem.ListViewSubItem(item, file.FullName)});
                }
                else
                {
                    // When strPath names no file, as with a clipboard image pasted into lv_attach,
                    // the name column shows strPath itself and the path column is empty. In that
                    // case the bytes must come in through data.
                    item.SubItems.AddRange(new ListViewItem.ListViewSubItem[] { new ListViewItem.ListViewSubItem(item, file.Exists ? file.Name : strPath),
                                               new ListViewItem.ListViewSubItem(item, file.Exists ? file.FullName : "")});

                    //파일이없을때 data byte[] 사용
                    if (data == null) data = File.ReadAllBytes(file.FullName);
                    // Appended in the same call that adds the row below, which keeps ls_attach
                    // aligned with lv_attach. The key is the name the upload will carry.
                    ls_attach.Add(new KeyValuePair<string, byte[]>(file.Exists ? file.Name : strPath, data));
                }

                //DICOM 여부 구별표시
                if (eFileType.Equals(enFileType.Except) && file.Exists)
                {
                    // Only real files that are neither DICOM nor loadable images turn red. They
                    // stay listed, but CreateDicom skips them and ChkeckInput does not count them
                    // as images.
                    item.ForeColor = Color.Red;
                    item.UseItemStyleForSubItems = true;
                }

                thisview.Items.Add(item);
            }
            //환자정보 박스 활성화
            if (thisview.Equals(listFiles))
                SetEnabledPatient();
        }
        //listFiles 리스트에 이미지가 하나도 존재하지 않으면 환자 정보 입력부분 비활성화
        private void SetEnabledPatient()
        {

            // Patient fields matter only when at least one Image row exists, because only those
            // rows become new DICOM files carrying the typed patient data. Clinical information is
            // not toggled here, since ChkeckInput requires it for every request.
            bool bExist = ExistListFile(enFileType.Image);

            tbPatientID.Enabled = bExist;
            tbPatientName.Enabled = bExist;
            tbPatientBirthDate.Enabled = bExist;
            rdPatientSexMan.Enabled = bExist;
            rdPatientSexWoman.Enabled = bExist;
            tbStudyDate.Enabled = bExist;
            cboStudyDesc.Enabled = bExist;
        }
        #region Files
        //리스트에 파일 넣기
        private void listFiles_DragDrop(object sender, DragEventArgs e)
        {
            ////파일드래그앤드랍
            string[] dropList = (string[])e.Data.GetData(DataFormats.FileDrop);

            // Each dropped entry is handled on its own: a folder is expanded to every file in it
            // and its subfolders, and each file passes through AddFileList with its own duplicate
            // check. panel1 shares this handler, so drops on the top button bar also land in
            // listFiles.
            foreach (string str in dropList)
            {
                if (File.GetAttributes(str).HasFlag(FileAttributes.Directory))
                {
                    // Folder
                    String[] tmp = Directory.GetFiles(str, "*", SearchOption.AllDirectories);
                    foreach (string str2 in tmp)
                    {
                        AddFileList(str2, listFiles);
                    }
                }
                else
                {
                    // File
                    AddFileList(str, listFiles);
                }
            }
        }
        //드랍시 커서표시
        private void listFiles_DragEnter(object sender, DragEventArgs e)
        {
            // Accepts every drag as a copy without checking its data format.
            e.Effect = DragDropEffects.Copy;
        }
        //listfiles 생성
        private void InitFileListView()
        {
            // Columns are added in the same order as the sub-items AddFileList creates. Reordering
            // them without changing AddFileList and the SubItems indices used elsewhere would
            // mismatch headers and data.
            listFiles.View = View.Details;
            listFiles.Columns.Add("", 30, HorizontalAlignment.Center); //0
            listFiles.Columns.Add("Image Name", 300, HorizontalAlignment.Left);
            listFiles.Columns.Add("Type", 100, HorizontalAlignment.Center);
            listFiles.Columns.Add("Path", 500, HorizontalAlignment.Left);

            lv_attach.View = View.Details;
            lv_attach.Columns.Add(new ColumnHeader() { Text = "", Width = 30, TextAlign = HorizontalAlignment.Center }); //0
            lv_attach.Columns.Add(new ColumnHeader() { Text = "Attachment Name", Width = 300, TextAlign = HorizontalAlignment.Left });
            lv_attach.Columns.Add(new ColumnHeader() { Text = "Path", Width = 500, TextAlign = HorizontalAlignment.Left });
        }
        //listview 하나 remove
        private void listFiles_KeyUp(object sender, KeyEventArgs e)
        {
            if (Keys.Delete == e.KeyCode)
            {
                DeleteSelectedItems(listFiles);
            }
        }
        #endregion

        //첨부파일 업로드
        private void upload_attachment()
        {
            // The first value the agent returned is taken as the request id. The tick handler
            // calls this only once SendReturns holds at least one value.
            string sqry_reqid = JobAssist.SendReturns[0];
            System.Collections.Specialized.NameValueCollection parm = new System.Collections.Specialized.NameValueCollection();

            parm.Add("token", JobAssist.ServerToken);
            parm.Add("email", Properties.Settings.Default.Login_ID);
            

            // First call: user info for the logged-in account. Its "scu" field must parse as a
            // boolean, and it picks the role segment of the upload URL: "requestor" when true,
            // "radiologist" when false.
            RemoteClass.CResult r = JobAssist.GetServerValue("URL_USER_INFO", parm);
            if (r.IsSucceed)
            {
                Newtonsoft.Json.Linq.JObject obj = r.Data as Newtonsoft.Json.Linq.JObject;                
                
                if (Boolean.TryParse(obj["scu"].ToString(), out bool bSCU))
                {
                    parm = new System.Collections.Specialized.NameValueCollection();
                    parm.Add("token", JobAssist.ServerToken);
                    parm.Add("reqid", sqry_reqid);

                    // Second call: turns the agent's request id into the server's id, which
                    // becomes {0} of URL_UPLOAD_ATTACHMENT; the role fills {1}.
                    r = JobAssist.GetServerValue("URL_REQUEST", parm);
                    if (r.IsSucceed)
                    {
                        obj = r.Data as Newtonsoft.Json.Linq.JObject;
                        string sqry_id = obj["id"].ToString();

                        string url_upload_att = Properties.Resources.ResourceManager.GetString("URL_UPLOAD_ATTACHMENT");
                        string surl = String.Format(url_upload_att, sqry_id, bSCU ? "requestor" : "radiologist");

                        string sret = "";
                        // Posts every entry of ls_attach in one call, and the server's reply text
                        // is added to the result as information.
                        JobAssist.SendValueToServer(ls_attach, ref sret, surl, "post");
                        r.AddInformation("Attachment", sret);
                    }
                }
                else r.AddError("DB Error", "scu's value not valid");
            }

            // The result is shown whether the calls succeeded or not. An unparseable scu value
            // shows up as an added error.
            JobAssist.ShowResult(r);
        }

        //에이전트 작업종료 확인 > SendReturns
        private void timerConfirmAgent_Tick(object sender, EventArgs e)
        {
            //Send Return 값 확인
            if (JobAssist.SendReturns.Count > 0)
            {
                // Each tick only checks the count. Once values appear, the upload and the reset
                // both happen within this one tick.
                upload_attachment();
                EndRequest();
            }
        }

        /// <summary>
        /// A focused list is needed to know where the chosen files go.
        /// </summary>
        private void btnFileOpen_Click(object sender, EventArgs e)
        {
            if (lv_focusView == null) MessageBox.Show("Select a activation window");
            else
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.DefaultExt = "*.*";
                dialog.Multiselect = true;
                dialog.InitialDirectory = Properties.Settings.Default.StoredPath;
                try
                {
                    DialogResult result = dialog.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        //최근 경로 기억
                        string path = dialog.FileName;
                        string filename = dialog.SafeFileName;
                        // The folder is the full path minus the safe file name, so it keeps its
                        // trailing backslash: "D:\scans\a.png" minus "a.png" gives "D:\scans\".
                        // listFiles_KeyDown relies on this by appending "Clipboard" directly.
                        string dir = path.Substring(0, path.Length - filename.Length);
                        Properties.Settings.Default.StoredPath = dir;
                        Properties.Settings.Default.Save();

                        // Every selected file goes through AddFileList separately, with its own
                        // duplicate check and classification.
                        foreach (var item in dialog.FileNames)
                        {
                            AddFileList(item, lv_focusView);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches errors from the dialog as well as those thrown while adding the
                    // chosen files.
                    MessageBox.Show("File Open Error : " + ex.Message);
                }
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Delete acts on the focused list; with no target it only asks for one.
            if(lv_focusView != null)
                DeleteSelectedItems(lv_focusView);
            else
                MessageBox.Show("Select a activation window");
        }
        //리스트 초기화
        private void btnClear_Click(object sender, EventArgs e)
        {
            if (lv_focusView == null) MessageBox.Show("Select a activation window");
            else
            {
                lv_focusView.Items.Clear();
                if (lv_focusView.Equals(lv_attach)) ls_attach.Clear(); // ls_attach stays index-aligned with lv_attach
            }

            // Patient fields are re-evaluated only after listFiles was cleared, since only its
            // rows decide them.
            if (lv_focusView != null && lv_focusView.Equals(listFiles))
                SetEnabledPatient();
        }

        //Request - Request Task 버튼 클릭
        private void btnRequest_Click(object sender, EventArgs e)
        {   
            if (ChkeckInput())
            {
                ControlEnableWhileRequest(false);   //컨트롤 비활성화
                PlaySpinner(true);                  //Spinner 시작
                //테스트 폴터명의 폴더 생성(중복폴더는 생성되지 않는다.)
                string strFolderName = DateTime.Now.ToString("yyyyMMddHHmmss");
                // Placed under the application's startup folder; this full path is what the agent
                // receives.
                string strFolder = String.Format("{0}\\{1}", Application.StartupPath, strFolderName);

                if (CreateDirectory(strFolder))
                {
                    //DICOM 파일(.dcm) 만들기
                    if (CreateDicom(strFolder))
                    {
                        //에이전트 실행
                        ExcuteAgent(strFolder);
                    }
                }

                // Only the started agent's answer ends a request (EndRequest), so a request that
                // stopped before it gives the controls back here and keeps what was entered.
                if (!timerConfirmAgent.Enabled)
                {
                    ControlEnableWhileRequest(true);
                    PlaySpinner(false);
                }
            }
        }

        /// <summary>
        /// Collects every missing or invalid item into one message instead of stopping at the
        /// first, and returns false if there is any.
        /// </summary>
        private bool ChkeckInput()
        {
            bool bStatus = true;

            bool bDicomExist = false;
            string sMsg = "";

            // A request needs at least one row that is not Except. Three rows that are all Except
            // fail, while two DICOM rows with no image pass this test.
            if (listFiles.Items.Count == 0 ||
                listFiles.Items.Count == GetListFileCount(enFileType.Except))
            {
                sMsg += "-요청할 이미지(다이콤).\r\n";
            }
            else
            {
                // The patient and study checks below run only when an Image row exists, so a
                // request made only of DICOM files needs just the clinical information.
                bDicomExist = ExistListFile(enFileType.Image);
            }

            if (tbChiefComplaint.Text.Trim().Equals(""))
            {
                sMsg += "- Clinical Information (Other)\r\n";
            }

            if (bDicomExist)
            {
                if (tbPatientID.Text.Trim().Equals(""))
                {
                    sMsg += "- ID (Patient)\r\n";
                }

                if (tbPatientName.Text.Trim().Equals(""))
                {
                    sMsg += "- Name (Patient)\r\n";
                }

                // The mask's dashes are blanked and the text trimmed, so a box with nothing typed
                // reads as empty whatever spacing the mask leaves. A partly filled box goes on to
                // the date parse.
                string strBirth = tbPatientBirthDate.Text.Replace('-', ' ').Trim();
                if (strBirth.Equals(""))
                {
                    sMsg += "- Birthday (Patient)\r\n";
                }
                else
                {
                    // The full masked text, dashes included, must parse as a date, because
                    // CreateDicomFile later parses the same text with DateTime.Parse.
                    if (!DateTime.TryParse(tbPatientBirthDate.Text, out DateTime bdDate))
                    {
                        sMsg += "- Birthday (날짜형식 오류)\r\n";
                    }
                }

                if (!rdPatientSexMan.Checked && !rdPatientSexWoman.Checked)
                {
                    sMsg += "- Sex (Patient)\r\n";
                }

                // The same emptiness test for the study date, whose mask also has a colon;
                // strBirth is reused for it.
                strBirth = tbStudyDate.Text.Replace('-', ' ').Replace(':', ' ').Trim();
                if (strBirth.Equals(""))
                {
                    sMsg += "- Study Date (Other)\r\n";
                }
                else
                {
                    // Parsed with ":01" added as a seconds part. CreateDicomFile later parses the
                    // text without it.
                    if (!DateTime.TryParse(tbStudyDate.Text + ":01", out DateTime sdDate))
                    {
                        sMsg += "- Study Date (날짜형식 오류)\r\n";
                    }
                }

                if (cboStudyDesc.Text.Trim().Equals(""))
                {
                    sMsg += "- Study Desc (Other)\r\n";
                }
            }

            // Any collected item means failure, and the message lists all of them, one per line.
            if (!sMsg.Equals(""))
            {
                bStatus = false;
                JobAssist.ShowResult("다음 사항을 입력(선택)해 주십시오.\r\n\r\n" + sMsg, "Request", true);
            }

            return bStatus;
        }

        /// <summary>
        /// Counts listFiles rows whose type column equals the enum name. ChkeckInput compares this
        /// with the row count to spot a list made only of unusable files.
        /// </summary>
        private int GetListFileCount(enFileType eType)
        {
            int iRst = 0;
            string strType = eType.ToString();
            for (int a = 0; a < listFiles.Items.Count; a++)
            {
                if (listFiles.Items[a].SubItems[2].Text == strType)
                {
                    iRst++;
                }
            }

            return iRst;
        }

        /// <summary>
        /// The same comparison as GetListFileCount, but it stops at the first match.
        /// </summary>
        private bool ExistListFile(enFileType eType)
        {
            bool bRst = false;
            string strType = eType.ToString();
            for (int a = 0; a < listFiles.Items.Count; a++)
            {
                if (listFiles.Items[a].SubItems[2].Text == strType)
                {
                    bRst = true;
                    break;
                }
            }
            return bRst;
        }

        //Dicom File 만들기
        private bool CreateDicom(string strFolder)
        {
            // Walks listFiles in order: DICOM rows are copied into the folder, Image rows are
            // converted, and Except rows are ignored. The returned value does not reflect how
            // individual files went.
            bool bSuccess = true;

            if (listFiles.Items.Count > 0)
            {
                int instanceNumber = 0;
                for (int a = 0; a < listFiles.Items.Count; a++)
                {
                    string fileName = listFiles.Items[a].SubItems[1].Text;
                    string dicomType = listFiles.Items[a].SubItems[2].Text;
                    string dicampath = listFiles.Items[a].SubItems[3].Text;

                    if (dicomType.Equals(enFileType.DICOM.ToString()))
                    {
                        // A name already in the folder (same-named files from different folders)
                        // gets the list index in front, as File.Copy does not overwrite.
                        string copyPath = String.Format("{0}\\{1}", strFolder, fileName);
                        if (File.Exists(copyPath)) copyPath = String.Format("{0}\\{1}_{2}", strFolder, a, fileName);
                        File.Copy(dicampath, copyPath);
                    }
                    else if (dicomType.Equals(enFileType.Image.ToString()))
                    {
                        // Instance numbers count Image rows only, starting at 1. With rows DICOM,
                        // Image, Except, Image, the two images get 1 and 2.
                        instanceNumber++;
                        // Every image gets the same patient and study fields, so all of them share
                        // one study UID (see CreateDicomFile).
                        CreateDicomFile(strFolder, dicampath, instanceNumber.ToString(), tbStudyDate.Text, cboStudyDesc.Text, tbPatientName.Text, tbPatientID.Text, tbPatientBirthDate.Text, rdPatientSexMan.Checked, rdPatientSexWoman.Checked);
                    }
                }
            }
            return bSuccess;
        }

        /*
         * sFolder : DICOM 저장 폴더
         * sImagePath : 이미지 경로
         * sInstanceNumber : 인덱스번호 
         * sStudyDatetime : 검사 일자시간
         * sStudyDesc : 검사 타입
         * sPatientName : 환자 이름
         * sPatientID : 환자 사번
         * sPatientBirthDatetime : 환자 생년월일
         * sModal : 검사 모달
         */
        public static bool CreateDicomFile(string sFolder, string sImagePath, string sInstanceNumber, string sStudyDatetime, string sStudyDesc,
            string sPatientName, string sPatientID, string sPatientBirthDatetime, bool bMan, bool bWoman, string sModal = "")
        {
            bool bSuccess = true;

            // Both dates are parsed from the masked text. DA values keep yyyyMMdd and TM values
            // HHmmss; since the study mask stops at minutes, the seconds come out as 00.
            DateTime studyDateTime = DateTime.Parse(sStudyDatetime);
            string strStudyDate = studyDateTime.ToString("yyyyMMdd");
            string strStudyTm = studyDateTime.ToString("HHmmss");

            DateTime patientBirthDatetime = DateTime.Parse(sPatientBirthDatetime);
            string strPatientBirthDatetime = patientBirthDatetime.ToString("yyyyMMdd");
            // "O" stays when neither box was checked; if both flags are true, bMan wins.
            string strPatientSex = "O";

            // A fixed prefix plus study date and time and a number from the patient ID, so two
            // patients' studies of the same minute stay apart. Every image converted in one
            // request therefore gets the same study UID, and the series UID is that value plus ".1".
            string strStudyInstanceUID = "1.2.410.0.0.0000000.0.000.00000000000000000000" + strStudyDate + strStudyTm + "." + (uint)sPatientID.GetHashCode();
            string strSeriesInstanceUID = strStudyInstanceUID + ".1";

            if (bMan) //man
            {
                strPatientSex = "M";
            }
            else if (bWoman) //woman
            {
                strPatientSex = "F";
            }

            // Age is measured against the current clock, not against the study date.
            TimeSpan tsDiff = DateTime.Now.Subtract(patientBirthDatetime);

            string sPatientAge = "";
            // Each unit counts completed ones. 400 days is 1 year and 35 days, giving "001Y". From
            // 182 to 364 days the count is in calendar months, so seven months gives "007M". From
            // 91 to 181 days the count is in weeks: 100 days is 14 weeks remainder 2, giving
            // "014W". Up to 90 days the day count is used, for example "045D". PadLeft keeps the
            // three digits plus unit letter of the DICOM AS type.
            if (tsDiff.Days >= 365)
            {
                // Year difference, minus one while this year's birthday is still ahead. For
                // someone born in a later month, 30 years back by year numbers gives 30, reduced
                // to 29 until that day.
                int year = DateTime.Now.Year - patientBirthDatetime.Year;
                if (DateTime.Now < patientBirthDatetime.AddYears(year))
                {
                    year -= 1;
                }
                sPatientAge = year.ToString().PadLeft(3, '0') + "Y";
            }
            else if (tsDiff.Days >= 182)
            {
                // Whole calendar months: the month difference across years, minus one if the birth
                // day of the month has not come yet. A difference of 8 by month numbers, with the
                // day still ahead, gives 7.
                int month = (DateTime.Now.Year - patientBirthDatetime.Year) * 12 + DateTime.Now.Month - patientBirthDatetime.Month;
                if (DateTime.Now < patientBirthDatetime.AddMonths(month))
                {
                    month -= 1;
                }
                sPatientAge = month.ToString().PadLeft(3, '0') + "M";
            }
            else if (tsDiff.Days > 90)
            {
                int week = tsDiff.Days / 7;
                sPatientAge = week.ToString().PadLeft(3, '0') + "W";
            }
            else
            {
                sPatientAge = tsDiff.Days.ToString().PadLeft(3, '0') + "D";
            }

            // The image file goes into pixel data byte for byte, as the one fragment of JPEG
            // Baseline pixel data. For images listed through AddFileList this is a JPEG, since
            // IsDicomFile converted other formats.
            byte[] imageData = File.ReadAllBytes(sImagePath);
            // Loaded only to read the width and height for the rows and columns elements; the
            // bytes written come from imageData.
            System.Drawing.Image ImgFile = Image.FromFile(sImagePath);

            string StandardExtendedSOPClassUID = "1.2.410.00000.0000.000.000000000000.00";
            string ImplementationClassUID = "1.2.410.0.0.0000000.0.0000.000.000.000.000.0.0.0.000.000.000";
            // Each file's own, from the series UID, the instance number and the time of conversion;
            // the file meta information's media storage SOP instance UID (0002,0003) is the same.
            string SOPInstanceUID = strSeriesInstanceUID + "." + sInstanceNumber + "." + DateTime.Now.ToString("HHmmssfff");

            List<CDicomElement> lstDicomElements = new List<CDicomElement>();
            // Group 0002 (file meta information) comes first, then the dataset, and elements are
            // written in the order they are added. (0002,0002) and (0008,0016) carry the same SOP
            // class UID, and (0002,0003) and (0008,0018) the same instance UID.
            lstDicomElements.Add(new CDicomElement("0002", "0002", "UI", "1.2.840.10008.5.1.4.1.1.7"));
            lstDicomElements.Add(new CDicomElement("0002", "0003", "UI", SOPInstanceUID));
            // The transfer syntax given here is the one whose encoding the (7FE0,0010) branch
            // below follows; changing one means changing the other.
            lstDicomElements.Add(new CDicomElement("0002", "0010", "UI", "1.2.840.10008.1.2.4.50"));
            lstDicomElements.Add(new CDicomElement("0002", "0012", "UI", ImplementationClassUID));
            lstDicomElements.Add(new CDicomElement("0002", "0013", "SH", "IMGAGENT 1.0"));
            lstDicomElements.Add(new CDicomElement("0002", "0016", "AE", "IMGAGENT"));
            lstDicomElements.Add(new CDicomElement("0008", "0008", "CS", "DERIVED\\SECONDARY\\"));
            lstDicomElements.Add(new CDicomElement("0008", "0016", "UI", "1.2.840.10008.5.1.4.1.1.7"));
            lstDicomElements.Add(new CDicomElement("0008", "0018", "UI", SOPInstanceUID));
            lstDicomElements.Add(new CDicomElement("0008", "0020", "DA", strStudyDate));
            lstDicomElements.Add(new CDicomElement("0008", "0021", "DA", strStudyDate));
            lstDicomElements.Add(new CDicomElement("0008", "0030", "TM", strStudyTm));
            lstDicomElements.Add(new CDicomElement("0008", "0031", "TM", strStudyTm));

            // Any target other than Wellazo gets modality "-". Wellazo gets sModal (empty by
            // default) and body part HEAD.
            if (JobAssist.GetTarget() != JobAssist.enTarget.Wellazo)
            {
                lstDicomElements.Add(new CDicomElement("0008", "0060", "CS", "-"));
            }
            else
            {
                lstDicomElements.Add(new CDicomElement("0008", "0060", "CS", sModal));
                lstDicomElements.Add(new CDicomElement("0018", "0015", "CS", "HEAD"));//BODY PART
            }

            lstDicomElements.Add(new CDicomElement("0008", "0064", "CS", "WSD"));   //WORKSTATION
            lstDicomElements.Add(new CDicomElement("0008", "1030", "LO", sStudyDesc)); 
            lstDicomElements.Add(new CDicomElement("0010", "0010", "PN", sPatientName));
            lstDicomElements.Add(new CDicomElement("0010", "0020", "LO", sPatientID));
            lstDicomElements.Add(new CDicomElement("0010", "0030", "DA", strPatientBirthDatetime));
            lstDicomElements.Add(new CDicomElement("0010", "0040", "CS", strPatientSex));
            lstDicomElements.Add(new CDicomElement("0010", "1010", "AS", sPatientAge));
            lstDicomElements.Add(new CDicomElement("0018", "2010", "DS", "0\\0"));
            lstDicomElements.Add(new CDicomElement("0020", "000D", "UI", strStudyInstanceUID));
            lstDicomElements.Add(new CDicomElement("0020", "000E", "UI", strSeriesInstanceUID));
            lstDicomElements.Add(new CDicomElement("0020", "0010", "SH", strStudyDate + strStudyTm));
            lstDicomElements.Add(new CDicomElement("0020", "0013", "IS", sInstanceNumber));
            lstDicomElements.Add(new CDicomElement("0020", "0032", "DS", "1\\1\\1"));
            // Three samples per pixel, YBR_FULL_422, 8 bits allocated and stored with high bit 7,
            // and pixel representation 0 together describe unsigned 8-bit colour data. Rows come
            // from the image height and columns from its width.
            lstDicomElements.Add(new CDicomElement("0028", "0002", "US", "3"));
            lstDicomElements.Add(new CDicomElement("0028", "0004", "CS", "YBR_FULL_422"));
            lstDicomElements.Add(new CDicomElement("0028", "0006", "US", "0"));
            lstDicomElements.Add(new CDicomElement("0028", "0010", "US", ImgFile.Height.ToString()));
            lstDicomElements.Add(new CDicomElement("0028", "0011", "US", ImgFile.Width.ToString()));
            lstDicomElements.Add(new CDicomElement("0028", "0030", "DS", "0\\0"));
            lstDicomElements.Add(new CDicomElement("0028", "0100", "US", "8"));
            lstDicomElements.Add(new CDicomElement("0028", "0101", "US", "8"));
            lstDicomElements.Add(new CDicomElement("0028", "0102", "US", "7"));
            lstDicomElements.Add(new CDicomElement("0028", "0103", "US", "0"));
            lstDicomElements.Add(new CDicomElement("7FE0", "0010", "OB", imageData));

            FileInfo fi = new FileInfo(sImagePath);
            // "scan.jpg" becomes "scan.dcm". FileMode.Create overwrites a file of that name
            // already in the folder.
            string DcmFilePath = String.Format("{0}\\{1}", sFolder, fi.Name.Replace(fi.Extension, ".dcm"));

            using (FileStream fs = new FileStream(DcmFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // A 128-byte zero preamble, then "DICM": the marker IsDicomFile looks for at
                // offset 128.
                fs.Write(new byte[128], 0, 128);
                fs.Write(Encoding.Default.GetBytes("DICM"), 0, 4);

                foreach (CDicomElement de in lstDicomElements)
                {
                    string GroupTag = de.GroupTag;
                    string ElementTag = de.ElementTag;
                    string VR = de.VR;
                    string Data = de.Data;

                    // Tags are hex strings, so "7FE0" becomes 0x7FE0. BitConverter writes in the
                    // machine's byte order, which is little-endian on x86 and x64.
                    UInt16 GroupTagBytes = Convert.ToUInt16(GroupTag, 16);
                    UInt16 ElementTagBytes = Convert.ToUInt16(ElementTag, 16);

                    // The length is a byte count in the ANSI code page, so multi-byte characters
                    // in a name count by bytes, not by characters.
                    int DataLength = Encoding.Default.GetBytes(Data).Length;

                    fs.Write(BitConverter.GetBytes(GroupTagBytes), 0, 2);
                    fs.Write(BitConverter.GetBytes(ElementTagBytes), 0, 2);
                    fs.Write(Encoding.Default.GetBytes(VR), 0, 2);

                    if (VR == "UL")
                    {
                        UInt32 ui32 = UInt32.Parse(Data);
                        fs.Write(BitConverter.GetBytes(BitConverter.GetBytes(ui32).Length), 0, 2);
                        fs.Write(BitConverter.GetBytes(ui32), 0, BitConverter.GetBytes(ui32).Length);
                    }
                    else if (VR == "US")
                    {
                        // A value of "8" is written as bytes 08 00, after a 2-byte length of 2
                        // taken from the first two bytes of BitConverter.GetBytes on the int 2.
                        UInt16 ui16 = UInt16.Parse(Data);
                        fs.Write(BitConverter.GetBytes(BitConverter.GetBytes(ui16).Length), 0, 2);
                        fs.Write(BitConverter.GetBytes(ui16), 0, BitConverter.GetBytes(ui16).Length);
                    }
                    else if (VR == "OB" && GroupTag.Equals("7FE0") && ElementTag.Equals("0010"))
                    {
                        DataLength = imageData.Length;
                        // GetBytes(0) gives 4 zero bytes, of which 2 are written as the reserved
                        // field OB needs, followed by the undefined length of encapsulated data:
                        // an empty offset table item, one item holding the JPEG (padded to an even
                        // length) and the sequence delimiter.
                        fs.Write(BitConverter.GetBytes(0), 0, 2);
                        fs.Write(BitConverter.GetBytes(0xFFFFFFFF), 0, 4);
                        fs.Write(new byte[] { 0xFE, 0xFF, 0x00, 0xE0, 0, 0, 0, 0, 0xFE, 0xFF, 0x00, 0xE0 }, 0, 12);
                        // A 1001-byte JPEG gets item length 1002 and one zero byte after its data;
                        // a 1000-byte one gets 1000 and no padding.
                        fs.Write(BitConverter.GetBytes(DataLength + DataLength % 2), 0, 4);
                        fs.Write(imageData, 0, DataLength);
                        if (DataLength % 2 == 1) fs.WriteByte(0);
                        fs.Write(new byte[] { 0xFE, 0xFF, 0xDD, 0xE0, 0, 0, 0, 0 }, 0, 8);
                    }
                    else if (VR == "OB")
                    {
                        // Any other OB element is parsed as an unsigned integer and written as its
                        // 4 bytes, with a 4-byte length after 2 reserved bytes. No element added
                        // above takes this branch.
                        uint uiu32 = uint.Parse(Data);
                        DataLength = BitConverter.GetBytes(uiu32).Length;
                        fs.Write(BitConverter.GetBytes(0), 0, 2);
                        fs.Write(BitConverter.GetBytes(DataLength), 0, 4);
                        fs.Write(BitConverter.GetBytes(uiu32), 0, DataLength);
                    }
                    else
                    {
                        // Every other VR gets a 2-byte length followed by the text bytes as they
                        // are, with nothing appended.
                        DataLength = Encoding.Default.GetBytes(Data).Length;
                        fs.Write(BitConverter.GetBytes(DataLength), 0, 2);
                        fs.Write(Encoding.Default.GetBytes(Data), 0, DataLength);
                    }
                }
                fs.Close();
                fs.Dispose();
                fi = null;
            }
            // Image.FromFile keeps the source file locked until this Dispose.
            ImgFile.Dispose();

            imageData = null;
            for (int a = 0; a < lstDicomElements.Count; a++)
            {
                lstDicomElements[a].Clear();
            }
            lstDicomElements.Clear();

            return bSuccess;
        }
        //파일이 DICOM인지 확인(이미지 변환)
        //Open Dicom으로 Dicom파일 체크 시 너무 무거움....
        private enFileType IsDicomFile(ref string sFilePath, bool bToJpg)
        {
            bool bSuccess = true;
            enFileType eRst = enFileType.Except;

            // A path that names no file, such as a pasted clipboard name, is Except and is left as
            // it is.
            if (!File.Exists(sFilePath)) return eRst;

            using (BinaryReader bnr = new BinaryReader(File.Open(sFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                try
                {
                    bnr.BaseStream.Position = 128;
                    byte[] tmpb = new byte[4];
                    bnr.Read(tmpb, 0, 4);
                    string chk = Encoding.Default.GetString(tmpb).Trim();

                    if (chk.Equals("DICM"))
                    {
                        // bSuccess is used below only to skip image loading, so a DICOM result
                        // leaves it false.
                        bSuccess = false;
                        eRst = enFileType.DICOM;
                    }
                    else
                    {
                        // Without the marker, the first two bytes are compared with group 0002 or
                        // 0008 written little-endian, which accepts files stored without a
                        // preamble. A file too short to fill the buffer leaves zeros in it and
                        // fails both tests.
                        bnr.BaseStream.Position = 0;
                        byte[] b2 = new byte[2];
                        bnr.Read(b2, 0, 2);
                        string chk2 = Encoding.Default.GetString(b2).Trim();
                        if (chk2.Equals("\u0002\0"))
                        {
                            bSuccess = false;
                            eRst = enFileType.DICOM;
                        }
                        else if (chk2.Equals("\u0008\0"))
                        {
                            bSuccess = false;
                            eRst = enFileType.DICOM;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A read error is reported, and the file stays Except.
                    bSuccess = false;
                    JobAssist.ShowResult(ex.Message + "\r\n" + sFilePath, "오류발생", ex.ToString(), true);
                }
            }

            if (bSuccess)
            {
                if (eRst.Equals(enFileType.Except))
                {
                    try
                    {
                        FileInfo file = new FileInfo(sFilePath);
          
                        string fname = file.Name.Replace(file.Extension, "");
                        file = null;
                        // Whether Image.FromFile can load the file decides Image versus Except;
                        // any load failure lands in the catch and keeps Except.
                        Image image = Image.FromFile(sFilePath);
                        if (bToJpg)
                        {
                            // A non-JPEG image is re-saved as JPEG in the temp folder, named by
                            // base name plus a timestamp to the millisecond: "scan" becomes
                            // "scanyyyyMMddHHmmssfff.jpg". The caller's path is replaced through
                            // ref, because CreateDicomFile writes the file's bytes as JPEG pixel
                            // data.
                            if (image.RawFormat.Guid != System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
                            {
                                string tmpfile = String.Format("{0}\\{1}{2}.jpg", JobAssist.GetTempFolder(), fname, DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                                image.Save(tmpfile, System.Drawing.Imaging.ImageFormat.Jpeg);
                                sFilePath = tmpfile;
                            }
                        }
                        // Disposed so that the source file is no longer held open.
                        image.Dispose();

                        eRst = enFileType.Image;
                    }
                    catch
                    {
                        bSuccess = false;
                    }
                }
            }

            return eRst;
        }

        /// <summary>
        /// Stored as text in listFiles' Type column. ChkeckInput, GetListFileCount, ExistListFile
        /// and CreateDicom compare that text with these names, so renaming a member changes what
        /// they match. Except marks files that are neither DICOM nor loadable images.
        /// </summary>
        public enum enFileType
        {
            Except,
            Image,
            DICOM
        }

        /// <summary>
        /// Undocks both panels and splits the width in half. At 644 pixels the left panel gets 322
        /// and the right panel starts at 322 with the remaining 322; an odd width gives the extra
        /// pixel to the right. The height is what remains after the top bar, the bottom bar, the
        /// patient group box and a scroll bar height.
        /// </summary>
        private void ucCreateDcm_Resize(object sender, EventArgs e)
        {
            pn_left.Dock = DockStyle.None;
            pn_right.Dock = DockStyle.None;

            pn_left.Width = (this.Width/2);
            pn_right.Left = (this.Width / 2);
            pn_right.Width = this.Width - pn_left.Width;

            pn_right.Height = pn_left.Height = this.Height - (panel1.Height + panel5.Height + gbInfo.Height + SystemInformation.HorizontalScrollBarHeight);
        }

        #region 첨부파일
        /// <summary>
        /// The same folder walk as listFiles_DragDrop, but here AddFileList also reads each file's
        /// bytes into ls_attach.
        /// </summary>
        private void lv_attach_DragDrop(object sender, DragEventArgs e)
        {
            ////파일드래그앤드랍
            string[] dropList = (string[])e.Data.GetData(DataFormats.FileDrop);

            foreach (string str in dropList)
            {
                if (File.GetAttributes(str).HasFlag(FileAttributes.Directory))
                {
                    // Folder
                    String[] tmp = Directory.GetFiles(str, "*", SearchOption.AllDirectories);
                    foreach (string str2 in tmp)
                    {
                        AddFileList(str2, lv_attach);
                    }
                }
                else
                {
                    // File
                    AddFileList(str, lv_attach);
                }
            }
        }
        private void lv_attach_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }
        private void lv_attach_KeyUp(object sender, KeyEventArgs e)
        {
            if (Keys.Delete == e.KeyCode)
            {
                DeleteSelectedItems(lv_attach);
            }
        }

        #endregion
        //포커스 받았을때 색표시
        private void lv_attach_Enter(object sender, EventArgs e)
        {
            // Removes the other panel's highlight and marks this one blue, showing where Open,
            // Delete, Clear and paste will act.
            if (lv_focusView != null) pn_left.BackColor = Color.Empty;
            lv_focusView = lv_attach;
            pn_right.BackColor = Color.Blue;

        }

        private void listFiles_Enter(object sender, EventArgs e)
        {
            if (lv_focusView != null) pn_right.BackColor = Color.Empty;
            lv_focusView = listFiles;
            pn_left.BackColor = Color.Blue;
        }

        private void listFiles_Leave(object sender, EventArgs e)
        {
            // If focus moved to the other list or one of the three buttons, lv_focusView is kept,
            // so clicking Open or Delete still targets this list. Anything else clears both the
            // target and the highlight.
            if(!lv_attach.Focused && !btnFileOpen.Focused && !btnDelete.Focused && !btnClear.Focused)
            {
                lv_focusView = null;
                pn_left.BackColor = Color.Empty;
            }
        }

        private void lv_attach_Leave(object sender, EventArgs e)
        {
            // The mirror of listFiles_Leave for the attachment list.
            if (!listFiles.Focused && !btnFileOpen.Focused && !btnDelete.Focused && !btnClear.Focused)
            {
                lv_focusView = null;
                pn_right.BackColor = Color.Empty;
            }
        }

        private void listFiles_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V: a bitmap on the clipboard is saved as a JPEG file in a "Clipboard" subfolder
            // of StoredPath, named with a seconds timestamp, and added by its path. Otherwise any
            // files on the clipboard are added by path to lv_focusView.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V)
            {
                try
                {
                    Image image = Clipboard.GetImage();
                    if (image != null)
                    {
                        if (lv_focusView == null) MessageBox.Show("Select a activation window");
                        else
                        {
                            if (!Directory.Exists(Properties.Settings.Default.StoredPath + "Clipboard"))
                            {
                                Directory.CreateDirectory(Properties.Settings.Default.StoredPath + "Clipboard");
                            }

                            // StoredPath carries its trailing backslash (see btnFileOpen_Click),
                            // so "D:\scans\" gives "D:\scans\Clipboard\ClipyyyyMMddHHmmss.jpg".
                            string fileName = Properties.Settings.Default.StoredPath + "Clipboard" + "\\" + "Clip" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
                            image.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                            AddFileList(fileName, lv_focusView);
                        }
                    }
                    else
                    {
                        string[] arrFiles = System.Windows.Forms.Clipboard.GetFileDropList().Cast<string>().ToArray();
                        foreach (var stritem in arrFiles)
                            AddFileList(stritem, lv_focusView);
                    }

                }
                catch (Exception ex)
                {
                    // Any failure is shown as an error result instead of being thrown. Its message
                    // says another process is using the clipboard.
                    RemoteClass.CResult r = new RemoteClass.CResult();
                    r.AddError("ucReadList", $"다른 프로세스가 클립보드 복사를 사용중입니다.\r\n{ex.ToString()}");
                    JobAssist.ShowResult(r);
                }
            }
        }

        private void lv_attach_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V)
            {
                try
                {
                    // The image is not written to disk. It is encoded as JPEG into memory and
                    // passed as data along with just a name. AddFileList then finds no such file,
                    // shows the name, leaves the path empty and stores these bytes in ls_attach.
                    Image image = Clipboard.GetImage();
                    if (image != null)
                    {
                        if (lv_focusView == null) MessageBox.Show("Select a activation window");
                        else
                        {

                            var stream = new MemoryStream();
                            image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            string nm = "Clip" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";

                            AddFileList(nm, lv_focusView, stream.ToArray());
                        }
                    }
                    else
                    {
                        // Clipboard file lists go through AddFileList by path, so their bytes are
                        // read from disk.
                        string[] arrFiles = System.Windows.Forms.Clipboard.GetFileDropList().Cast<string>().ToArray();
                        foreach (var stritem in arrFiles)
                            AddFileList(stritem, lv_focusView);
                    }
                }
                catch (Exception ex)
                {
                    RemoteClass.CResult r = new RemoteClass.CResult();
                    r.AddError("ucReadList", $"다른 프로세스가 클립보드 복사를 사용중입니다.\r\n{ex.ToString()}");
                    JobAssist.ShowResult(r);
                }
            }
        }
    }
}
