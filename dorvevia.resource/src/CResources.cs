/*
 * Looks up images and icons in the assembly's resources by enum value, and returns message text
 * for a message enum. The image and icon name tables are built lazily on first use. Each getter
 * first makes sure its table exists, turns the enum into a resource key through it, and asks the
 * generated ResourceManager for the object. GetMessage reads MessageList and falls back to the
 * enum member's own name.
 */
using System.Drawing;
using dorvevia.resource.Properties;
using System.Collections;

namespace dorvevia.resource
{
    public class CResources
    {
        /// <summary>
        /// Explicit values stop at PagePrev32 = 232, so the unnumbered members continue from it:
        /// QueryNext is 233, up to WarningYellow at 238. Lookup uses the enum values as table keys,
        /// so the numbers never reach the resource names.
        /// </summary>
        public enum enImage
        {
            Error32 = 131,
            Info32 = 132,
            Question32 = 133,
            Warning32 = 134,
            PageNext16 = 211,
            PagePrev16 = 212,
            PageNext32 = 231,
            PagePrev32 = 232,
            QueryNext,
            QueryPrevious,
            CheckGreen,
            ErrorRed,
            HelpBlue,
            WarningYellow
        };

        /// <summary>
        /// Null until InitImage fills it. Keys are boxed enImage values and values are resource key
        /// strings.
        /// </summary>
        private static Hashtable ImageNames { get; set; }= null;
        public static Image GetImage(enImage eImage)
        {
            InitImage();
            Image oImage = null;
            // A value with no entry makes the indexer return null and ToString throw. Every
            // declared member has an entry.
            var sName = ImageNames[eImage].ToString();
            // GetObject gives null for a missing resource, and as gives null when the object is
            // not an Image, so callers can get null.
            oImage = Properties.Resources.ResourceManager.GetObject(sName) as Image;
            return oImage;
        }
        private static void InitImage()
        {
            if (ImageNames == null)
            {
                ImageNames = new Hashtable();
                ImageNames.Add(enImage.Error32, "Error32");
                ImageNames.Add(enImage.Info32, "Info32");
                ImageNames.Add(enImage.Question32, "Question32");
                ImageNames.Add(enImage.Warning32, "Warning32");
                ImageNames.Add(enImage.PageNext16, "PageNext16");
                ImageNames.Add(enImage.PagePrev16, "PagePrev16");
                ImageNames.Add(enImage.PageNext32, "PageNext32");
                ImageNames.Add(enImage.PagePrev32, "PagePrev32");
                ImageNames.Add(enImage.QueryNext, "QueryNext");
                ImageNames.Add(enImage.QueryPrevious, "QueryPrevious");
                ImageNames.Add(enImage.CheckGreen, "CheckGreen");
                ImageNames.Add(enImage.ErrorRed, "ErrorRed");
                ImageNames.Add(enImage.HelpBlue, "HelpBlue");
                ImageNames.Add(enImage.WarningYellow, "WarningYellow");
            }
        }


        /// <summary>
        /// CheckGreen through WarningYellow follow Warning32 and take the values 135 to 138.
        /// </summary>
        public enum enIcon
        {
            Error32 = 131,
            Info32 = 132,
            Question32 = 133,
            Warning32 = 134,
            CheckGreen,
            ErrorRed,
            HelpBlue,
            WarningYellow
        };

        private static Hashtable IconNames { get; set; } = null;
        public static Icon GetIcon(enIcon eIcon)
        {
            InitIcon();
            Icon oIcon = null;
            var sName = IconNames[eIcon].ToString();
            // As with images, a missing resource or an object that is not an Icon gives null.
            oIcon = Properties.Resources.ResourceManager.GetObject(sName) as Icon;
            return oIcon;
        }
        private static void InitIcon()
        {
            if (IconNames == null)
            {
                // Icon keys carry an Icon prefix, so they name resources separate from the images
                // that share the same enum name.
                IconNames = new Hashtable();
                IconNames.Add(enIcon.Error32, "IconError32");
                IconNames.Add(enIcon.Info32, "IconInfo32");
                IconNames.Add(enIcon.Question32, "IconQuestion32");
                IconNames.Add(enIcon.Warning32, "IconWarning32");
                IconNames.Add(enIcon.CheckGreen, "IconCheckGreen");
                IconNames.Add(enIcon.ErrorRed, "IconErrorRed");
                IconNames.Add(enIcon.HelpBlue, "IconHelpBlue");
                IconNames.Add(enIcon.WarningYellow, "IconWarningYellow");
            }
        }


        public enum enLanguage
        {
            English,Korean
        }
        private static Hashtable MessageList { get; set; } = new Hashtable();
        private static enLanguage Language { get; set; } = enLanguage.English;
        public enum enMesasge
        {
            None, Error, FileNotFound, EmptyValue, NoPixelData, NoTag, FillInForm ,EmptyCommand, NonexistentPath ,
            NotAppliedToDB,MoreThanOneValueExists, NotConnected, DuplicateCode, NoPermission,NoMatchingData,
            SystemError, NoResult, NoDatabase, MgsUnknowCommand, MgsUnknown, MgsNoDate,
            W_Scode, W_User, W_DupSession, W_SESSIONEXPIRED, W_File
        }
        /// <summary>
        /// Returns the MessageList text when present. Otherwise it returns the member name, so
        /// FileNotFound gives "FileNotFound".
        /// </summary>
        public static string GetMessage(enMesasge eMesasge)
        {
            string sMessage = "";
            if (MessageList.ContainsKey(eMesasge))
            {
                sMessage = MessageList[eMesasge].ToString();
            }
            else
            {
                sMessage = eMesasge.ToString();
            }
            return sMessage;
        }


    }
}
