/*
 * Accepts incoming DICOM associations and keeps the list of connected DicomClient objects.
 * OnAccept gives each connection its own id and download folder under SaveFolder, lists it and
 * raises OnClientConnect; OnClose drops each client that has disconnected and raises
 * OnClientDisonnect for it. All list changes happen under a lock on the list, and SaveFolder,
 * AETitle and MaxLength are copied into each new client when it is accepted.
 */
using System;
using System.Data.Odbc;

namespace DicomSharp
{
    internal class DicomServer : Network
	{
		public event ClientConnectEventHandler OnClientConnect;
		public delegate void ClientConnectEventHandler(string sClientId, string sDownloadFolder);

		public event ClientDisconnectEventHandler OnClientDisonnect;
		public delegate void ClientDisconnectEventHandler(string sClientId, string sDownloadFolder);
		
		private int ConnectCount{ 
			get{
				return m_nConnectCount;
			}
			set{
				m_nConnectCount = value;
			}
		}

		public string SaveFolder{
			get{
				return m_sSaveFolder;
			}
			set{
				m_sSaveFolder = value;
			}
		}

		/// <summary>
		/// Waits while OnAccept or OnClose changes the list (each holds its lock), so callers do not
		/// read the list while it changes. The index is not range-checked.
		/// </summary>
		public DicomClient GetClient(int index)
		{
            lock (clients)
            {
            if (canGet)
            {
                return (DicomClient)clients[index];
            }
            else
                return null;
            }
		}
		public string AETitle="";
        bool canGet = true;
		System.Collections.ArrayList clients = new System.Collections.ArrayList();
		public static String[] BaseDirs = new String[] { "" };
        public static OdbcConnection DBC = new OdbcConnection();
		//command options
		public uint MaxLength = 0;

        public override void OnAccept()
        {
            base.OnAccept();

		    DicomClient client = new DicomClient();
			client.CalledEntityTitle = AETitle;
            client.MaximumLength = MaxLength;

            ConnectCount = ConnectCount + 1;

			// Ids join a timestamp and the running count, shaped MMddHHmmssfff_3 for the third
			// connection, so two connections in one millisecond still differ.
			string sClientId = string.Format("{0}_{1}", DateTime.Now.ToString("MMddHHmmssfff"), ConnectCount);
			client.ClientId = sClientId;

            string sCurrentFolder = string.Format("{0}\\{1}", SaveFolder, sClientId);
            if(!System.IO.Directory.Exists(sCurrentFolder))
            {
                System.IO.Directory.CreateDirectory(sCurrentFolder);
            }

			client.Destination = sCurrentFolder;
			
			// The client joins the list only after Accept returns, and OnClientConnect fires after
			// that.
			Accept(client);
			lock (clients) clients.Add(client);

			if(OnClientConnect != null)
			{
				OnClientConnect(client.ClientId, client.Destination);
			}
        }
		
		public override void OnClose(Network client)
		{
			base.OnClose(client);
            lock (clients)
            {
            canGet = false;
			// After a removal i-- revisits the same index, since the next client has shifted into
			// it; every disconnected client is removed, not only the one passed in.
			for(int i = 0 ; i < clients.Count; i++)
			{
				DicomClient dicomclient = (DicomClient)clients[i];

				if(dicomclient.Connected == false)
				{
					clients.Remove(dicomclient);
					i--;

					if(OnClientDisonnect != null)
					{
						OnClientDisonnect(dicomclient.ClientId, dicomclient.Destination);
					}
				}
			}
            canGet = true;
            }
		}

		public void RemoveClient(DicomClient client)
		{
			lock (clients) clients.Remove(client);			
		}

		public int ClientCount{
			get{
				return clients.Count;
			}
		}

		private int m_nConnectCount = 0;
		private string m_sSaveFolder = "";
	}
}
