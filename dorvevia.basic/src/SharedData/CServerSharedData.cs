/*
 * A process-wide static store of user sessions keyed by session key, plus a shared upgrade-folder
 * path. All callers see the same dictionary.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using dorvevia.resource;

namespace dorvevia.basic.SharedData
{
    public class CServerSharedData
    {


        // User Session
        public static bool IsSession(string sKey)
        {
            bool bR = false;
            if(UserSessionList.ContainsKey(sKey))
            {
                bR = true;
            }

            return bR;
        }

        public static bool SessionRemove(string sKey, out int nUserNo)
        {
            // When the key is unknown, nUserNo is 0 and the result is false. Otherwise the
            // session's user number is returned and the entry is removed.
            nUserNo = 0;
            bool bR = false;
            if (UserSessionList.ContainsKey(sKey))
            {
                CUserSession us = UserSessionList[sKey];
                nUserNo = us.UserNo;

                us = null;
                UserSessionList.Remove(sKey);
                bR = true;
            }

            return bR;
        }


        /*	OTHERS	*/
        public static Dictionary<string, CUserSession> UserSessionList
        {
            get;
            set;
        } = new Dictionary<string, CUserSession>();

        public static string UpgradeFolder
        {
            get;
            set;
        } = "";
    }
}
