/*
 * Implements a DICOM upper-layer peer that can both request and serve DIMSE services over one
 * association, by overriding the OnX callbacks of the Network base class. As a requester, sets
 * queued with AddData decide the presentation contexts proposed in OnConnect. OnReceiveAssociateAC
 * then sends one C-ECHO, C-STORE, C-FIND, C-GET or C-MOVE, chosen by the first queued set's SOP
 * class, and the responses either chain further stores or end in a release. As an acceptor,
 * OnReceiveAssociateRQ checks AE titles and contexts, and OnReceiveData reassembles command and
 * data fragments, writes incoming C-STORE data to files under Destination and hands requests to
 * the OnReceive handlers. The C-FIND, C-GET and C-MOVE handlers continue on a worker thread. The
 * association state, the pending command set and the fragment stream are kept between callbacks,
 * so each data fragment is read against the last complete command set.
 */
using System;
using System.IO;
using System.Text;
using System.Data.OleDb;
using System.Diagnostics;
using System.Collections;
using System.Threading;

namespace DicomSharp
{
	/// <summary>
	/// DicomClient 클래스
	/// </summary>
    class DicomClient : DicomSharp.Network
    {
        #region * 지역 변수

        /// <summary>
        /// Only exposed to callers through ClientId; nothing in this class reads it.
        /// </summary>
        private string m_sClientId = "";
        public string ClientId { get { return m_sClientId; } set { m_sClientId = value; } }


        /// <summary>
        /// Starts as this side's proposal, filled in OnConnect. As acceptor it is replaced by the
        /// peer's request in OnReceiveAssociateRQ, so after association every pid lookup searches
        /// the agreed contexts here. Slot 0 of each context's TransferSyntaxes holds the negotiated
        /// syntax.
        /// </summary>
        private Associate assoicate = new Associate(1);
		/// <summary>
		/// Worker thread for incoming C-FIND, C-GET and C-MOVE requests. OnReceiveCStoreRSP only
		/// chains further stores while this is still null.
		/// </summary>
		private System.Threading.Thread thread = null;
		/// <summary>
		/// Folder for received C-STORE files and temporary transcoded files. It defaults to the
		/// TEMP environment variable, is extended by each C-MOVE request, and is also sent as the
		/// move destination in SendCMoveRQ.
		/// </summary>
		public string Destination = System.Environment.GetEnvironmentVariable("TEMP");
		/// <summary>
		/// Sent as the move originator AE title in every C-STORE request built here.
		/// </summary>
		public string Originator = "";

		/// <summary>
		/// Upper half of Status. It is set from message IDs and from the remaining-suboperation
		/// counts of C-GET and C-MOVE responses, and cleared by a C-CANCEL.
		/// </summary>
		private ushort messageID = 0;
		/// <summary>
		/// Lower half of Status: the last DIMSE status received.
		/// </summary>
		private ushort responseST = 0;

		/// <summary>
		/// Sets to send as a requester, indexed by AddData's return value. A C-FIND request empties
		/// it, after which it collects each returned match.
		/// </summary>
		private ArrayList dataList = new ArrayList();

		/// <summary>
		/// The last fully received command set, kept until its data set has arrived so that data
		/// fragments are read against it. Null means no command is pending.
		/// </summary>
		private DicomSet commandSet = null;
		/// <summary>
		/// Collects the fragments of the current command or data set: a MemoryStream, or a
		/// FileStream on the output file for C-STORE data. A closed stream reports CanWrite false
		/// and is replaced on the next fragment.
		/// </summary>
		private Stream dataStream = null;

        #endregion

        #region * Event 정의

        /// <summary>
        /// Raised with the full path of each received C-STORE file once it is written and closed,
        /// before the file is parsed again.
        /// </summary>
        public delegate void ReceiveFileEvent( string sFileName );
        public event ReceiveFileEvent OnReceiveFile;

        #endregion

        #region * Public Functions

        /// <summary>
        /// Closes any half-received stream first so a C-STORE file is not left open, then drops the
        /// connection without sending an A-ABORT PDU.
        /// </summary>
        public void Abort()
        {
            if (dataStream != null)
            {
                dataStream.Close();
                dataStream = null;
            }

            if (Connected)
                Close();
        }

        /// <summary>
        /// Returns the set's index; in a store chain the set at index n goes out with message ID
        /// n+1.
        /// </summary>
        public int AddData(DicomSet ds)
        {
            return dataList.Add(ds);
        }

        /// <summary>
        /// Runs on the thread started by OnReceiveCFindRQ, with the identifier set as argument. It
        /// opens the shared DicomServer.DBC connection if needed and takes the ID of the context
        /// whose abstract syntax equals the set's SOP class, or 1 if none matches. It then reads
        /// the matching keys, normalises the date range and logs which query level the keys imply.
        /// Any exception is logged and closes the association.
        /// </summary>
        public virtual void DoCFind(Object data)
        {
            DicomSet set = (DicomSet)data;

            byte pid = 1;
            try
            {
                // The connection is shared, so it is opened only when it is not already open.
                if (DicomServer.DBC.State != System.Data.ConnectionState.Open)
                    DicomServer.DBC.Open();

                string pat_name = "";
                string pat_id = "";
                string study_uid = "";
                string date_from = "";
                string date_to = "";
                string modality = "";
                string series_uid = "";

                foreach (PresentationContext pc in assoicate.PresentationContexts)
                {
                    if (pc.AbstractSyntax == set.SOPClassUID)
                    {
                        pid = pc.ID;
                        break;
                    }
                }

                // Keys read: patient name, patient ID, study date, modality, modalities in study,
                // study and series instance UIDs, and scheduled procedure step start and end
                // dates.
                foreach (DicomRow row in set)
                {
                    if (row.Tag == 0x00100010)
                    {
                        pat_name = row.ToString();
                    }
                    else if (row.Tag == 0x00100020)
                    {
                        pat_id = row.ToString();
                    }
                    else if (row.Tag == 0x00080020)
                    {
                        // A study date sets both ends of the range; a later scheduled start or end
                        // date overrides the respective end.
                        date_to = date_from = row.ToString();
                    }
                    else if (row.Tag == 0x00080060)
                    {
                        modality = row.ToString();
                    }
                    else if (modality == "" && row.Tag == 0x00080061)
                    {
                        // Modalities in study only fills modality when no modality was seen before
                        // it, and takes the first value: "CT\MR" yields "CT". A later modality
                        // element still overwrites it.
                        modality = row.ToString().Split('\\')[0];
                    }
                    else if (row.Tag == 0x0020000d)
                    {
                        //StudyInstanceUID
                        study_uid = row.ToString();
                    }
                    else if (row.Tag == 0x0020000e)
                    {
                        //SeriesInstanceUID
                        series_uid = row.ToString();
                    }
                    else if (row.Tag == 0x00400002)
                    {
                        date_from = row.ToString();
                    }
                    else if (row.Tag == 0x00400004)
                    {
                        date_to = row.ToString();
                    }

                }

                // A value longer than 8 characters containing a hyphen is split into its two ends,
                // so "X-" searches from X onward. An empty left side becomes 00000000 and an empty
                // right side 99999999. A plain value X gives from = to = X, and with no date at
                // all the range is 00000000 to 99999999.
                if (date_from.Length > 8 && date_from.IndexOf('-') >= 0)
                {
                    string[] dates = date_from.Split('-');
                    if (dates[0] != "") date_from = dates[0]; else date_from = "00000000";
                    if (dates[1] != "") date_to = dates[1]; else date_to = "99999999";
                }
                else
                {
                    if (date_from == "") date_from = "00000000";
                    if (date_to == "")
                    {
                        if (date_from != "00000000")
                            date_to = date_from;
                        else
                            date_to = "99999999";
                    }
                }

                // A study UID takes precedence over a series UID. A study UID means series are
                // listed, a series UID alone means images, and neither means worklist entries.
                if (study_uid != "")
                {
                    ProcLog.WriteLog("CFind Response - ODBC - Search SeriesList");
                }
                else if (series_uid != "")
                {
                    ProcLog.WriteLog("CFind Response - ODBC - Search ImageList");
                }
                else
                {
                    ProcLog.WriteLog("CFind Response - ODBC - Search Worklist");
                }

                ProcLog.WriteLog("CFind Response - ODBC - Search Worklist 2");
            }
            catch (Exception ex)
            {
                ProcLog.WriteLog("CFind Response - ODBC - Search Worklist 3");

                ProcLog.WriteLog(ex.Message);
                Close();
            }
        }

