/*
 * Watches folders until their contents stop changing, writes monthly text logs, and serves the
 * transfer log as an HTML page over a small HTTP server. CFolderInfoList holds a CFolderInfo
 * snapshot for each folder. A caller adds folders, counts their CheckTime down with
 * DecreaseCheckTime, and then asks GetSendFolder to release the most recently added folder once
 * its file list is unchanged. CLogFile appends transfer, receive and server messages to per-month
 * files under a Log folder beside the executable. CHttpServer accepts connections and hands each
 * to a CHttpProcessor on its own thread. CHttpServerLog answers GET requests by filling an HTML
 * template with the rows from CLogFile.GetTransferLog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using System.Net;
using System.Net.Sockets;

using System.Data;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

using RemoteClass;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using DORVEVIA.Cysania;
using CResult = RemoteClass.CResult;

namespace SydeVo
{
    /// <summary>
    /// Checks a folder and reports the outcome through a CResult object.
    /// </summary>
    public class CDicomProc
    {
        public CDicomProc()
        {

        }

        /// <summary>
        /// Returns a new CResult. A warning is added only when the folder doesn't exist; an
        /// existing folder yields a result with nothing added to it.
        /// </summary>
        public CResult Parse(string sFolder)
        {
            CResult cRes = new CResult();
            if (System.IO.Directory.Exists(sFolder))
            {
            }
            else
            {
                cRes.AddWarning("File not found", "");
            }
            return cRes;
        }
    }

    /// <summary>
    /// Holds five string values, which the second constructor sets together in one call.
    /// </summary>
    public class CYGH
    {
        public string PatientID
        {
            get;
            set;
        }

        public string Modality
        {
            get;
            set;
        }

        public string BodyPart
        {
            get;
            set;
        }

        public string StudyDateTime
        {
            get;
            set;
        }

        public string Status
        {
            get;
            set;
        }

        public CYGH()
        {

        }

        public CYGH(string sPatientID, string sModality, string sBodyPart, string sStudyDateTime, string sStatus)
        {
            PatientID = sPatientID;
            Modality = sModality;
            BodyPart = sBodyPart;
            StudyDateTime = sStudyDateTime;
            Status = sStatus;
        }
    }

    /// <summary>
    /// Snapshot of one watched folder: its path, a countdown value, and the full paths and total
    /// byte size of the files last recorded. Check compares the folder's current files against this
    /// snapshot.
    /// </summary>
    public class CFolderInfo
    {
        /// <summary>
        /// Countdown managed by CFolderInfoList. It is reset to the list's CheckTime, lowered by
        /// DecreaseCheckTime, and read by GetSendFolder to decide when a folder may be checked.
        /// </summary>
        private int m_nCheckTime = 0;
        public int CheckTime
        {
            get
            {
                return m_nCheckTime;
            }

            set
            {
                m_nCheckTime = value;
            }
        }
        private string m_sFolderPath = "";
        public string FolderPath
        {
            get
            {
                return m_sFolderPath;
            }

            set
            {
                m_sFolderPath = value;
            }
        }
        /// <summary>
        /// Full paths in the order they were given to SetFiles. Check compares them by index
        /// against a fresh directory listing.
        /// </summary>
        private List<string> m_fiFileList = new List<string>();
        private List<string> FileList
        {
            get
            {
                return m_fiFileList;
            }

            set
            {
                m_fiFileList = value;
            }
        }
        /// <summary>
        /// Sum of FileInfo.Length over the files recorded by the last SetFiles call.
        /// </summary>
        private long m_nTotalFileSize = 0;
        private long TotalFileSize
        {
            get
            {
                return m_nTotalFileSize;
            }

            set
            {
                m_nTotalFileSize = value;
            }
        }

        public CFolderInfo(string folderPath, int chkTime)
        {
            CheckTime = chkTime;
            FolderPath = folderPath;
        }

        public CFolderInfo() { }

        /// <summary>
        /// Replaces the snapshot: clears the list, resets the size to zero, then adds each file's
        /// full path and length. The return value is the new count, so an empty array gives 0.
        /// </summary>
        public int SetFiles(string[] fis)
        {
            FileList.Clear();
            TotalFileSize = 0;

            foreach (string fi in fis)
            {
                // FileInfo.Length throws FileNotFoundException if a listed file has disappeared
                // before it is measured.
                System.IO.FileInfo info = new System.IO.FileInfo(fi);
                TotalFileSize += info.Length;
                FileList.Add(info.FullName);
            }
            return FileList.Count;
        }

        /// <summary>
        /// Returns the total from the last SetFiles call. The size is not recomputed here.
        /// </summary>
        public long GetFileSize()
        {
            return TotalFileSize;
        }

        public long GetFileCount()
        {
            return FileList.Count;
        }

        /// <summary>
        /// 폴더 존재여부 체크.
        /// </summary>
        /// <returns></returns>
        public bool Exists()
        {
            bool bResult = false;
            bResult = System.IO.Directory.Exists(FolderPath);
            return bResult;
        }

        /// <summary>
        /// Returns true when FolderPath contains at least one directory at any depth. Files are not
        /// counted.
        /// </summary>
        public bool CheckSubfolder()
        {
            bool bResult = false;
            // Directory.GetDirectories throws DirectoryNotFoundException if the folder is gone, so
            // callers should test Exists first.
            string[] files = System.IO.Directory.GetDirectories(FolderPath, "*", System.IO.SearchOption.AllDirectories);
            if(files.Length > 0)
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// 파일수 , 파일명.
        /// </summary>
        /// <returns>변경여부 resultCode</returns>
        public bool Check()
        {
            // Returns true only when the folder holds at least one file, the count equals the
            // snapshot's, and every path matches at the same index. In any other case the snapshot
            // is replaced with the current listing and false is returned. Because of that refresh,
            // an unchanged folder passes on the next call. An empty folder never passes.
            bool bResult = true;
            //기존 파일들과 폴더내부에 파일들에 변경점 유무체크
            string[] files = System.IO.Directory.GetFiles(FolderPath, "*", System.IO.SearchOption.AllDirectories);

            // This listing includes files in all subfolders. CFolderInfoList.Add records only
            // top-level files, so a folder with nested files fails its first Check and is
            // re-recorded.
            if (files.Length > 0 && FileList.Count.Equals(files.Length))
            {
                for (int i = 0; i < FileList.Count; i++)
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(FileList[i]);

                    // Compares paths by index. The same set of names returned in a different order
                    // also counts as a change.
                    if (!files[i].Equals(info.FullName))
                    { //파일 이름 변경시.
                        SetFiles(files);//변경된 이름 update                        
                        bResult = false;
                        break;
                    }
                }
            }
            else
            { //파일 추가및 수정발생시.
                // Covers an empty folder as well as a changed count. Both refresh the snapshot and
                // report a change.
                SetFiles(files);//변경된 파일 update
                bResult = false;
            }
            return bResult;
        }
    }

    /// <summary>
    /// Ordered list of watched folders plus the CheckTime value that every folder's countdown is
    /// reset to whenever it is added or seen again.
    /// </summary>
    public class CFolderInfoList
    {
        /// <summary>
        /// Reset value for each folder's countdown. For example, with 3, a folder needs three
        /// DecreaseCheckTime calls to reach 0 before the non-Ozone path of GetSendFolder checks it.
        /// </summary>
        private int m_nCheckTime = 0;
        public int CheckTime
        {
            get
            {
                return m_nCheckTime;
            }

            set
            {
                m_nCheckTime = value;
            }
        }
        private List<CFolderInfo> m_FolderList = new List<CFolderInfo>();
        public List<CFolderInfo> FolderList
        {
            get
            {
                return m_FolderList;
            }

            set
            {
                m_FolderList = value;
            }
        }

        public CFolderInfoList() { }

        /// <summary>
        /// Examines only the last folder in the list and returns at most one path. A folder that no
        /// longer exists is dropped and null is returned. Otherwise the folder is checked if its
        /// countdown has reached zero (non-Ozone targets) or if strSwit is not null. A stable
        /// folder is removed from the list and its path returned. An unstable one has its countdown
        /// reset. For the Ozone target, strSend is set to the folder path whenever the folder
        /// exists.
        /// </summary>
        public string[] GetSendFolder(ref object strSwit, ref string strSend)
        {
            List<string> sRes = new List<string>();
            // An empty list returns null immediately, before any ref argument is touched.
            if (FolderList.Count.Equals(0)) return null;

            bool bRes = true;
            bool bIsNotExist = false;
            // fi is taken from the end of the list, so the most recently added folder is handled
            // first and earlier ones wait until it leaves the list.
            CFolderInfo fi = FolderList[FolderList.Count - 1];

            //없는 폴더 제거
            if (!fi.Exists())
            {
                bIsNotExist = true;
            }

            //제거.
            if (bIsNotExist)
            {
                // Clearing bRes skips the check block, so a vanished folder always ends the call
                // with null.
                bRes = false;
                FolderList[FolderList.Count - 1] = null;
                FolderList.RemoveAt(FolderList.Count - 1);
            }

            //체크
            if (bRes)
            {
                //send할 폴더경로를 소장특수화
                if (JobAssist.GetTarget().Equals(JobAssist.enTarget.Ozone))
                    strSend = fi.FolderPath;

                //비교대상이 없으면 바로 파일체크 이후 sendData true.
                if (fi.CheckTime < 1 && JobAssist.GetTarget().Equals(JobAssist.enTarget.Ozone) == false)
                {
                        // The countdown has run out, so the folder is released if Check sees no
                        // change since the last snapshot. If it has changed, Check has already
                        // refreshed the snapshot and the countdown starts over.
                        if (fi.Check())
                        {
                            if (JobAssist.GetTarget().Equals(JobAssist.enTarget.Ozone))
                                strSwit = null; //global object switch

                            sRes.Add(fi.FolderPath);
                            FolderList[FolderList.Count - 1] = null;
                            FolderList.RemoveAt(FolderList.Count - 1);
                        }
                        else
                        {
                            // Restarts the wait so the folder is checked again only after another
                            // CheckTime decrements.
                            fi.CheckTime = CheckTime;
                        }
                }
                else if (strSwit != null)
                {                    
                    // Reached for the Ozone target whatever the countdown, or for other targets
                    // whose countdown is still at 1 or more, as long as strSwit is not null. For
                    // the Ozone target, a stable folder also sets strSwit to null, which blocks
                    // this branch on later calls until the caller sets it again.
                    if (fi.Check())
                    {
                        if (JobAssist.GetTarget().Equals(JobAssist.enTarget.Ozone))
                            strSwit = null; //global object switch

                        sRes.Add(fi.FolderPath);
                        FolderList[FolderList.Count - 1] = null;
                        FolderList.RemoveAt(FolderList.Count - 1);
                    }
                    else
                    {
                        fi.CheckTime = CheckTime;
                    }
                }
            }

            //폴더체크 이상없으면 대상경로 지정.
            if (sRes.Count > 0)
            {
                // Holds a single path, because only the last folder is ever examined.
                return sRes.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Lowers every folder's countdown by one. There is no lower bound, so values keep going
        /// below zero if GetSendFolder does not consume them.
        /// </summary>
        public void DecreaseCheckTime()
        {
            foreach (CFolderInfo fi in FolderList)
            {
                fi.CheckTime--;
            }
        }

        /// <summary>
        /// Finds a folder by exact, case-sensitive string match. As a side effect, a match resets
        /// that folder's countdown to CheckTime.
        /// </summary>
        public bool ExistFolder(string diPath)
        {
            bool bResult = false;
            foreach (CFolderInfo fi in FolderList)
            {
                if (diPath.Equals(fi.FolderPath))
                {
                    // Seeing a folder again restarts its wait, so a folder that keeps being
                    // reported is not released while it is still being written.
                    fi.CheckTime = CheckTime;
                    bResult = true;
                    break;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Returns the first folder whose path matches exactly, or null when none does.
        /// </summary>
        public CFolderInfo GetFolder(string diPath)
        {
            CFolderInfo res = null;
            foreach (CFolderInfo fi in FolderList)
            {
                if (diPath.Equals(fi.FolderPath))
                {
                    res = fi;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns true only when a new folder with at least one top-level file is appended. A
        /// known folder just has its countdown reset and returns false. A new empty folder is not
        /// tracked, so it can be added once it has files.
        /// </summary>
        public bool Add(string diPath)
        {
            bool bResult = false;

            if (ExistFolder(diPath))
            {//폴더 존재하면 체크타임만 변경
                CFolderInfo fi = GetFolder(diPath);
                fi.CheckTime = CheckTime;
            }
            else
            { //폴더 존재하지 않으면 정보 추가
                // Only top-level files are recorded here. GetFiles throws if diPath does not
                // exist.
                string[] files = System.IO.Directory.GetFiles(diPath, "*", System.IO.SearchOption.TopDirectoryOnly);

                CFolderInfo info = new CFolderInfo(diPath, CheckTime);
                info.SetFiles(files);

                // Uses the count from SetFiles above, so the folder is kept only when it holds
                // files at the moment it is added.
                if (info.GetFileCount() > 0)
                {
                    FolderList.Add(info);
                    bResult = true;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Number of folders still waiting to be released by GetSendFolder.
        /// </summary>
        public int Count
        {
            get
            {
                return FolderList.Count;
            }
        }
    }

    /// <summary>
    /// Handles one HTTP connection. Process reads the request line and headers, dispatches GET or
    /// POST to the owning CHttpServer, flushes the response, and closes the socket. Handlers write
    /// their response through OutputStream, which exists only while Process runs.
    /// </summary>
    public class CHttpProcessor
    {
        public static int MAX_POST_SIZE = 10485760; // 10MB

        /// <summary>
        /// Set by the constructor and closed at the end of Process. After Process returns, the
        /// socket can't be reused.
        /// </summary>
        public System.Net.Sockets.TcpClient m_Socket;
        public CHttpServer m_Server;

        private Stream m_InputStream;
        private StreamWriter m_OutputStream;

        public String m_sHttpMethod;
        public String m_sHttpUrl;
        public String m_sHttpProtocalVersion;

        public Hashtable m_HttpHeaders = new Hashtable(StringComparer.OrdinalIgnoreCase); // header names are case-insensitive

        private const int BUF_SIZE = 4096;

        public StreamWriter OutputStream
        {
            get
            {
                return m_OutputStream;
            }

            set
            {
                m_OutputStream = value;
            }
        }

        public CHttpProcessor(System.Net.Sockets.TcpClient client, CHttpServer server)
        {
            m_Socket = client;
            m_Server = server;
        }

        /// <summary>
        /// Reads one line byte by byte, dropping every CR and stopping at LF or end of stream. Each
        /// byte becomes one char with the same code. At end of stream the text read so far is
        /// returned, which may be empty, and null is never returned.
        /// </summary>
        private string StreamReadLine(Stream inputStream)
        {            
            int next_char;
            string data = "";

            while (true)
            {
                next_char = inputStream.ReadByte();
                if (next_char == '\n') { break; }
                if (next_char == '\r') { continue; }

                if (next_char == -1) { break; }
                
                data += Convert.ToChar(next_char);
            }            
            return data;
        }

        /// <summary>
        /// Input and output wrap the same network stream in separate buffers. ParseRequest must run
        /// before ReadHeaders because both consume the stream in order. Methods other than GET and
        /// POST get no response bytes before the socket closes.
        /// </summary>
        public void Process()
        {
            m_InputStream = new BufferedStream(m_Socket.GetStream());
            OutputStream = new StreamWriter(new BufferedStream(m_Socket.GetStream()));
			
            try
            {
                // A malformed request line or header throws here and lands in the catch, so the
                // connection is closed without a response.
                ParseRequest();
                ReadHeaders();                

                if (m_sHttpMethod.Equals("GET"))
                {
                    HandleGetRequest();
                }
                else if (m_sHttpMethod.Equals("POST"))
                {
                    HandlePostRequest();
                }

                OutputStream.Flush(); // a client gone before the answer makes it throw, here caught
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e.ToString());
            }

            // Clearing the streams makes any later use of OutputStream by a handler fail rather
            // than write to a closed socket.
            m_InputStream = null; OutputStream = null;
            m_Socket.Close();
        }

        /// <summary>
        /// Splits the first line on single spaces and needs exactly three tokens. For example, "GET
        /// /log HTTP/1.1" gives method GET, URL /log and version HTTP/1.1. An empty line, or a URL
        /// containing a space, throws.
        /// </summary>
        public void ParseRequest()
        {
            String request = StreamReadLine(m_InputStream);
            string[] tokens = request.Split(' ');
            if (tokens.Length != 3)
            {
                throw new Exception("Invalid http request line");
            }
            // The method is upper-cased so that "get" and "GET" both dispatch in Process.
            m_sHttpMethod = tokens[0].ToUpper();
            m_sHttpUrl = tokens[1];
            m_sHttpProtocalVersion = tokens[2];
            Console.WriteLine("string: " + request);
        }

        /// <summary>
        /// Stores headers until the first empty line. Because StreamReadLine returns an empty
        /// string at end of stream, a connection that closes early also ends the loop here.
        /// </summary>
        public void ReadHeaders()
        {
            Console.WriteLine("ReadHeaders()");
            String line;
            while ((line = StreamReadLine(m_InputStream)) != null)
            {
                if (line.Equals(""))
                {
                    Console.WriteLine("got headers");
                    return;
                }

                // A line without a colon aborts the whole request with an exception.
                int separator = line.IndexOf(':');
                if (separator == -1)
                {
                    throw new Exception("Invalid http header line: " + line);
                }
                String key = line.Substring(0, separator);
                int pos = separator + 1;
                // Skips only spaces after the colon, so "Content-Length:  42" stores key
                // "Content-Length" and value "42". Trailing spaces stay in the value.
                while ((pos < line.Length) && (line[pos] == ' '))
                {
                    pos++;
                }

                String value = line.Substring(pos, line.Length - pos);
                Console.WriteLine("header: {0}:{1}", key, value);
                // A repeated header name overwrites the earlier value, matched case-insensitively
                // by the table's comparer.
                m_HttpHeaders[key] = value;
            }
        }

        public void HandleGetRequest()
        {
            m_Server.HandleGetRquest(this);
        }

        /// <summary>
        /// Reads exactly Content-Length bytes into memory and passes them to the server as a
        /// StreamReader. A POST without Content-Length reaches no handler and gets an empty
        /// response.
        /// </summary>
        public void HandlePostRequest()
        {
            Console.WriteLine("get post data start");
            int content_len = 0;

            MemoryStream ms = new MemoryStream();
            if (this.m_HttpHeaders.Contains("Content-Length"))
            {
                content_len = Convert.ToInt32(this.m_HttpHeaders["Content-Length"]);
                // A non-numeric Content-Length makes Convert.ToInt32 throw before this size test,
                // which also aborts the request.
                if (content_len > MAX_POST_SIZE)
                {
                    throw new Exception(
                        String.Format("POST Content-Length({0}) too big for this simple server",
                          content_len));
                }
                byte[] buf = new byte[BUF_SIZE];
                int to_read = content_len;
                while (to_read > 0)
                {
                    Console.WriteLine("starting Read, to_read={0}", to_read);

                    // Reads at most BUF_SIZE bytes per pass. For example, 10000 bytes arrive as
                    // reads of 4096, 4096 and 1808, with to_read going 10000, 5904, 1808, 0.
                    int numread = this.m_InputStream.Read(buf, 0, Math.Min(BUF_SIZE, to_read));
                    Console.WriteLine("read finished, numread={0}", numread);
                    // A zero-byte read means the peer closed the connection. Since the loop only
                    // runs while to_read is above 0, this always throws.
                    if (numread == 0)
                    {
                        if (to_read == 0)
                        {
                            break;
                        }
                        else
                        {
                            throw new Exception("client disconnected during post");
                        }
                    }
                    to_read -= numread;
                    ms.Write(buf, 0, numread);
                }                
                Console.WriteLine("get post data end");
                m_Server.HandlePostRequest(this, new StreamReader(ms));
            }
        }

        /// <summary>
        /// Writes only the status line, headers and the blank separator. A handler that wants a
        /// body must write it to OutputStream after this call. "Connection: close" matches Process
        /// closing the socket after one request.
        /// </summary>
        public void WriteSuccess(string contentType = "text/html")
        {
            OutputStream.WriteLine("HTTP/1.0 200 OK");
            OutputStream.WriteLine("Content-Type: " + contentType);
            OutputStream.WriteLine("Connection: close");
            OutputStream.WriteLine("");
		}

        /// <summary>
        /// Like WriteSuccess but with a 404 status and no Content-Type. Any body written afterwards
        /// is sent as-is.
        /// </summary>
        public void WriteFailure()
        {
            OutputStream.WriteLine("HTTP/1.0 404 File not found");
            OutputStream.WriteLine("Connection: close");
            OutputStream.WriteLine("");
        }
    }

    /// <summary>
    /// Minimal threaded HTTP listener. Subclasses supply the GET and POST handlers and the HTML
    /// template. Listen blocks the calling thread until Stop is called from another thread.
    /// </summary>
    public abstract class CHttpServer
    {
        protected int m_nPort;
        /// <summary>
        /// Checked by the accept loop and by its exception filter. Stop clears it before stopping
        /// the listener so that the resulting exception is treated as shutdown.
        /// </summary>
        private bool m_bActive = true;

        private System.Net.Sockets.TcpListener m_Listener;

        public CHttpServer(int port)
        {
            m_nPort = port;
        }

        public void Listen()
        {

            //get host ip.
            string ip = GetLocalIp();

            if (ip.Equals(""))
            {
                ip = "127.0.0.1";
            }

            // The listener binds to this single address, so clients must connect to that interface
            // rather than to every address on the machine.
            IPAddress ipAddress = IPAddress.Parse(ip);

            m_Listener = new TcpListener(ipAddress, m_nPort);
            m_Listener.Start();

            while (m_bActive)
            {
                TcpClient socket = null;
                // An accept failure while the server is still active is not caught here and ends
                // Listen with that exception.
                try { socket = m_Listener.AcceptTcpClient(); }
                catch (Exception) when (!m_bActive) { break; } // Stop closed the listener
                CHttpProcessor p = new CHttpProcessor(socket, this);
                    
                // Each connection runs Process on its own thread, so handlers in subclasses can
                // run concurrently and must tolerate that.
                Thread thread = new Thread(new ThreadStart(p.Process));
                thread.Start();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Must run after Listen has created the listener. Otherwise m_Listener is null and Stop
        /// throws.
        /// </summary>
        public void Stop()
        {
            m_bActive = false;
            m_Listener.Stop();
        }

        private string GetLocalIp()
        {
            string sRes = "";

            // http://stackoverflow.com/questions/47374782/c-sharp-tcplistener-not-working-on-specific-port-ipv6-issue
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            // Takes the first InterNetwork address in the order DNS returns them. An empty string
            // is returned when the host has no IPv4 address.
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    sRes = ip.ToString();
                    break;
                }
            }

            return sRes;
        }

        public abstract void HandleGetRquest(CHttpProcessor p);
        public abstract void HandlePostRequest(CHttpProcessor p, StreamReader inputData);
        public abstract void SetHtml(string contents);
    }

    /// <summary>
    /// Serves the transfer log as HTML. Every GET and POST gets a 200 header. Only GET adds a body,
    /// built from the template set by SetHtml.
    /// </summary>
    public class CHttpServerLog : CHttpServer
    {
        /// <summary>
        /// Template that must contain a "&lt;%" ... "%&gt;" block. The text inside the block is a
        /// row format with placeholders {0} to {5}. Until SetHtml is called, the empty template
        /// produces no body.
        /// </summary>
        private string m_sHtml = "";

        public CHttpServerLog(int port) : base(port)
        {
        }

        public override void HandleGetRquest(CHttpProcessor p)
        {
            p.WriteSuccess("text/html");

            // Lines come from the current and previous month's transfer files, newest first. With
            // no lines, only the headers are sent.
            string[] asLogLines = CLogFile.GetTransferLog();
            if (asLogLines.Length > 0)
            {
                // Uses the first "<%" and the first "%>". If either is missing, or "%>" comes
                // first, the response has headers and no body.
                int nStart = m_sHtml.IndexOf("<%");
                int nEnd = m_sHtml.IndexOf("%>");

                //'<%' 구문과 '%>' 구문 사이에 데이터 기록.
                if (nStart > -1 && nStart < nEnd)
                {
                    // tmp1 includes both markers, so replacing it later removes the whole block,
                    // markers included, and puts the rows in its place.
                    string tmp1 = m_sHtml.Substring(nStart, (nEnd + 2) - nStart);
                    // The row format is the block's text without markers. For example,
                    // "<%<tr><td>{0}</td></tr>%>" gives "<tr><td>{0}</td></tr>".
                    string tmp2 = tmp1.Replace("<%", "").Replace("%>", "");
                    string sRows = "";

                    //html은 utf8로 작성할 것.

                    for (int i = 0; i < asLogLines.Length; i++)
                    {
                        // Splits on " | " and drops empty pieces. A transfer record "* | R1 | P1 |
                        // Name | 2 | t1 | t2" gives seven tokens, with tokens[0] being "*". A
                        // record with an empty field loses a token, so it is not shown.
                        string[] tmp = asLogLines[i].Split(new string[] { CLogFile.FIELD_SEPAR }, StringSplitOptions.RemoveEmptyEntries);

                        // Three tokens is the shape of a receive record such as "+ | folder |
                        // time". Those lines, and any other count except seven, add no row.
                        if (tmp.Length == 3)
                        {
                            continue;
                        }
                        else if (tmp.Length == 7)
                        {
                            //CR : 0x0D ,  LF : 0x0A
                            // 13 , 10       

                            sRows += string.Format(tmp2 + "\r\n",
                                                WebUtility.HtmlEncode(tmp[2])//patient id
                                                , WebUtility.HtmlEncode(tmp[3])//patient name
                                                , WebUtility.HtmlEncode(tmp[4])//content count
                                                , WebUtility.HtmlEncode(tmp[5])//receive date
                                                , WebUtility.HtmlEncode(tmp[6])//send date
                                                , WebUtility.HtmlEncode(tmp[1])//request id
                                           );


                        }
                    }

                    if (sRows.Length > 0)
                    {
                        string sHtml = m_sHtml.Replace(tmp1, sRows);
                        p.OutputStream.Write(sHtml);
                    }
                }
            }
        }

        public override void HandlePostRequest(CHttpProcessor p, StreamReader inputData)
        {
            p.WriteSuccess("text/html");
        }

        /// <summary>
        /// Replaces the template used by later GET requests.
        /// </summary>
        public override void SetHtml(string contents)
        {
            m_sHtml = contents;
        }
    }

    /// <summary>
    /// Static helpers that append plain-text log records to per-month files in a Log folder under
    /// the application's startup path. GetFileName chooses the file name and creates the folder
    /// when it is missing.
    /// </summary>
    public class CLogFile
    {
        /// <summary>
        /// Separator between record fields. CHttpServerLog splits records on this same string, so
        /// changing it here changes how the page parses lines.
        /// </summary>
        public const string FIELD_SEPAR = " | ";

        /// <summary>
        /// Selects the file name prefix in GetFileName. Nonde has no case there, so it maps to the
        /// plain Log_ name.
        /// </summary>
        public enum enStyle
        {
            Nonde = 0,
            LogServer = 1,
            LogServerError = 2,
            Transfer = 3            
        }

        public CLogFile() { }

        /// <summary>
        /// Appends a timestamped block with the given id to a per-day file rather than a per-month
        /// one.
        /// </summary>
        public static void  SetEmptyFolder(string sEmptyFolderExamId)
        {
            string sFolder = string.Format("{0}\\{1}", System.Windows.Forms.Application.StartupPath, "Log");
            // This path does not go through GetFileName, so the Log folder must already exist or
            // AppendAllText throws DirectoryNotFoundException.
            string sPath = string.Format("{0}\\EmptyFolderKey_{1}.txt", sFolder, DateTime.Now.ToString("yyyyMMdd"));

            System.IO.File.AppendAllText(sPath, string.Format("\r\n---{0}---------------\r\n{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), sEmptyFolderExamId)
                , Encoding.Default);
        }

        /// <summary>
        /// Appends one line starting with "*" that holds the request id, patient id, patient name,
        /// content count, and receive and send times, in that order. CHttpServerLog relies on this
        /// order for tokens 1 to 6.
        /// </summary>
        public static void SetTransferLog(string reqId, string patientId, string patientName, DateTime receiveDate, DateTime sendDate, int contentNum)
        {
            enStyle eStyle = enStyle.Transfer;
            string sLog = "";

            // Format arguments alternate separator and value, so placeholders {0} to {11} produce
            // "* | reqId | patientId | patientName | contentNum | receive | send".
            sLog = string.Format("*{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}\r\n"
                    , FIELD_SEPAR , reqId
                    , FIELD_SEPAR , patientId
                    , FIELD_SEPAR , patientName
                    , FIELD_SEPAR , contentNum
                    , FIELD_SEPAR , receiveDate.ToString("yyyy-MM-dd HH:mm:ss")
                    , FIELD_SEPAR , sendDate.ToString("yyyy-MM-dd HH:mm:ss")
                    );
            string sPath = GetFileName(eStyle, 0);

            System.IO.File.AppendAllText( sPath
                , sLog);
        }

        /// <summary>
        /// Writes to the same Transfer file as SetTransferLog but with only a folder and a time.
        /// Such lines have three tokens and are skipped by the web page.
        /// </summary>
        public static void SetReceiveLog(bool callAgent,  string folder, DateTime receiveDate)
        {
            enStyle eStyle = enStyle.Transfer;
            string sLog = "";

            // The leading "+" or "-" records whether callAgent was true, and is the only
            // difference between the two formats.
            if (callAgent)
            {
                sLog = string.Format("+{0}{1}{2}{3}\r\n"
                        , FIELD_SEPAR, folder
                        , FIELD_SEPAR, receiveDate.ToString("yyyy-MM-dd HH:mm:ss")
                        );
            }
            else
            {
                sLog = string.Format("-{0}{1}{2}{3}\r\n"
                        , FIELD_SEPAR, folder
                        , FIELD_SEPAR, receiveDate.ToString("yyyy-MM-dd HH:mm:ss")
                        );
            }

            string sPath = GetFileName(eStyle, 0);

            System.IO.File.AppendAllText(sPath
                , sLog);
        }

        /// <summary>
        /// Collects the non-blank lines of this month's and last month's Transfer files. Each file
        /// is read from its last line to its first, so the result runs from the newest line this
        /// month down to the oldest line last month. A missing file contributes nothing.
        /// </summary>
        public static string[] GetTransferLog()
        {
            List<string> fields = new List<string>();

            // i = 0 gives a month offset of 0 and i = 1 gives -1, so exactly two files are read.
            for (int i = 0; i < 2; i++)
            {
                string FileName = GetFileName(enStyle.Transfer, i * -1);
                if (System.IO.File.Exists(FileName))
                {
                    string[] lines = System.IO.File.ReadAllLines(FileName);
                    // Iterating backwards puts the newest entries first, which is the order the
                    // page shows them.
                    for (int n = lines.Length - 1; n >= 0; n--)
                    {
                        if (lines[n].Trim().Length > 0)
                        {
                            fields.Add(lines[n]);
                        }
                    }
                }
            }
            return fields.ToArray();
        }

        /// <summary>
        /// Appends "time : message" as one line to the current month's LogServer file.
        /// </summary>
        public static void SetLogServer(string message)
        {
            enStyle eStyle = enStyle.LogServer;
            string sLog = "";

            sLog = string.Format("{0} : {1}\r\n"
                                                , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                                                , message);

            string sPath = GetFileName(eStyle, 0);

            System.IO.File.AppendAllText(sPath
                , sLog);
        }

        /// <summary>
        /// Appends a "=== time ===" header line followed by the message to the current month's
        /// HttpError file. A multi-line message is written as it is.
        /// </summary>
        public static void SetLogServerError(string message)
        {
            enStyle eStyle = enStyle.LogServerError;
            string sLog = "";

            sLog = string.Format("=== {0} ===\r\n{1}\r\n"
                                                , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                                                , message);

            string sPath = GetFileName(eStyle, 0);

            System.IO.File.AppendAllText(sPath
                , sLog);
        }

        /// <summary>
        /// get file name for month.
        /// </summary>
        /// <param name="month">plus 0, before minus. ex)-1.</param>
        /// <returns></returns>
        private static string GetFileName(enStyle style, int month)
        {
            string sRes = "";

            //로그 파일명 설정
            DateTime dtTime = DateTime.Now.AddMonths(month);
            // Building the path also creates the Log folder if needed. Every writer except
            // SetEmptyFolder depends on this side effect.
            string sFolder = string.Format("{0}\\{1}", System.Windows.Forms.Application.StartupPath, "Log");

            if (!System.IO.Directory.Exists(sFolder))
            {
                System.IO.Directory.CreateDirectory(sFolder);
            }

            // The default name is used for any style without a case below, such as Nonde.
            string filter = string.Format("Log_{0}.txt", dtTime.ToString("yyyyMM"));

            // Styles map to Log_Transfer_, Log_LogServer_ or Log_HttpError_ followed by the year
            // and month of the offset date, so month -1 names the file for the month before the
            // current one.
            switch (style)
            {
                case enStyle.Transfer:
                    filter = string.Format("Log_Transfer_{0}.txt", dtTime.ToString("yyyyMM"));
                    break;
                case enStyle.LogServer:
                    filter = string.Format("Log_LogServer_{0}.txt", dtTime.ToString("yyyyMM"));
                    break;
                case enStyle.LogServerError:
                    filter = string.Format("Log_HttpError_{0}.txt", dtTime.ToString("yyyyMM"));
                    break;
            }

            sRes = string.Format("{0}\\{1}", sFolder, filter);
            return sRes;
        }
    }

    /// <summary>
    /// Holds the string fields of one record. IsEmpty looks only at Folder.
    /// </summary>
    public class CWaitSendIDInfo
    {
        public string Key1 { get; set; }
        public string Key2 { get; set; }
        public string Key3 { get; set; }
        public string Key4 { get; set; }
        public string Key5 { get; set; }
        public string Key6 { get; set; }
        public string Key7 { get; set; }
        public string Key8 { get; set; }
        public string Key9 { get; set; }
        public string Folder { get; set; }
        public string IO { get; set; }
        public string NEU { get; set; }

        public string DoctorNo { get; set; }
        public string DoctorName { get; set; }
        public string ResultDate { get; set; }
        public string ResultFinding { get; set; }
        public string ResultConclusion { get; set; }
        public string ResultRecommendation { get; set; }

        public string HospitalUID { get; set; }

        /// <summary>
        /// Sets every field to an empty string rather than null. After Clear, IsEmpty returns true.
        /// </summary>
        public void Clear()
        {
            Key1 = string.Empty;
            Key2 = string.Empty;
            Key3 = string.Empty;
            Key4 = string.Empty;
            Key5 = string.Empty;
            Key6 = string.Empty;
            Key7 = string.Empty;
            Key8 = string.Empty;
            Key9 = string.Empty;
            Folder = string.Empty;
            IO = string.Empty;
            NEU = string.Empty;

            DoctorNo = string.Empty;
            DoctorName = string.Empty;
            ResultDate = string.Empty;
            ResultFinding = string.Empty;
            ResultConclusion = string.Empty;
            ResultRecommendation = string.Empty;

            HospitalUID = string.Empty;
        }

        /// <summary>
        /// 데이터 존재여부
        /// true : 데이터 없음.
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            // Only Folder is tested, and whitespace-only counts as empty. A record with other
            // fields set but no Folder still reports true.
            return Folder == null || Folder.Trim().Equals("") ? true : false;
        }
    }

    /// <summary>
    /// Window kinds with two-way conversion to upper-case names. Every value that GetString maps is
    /// read back to the same value by GetWindowStyle.
    /// </summary>
    public class CWidnowInfo
    {
        public enum enWindowStyle
        {
            None = 0 //not defined
            , Login = 1
            , Interwork = 2
            , TestTable = 3
            , Configuration = 4
            , SqlView = 5
            , FileWatcher = 6
            , NoticeServer = 7
            , LogServer = 8
            , CreateDicom = 9
            , RequestList = 10 //현황확인
            , CStore = 11 //전송내역
            , ReadList = 12
            , SelectScu = 13
        }

        private enWindowStyle m_eStyle = enWindowStyle.None;
        public enWindowStyle Style
        {
            get
            {
                return m_eStyle;
            }

            set
            {
                m_eStyle = value;
            }
        }

        public CWidnowInfo() { }
        public CWidnowInfo(enWindowStyle eStyle)
        {
            Style = eStyle;
        }

        /// <summary>
        /// Unmapped values, including None, give "NONE".
        /// </summary>
        public static string GetString(enWindowStyle eStyle)
        {
            string sRes = "NONE";

            switch (eStyle)
            {
                case enWindowStyle.Login:
                    sRes = "LOGIN";
                    break;
                case enWindowStyle.Interwork:
                    sRes = "INTERWORK";
                    break;
                case enWindowStyle.TestTable:
                    sRes = "TESTTABLE";
                    break;
                case enWindowStyle.Configuration:
                    sRes = "CONFIGURATION";
                    break;
                case enWindowStyle.SqlView:
                    sRes = "SQLVIEW";
                    break;
                case enWindowStyle.FileWatcher:
                    sRes = "FILEWATCHER";
                    break;
                case enWindowStyle.NoticeServer:
                    sRes = "NOTICESERVER";
                    break;
                case enWindowStyle.LogServer:
                    sRes = "LOGSERVER";
                    break;
                // CStore is written as "GATEWAY", not "CSTORE", and GetWindowStyle maps "GATEWAY"
                // back to CStore.
                case enWindowStyle.CStore:
                    sRes = "GATEWAY";
                    break;

                case enWindowStyle.CreateDicom:
                    sRes = "CREATEDCM";
                    break;
                case enWindowStyle.RequestList:
                    sRes = "REQUESTLIST";
                    break;
                case enWindowStyle.ReadList:
                    sRes = "READLIST";
                    break;
                case enWindowStyle.SelectScu:
                    sRes = "SELECTSCU";
                    break;
                    
            }

            return sRes;
        }

        /// <summary>
        /// Matching ignores case through ToUpper. An unknown name, including "NONE", returns None,
        /// and a null argument throws NullReferenceException.
        /// </summary>
        public static enWindowStyle GetWindowStyle(string sStyle)
        {
            enWindowStyle eRes = enWindowStyle.None;


            switch (sStyle.ToUpper())
            {
                case "LOGIN":
                    eRes = enWindowStyle.Login;
                    break;
                case "INTERWORK":
                    eRes = enWindowStyle.Interwork;
                    break;
                case "TESTTABLE":
                    eRes = enWindowStyle.TestTable;
                    break;
                case "CONFIGURATION":
                    eRes = enWindowStyle.Configuration;
                    break;
                case "SQLVIEW":
                    eRes = enWindowStyle.SqlView;
                    break;
                case "FILEWATCHER":
                    eRes = enWindowStyle.FileWatcher;
                    break;
                case "NOTICESERVER":
                    eRes = enWindowStyle.NoticeServer;
                    break;
                case "CREATEDCM":
                    eRes = enWindowStyle.CreateDicom;
                    break;
                case "REQUESTLIST":
                    eRes = enWindowStyle.RequestList;
                    break;
                case "LOGSERVER":
                    eRes = enWindowStyle.LogServer;
                    break;
                case "GATEWAY":
                    eRes = enWindowStyle.CStore;
                    break;
                case "READLIST":
                    eRes = enWindowStyle.ReadList;
                    break;
                case "SELECTSCU":
                    eRes = enWindowStyle.SelectScu;
                    break;                    
            }

            return eRes;
        }
    }

    /// <summary>
    /// Study-level values kept as strings. Most properties carry the DICOM tag they hold as an
    /// eight-digit hex group and element in the trailing comment.
    /// </summary>
    public class DicomStudy 
    {
        public string StudyDateTime { get; set; }
        public string StudyDate { get; set; }           // 00080020
        public string StudyTime { get; set; }           // 00080030
        public string PatientID { get; set; }           // 00100020
        public string PatientName { get; set; }           // 00100010
        public string PatientSex { get; set; }           // 00100040
        public string PatientBirthDate { get; set; }           // 00100030
        public string StudyInstanceUID { get; set; }           // 0020000D
        public string StudyID { get; set; }           // 00200010
        public string ModalitiesInStudy { get; set; }           // 00080061
        public string AccessionNumber { get; set; }           // 00080050
        public string StudyDescription { get; set; }           // 00081030
        public string Images { get; set; }
        public string MedRef { get; set; }
        public string Reporte { get; set; }
    }
}
