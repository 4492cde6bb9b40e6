/*
 * Translates the Name enum to and from the camel-case keys used in command JSON. It also builds a
 * command string of the form {"command": ..., "args": {...}} from an enum command and alternating
 * key/value arguments.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace dorvevia.resource
{
    public class CRad
    {
        public enum Name { None, ServiceId, FacilityId, Facility, UserId, Email, _Id, Args, CmdGetServiceIdAndFacilityId, Cmd, Id, FacilityIds }
        public static Dictionary<Name, string> NameString = new Dictionary<Name, string>
        {
            { Name.None, "none" },
            { Name._Id, "_id" },
            { Name.ServiceId, "serviceId" },
            { Name.FacilityId, "facilityId" },
            { Name.Facility, "facility" },
            { Name.UserId, "userId" },
            { Name.Email, "email"},
            { Name.Args, "args"  },
            { Name.CmdGetServiceIdAndFacilityId, "getServiceIdAndFacilityId" },
            { Name.Cmd, "command" },
            { Name.Id, "id" },
            { Name.FacilityIds, "facilityIds" }

        };

        public static string GetName(Name eName)
        {
            string sName = "";
            if (NameString.ContainsKey(eName))
            {
                sName = NameString[eName];
            }
            return sName;
        }

        /// <summary>
        /// Reverse lookup: an unknown string gives Name.None, and so does "none" itself. The mapped
        /// strings are distinct, so FirstOrDefault finds the only match.
        /// </summary>
        public static Name GetName(string sName)
        {
            Name eName = Name.None;
            if (NameString.ContainsValue(sName))
            {
                eName = NameString.FirstOrDefault(x => x.Value == sName).Key;
            }
            return eName;
        }


        /// <summary>
        /// aoArg must alternate a Name and a string. For example,
        /// GetCmd(Name.CmdGetServiceIdAndFacilityId, Name.UserId, "u1") gives {"command":
        /// "getServiceIdAndFacilityId", "args": {"userId": "u1"}}, indented by ToString. An odd
        /// count reads past the end and throws, and a repeated key makes JObject.Add throw.
        /// </summary>
        public static string GetCmd(Name eCmd, params object[] aoArg)
        {
            JObject oCmd = new JObject();
            JObject oArgs = new JObject();
            oCmd.Add(GetName(Name.Cmd), GetName(eCmd));
            oCmd.Add(GetName(Name.Args), oArgs);
            int i;
            for (i = 0; i < aoArg.Length; i += 2)
            {
                var sName = GetName((Name)aoArg[i]);
                var sValue = (string)aoArg[i+1];
                oArgs.Add(sName, sValue);
            }
            return oCmd.ToString();
        }

    }
}