        /// <summary>
        /// Runs on the worker thread started by OnReceiveCGetRQ, with the received identifier set
        /// as argument.
        /// </summary>
        public virtual void DoCGet(Object data)
        {
            ProcLog.WriteLog("CGet : Do");
        }

        /// <summary>
        /// Runs on the worker thread started by OnReceiveCMoveRQ, with the received identifier set
        /// as argument.
        /// </summary>
        public virtual void DoCMove(Object data)
        {
            ProcLog.WriteLog("CMove : Do");
        }

        /// <summary>
        /// The ArrayList indexer throws ArgumentOutOfRangeException for an index outside
        /// 0..DataCount-1.
        /// </summary>
        public DicomSet GetData(int index)
        {
            return (DicomSet)dataList[index];
        }

        #endregion

        #region * Overrided Functions

        /// <summary>
        /// Builds the proposed presentation contexts from the queued sets and then sends the
        /// A-ASSOCIATE-RQ, so AddData calls have to come before the connection is made.
        /// </summary>
        public override void OnConnect()
        {
            base.OnConnect();

            LogMessage("Connected.");

            PresentationContext pc = null;

            // A new context opens only when the SOP class differs from the previous set's, so IDs
            // run 1, 3, 5, odd as DICOM requires. Classes A, A, B, A give contexts 1=A, 3=B, 5=A.
            // Each context proposes the set's own transfer syntax plus implicit VR little endian
            // (1.2.840.10008.1.2).
            foreach (DicomSet ds in dataList)
            {
                if (pc == null)
                {
                    pc = new PresentationContext(1, 0, ds.SOPClassUID);
                    pc.TransferSyntaxes.Add(ds.TransferSyntaxUID);
                    if (ds.TransferSyntaxUID != "1.2.840.10008.1.2")
                        pc.TransferSyntaxes.Add("1.2.840.10008.1.2");
                    assoicate.PresentationContexts.Add(pc);
                }
                else if (pc.AbstractSyntax != ds.SOPClassUID)
                {
                    pc = new PresentationContext((byte)(pc.ID + 2), 0, ds.SOPClassUID);
                    pc.TransferSyntaxes.Add(ds.TransferSyntaxUID);
                    if (ds.TransferSyntaxUID != "1.2.840.10008.1.2")
                        pc.TransferSyntaxes.Add("1.2.840.10008.1.2");
                    assoicate.PresentationContexts.Add(pc);
                }
            }

            // With nothing queued, a single Verification context (1.2.840.10008.1.1) is proposed,
            // so that OnReceiveAssociateAC can send a C-ECHO on it.
            if (pc == null)
            {
                pc = new PresentationContext(1, 0, "1.2.840.10008.1.1");
                pc.TransferSyntaxes.Add("1.2.840.10008.1.2");
                assoicate.PresentationContexts.Add(pc);
            }

            // A C-GET requester takes the SCP role for the storage classes, or the archive sends
            // no images back on this association.
            string sFirstClass = dataList.Count > 0 ? ((DicomSet)dataList[0]).SOPClassUID : "";
            // The two classes tested are the Patient Root and Study Root Query/Retrieve GET
            // classes. Every proposed storage context, with prefix 1.2.840.10008.5.1.4.1.1., is
            // listed for the SCP role.
            if (sFirstClass == "1.2.840.10008.5.1.4.1.2.1.3" || sFirstClass == "1.2.840.10008.5.1.4.1.2.2.3")
            {
                foreach (PresentationContext rq in assoicate.PresentationContexts)
                {
                    if (rq.AbstractSyntax.StartsWith("1.2.840.10008.5.1.4.1.1.")) assoicate.ScpRoles.Add(rq.AbstractSyntax);
                }
            }

			// Sent in the A-ASSOCIATE-RQ as this side's implementation class UID.
			assoicate.ImplementationClassUID = "82.31.715.4551";

            SendAssociateRQ(assoicate);
        }

        /// <summary>
        /// The abort source and reason are only logged, and the connection is closed without a
        /// reply.
        /// </summary>
        public override void OnReceiveAbort(byte source, byte reason)
        {
            base.OnReceiveAbort(source, reason);

            LogMessage("Aborted: " + source + ", " + reason);

            Close();
        }

