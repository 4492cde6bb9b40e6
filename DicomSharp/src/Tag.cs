/*
 * Looks up DICOM element definitions by 32-bit group/element ID. The first call with an empty
 * static list loads the tab-separated DICOM.tag file from the working directory, and a missing or
 * rowless file means loading is retried on every call. Repeating-group IDs are folded to wildcard
 * form, then a linear search returns the first match or null.
 */
using System;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Windows.Forms;


namespace DicomSharp
{
    class Tag
    {
        public static Tag FromID(UInt32 n)
        {
            if (elements.Count == 0)
            {
                if (File.Exists("DICOM.tag"))
                {
                    string line;
                    StreamReader sr = new StreamReader("DICOM.tag");
                    while ((line = sr.ReadLine()) != null)
                    {
                        string[] word = line.Split('\t');
                        // Rows with fewer than five fields, or with a first field not ten
                        // characters long, are skipped.
                        if (word.Length >= 5)
                        {
                            if (word[0].Length == 10)
                            {
                                // Skips two prefix characters, zeroes "xx" wildcards and parses
                                // the rest as hex, so "60xx0010" becomes 0x60000010.
                                Tag tag = new Tag() {
                                    ID = UInt32.Parse(word[0].Substring(2).Replace("xx", "00"), System.Globalization.NumberStyles.HexNumber),
                                    Name = word[1],
                                    VR = word[2].Split(','),
                                    VM = word[3]
                                };
                                if ( word[4] == "Y" )
                                    tag.RET = true;
                                else
                                    tag.RET = false;
                                elements.Add(tag);
                            }
                        }
                    }
                    sr.Close();
                }
            }

            // IDs 0x00203101..0x002031ff collapse to 0x00203100, and masking clears the group's
            // low byte for groups 0x50xx and 0x60xx, so 0x60120010 becomes 0x60000010.
            if (n > 0x203100 && n <= 0x2031ff)
                n = 0x203100;
            else if ((n > 0x5000ffff && n <= 0x50ffffff) || (n > 0x6000ffff && n <= 0x60ffffff))
                n = n & 0xff00ffff;
            foreach (Tag o in elements)
            {
                if (o.ID == n)
                    return o;
            }
            return null;
        }

        static ArrayList elements = new ArrayList();

        public UInt32 ID = 0;
        public String Name = "Unknown";
        public String[] VR = null;
        public bool RET = false;
        public String VM = "1";
    }
}
