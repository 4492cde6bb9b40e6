/*
 * Wraps a DicomServer, relaying its connect and disconnect callbacks through this class's own
 * events. Start and Stop open and close listening and report through CResult objects.
 */
using System;
using DORVEVIA.Cysania;

namespace DicomSharp
{
    public class CStoreServerClass
    {
        public event ClientConnectEventHandler OnClientConnect;
        public
            event ClientDisconnectEventHandler OnClientDisconnect;

        private DicomServer Server1
        {
            get { return m_oServer; }
            set { m_oServer = value; }
        }

        private DicomServer m_oServer = new DicomServer();

        //constructor
        public CStoreServerClass()
        {
            // Wired once per instance. Each server callback re-raises the matching public event
            // with the same client id and folder, and does nothing when there are no subscribers.
            Server1.OnClientConnect += new DicomServer.ClientConnectEventHandler(Server1_OnClientConnect);
            Server1.OnClientDisonnect += new DicomServer.ClientDisconnectEventHandler(Server1_OnClientDisonnect);
        }

        private void Server1_OnClientDisonnect(string sClientId, string sDownloadFolder)
        {
            //client was disconnected from the server
            if (OnClientDisconnect != null)
                OnClientDisconnect(sClientId, sDownloadFolder);
        }

        private void Server1_OnClientConnect(string sClientId, string sDownloadFolder)
        {
            //client connected
            if (OnClientConnect != null)
                OnClientConnect(sClientId, sDownloadFolder);
        }

        public delegate void ClientConnectEventHandler(string sClientId, string sDownloadFolder);

        public delegate void ClientDisconnectEventHandler(string sClientId, string sDownloadFolder);

        public DORVEVIA.Cysania.CResult Start(string sIp, int nPort, string sSaveFolder)
        {
            CResult oResult = new CResult();
            try
            {
                // The save folder is assigned before Listen is called. An exception from either
                // step is caught and recorded in the returned result instead of propagating.
                Server1.SaveFolder = sSaveFolder;
                Server1.Listen(sIp, nPort, 100);
            }
            catch (Exception oError)
            {
                oResult.AddError("DicomSharp.Start", oError);
            }

            return oResult;
        }

        public DORVEVIA.Cysania.CResult Stop()
        {
            CResult oResult = new CResult();

            // Unlike Start, there is no try block here. The returned result never holds errors,
            // and an exception from Close reaches the caller.
            this.Server1.Close();

            return oResult;
        }
    }
}