        /// <summary>
        /// Narrows each proposed context to the syntax the acceptor chose, then starts the single
        /// operation the first queued set asks for.
        /// </summary>
        public override void OnReceiveAssociateAC(Associate ac)
        {
            base.OnReceiveAssociateAC(ac);

            LogMessage("Associated: " + assoicate.CalledEntityTitle);

            // Contexts are matched by ID. An accepted context (result 0) keeps only the acceptor's
            // transfer syntax in slot 0 and a refused one keeps "", which is the slot SendCStoreRQ
            // and OnReceiveData read. Each matched answer is removed from ac's list, and the break
            // that follows stops the inner enumeration over the changed list.
            foreach (PresentationContext rq in assoicate.PresentationContexts)
            {
                foreach (PresentationContext pc in ac.PresentationContexts)
                {
                    if (pc.ID == rq.ID)
                    {
                        rq.TransferSyntaxes.Clear();
                        if (pc.Result == 0)
                        {
                            rq.TransferSyntaxes.Add(pc.TransferSyntaxes[0]);
                        }
						else
						{
							rq.TransferSyntaxes.Add( "" );
						}
                        ac.PresentationContexts.Remove(pc);
                        break;
                    }
                }
            }

            // The acceptor's maximum PDU length bounds the PDV size used by SendCStoreRQ.
            assoicate.MaximumLength = ac.MaximumLength;

            // Only the first queued set decides. No set sends a C-ECHO, a storage class starts a
            // chain of C-STOREs continued in OnReceiveCStoreRSP, and worklist or Patient/Study
            // Root FIND classes send a C-FIND. GET and MOVE classes send their requests, and any
            // other class releases at once. Every request here uses context ID 1 and message ID 1.
            if (dataList == null || dataList.Count == 0)
            {
                ProcLog.WriteLog("QR ECHO-S");
                SendCEchoRQ(1, "1.2.840.10008.1.1", 1);
                ProcLog.WriteLog("QR ECHO-E");
            }
            else
            {
                DicomSet set = (DicomSet)dataList[0];
                if (set.SOPClassUID.StartsWith("1.2.840.10008.5.1.4.1.1."))
                {
                    ProcLog.WriteLog("QR CSTORE-S");
                    SendCStoreRQ(1, set.SOPClassUID, 1, 0, set.SOPInstanceUID, Originator, 1, set);
                    ProcLog.WriteLog("QR CSTORE-E");
                }
                else if (set.SOPClassUID == "1.2.840.10008.5.1.4.31"
                    || set.SOPClassUID == "1.2.840.10008.5.1.4.1.2.1.1"
                    || set.SOPClassUID == "1.2.840.10008.5.1.4.1.2.2.1")
                {
                    ProcLog.WriteLog("QR CFIND-S");
                    SendCFindRQ(1, set.SOPClassUID, 1, 0, set);
                    ProcLog.WriteLog("QR CFIND-E");
                }
                else if (set.SOPClassUID == "1.2.840.10008.5.1.4.1.2.1.3"
                        || set.SOPClassUID == "1.2.840.10008.5.1.4.1.2.2.3")
                {
                    ProcLog.WriteLog("RQ CGET-S");
                    SendCGetRQ(1, set.SOPClassUID, 1, 0, set);
                    ProcLog.WriteLog("RQ CGET-E");
                }
                else if (set.SOPClassUID == "1.2.840.10008.5.1.4.1.2.1.2"
                        || set.SOPClassUID == "1.2.840.10008.5.1.4.1.2.2.2")
                {
                    ProcLog.WriteLog("RQ CMOVE-S");
                    // Destination is passed as the move destination AE title, the same field that
                    // otherwise names the folder for received files.
                    SendCMoveRQ(1, set.SOPClassUID, 1, 0, Destination, set);
                    ProcLog.WriteLog("RQ CMOVE-E");
                }
                else
                {
                    ProcLog.WriteLog("RQ RELEASE-S");
                    SendReleaseRQ();
                    ProcLog.WriteLog("RQ RELEASE-E");
                }
            }

        }

        public override void OnReceiveAssociateRJ(byte result, byte source, byte reason)
        {
            base.OnReceiveAssociateRJ(result, source, reason);

            LogMessage("Rejected: " + result + ", " + source + ", " + reason);

            // The request was never sent, so it is not read back as a response.
            dataList.Clear();

            Close();
        }

        /// <summary>
        /// Accepts or rejects an incoming association. A configured called or calling AE title must
        /// match the peer's, ignoring case, while an empty one accepts any. Rejections are
        /// permanent and from the service user, with reason 7 (called AE title not recognized) or 3
        /// (calling AE title not recognized).
        /// </summary>
        public override void OnReceiveAssociateRQ(Associate rq)
        {
            base.OnReceiveAssociateRQ(rq);

            if (assoicate.CalledEntityTitle != "" &&
                assoicate.CalledEntityTitle.ToUpper() != rq.CalledEntityTitle.ToUpper())
            {
                SendAssociateRJ(1, 1, 7);
                LogMessage("Reject: Called AE Title is not recognized - " + rq.CalledEntityTitle );
            }
            else if (assoicate.CallingEntityTitle != "" &&
                assoicate.CallingEntityTitle.ToUpper() != rq.CallingEntityTitle.ToUpper())
            {
                SendAssociateRJ(1, 1, 3);
                LogMessage("Reject: Calling AE Title is not recognized - " + rq.CallingEntityTitle );
            }
            else
            {
				LogMessage( "Associate: " + rq.CallingEntityTitle );

                foreach (PresentationContext pc in rq.PresentationContexts)
                {
					// Storage, Query/Retrieve, Verification and Modality Worklist FIND are
					// accepted; any other abstract syntax gets result 3, abstract syntax not
					// supported.
					if (!pc.AbstractSyntax.StartsWith("1.2.840.10008.5.1.4.1.1.")
						&& !pc.AbstractSyntax.StartsWith("1.2.840.10008.5.1.4.1.2.")
						&& pc.AbstractSyntax != "1.2.840.10008.1.1"
						&& pc.AbstractSyntax != "1.2.840.10008.5.1.4.31")
					{
						pc.Result = 3;
						LogMessage("Reject: " + pc.AbstractSyntax);
					}
					else
		            {
                        pc.Result = 0; // the RQ's reserved byte was read into Result; 0 accepts
                        // Slot 0 is overwritten with the first implicit (1.2.840.10008.1.2) or
                        // explicit (1.2.840.10008.1.2.1) VR little endian syntax in the peer's
                        // order. If neither is proposed, slot 0 keeps the peer's first syntax.
                        for (int i = 0; i < pc.TransferSyntaxes.Count; i++)
                        {
                            if ((String)pc.TransferSyntaxes[i] == "1.2.840.10008.1.2")
                            {
                                pc.TransferSyntaxes[0] = "1.2.840.10008.1.2";
                                break;
                            }
                            else if ((String)pc.TransferSyntaxes[i] == "1.2.840.10008.1.2.1")
                            {
                                pc.TransferSyntaxes[0] = "1.2.840.10008.1.2.1";
                                break;
                            }
                        }
                    }
                }

                // A locally set MaximumLength replaces the peer's value before the request is
                // adopted; 0 keeps the peer's.
                if (assoicate.MaximumLength > 0)
                    rq.MaximumLength = assoicate.MaximumLength;

                // From here on the peer's contexts, with their results and chosen syntaxes, serve
                // as the association state for all pid lookups.
                assoicate = rq;

                SendAssociateAC(assoicate);
            }
        }

		/// <summary>
		/// Acts only while a worker thread is running, and then just zeroes messageID, which clears
		/// the upper half of Status. No response is sent.
		/// </summary>
		public virtual void OnReceiveCCancelRQ(byte pid, ushort mid)
		{
	        LogMessage("CCancel Request.");

			if( thread != null && thread.IsAlive == true )
			{
				messageID = 0;
			}
		}

		public virtual void OnReceiveCEchoRQ(byte pid, String sopClass, ushort mid)
        {
            LogMessage("CEcho Request.");
            // Always answers with success (status 0) on the same context and message ID.
            SendCEchoRSP(pid, sopClass, mid, 0);
        }

        /// <summary>
        /// An echo is the last operation this side starts, so the association is released whatever
        /// the status.
        /// </summary>
        public virtual void OnReceiveCEchoRSP(byte pid, String sopClass, ushort mid, ushort status)
        {
            LogMessage("CEcho Response: " + status);
            SendReleaseRQ();
        }
        // C-find
        public virtual void OnReceiveCFindRQ(byte pid, String sopClass, ushort mid, ushort prioirty, DicomSet ds)
        {
            LogMessage("CFind Request: " + sopClass);
			// Starting a thread lets OnReceiveData return while DoCFind works. A second request
			// replaces the thread field.
			messageID = mid;
			thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(DoCFind));
			thread.Start(ds);
        }

        /// <summary>
        /// 0xFF00 and 0xFF01 are the pending statuses, each carrying one match that is kept in
        /// dataList. Any other status ends the query and releases the association.
        /// </summary>
        public virtual void OnReceiveCFindRSP(byte pid, String sopClass, ushort mid, ushort status, DicomSet ds)
        {
            LogMessage("CFind Response: " + sopClass + ", " + status);
            if (ds != null)
                dataList.Add(ds);

            if (status != 0xFF00 && status != 0xFF01)
            {
                SendReleaseRQ();
            }
        }

		public virtual void OnReceiveCGetRQ( byte pid, String sopClass, ushort mid, ushort prioirty, DicomSet ds )
		{
			LogMessage("CGet Request: " + CallingEntityTitle );
			messageID = mid;
			thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(DoCGet));
			thread.Start(ds);
		}

		/// <summary>
		/// Only 0xFF00 counts as pending for C-GET; any other status releases.
		/// </summary>
		public virtual void OnReceiveCGetRSP(byte pid, String sopClass, ushort mid, ushort status, ushort rc, ushort cc, ushort fc, ushort wc, DicomSet ds)
		{
			LogMessage("CGet Response: " + status + ", " + rc + ", " + cc + ", " + fc + ", " + wc);
			// rc, the remaining sub-operations, replaces messageID, so the high half of Status
			// reads that count rather than a message ID.
			messageID = rc;
			responseST = status;

			if (status != 0xFF00)
			{
				SendReleaseRQ();
			}
		}

		/// <summary>
		/// Each request appends one more folder to Destination, so two moves on one object nest.
		/// With Destination "T" and dest " A/B.C ", the trimmed name splits into A, B and C, giving
		/// "T\A_B_C".
		/// </summary>
		public virtual void OnReceiveCMoveRQ(byte pid, String sopClass, ushort mid, ushort prioirty, String dest, DicomSet ds)
		{
			LogMessage("CMove Request: " + dest );
			messageID = mid;
			// The peer names the move destination; as a folder it is kept inside Destination.
			Destination = Destination + "\\" + String.Join("_", dest.Trim().Split('\\', '/', '.'));
			thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(DoCMove));
			thread.Start(ds);
		}

		/// <summary>
		/// Handled like a C-GET response: rc and status go into Status, and anything but 0xFF00
		/// releases.
		/// </summary>
		public virtual void OnReceiveCMoveRSP(byte pid, String sopClass, ushort mid, ushort status, ushort rc, ushort cc, ushort fc, ushort wc, DicomSet ds)
		{
			LogMessage("CMove Response: " + status + ", " + rc + ", " + cc + ", " + fc + ", " + wc);
			messageID = rc;
			responseST = status;

			if (status != 0xFF00)
			{
				SendReleaseRQ();
			}
		}

		/// <summary>
		/// Reached from the data phase of OnReceiveData after the file has been written and
		/// OnReceiveFile raised. The parsed set is only disposed and success returned. A set that
		/// could not be parsed (null) is answered with 0xC000, a failure status.
		/// </summary>
		public virtual void OnReceiveCStoreRQ(byte pid, String sopClass, ushort mid, ushort prioirty, String sopInstance, String origin, ushort oid, DicomSet ds)
        {
            if (ds != null)
            {
                LogMessage("CStore Request: " + sopClass + ", " + sopInstance);

                ds.Dispose();

                SendCStoreRSP(pid, sopClass, mid, 0, sopInstance);
            }
            else
            {
                LogMessage("CStore Error: " + sopClass + ", " + sopInstance);
                SendCStoreRSP(pid, sopClass, mid, 0xc000, sopInstance);
            }
        }

        /// <summary>
        /// Continues a store chain: the response to message ID n sends dataList[n], so sets go out
        /// in AddData order with IDs 1, 2, 3. With three sets, the response to ID 3 has mid &gt;=
        /// DataCount and releases. The chain runs only while thread is null, that is, while this
        /// side has served no C-FIND, C-GET or C-MOVE request.
        /// </summary>
        public virtual void OnReceiveCStoreRSP(byte pid, String sopClass, ushort mid, ushort status, String sopInstance)
        {
            LogMessage("CStore Response: " + sopClass + ", " + status + ", " + sopInstance);
            messageID = mid;
            responseST = status;

            if (thread == null)
            {
                if (mid < DataCount)
                {
                    DicomSet ds = (DicomSet)dataList[mid];
                    byte pc = pid;

                    // The responding context ID is reused when the class matches. Otherwise the
                    // first context proposing the set's class is taken, and if there is none the
                    // old ID stays.
                    if (ds.SOPClassUID != sopClass)
                    {
                        foreach (PresentationContext rq in assoicate.PresentationContexts)
                        {
                            if (rq.AbstractSyntax == ds.SOPClassUID)
                            {
                                pc = rq.ID;
                                break;
                            }
                        }
                    }

                    SendCStoreRQ(pc, ds.SOPClassUID, (ushort)(mid + 1), 0, ds.SOPInstanceUID, Originator, 1, ds);
                }
                else
                {
                    SendReleaseRQ();
                }
            }
        }

		/// <summary>
		/// OnReceiveData 함수...
		/// </summary>
		/// <param name="pid"> presentation context id </param>
		/// <param name="mch"> 수신 받은 command field </param>
		/// <param name="data"> 
        ///   1. command field(dicomSet) - data를 memory에 저장
        ///   2. command result(command + (data)) - memory or file에서  dicomset이나 data업로드..
        /// </param>
        public override void OnReceiveData(byte pid, byte mch, byte[] data)
        {
            ProcLog.WriteLog("OnReceive Data#1");

            // Bit 0 of mch marks a command fragment and bit 1 the last fragment of a message. The
            // locals below are reset on every call, so the command set is parsed again for each
            // data fragment.
            base.OnReceiveData(pid, mch, data);

            string sopClass = "";
            ushort commandField = 0;
            ushort messageId = 0;

            ushort priority = 0;

            // Defaults to 0x0101, no data set, when the command set lacks that element.
            ushort dataSetType = 0x0101;
            ushort status = 0;

            string sopUID = "";
            string origin = "";
            ushort oid = 0;

            ushort rc = 0;
            ushort cc = 0;
            ushort fc = 0;
            ushort wc = 0;

            string dest = "";

            // command set
            if ((mch & 0x01) == 0x01)
            {
                ProcLog.WriteLog("OnReceive Data#2");

                if (dataStream == null || dataStream.CanWrite == false)
                {
                    dataStream = new MemoryStream();
                }

                if (data != null)
                {
                    dataStream.Write(data, 0, data.Length);
                }

                if ((mch & 0x02) == 0x02)
                {
                    dataStream.Position = 0;
                    // Command sets are encoded in implicit VR little endian whatever the context,
                    // so that syntax is used here.
                    commandSet = DicomSet.FromStream(dataStream, "1.2.840.10008.1.2");
                    dataStream.Close();
                    dataStream = null;

                    if (commandSet == null)
                    {
                        LogMessage("Invalid Command Set.");
                        // Aborts as service provider (source 2) with reason 6, invalid PDU
                        // parameter value.
                        SendAbort(0x02, 6);
                        Close();
                        return;
                    }

                    // When both 0x0110 and 0x0120 are present, whichever comes later in the set
                    // wins.
                    foreach (DicomRow row in commandSet)
                    {
                        switch (row.ElementNumber)
                        {
                            // got MessageID
                            case 0x110:
                            case 0x120:
                                messageId = row.ToUInt16();
                                break;
                            // got MOVE Destination
                            case 0x600:
                                dest = row.ToString();
                                break;
                                // got SOPClassUID
                            case 0x02:
                                sopClass = row.ToString();
                                break;
                            // got CommandField : response or request
                            case 0x100:
                                commandField = row.ToUInt16();
                                break;
                            // got Priority
                            case 0x700:
                                priority = row.ToUInt16();
                                break;
                            // got data set type
                            case 0x800: 
                                dataSetType = row.ToUInt16();
                                break;
                            // got status
                            case 0x900: 
                                status = row.ToUInt16();
                                break;
                            // got remaining sub operation
                            case 0x1020:
                                rc = row.ToUInt16();
                                break;
                            // got complete sub operation
                            case 0x1021:
                                cc = row.ToUInt16();
                                break;
                            // got failed sub operation
                            case 0x1022:
                                fc = row.ToUInt16();
                                break;
                            // got warning sub operation
                            case 0x1023:
                                wc = row.ToUInt16();
                                break;
                            // got identifier
                            case 0x1000:
                                sopUID = row.ToString();
                                break;
                            // got move originator AE title
                            case 0x1030: 
                                origin = row.ToString();
                                break;
                            // got move originator message ID
                            case 0x1031: 
                                oid = row.ToUInt16();
                                break;
                        }
                    }
                    ProcLog.WriteLog("Receive Data : " + commandField.ToString("X4"));

                    // Requests that carry a data set do nothing yet and are dispatched when their
                    // last data fragment arrives. Responses with data set type 0x0101 are
                    // dispatched here; other responses wait for their data.
                    switch (commandField)
                    {
                        // get data-upload
                        case 0x01: //C-STORE-Request
                        case 0x10: //C-GET-Request
                        case 0x20: //C-FIND-Request server 쿼리 이벤트
                        case 0x21: //C-MOVE-Request
                            break;
                        // ECHO  : async type Request 
                        case 0x30: //C-ECHO-Request
                            OnReceiveCEchoRQ(pid, sopClass, messageId);
                            break;
                        // result : all response
                        case 0x8001:
                            // C-STORE responses are dispatched at once, whatever their data set
                            // type.
                            OnReceiveCStoreRSP(pid, sopClass, messageId, status, sopUID);
                            break;
                        case 0x8010:
                            if (dataSetType == 0x0101)
                                OnReceiveCGetRSP(pid, sopClass, messageId, status, rc, cc, fc, wc, null);
                            break;
                        case 0x8020:
                            if (dataSetType == 0x0101)
                                OnReceiveCFindRSP(pid, sopClass, messageId, status, null);
                            break;
                        case 0x8021:
                            if (dataSetType == 0x0101)
                                OnReceiveCMoveRSP(pid, sopClass, messageId, status, rc, cc, fc, wc, null);
                            break;
                        case 0x8030:
                            OnReceiveCEchoRSP(pid, sopClass, messageId, status);
                            break;
                        // C-CANCEL is recognised by its command field alone.
                        case 0x0FFF: //C-CANCEL-Request
                            OnReceiveCCancelRQ(pid, messageId);
                            break;
                        
                        default:
                            ProcLog.WriteLog("Unexpected Command:" + commandField);
                            // Any other command field aborts with reason 5, unexpected PDU
                            // parameter.
                            SendAbort(0x02, 5);
                            break;
                    }
                }
            }

            // Command set 처리 종료후 이벤트(업로드) 업무 처리
            else    
            {
                // Data with no preceding command set is answered with reason 2, unexpected PDU,
                // and the connection is closed.
                if (commandSet == null)
                {
                    ProcLog.WriteLog("Unexpected Data:");
                    SendAbort(0x02, 2);
                    Close();
                } 
                else
                {
                    foreach (DicomRow row in commandSet)
                    {
                        switch (row.ElementNumber)
                        {
                            // got MessageID
                            case 0x110:
                            case 0x120:
                                messageId = row.ToUInt16();
                                break;
                            // got MOVE Destination
                            case 0x600:
                                dest = row.ToString();
                                break;
                            // got SOPClassUID
                            case 0x02:
                                sopClass = row.ToString();
                                break;
                            // got CommandField : response or request
                            case 0x100:
                                commandField = row.ToUInt16();
                                break;
                            // got Priority
                            case 0x700:
                                priority = row.ToUInt16();
                                break;
                            // got data set type
                            case 0x800:
                                dataSetType = row.ToUInt16();
                                break;
                            // got status
                            case 0x900:
                                status = row.ToUInt16();
                                break;
                            // got remaining sub operation
                            case 0x1020:
                                rc = row.ToUInt16();
                                break;
                            // got complete sub operation
                            case 0x1021:
                                cc = row.ToUInt16();
                                break;
                            // got failed sub operation
                            case 0x1022:
                                fc = row.ToUInt16();
                                break;
                            // got warning sub operation
                            case 0x1023:
                                wc = row.ToUInt16();
                                break;
                            // got identifier
                            case 0x1000:
                                sopUID = row.ToString();
                                break;
                            // got move originator AE title
                            case 0x1030:
                                origin = row.ToString();
                                break;
                            // got move originator message ID
                            case 0x1031:
                                oid = row.ToUInt16();
                                break;
                        }
                    }

                    ProcLog.WriteLog("OnReceive Data#3");
                    // upload data
                    if (dataStream == null || dataStream.CanWrite == false)
                    {
                        ProcLog.WriteLog("OnReceive Data#4");

                        // The first data fragment opens the stream. Non-store data goes to memory,
                        // while C-STORE data is written straight to a file.
                        if (commandField != 0x01)
                        {
                            dataStream = new MemoryStream();
                        }
                        // store request의 경우..
                        else
                        {
                            // A store without an affected SOP instance UID gets one made from the
                            // current time as year.month.day.hour.minute.second.millisecond,
                            // without zero padding.
                            if (sopUID == "")
                            {
                                DateTime dt = DateTime.Now;
                                sopUID = String.Format("{0}.{1}.{2}.{3}.{4}.{5}.{6}",
                                    dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
                            }

                            // sop instannce UID로 파일 생성
                            DicomSet tds = null;

                            // The context's negotiated syntax is taken for the new set, or "" if
                            // pid matches no context. tds.Save writes the initial file content,
                            // and the stream is then opened at its end so the received bytes
                            // follow it.
                            foreach (PresentationContext pc in assoicate.PresentationContexts)
                            {
                                if (pc.ID == pid)
                                {
                                    tds = new DicomSet(sopClass, sopUID, (String)pc.TransferSyntaxes[0]);
                                    break;
                                }
                            }

                            if (tds == null)  tds = new DicomSet(sopClass, sopUID, "");
                            // The peer's UID names the file, so its separators are taken out to keep the file in Destination.
                            String fn = Destination + "\\" + DateTime.Now.ToString("HHmmssfff") + String.Join("_", sopUID.Split('\\', '/'));
                            // Destination may not exist yet, for example a new C-MOVE subfolder,
                            // so it is created on first use.
                            if (!Directory.Exists(Destination))
                            {
                                Directory.CreateDirectory(Destination);
                            }

                            ProcLog.WriteLog(string.Format("{0}:{1}", "OnReceiveData", fn));
                            tds.Save(fn);

                            // FileShare.None keeps the file exclusive until the last fragment
                            // closes it.
                            dataStream = new FileStream(fn, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                            dataStream.Seek(0, SeekOrigin.End);
                        }
                    }

                    if (data != null)
                    {
                        dataStream.Write(data, 0, data.Length);
                    }

                    if ((mch & 0x02) == 0x02)
                    {
                        // The context's negotiated syntax decodes the data set; implicit VR little
                        // endian is used when pid matches no context.
                        String tfn = "1.2.840.10008.1.2";
                        foreach (PresentationContext pc in assoicate.PresentationContexts)
                        {
                            if (pc.ID == pid)
                            {
                                tfn = (String)pc.TransferSyntaxes[0];
                                break;
                            }
                        }

                        DicomSet tds = null;
                        if (commandField == 0x01)
                        {
                            // For stores the stream is closed before the event is raised and
                            // FromFile runs, so handlers and the parser can open the file.
                            tfn = ((FileStream)dataStream).Name;
                            dataStream.Close();
                            OnReceiveFile?.Invoke(tfn);
                            tds = DicomSet.FromFile(tfn);
                        }
                        else
                        {
                            // Memory Stream.
                            dataStream.Position = 0;
                            // Non-store data sets are parsed from memory with the command's SOP
                            // class and the chosen syntax.
                            tds = DicomSet.FromStream(dataStream, sopClass, tfn);
                            dataStream.Close();
                        }

                        // DicomSet data set
                        switch (commandField)
                        {
                            case 0x01:
                                OnReceiveCStoreRQ(pid, sopClass, messageId, priority, sopUID, origin, oid, tds);
                                break;
                            case 0x10:
                                OnReceiveCGetRQ(pid, sopClass, messageId, priority, tds);
                                break;
                            case 0x20:
                                OnReceiveCFindRQ(pid, sopClass, messageId, priority, tds);
                                break;
                            case 0x21:
                                OnReceiveCMoveRQ(pid, sopClass, messageId, priority, dest, tds);
                                break;
                            case 0x8010:
                                OnReceiveCGetRSP(pid, sopClass, messageId, status, rc, cc, fc, wc, tds);
                                break;
                            case 0x8020:
                                OnReceiveCFindRSP(pid, sopClass, messageId, status, tds);
                                break;
                            case 0x8021:
                                OnReceiveCMoveRSP(pid, sopClass, messageId, status, rc, cc, fc, wc, tds);
                                break;
                            default:
                                LogMessage("Unexpected Command: " + commandField);
                                SendAbort(0x02, 5);
                                return;
                        }

                        // Clearing both ends the message, so a data PDV arriving without a new
                        // command set is treated as unexpected.
                        dataStream = null;
                        commandSet = null;
                    }
                }
            }
        }

        /// <summary>
        /// The peer confirmed the release, so only the connection is left to close.
        /// </summary>
        public override void OnReceiveReleaseRP()
        {
            base.OnReceiveReleaseRP();

            LogMessage( "Released: " + CalledEntityTitle );

            Close();
        }

        /// <summary>
        /// Answers the peer's release request before closing, so the peer gets an orderly release.
        /// </summary>
        public override void OnReceiveReleaseRQ()
        {
            base.OnReceiveReleaseRQ();

            LogMessage( "Release: " + CallingEntityTitle );

            SendReleaseRP();

            Close();
        }

		/// <summary>
		/// An unrecognised PDU type closes the connection without sending an abort.
		/// </summary>
		public override void OnReceiveUnknown(byte type, byte[] buffer)
        {
            base.OnReceiveUnknown(type, buffer);

            LogMessage("Unknown PDU Type: " + type);

            Close();
        }

        #endregion

        #region * PDU Functions

        /// <summary>
        /// Builds a C-CANCEL-RQ with command field 0x0FFF, the cancelled message ID in 0x0120 and
        /// no data set. The group length row (0x0000, UL) is inserted last at index 0, with
        /// set.Length read before insertion, so it counts only the elements after it. Every Send
        /// method here follows this order and sends the command in one PDV flagged 0x03, a complete
        /// command.
        /// </summary>
        public void SendCCancelRQ(byte pid, ushort mid)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x0FFF);
            set.Add(row);
            row = new DicomRow(0x0120, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            row.SetValue((ushort)0x0101); // No dataset present
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            ms.Close();
        }

        /// <summary>
        /// C-ECHO-RQ: command field 0x0030, message ID in 0x0110 and data set type 0x0101, meaning
        /// none.
        /// </summary>
        public void SendCEchoRQ(byte pid, String sopClass, ushort mid)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopClass);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x0030);
            set.Add(row);
            row = new DicomRow(0x0110, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            row.SetValue((ushort)0x0101);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            ms.Close();
        }

        /// <summary>
        /// C-ECHO-RSP: command field 0x8030, the answered ID in 0x0120 and the status in 0x0900.
        /// </summary>
        public void SendCEchoRSP(byte pid, String sopClass, ushort mid, ushort status)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopClass);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x8030);
            set.Add(row);
            row = new DicomRow(0x0120, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            row.SetValue((ushort)0x0101);
            set.Add(row);
            row = new DicomRow(0x0900, "US", 2);
            row.SetValue(status);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            ms.Close();
        }

        /// <summary>
        /// C-FIND-RQ: data set type 0x0000 announces an identifier, sent next as a single data PDV
        /// flagged 0x02 (last fragment). Clearing dataList afterwards leaves it for the matches
        /// collected by OnReceiveCFindRSP.
        /// </summary>
        public void SendCFindRQ(byte pid, String sopCalss, ushort mid, ushort priority, DicomSet ds)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopCalss);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x0020);
            set.Add(row);
            row = new DicomRow(0x0110, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0700, "US", 2);
            row.SetValue(priority);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            row.SetValue((ushort)0x0000);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            // The same MemoryStream is truncated to zero length and reused for the data set.
            ms.SetLength(0);
            ds.Save(ms);
            SendData(pid, 0x02, ms.ToArray());

            ms.Close();

            dataList.Clear();
        }

        /// <summary>
        /// C-FIND-RSP: with a match, data set type is 0x0000 and the identifier follows. With null,
        /// typically the final response, the type is 0x0101 and no data PDV is sent.
        /// </summary>
        public void SendCFindRSP(byte pid, String sopClass, ushort mid, ushort status, DicomSet ds)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopClass);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x8020);
            set.Add(row);
            row = new DicomRow(0x0120, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            if (ds != null)
                row.SetValue((ushort)0x0000);
            else
                row.SetValue((ushort)0x0101);
            set.Add(row);
            row = new DicomRow(0x0900, "US", 2);
            row.SetValue(status);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            ms.SetLength(0);
            if (ds != null)
            {
                ds.Save(ms);
                SendData(pid, 0x02, ms.ToArray());
            }
            ms.Close();
        }

        /// <summary>
        /// C-GET-RQ with command field 0x0010. Data set type 0x0102 also signals a data set, as any
        /// value other than 0x0101 does, so ds must not be null.
        /// </summary>
        public void SendCGetRQ(byte pid, String sopClass, ushort mid, ushort priority, DicomSet ds)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopClass);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x0010);
            set.Add(row);
            row = new DicomRow(0x0110, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0700, "US", 2);
            row.SetValue(priority);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            row.SetValue((ushort)0x0102);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            ms.SetLength(0);
            ds.Save(ms);
            SendData(pid, 0x02, ms.ToArray());

            ms.Close();
        }

        /// <summary>
        /// C-GET-RSP, carrying the remaining, completed, failed and warning sub-operation counts in
        /// 0x1020 to 0x1023.
        /// </summary>
        public void SendCGetRSP(byte pid, String sopClass, ushort mid, ushort status, ushort rc, ushort cc, ushort fc, ushort wc, DicomSet ds)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopClass);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x8010);
            set.Add(row);
            row = new DicomRow(0x0120, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            if (ds != null)
                row.SetValue((ushort)0x0000);
            else
                row.SetValue((ushort)0x0101);
            set.Add(row);
            row = new DicomRow(0x0900, "US", 2);
            row.SetValue(status);
            set.Add(row);
            row = new DicomRow(0x1020, "US", 2);
            row.SetValue(rc);
            set.Add(row);
            row = new DicomRow(0x1021, "US", 2);
            row.SetValue(cc);
            set.Add(row);
            row = new DicomRow(0x1022, "US", 2);
            row.SetValue(fc);
            set.Add(row);
            row = new DicomRow(0x1023, "US", 2);
            row.SetValue(wc);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            ms.SetLength(0);
            if (ds != null)
            {
                ds.Save(ms);
                SendData(pid, 0x02, ms.ToArray());
            }
            ms.Close();
        }

        /// <summary>
        /// C-MOVE-RQ: dest goes into the move destination element (0x0600, AE), and the identifier
        /// follows as data.
        /// </summary>
        public void SendCMoveRQ(byte pid, String sopClass, ushort mid, ushort priority, String dest, DicomSet ds)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopClass);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x0021);
            set.Add(row);
            row = new DicomRow(0x0110, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0700, "US", 2);
            row.SetValue(priority);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            row.SetValue((ushort)0x0102);
            set.Add(row);
            row = new DicomRow(0x0600, "AE", 0);
            row.SetValue(dest);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            ms.SetLength(0);
            ds.Save(ms);
            SendData(pid, 0x02, ms.ToArray());

            ms.Close();
        }

        /// <summary>
        /// C-MOVE-RSP, the same layout as C-GET-RSP but with command field 0x8021.
        /// </summary>
        public void SendCMoveRSP(byte pid, String sopClass, ushort mid, ushort status, ushort rc, ushort cc, ushort fc, ushort wc, DicomSet ds)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopClass);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x8021);
            set.Add(row);
            row = new DicomRow(0x0120, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            if (ds != null)
                row.SetValue((ushort)0x0000);
            else
                row.SetValue((ushort)0x0101);
            set.Add(row);
            row = new DicomRow(0x0900, "US", 2);
            row.SetValue(status);
            set.Add(row);
            row = new DicomRow(0x1020, "US", 2);
            row.SetValue(rc);
            set.Add(row);
            row = new DicomRow(0x1021, "US", 2);
            row.SetValue(cc);
            set.Add(row);
            row = new DicomRow(0x1022, "US", 2);
            row.SetValue(fc);
            set.Add(row);
            row = new DicomRow(0x1023, "US", 2);
            row.SetValue(wc);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            ms.SetLength(0);
            if (ds != null)
            {
                ds.Save(ms);
                SendData(pid, 0x02, ms.ToArray());
            }
            ms.Close();
        }

        /// <summary>
        /// Sends one C-STORE-RQ: the command set first, then the data set in PDVs no larger than
        /// the negotiated size, ending with an empty PDV flagged as last.
        /// </summary>
        public void SendCStoreRQ(byte pid, String sopClass, ushort mid, ushort priority, String sopInstance, String origin, ushort oid, DicomSet ds)
        {
            FileStream fs = null;

            String tfn = "1.2.840.10008.1.2";
            foreach (PresentationContext pc in assoicate.PresentationContexts)
            {
                if (pc.ID == pid)
                {
                    tfn = (String)pc.TransferSyntaxes[0];
                    // When the context's syntax differs from the set's own and the set is not
                    // explicit VR little endian, the set is re-encoded into a temporary file
                    // Destination\sopInstance and sent from there. Otherwise rows are encoded on
                    // the fly with tfn.
                    if ((tfn != ds.TransferSyntaxUID)	&& (ds.TransferSyntaxUID != "1.2.840.10008.1.2.1"))
                    {
                        fs = new FileStream(Destination + "\\" + sopInstance, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                        ds.Save(fs, tfn);
                        fs.Position = 0;
                        LogMessage("Convert Image from " + ds.TransferSyntaxUID + " to " + tfn);
                    }
                    break;
                }
            }

            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopClass);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x0001);
            set.Add(row);
            row = new DicomRow(0x0110, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0700, "US", 2);
            row.SetValue(priority);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            row.SetValue((ushort)0x0000);
            set.Add(row);
            row = new DicomRow(0x1000, "UI", 0);
            row.SetValue(sopInstance);
            set.Add(row);
            row = new DicomRow(0x1030, "AE", 0);
            row.SetValue(origin);
            set.Add(row);
            row = new DicomRow(0x1031, "US", 2);
            row.SetValue(oid);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            // command set - commmand를 전송
            SendData(pid, 0x03, ms.ToArray());

            ms.Close();

            // PDV 하나에 담을 최대 데이터 길이
            int dslength = 16372;
            // The payload stays 12 bytes below the peer's maximum length: 4096 gives 4084. Outside
            // 13..16383, including 0, it stays at 16372, which is 16384 - 12.
            if (assoicate.MaximumLength > 12 && assoicate.MaximumLength < 16384)
                dslength = (int)assoicate.MaximumLength - 12;

            if (fs != null)
            {
                byte[] bytes = new byte[dslength];

                // A 40000-byte file with 16372-byte PDVs goes out as 16372, 16372 and 7256 bytes;
                // the last chunk gets its own smaller array.
                while (fs.Position < fs.Length)
                {
                    if ((fs.Position + dslength) > fs.Length)
                        bytes = new byte[fs.Length - fs.Position];
                    fs.Read(bytes, 0, bytes.Length);

                    SendData(pid, 0x00, bytes); // PDVs(data) 전송
                }
                // The null PDV flagged 0x02 marks the end of the data set.
                SendData(pid, 0x02, null);
                fs.Close();

                // The temporary file is deleted after its stream is closed; the on-the-fly path
                // leaves no file.
                File.Delete(fs.Name);
            }
            else   
            {
                byte[] bytes = new byte[dslength];
                int index = 0;

                // Each row's encoding is copied byte by byte into the buffer, and a full PDV is
                // sent whenever index reaches dslength, so rows can straddle PDVs.
                foreach (DicomRow row1 in ds)
                {
                    byte[] rowBytes = row1.ToArray(tfn);

                    for (int i = 0; i < rowBytes.Length;)
                    {
                        bytes[index++] = rowBytes[i++];

                        // PDV paketting
                        if (index == dslength)
                        {
                            SendData(pid, 0x00, bytes);

                            index = 0;
                        }
                    }

                    // A row of at least 0x10000 bytes with a defined length whose encoding came
                    // back as at most 12 bytes has its value fetched in pieces with GetValue. The
                    // first piece fills the current buffer, then full dslength chunks follow, and
                    // a short final chunk moves to the buffer start for the next row. With
                    // dslength 16372 and index 100, 16272 bytes complete the PDV, then offsets
                    // 16272 and 32644 onward are read. 0xFFFFFFFF, undefined length, is excluded.
                    if ((row1.Length >= 0x10000) && (row1.Length < 0xFFFFFFFF) && (rowBytes.Length <= 12))
                    {
                        Array.Copy(row1.GetValue(0, dslength - index, 0), 0, bytes, index, dslength - index);
                        SendData(pid, 0x00, bytes);

                        for (int i = dslength - index; i < row1.Length; i += dslength)
                        {
                            rowBytes = row1.GetValue(i, dslength, 0);
                            // A null chunk ends the value with an empty buffer.
                            if (rowBytes == null)
                            {
                                index = 0;
                                break;
                            }
                            else if (rowBytes.Length < dslength)
                            {
                                Array.Copy(rowBytes, 0, bytes, 0, rowBytes.Length);
                                index = rowBytes.Length;
                                break;
                            }

                            SendData(pid, 0x00, rowBytes);
                        }
                    }
                }
                // Whatever is left in the buffer goes out as a final short PDV before the empty
                // last-fragment marker.
                if (index > 0)
                {
                    byte[] rest = new byte[index];
                    Array.Copy(bytes, 0, rest, 0, index);

                    SendData(pid, 0x00, rest);
                }
                SendData(pid, 0x02, null);
            }
        }

        /// <summary>
        /// C-STORE-RSP with no data set, echoing the instance UID in 0x1000.
        /// </summary>
        public void SendCStoreRSP(byte pid, String sopClass, ushort mid, ushort status, String sopInstance)
        {
            DicomSet set = new DicomSet();

            DicomRow row = new DicomRow(0x02, "UI", 0);
            row.SetValue(sopClass);
            set.Add(row);
            row = new DicomRow(0x0100, "US", 2);
            row.SetValue((ushort)0x8001);
            set.Add(row);
            row = new DicomRow(0x0120, "US", 2);
            row.SetValue(mid);
            set.Add(row);
            row = new DicomRow(0x0800, "US", 2);
            row.SetValue((ushort)0x0101);
            set.Add(row);
            row = new DicomRow(0x0900, "US", 2);
            row.SetValue(status);
            set.Add(row);
            row = new DicomRow(0x1000, "UI", 0);
            row.SetValue(sopInstance);
            set.Add(row);
            row = new DicomRow(0x00000, "UL", 4);
            row.SetValue((uint)set.Length);
            set.Insert(0, row);

            MemoryStream ms = new MemoryStream();
            set.Save(ms);

            SendData(pid, 0x03, ms.ToArray());

            ms.Close();
        }

        #endregion

        #region * Static Functions

        /// <summary>
        /// Prepares and runs an external command. It deletes every file directly in path's folder,
        /// without touching subfolders, and writes txt to path in the system default encoding. When
        /// opt is given and scr.prototype exists, scr is rewritten from that template, and cmd is
        /// then started with "-s:" plus scr, blocking until it exits. path must contain a
        /// backslash, otherwise Substring throws.
        /// </summary>
        public static void SendTextFile(String path, String txt, String cmd, String scr, string[] opt)
        {
            int p = path.LastIndexOf('\\');
            String fd = path.Substring(0, p);

            if (!Directory.Exists(fd))
            {
                Directory.CreateDirectory(fd);
            }

            String[] fl = Directory.GetFiles(fd);

            foreach (String f in fl)
            {
                File.Delete(f);
            }

            // FileMode.Create creates the file or truncates an existing one.
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            byte[] bytes = Encoding.Default.GetBytes(txt);
            fs.Write(bytes, 0, bytes.Length);
            fs.Close();

            if (File.Exists(scr + ".prototype") && opt != null)
            {
                StreamReader sr = new StreamReader(scr + ".prototype", Encoding.Default);
                String str = sr.ReadToEnd();
                for (int i = 0; i < opt.Length; i++)
                {
                    // Placeholders are numbered: with opt {"x", "y"}, every "[0]" becomes x and
                    // every "[1]" becomes y.
                    str = str.Replace("[" + i + "]", opt[i]);
                }
                sr.Close();

                StreamWriter sw = new StreamWriter(scr, false, Encoding.Default);
                sw.Write(str);
                sw.Close();
            }

            ProcessStartInfo psi = new ProcessStartInfo(cmd, "-s:" + scr);
            Process p1 = Process.Start(psi);
            p1.WaitForExit();
        }

		#endregion

		#region * Exports

		/// <summary>
		/// The AE titles live on the association object, so they must be set before OnConnect sends
		/// the request. After an accepted incoming request they return the peer's values.
		/// </summary>
		public String CalledEntityTitle
		{
			get { return assoicate.CalledEntityTitle; }
			set { assoicate.CalledEntityTitle = value; }
		}

		public String CallingEntityTitle
		{
			get { return assoicate.CallingEntityTitle; }
			set { assoicate.CallingEntityTitle = value; }
		}

		/// <summary>
		/// After a C-FIND request this counts the collected matches; otherwise it counts the queued
		/// sets.
		/// </summary>
		public int DataCount
		{
			get { return dataList.Count; }
		}

		/// <summary>
		/// Set before connecting to cap the PDVs this side sends. As acceptor, a non-zero value
		/// replaces the peer's in the accept.
		/// </summary>
		public UInt32 MaximumLength
		{
			get { return assoicate.MaximumLength; }
			set { assoicate.MaximumLength = value;	}
		}

		/// <summary>
		/// Packs messageID into the high 16 bits and the last status into the low 16. A pending
		/// C-MOVE response with 3 remaining gives 3 * 0x10000 + 0xFF00 = 0x0003FF00.
		/// </summary>
		public UInt32 Status
		{
			get { return messageID * 0x10000u + responseST; }
		}

		#endregion
	}
}// namespace
