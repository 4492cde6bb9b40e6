/*
 * Reads a DICOM data set from a file, a stream or a downloaded file into a flat, ordered list of
 * DicomRow elements, and writes it back, optionally converting it to another transfer syntax.
 * FromFile parses the group 2 meta header only to learn the transfer syntax UID. FromStream then
 * decodes every element that follows and keeps the source stream in the set for later reads.
 * Nesting is never stored as a tree: a row with undefined length (uint.MaxValue) opens a level and
 * a delimitation row closes one, so lookups, pixel data handling and conversions all recount that
 * depth while walking the list. Save(string, string) writes the preamble and meta header, then
 * Save(Stream, string) re-encodes rows, decodes PackBits or JPEG pixel data into native pixels, or
 * encodes frames through RawToJ2K; when it returns 0, the caller rewrites the file unconverted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using System.Net;

namespace DicomSharp
{
    /// <summary>
    /// Rows are kept in stream order in the CollectionBase list, and position carries meaning: the
    /// contents of an undefined-length sequence or item follow its opening row directly and end at
    /// a delimitation row. The set holds the stream it was parsed from until Dispose.
    /// </summary>
    class DicomSet : CollectionBase, IDisposable
    {
        /// <summary>
        /// Native entry points used by the conversions. GetRawData turns a JPEG buffer into raw
        /// pixels, which the code hands back through MemFree. RawToJ2K turns raw pixels into a
        /// buffer prefixed by its 4-byte size, which the code hands back through FreeMemory. The
        /// code always frees each buffer through the function of the library that returned it.
        /// </summary>
        [DllImport("raw2jpeg")] public static extern void FreeMemory(IntPtr pb);
        [DllImport("jpeg2raw")] public static extern IntPtr GetRawData(IntPtr pb, uint dwLen);
        [DllImport("jpeg2raw")] public static extern IntPtr MemAlloc(uint size);
        [DllImport("jpeg2raw")] public static extern void MemFree(IntPtr pb);
        [DllImport("raw2jpeg")] public static extern IntPtr RawToJ2K(IntPtr rawData, uint rawLen, int width, int height, int bpp, int lossless, int ratio, int quality, int layers, int levels, int progression, int swap);

        /// <summary>
        /// Stream offset at which FromStream began reading rows; ReadBytes(offset, count) counts
        /// its offset from here.
        /// </summary>
        private long dataPosition;
        /// <summary>
        /// Source stream handed over by FromStream. Dispose closes it, and both ReadBytes overloads
        /// return null once it is null.
        /// </summary>
        private Stream dataStream;
        /// <summary>
        /// sopClass and sopInstance cache the SOP class and instance UIDs, with an empty string
        /// meaning not yet known. transferSyntax names the encoding the rows are held in; it
        /// decides how Save(Stream) and Length encode them and whether Save(path, tid) converts.
        /// </summary>
        private string sopClass, sopInstance, transferSyntax;

        /// <summary>
        /// Shared by every set in the process, with -1 meaning unset. For the .4.91 target, Save
        /// fills unset values from files in the working directory, then falls back to 10 for the
        /// ratio and 0 for the quality. Whatever is chosen stays for every later save in the
        /// process.
        /// </summary>
        public static int CompressionQuality = -1;
        public static int CompressionRatio = -1;

        /// <summary>
        /// Empty set in implicit VR little endian with no stream behind it, so both ReadBytes
        /// overloads return null.
        /// </summary>
        public DicomSet()
        {
            dataStream = null;
            dataPosition = 0;
            sopClass = "";
            sopInstance = "";
            transferSyntax = "1.2.840.10008.1.2";
        }

        /// <summary>
        /// The class and instance UIDs are taken as given. A null or empty tid keeps the implicit
        /// VR little endian default; any other string becomes the transfer syntax without any
        /// check.
        /// </summary>
        public DicomSet(string cid, string iid, string tid)
        {
            dataStream = null;
            dataPosition = 0;
            sopClass = "";
            sopInstance = "";
            transferSyntax = "1.2.840.10008.1.2";

            sopClass = cid;
            sopInstance = iid;
            if (tid != null && tid != "")
            {
                transferSyntax = tid;
            }
        }

        /// <summary>
        /// Appends at the end and returns the index the CollectionBase list reports. Order matters,
        /// since a row's nesting depth comes from the undefined-length and delimitation rows before
        /// it.
        /// </summary>
        public int Add(DicomRow de)
        {
            return List.Add(de);
        }

        /// <summary>
        /// Closes and drops the source stream. A second call does nothing because the field is then
        /// null. The rows stay in the list.
        /// </summary>
        public void Dispose()
        {
            if (dataStream != null)
            {
                dataStream.Close();
                dataStream.Dispose();
                dataStream = null;
            }
        }

        /// <summary>
        /// Returns null when the file can't be opened or read, and also when a meta header value
        /// claims more bytes than remain in the file.
        /// </summary>
        public static DicomSet FromFile(string path)
        {
            FileStream file = null;
            try
            {
                // Read sharing lets other readers open the same file while the set holds it open.
                file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                if (!file.CanRead)
                {
                    file.Close();
                    file = null;
                }
            }
            catch
            {
                file = null;
            }
            if (file == null)
            {
                return null;
            }
            // A file of 132 bytes or less, or one without DICM at offset 128, is read from offset
            // 0 as a data set with no preamble. Otherwise reading goes on right after the marker.
            if (file.Length > 132)
            {
                byte[] b = new byte[132];
                file.Read(b, 0, 132);
                if (System.Text.Encoding.ASCII.GetString(b, 128, 4) != "DICM")
                {
                    file.Position = 0;
                }
            }
            // Used when no meta header names a syntax; it is the UID the code labels implicit VR
            // little endian elsewhere.
            string uid = "1.2.840.10008.1.2";
            byte[] m = new byte[8];
            // Meta header rows are always read as explicit VR little endian. They are parsed only
            // to find element 0x0010 and are never added to a set, so Save later writes its own
            // meta header.
            while (file.Position + 8 <= file.Length)
            {
                DicomRow de;

                file.Read(m, 0, 8);
                de = new DicomRow();
                // Little endian tag assembly: bytes 0x02 0x00 0x10 0x00 give group 0x0002 and
                // element 0x0010.
                de.GroupNumber = (ushort)(m[0] + m[1] * 256);
                de.ElementNumber = (ushort)(m[2] + m[3] * 256);

                // The first row outside group 2 ends the meta header. Stepping back 8 bytes leaves
                // that row for FromStream to read as its first row.
                if (de.GroupNumber != 2)
                {
                    file.Position -= 8;
                    break;
                }

                de.VR = System.Text.Encoding.ASCII.GetString(m, 4, 2);
                // OB uses the long form: two reserved bytes, then a 4-byte length read over
                // m[4..7]. Other VRs keep a 2-byte length in m[6..7], so bytes 0x0A 0x00 give 10.
                if (de.VR == "OB")
                {
                    file.Read(m, 4, 4);
                    de.Length = ((uint)m[4] + (uint)m[5] * 256 + (uint)m[6] * 65536 + (uint)m[7] * 16777216);
                }
                else
                {
                    de.Length = ((uint)m[6] + (uint)m[7] * 256);
                }

                // The next header is read from the current position, so the loop depends on
                // SetValue leaving the stream after the value. A zero length reads no value.
                if (de.Length > 0 && de.Length < uint.MaxValue)
                {
                    if (de.Length > file.Length - file.Position)
                    {
                        return null;
                    }
                    de.SetValue(file, file.Position, (int)de.Length, 1);
                }
                // The group is already known to be 2 here. A second row with this element number
                // would replace the earlier UID.
                if (de.ElementNumber == 0x0010)
                {
                    uid = de.ToString();
                }
            }

            // The open stream is handed to the parsed set. It is closed here only when parsing
            // fails; otherwise it stays open until the set is disposed.
            DicomSet dicomSet = FromStream(file, uid);
            if (dicomSet == null)
            {
                file.Close();
            }
            return dicomSet;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to implicit VR little endian, explicit VR little endian and explicit VR
        /// big endian, the same numbering Save uses for order. Any other value returns null without
        /// reading.
        /// </summary>
        public static DicomSet FromStream(System.IO.Stream input, int order)
        {
            DicomSet dicomSet = null;
            if (order == 0)
            {
                return FromStream(input, "1.2.840.10008.1.2");
            }
            if (order == 1)
            {
                return FromStream(input, "1.2.840.10008.1.2.1");
            }
            if (order == 2)
            {
                dicomSet = FromStream(input, "1.2.840.10008.1.2.2");
            }
            return dicomSet;
        }

        /// <summary>
        /// Parses rows from the current position to the end of the stream into a new set that
        /// records uid as its syntax. The list stays flat: a defined-length value, even a sequence
        /// or an item, is taken whole by SetValue, while an undefined length adds a row with no
        /// value whose contents follow as separate rows. A value of odd length, or one longer than
        /// what remains, prints its tag and length and makes the method return null. Any uid other
        /// than the two uncompressed ones tested below, compressed ones included, is parsed as
        /// explicit VR little endian.
        /// </summary>
        public static DicomSet FromStream(System.IO.Stream input, string uid)
        {
            DicomSet dicomSet = new DicomSet();
            DicomRow de = null;
            byte[] m = new byte[8];
            // Passed to SetValue: 0 for implicit VR little endian, 1 for explicit little endian
            // and 2 for explicit big endian.
            int order = 0;

            dicomSet.dataStream = input;
            // Recorded so ReadBytes(offset, count) can address bytes relative to where the data
            // set began.
            dicomSet.dataPosition = input.Position;
            dicomSet.transferSyntax = uid;

            while (input.Position < input.Length)
            {
                input.Read(m, 0, 8);
                de = new DicomRow();

                if (uid == "1.2.840.10008.1.2")
                {	//	Implicit VR Little Endian
                    de.GroupNumber = (ushort)(m[0] + m[1] * 256);
                    de.ElementNumber = (ushort)(m[2] + m[3] * 256);
                    de.VR = "";

                    // Implicit VR carries no VR in the stream, so it comes from Tag.FromID. When
                    // that gives no tag or no VR list, the VR stays empty.
                    Tag tag = Tag.FromID(de.Tag);
                    if (tag != null && tag.VR != null)
                    {
                        de.VR = tag.VR[0];

                        // When the tag allows more than one VR, the choice rests on BitsAllocated
                        // and PixelRepresentation rows already parsed at top level. For example,
                        // BitsAllocated 16 turns a first choice of OB into OW, and
                        // PixelRepresentation 1 turns US into SS. Without those rows the defaults
                        // are 8 bits and unsigned.
                        if (tag.VR.Length > 1)
                        {
                            ushort bitsAllocated = 8, pixelReprentation = 0;
                            int fragments = 0;
                            // fragments is the nesting depth. It goes up at each undefined-length
                            // row and down at each delimitation row, so values inside sequences
                            // can't set the two pixel attributes.
                            foreach (DicomRow a in dicomSet)
                            {
                                if (fragments == 0 && a.Tag == 0x00280100)
                                {
                                    bitsAllocated = a.ToUInt16();
                                }
                                else if (fragments == 0 && a.Tag == 0x00280103)
                                {
                                    pixelReprentation = a.ToUInt16();
                                }
                                else if (a.Length == uint.MaxValue)
                                {
                                    fragments++;
                                }
                                else if (a.Tag == 0xFFFEE0DD || a.Tag == 0xFFFEE00D)
                                {
                                    fragments--;
                                }
                            }
                            if (tag.VR[0] == "OB" && bitsAllocated > 8)
                            {
                                de.VR = "OW";
                            }
                            else if (tag.VR[0] == "OW" && bitsAllocated <= 8)
                            {
                                de.VR = "OB";
                            }
                            else if (tag.VR[0] == "US" && pixelReprentation > 0)
                            {
                                de.VR = "SS";
                            }
                        }
                    }
                    // Implicit VR always uses a 4-byte length: bytes 0x10 0x00 0x00 0x00 give 16,
                    // and four 0xFF bytes give uint.MaxValue, the undefined length.
                    de.Length = ((uint)m[4] + (uint)m[5] * 256 + (uint)m[6] * 65536 + (uint)m[7] * 16777216);
                }
                else if (uid != "1.2.840.10008.1.2.2")
                {	//	Explicit VR Little Endian
                    de.GroupNumber = (ushort)(m[0] + m[1] * 256);
                    de.ElementNumber = (ushort)(m[2] + m[3] * 256);

                    // Item and delimitation tags in group 0xFFFE have no VR field, so the 4 bytes
                    // after the tag are the length.
                    if (de.GroupNumber == 0xFFFE)
                    {	//	Item
                        de.VR = "";
                        de.Length = ((uint)m[4] + (uint)m[5] * 256 + (uint)m[6] * 65536 + (uint)m[7] * 16777216);
                    }
                    else
                    {	//	Normal
                        de.VR = System.Text.Encoding.ASCII.GetString(m, 4, 2);
                        // These VRs use the long form: after the two reserved bytes, 4 more bytes
                        // are read over m[4..7] as a 4-byte length. Other VRs store a 2-byte
                        // length in m[6..7].
                        if (de.VR == "OB" || de.VR == "OW" || de.VR == "OF" || de.VR == "UT" || de.VR == "UN" || de.VR == "SQ")
                        {
                            input.Read(m, 4, 4);
                            de.Length = ((uint)m[4] + (uint)m[5] * 256 + (uint)m[6] * 65536 + (uint)m[7] * 16777216);
                        }
                        else
                        {
                            de.Length = ((uint)m[6] + (uint)m[7] * 256);
                        }
                    }

                    order = 1;
                }
                else
                {	//	Explicit VR Big Endian
                    // Big endian reverses each field: bytes 0x00 0x28 0x00 0x10 give group 0x0028
                    // and element 0x0010, and lengths are assembled starting from the last byte.
                    de.GroupNumber = (ushort)(m[1] + m[0] * 256);
                    de.ElementNumber = (ushort)(m[3] + m[2] * 256);

                    if (de.GroupNumber == 0xFFFE)
                    {	//	Item
                        de.VR = "";
                        de.Length = ((uint)m[7] + (uint)m[6] * 256 + (uint)m[5] * 65536 + (uint)m[4] * 16777216);
                    }
                    else
                    {	//	Normal
                        de.VR = System.Text.Encoding.ASCII.GetString(m, 4, 2);
                        if (de.VR == "OB" || de.VR == "OW" || de.VR == "OF" || de.VR == "UT" || de.VR == "UN" || de.VR == "SQ")
                        {
                            input.Read(m, 4, 4);
                            de.Length = ((uint)m[7] + (uint)m[6] * 256 + (uint)m[5] * 65536 + (uint)m[4] * 16777216);
                        }
                        else
                        {
                            de.Length = ((uint)m[7] + (uint)m[6] * 256);
                        }
                    }

                    order = 2;
                }

                // Delimiters are stored with length 0 whatever the stream said, so no bytes are
                // taken as their value.
                if (de.Tag == 0xFFFEE0DD || de.Tag == 0xFFFEE00D)
                {	//	SequenceDelimitationItem & ItemDelimitationItem
                    de.Length = 0;
                }
                else if (de.Length > 0 && de.Length < uint.MaxValue)
                {
                    // A value must fit in the rest of the stream and have even length. A length of
                    // 7, or one larger than the bytes left, aborts the whole parse.
                    if (de.Length > input.Length - input.Position || de.Length % 2 == 1)
                    {
                        Console.WriteLine(string.Format("{0:X} {1}", de.Tag, de.Length));
                        return null;
                    }
                    de.SetValue(input, input.Position, (int)de.Length, order);
                }
                // Undefined-length rows and delimiters are added too; later loops count them to
                // tell top-level rows from nested ones.
                dicomSet.Add(de);

                // Checked at every depth, so the last such row in the stream wins, even one inside
                // a sequence.
                if (de.Tag == 0x00080016)
                {
                    dicomSet.sopClass = de.ToString();
                }
                else if (de.Tag == 0x00080018)
                {
                    dicomSet.sopInstance = de.ToString();
                }
            }
            return dicomSet;
        }

        /// <summary>
        /// Parses with tuid, then replaces the SOP class UID with cuid, which the next Save(path,
        /// tid) writes into the meta header.
        /// </summary>
        public static DicomSet FromStream(System.IO.Stream input, string cuid, string tuid)
        {
            DicomSet set = FromStream(input, tuid);
            if (set != null) set.sopClass = cuid;
            return set;
        }

        /// <summary>
        /// Downloads only when fileName does not exist yet, so an existing local file is reused as
        /// it is. The folder is taken as the text before the last backslash and created if it is
        /// missing. Errors from the main download are not caught here. The companion fileName +
        /// ".0.jpg" is fetched only if it is absent, and any error while fetching it is ignored.
        /// </summary>
        public static DicomSet FromWeb(string address, string fileName)
        {
            if (!File.Exists(fileName))
            {
                int p = fileName.LastIndexOf('\\');
                if (p > 0 && !Directory.Exists(fileName.Substring(0, p)))
                {
                    Directory.CreateDirectory(fileName.Substring(0, p));
                }

                System.Net.WebClient client = new System.Net.WebClient();
                client.DownloadFile(address, fileName);

                //	Download Annotation
                try
                {
                    if (!File.Exists(fileName + ".0.jpg"))
                    {
                        client.DownloadFile(address + ".0.jpg", fileName + ".0.jpg");
                    }
                }
                catch
                {
                }
                client.Dispose();
            }
            return FromFile(fileName);
        }

        /// <summary>
        /// Linear search that returns the first row with the tag at any depth, nested rows
        /// included, unlike this[uint]. A missing tag gives 0, which can't be told apart from a
        /// stored 0.
        /// </summary>
        public short GetInt16(uint tag)
        {
            foreach (DicomRow de in this)
            {
                if (de.Tag == tag)
                {
                    return de.ToInt16();
                }
            }
            return 0;
        }

        /// <summary>
        /// Same first-match search at any depth; a missing tag gives 0.
        /// </summary>
        public int GetInt32(uint tag)
        {
            foreach (DicomRow de in this)
            {
                if (de.Tag == tag)
                {
                    return de.ToInt32();
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns an empty string both for a missing tag and for a row whose value is empty.
        /// </summary>
        public string GetString(uint tag)
        {
            foreach (DicomRow de in this)
            {
                if (de.Tag == tag)
                {
                    return de.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// First match at any depth; 0 when the tag is absent.
        /// </summary>
        public ushort GetUInt16(uint tag)
        {
            foreach (DicomRow de in this)
            {
                if (de.Tag == tag)
                {
                    return de.ToUInt16();
                }
            }
            return 0;
        }

        /// <summary>
        /// First match at any depth; 0 when the tag is absent.
        /// </summary>
        public uint GetUInt32(uint tag)
        {
            foreach (DicomRow de in this)
            {
                if (de.Tag == tag)
                {
                    return de.ToUInt32();
                }
            }
            return 0;
        }

        /// <summary>
        /// Inserting shifts every later row. Putting a row between an undefined-length row and its
        /// delimiter makes it nested for this[uint] and for the Save conversions.
        /// </summary>
        public void Insert(int index, DicomRow de)
        {
            List.Insert(index, de);
        }

        /// <summary>
        /// Reads from wherever the shared stream now stands, not from the data set start, and
        /// clamps to what remains. With 100 bytes in the stream at position 90, a count of 20
        /// returns 10 bytes. Returns null when there is no stream, it can't be read, or it is at
        /// its end.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (dataStream == null || !dataStream.CanRead || dataStream.Length == dataStream.Position)
            {
                return null;
            }
            byte[] buf = new byte[count <= dataStream.Length - dataStream.Position ? count : dataStream.Length - dataStream.Position];
            dataStream.Read(buf, 0, buf.Length);
            return buf;
        }

        /// <summary>
        /// offset counts from dataPosition, and the stream is left after the bytes read, which
        /// moves where ReadBytes(count) starts next. With dataPosition 132, offset 10 and count 50
        /// on a 170-byte stream, it reads 28 bytes from 142. Returns null when dataPosition +
        /// offset is at or past the end.
        /// </summary>
        public byte[] ReadBytes(int offset, int count)
        {
            if (dataStream == null || !dataStream.CanRead || dataStream.Length <= dataPosition + offset)
            {
                return null;
            }
            dataStream.Position = dataPosition + offset;
            byte[] buf = new byte[count <= dataStream.Length - dataStream.Position ? count : dataStream.Length - dataStream.Position];
            dataStream.Read(buf, 0, buf.Length);
            return buf;
        }

        /// <summary>
        /// Removes the first matching row. Removing an undefined-length row or a delimiter changes
        /// the depth of every row after it.
        /// </summary>
        public void Remove(DicomRow de)
        {
            List.Remove(de);
        }

        /// <summary>
        /// Writes every row in the set's own transfer syntax, with no preamble or meta header. When
        /// ToArray gives no more than 12 bytes for a value of 65536 bytes or more, the value is not
        /// in that array, so it is written next in 65536-byte pieces from GetValue until one comes
        /// back null.
        /// </summary>
        public void Save(System.IO.Stream output)
        {
            foreach (DicomRow de in this)
            {
                byte[] b = de.ToArray(transferSyntax);
                output.Write(b, 0, b.Length);

                if (de.Length >= 65536 && de.Length < uint.MaxValue && !(b.Length > 12))
                {
                    for (int offset = 0; offset < de.Length; offset += 65536)
                    {
                        b = de.GetValue(offset, 65536, 0);
                        if (b == null)
                        {
                            break;
                        }
                        output.Write(b, 0, b.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Same as Save(path, ""): the file keeps the set's own transfer syntax.
        /// </summary>
        public void Save(string path)
        {
            Save(path, "");
        }

        /// <summary>
        /// Writes the rows converted to uid and returns the stream position at the end, or 0 when
        /// the conversion isn't handled or fails. A 0 can follow bytes already written, so the
        /// caller has to discard that output. Targets among the three uncompressed syntaxes either
        /// decode PackBits or JPEG pixel data or just re-encode rows. The .4.90 and .4.91 targets
        /// encode every frame through RawToJ2K, and any other target returns 0.
        /// </summary>
        public long Save(System.IO.Stream output, string uid)
        {
            // writeOrder belongs to the target uid and order to the rows as held: 0 for implicit
            // VR little endian, 2 for explicit big endian, 1 for any other UID. Both go to
            // ToArray(order, writeOrder) for every row copied across.
            int writeOrder = 0;
            int order = 0;

            if (uid == "1.2.840.10008.1.2")
            {	//	Implicit VR Little Endian
                writeOrder = 0;
            }
            else if (uid != "1.2.840.10008.1.2.2")
            {	//	Explicit VR Little Endian
                writeOrder = 1;
            }
            else
            {	//	Explicit VR Big Endian
                writeOrder = 2;
            }

            if (transferSyntax == "1.2.840.10008.1.2")
            {	//	Implicit VR Little Endian
                order = 0;
            }
            else if (transferSyntax != "1.2.840.10008.1.2.2")
            {	//	Explicit VR Little Endian
                order = 1;
            }
            else
            {	//	Explicit VR Big Endian
                order = 2;
            }

            // Same syntax on both sides, so rows are written unchanged by Save(Stream).
            if (transferSyntax == uid)
            {
                Save(output);
                return output.Position;
            }

            // Targets here are the three uncompressed syntaxes; the branches below choose by the
            // source syntax.
            if (uid == "1.2.840.10008.1.2" || uid == "1.2.840.10008.1.2.1" || uid == "1.2.840.10008.1.2.2")
            {
                if (transferSyntax != "1.2.840.10008.1.2" && transferSyntax != "1.2.840.10008.1.2.1" && transferSyntax != "1.2.840.10008.1.2.2")
                {
                    // A compressed source goes one of three ways. The .4.50 source goes to the
                    // System.Drawing decoder in the last branch, the JPEG list below goes to the
                    // native GetRawData decoder, and .5 goes to the PackBits decoder. Any other
                    // source returns 0 before this method writes anything.
                    if (transferSyntax != "1.2.840.10008.1.2.4.50")
                    {
                        if (transferSyntax != "1.2.840.10008.1.2.4.51" && transferSyntax != "1.2.840.10008.1.2.4.57" && transferSyntax != "1.2.840.10008.1.2.4.70" &&
                            transferSyntax != "1.2.840.10008.1.2.4.90" && transferSyntax != "1.2.840.10008.1.2.4.91" && transferSyntax != "1.2.840.10008.1.2.4.92" && transferSyntax != "1.2.840.10008.1.2.4.93" && transferSyntax != "1.2.840.10008.1.2.4.94" && transferSyntax != "1.2.840.10008.1.2.4.95")
                        {
                            if (transferSyntax != "1.2.840.10008.1.2.5")
                            {
                                return 0;
                            }

                            // Defaults used when a row is absent: one sample, 8 bits and one
                            // frame. Rows and columns stay 0, which makes every frame buffer
                            // empty.
                            ushort samplesPerPixel = 1;
                            string photometricInterpretation = "MONOCHROME2";
                            int framesCount = 1;
                            ushort rows = 0, columns = 0, bitsAllocated = 8;
                            int fragments = 0;

                            // An index loop rather than foreach, because the pixel data branch
                            // advances p itself to consume the items after it. fragments is the
                            // nesting depth until pixel data is reached, then the frame counter.
                            for (int p = 0; p < Count; p++)
                            {
                                DicomRow de = this[p];

                                if (fragments == 0 && de.Tag == 0x00280002)
                                {
                                    samplesPerPixel = de.ToUInt16();
                                }
                                else if (fragments == 0 && de.Tag == 0x00280004)
                                {
                                    photometricInterpretation = de.ToString();
                                }
                                else if (fragments == 0 && de.Tag == 0x00280008)
                                {
                                    // The frame count is stored as text; int.Parse throws if it is
                                    // not a plain integer.
                                    framesCount = int.Parse(de.ToString());
                                }
                                else if (fragments == 0 && de.Tag == 0x00280010)
                                {
                                    rows = de.ToUInt16();
                                }
                                else if (fragments == 0 && de.Tag == 0x00280011)
                                {
                                    columns = de.ToUInt16();
                                }
                                else if (fragments == 0 && de.Tag == 0x00280100)
                                {
                                    bitsAllocated = de.ToUInt16();
                                }
                                else if (fragments == 0 && de.Tag >= 0x00282110 && de.Tag <= 0x00282114)
                                {	//	Lossy image compression attributes are dropped
                                    continue;
                                }
                                else if (fragments == 0 && de.Tag == 0x7FE00010)
                                {
                                    // Each sample takes (bitsAllocated + 7) / 8 bytes, so 12 bits
                                    // give 2. The new length is columns × rows × frames × samples
                                    // × bytes: 512 × 512 × 1 × 1 × 2 = 524288, written as OW. An
                                    // odd length such as 3 × 3 × 1 × 1 × 1 = 9 is declared as OB
                                    // of 10, with a zero pad byte after the frames.
                                    int bytes = (bitsAllocated + 7) / 8;
                                    uint length = (uint)columns * rows * (uint)framesCount * samplesPerPixel * (uint)bytes;
                                    if ((length % 2) == 0)
                                    {
                                        de = new DicomRow(0x7FE00010, bytes > 1 ? "OW" : "OB", length);
                                    }
                                    else
                                    {
                                        de = new DicomRow(0x7FE00010, "OB", length + 1);
                                    }
                                    byte[] bt = de.ToArray(order, writeOrder);
                                    output.Write(bt, 0, bt.Length);

                                    // Skips the first item after the pixel data row, the position
                                    // DICOM reserves for the basic offset table, so frames start
                                    // at the item after it. Each pass takes the next row as one
                                    // frame. A frame whose row isn't a non-empty item of defined
                                    // length is written as zeros.
                                    p++;
                                    fragments = 0;
                                    while (fragments < framesCount)
                                    {	//	Decompress PackBit: one segment per byte of each sample, most significant first, into interleaved samples
                                        byte[] buffer = new byte[columns * rows * samplesPerPixel * bytes];
                                        if (++p < Count)
                                        {
                                            de = this[p];
                                            if (de.Tag == 0xFFFEE000 && de.Length > 0 && de.Length < uint.MaxValue)
                                            {
                                                bt = de.GetValue(0, (int)de.Length, 0);

                                                // x walks the segments, one per byte of each sample,
                                                // so 3 one-byte samples give 3 segments. The start
                                                // of segment x is the 32-bit value at (x + 1) × 4 in
                                                // the item. The loop stops once that header entry
                                                // would lie past the data.
                                                for (int x = 0; x < samplesPerPixel * bytes; x++)
                                                {
                                                    // z is the byte slot inside a sample. For 2-byte
                                                    // samples the first segment holds the most
                                                    // significant byte, so it lands in slot 1 for little
                                                    // endian output and slot 0 for big endian.
                                                    int z = writeOrder == 2 ? x % bytes : bytes - 1 - x % bytes;
                                                    if ((x + 2) * 4 > bt.Length)
                                                    {
                                                        break;
                                                    }
                                                    int offset = BitConverter.ToInt32(bt, (x + 1) * 4);
                                                    // Decodes until columns × rows bytes of this segment
                                                    // are placed or the data runs out. Each byte goes to
                                                    // (pixel × samples + sample) × bytes + z, so with 3
                                                    // one-byte samples, segment 1 of pixel 5 goes to
                                                    // index 16.
                                                    for (int y = 0; offset >= 0 && offset < bt.Length && y < columns * rows; offset++)
                                                    {
                                                        sbyte count = (sbyte)bt[offset];
                                                        // A count n from 0 to 127 copies the next n + 1
                                                        // bytes literally, so 2 copies 3 bytes. The outer
                                                        // offset++ then steps past the last one copied.
                                                        if (count >= 0 && count <= 127)
                                                        {
                                                            for (; count-- >= 0 && offset + 1 < bt.Length && y < columns * rows; )
                                                            {
                                                                buffer[(y++ * samplesPerPixel + x / bytes) * bytes + z] = bt[++offset];
                                                            }
                                                        }
                                                        else if (count >= -127 && count <= -1)
                                                        {
                                                            // A count n from -1 to -127 repeats the next byte 1
                                                            // - n times: -3 writes it 4 times, as the loop runs
                                                            // for 3, 2, 1 and 0. A count of -128 matches neither
                                                            // branch and is passed over.
                                                            for (count = (sbyte)-count, offset++; count >= 0 && offset < bt.Length && y < columns * rows; count--)
                                                            {
                                                                buffer[(y++ * samplesPerPixel + x / bytes) * bytes + z] = bt[offset];
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Written even when nothing was decoded, so the output
                                        // always holds framesCount frames of the declared size.
                                        output.Write(buffer, 0, buffer.Length);
                                        fragments++;
                                    }
                                    // Pad byte that brings an odd pixel data length up to the even
                                    // length declared in the header.
                                    if ((length % 2) == 1)
                                    {
                                        output.WriteByte(0);
                                    }
                                    // Rows after the pixel data are not written.
                                    break;
                                }
                                else if (de.Length == uint.MaxValue)
                                {
                                    // Outside pixel data, fragments is the nesting depth, so the
                                    // attribute matches above apply only at top level. Nested rows
                                    // are still written unchanged.
                                    fragments++;
                                }
                                else if (de.Tag == 0xFFFEE0DD || de.Tag == 0xFFFEE00D)
                                {
                                    fragments--;
                                }
                                // Every row not dropped above is re-encoded from order to
                                // writeOrder, with large values streamed in 65536-byte pieces as
                                // in Save(Stream).
                                byte[] b = de.ToArray(order, writeOrder);
                                output.Write(b, 0, b.Length);

                                if (de.Length >= 65536 && de.Length < uint.MaxValue && !(b.Length > 12))
                                {
                                    for (int offset = 0; offset < de.Length; offset += 65536)
                                    {
                                        b = de.GetValue(offset, 65536, writeOrder);
                                        if (b == null)
                                        {
                                            break;
                                        }
                                        output.Write(b, 0, b.Length);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Same walk as the PackBits branch, but each frame is decoded by the
                            // native GetRawData function.
                            ushort samplesPerPixel = 1;
                            string photometricInterpretation = "MONOCHROME2";
                            int framesCount = 1;
                            ushort rows = 0, columns = 0, bitsAllocated = 8;
                            int fragments = 0;

                            for (int p = 0; p < Count; p++)
                            {
                                DicomRow de = this[p];

                                if (fragments == 0 && de.Tag == 0x00280002)
                                {   //	SamplesPerPixel
                                    samplesPerPixel = de.ToUInt16();
                                }
                                else if (fragments == 0 && de.Tag == 0x00280004)
                                {   //	PhotometricInterpretation, written from a copy so a failed save leaves this set as it was
                                    // Three-sample frames are written as decoded pixels, so the
                                    // copy carries RGB as its photometric interpretation.
                                    if (samplesPerPixel == 3)
                                    {
                                        de = new DicomRow(de.Tag, de.VR, 0);
                                        de.SetValue("RGB");
                                    }
                                    photometricInterpretation = de.ToString();
                                }
                                else if (fragments == 0 && de.Tag == 0x00280008)
                                {
                                    framesCount = int.Parse(de.ToString());
                                }
                                else if (fragments == 0 && de.Tag == 0x00280010)
                                {
                                    rows = de.ToUInt16();
                                }
                                else if (fragments == 0 && de.Tag == 0x00280011)
                                {
                                    columns = de.ToUInt16();
                                }
                                else if (fragments == 0 && de.Tag == 0x00280100)
                                {   //  BitsAllocated
                                    bitsAllocated = de.ToUInt16();
                                }
                                else if (fragments == 0 && de.Tag >= 0x00282110 && de.Tag <= 0x00282114)
                                {	//	Lossy image compression attributes are dropped
                                    continue;
                                }
                                else if (fragments == 0 && de.Tag == 0x7FE00010)
                                {
                                    // For more than 8 bits, length stays 0: the OW length is twice
                                    // the sample count, always even, and needs no pad. For 8 bits
                                    // or fewer, an odd count such as 9 is declared as 10 and
                                    // padded after the frames.
                                    uint length = 0;
                                    if (bitsAllocated > 8)
                                    {
                                        de = new DicomRow(0x7FE00010, "OW", (uint)columns * rows * (uint)framesCount * samplesPerPixel * 2);
                                    }
                                    else
                                    {
                                        length = (uint)columns * rows * (uint)framesCount * samplesPerPixel;
                                        if ((length % 2) == 0)
                                        {
                                            de = new DicomRow(0x7FE00010, "OB", length);
                                        }
                                        else
                                        {
                                            de = new DicomRow(0x7FE00010, "OB", length + 1);
                                        }
                                    }
                                    byte[] bt = de.ToArray(order, writeOrder);
                                    output.Write(bt, 0, bt.Length);

                                    p++;
                                    fragments = 0;
                                    while (fragments < framesCount)
                                    {	//	Decompress JPEG
                                        // One frame is columns × rows × samples × bytes per
                                        // sample: 256 × 256 × 1 × 2 = 131072 bytes for 16-bit
                                        // grayscale.
                                        byte[] buffer = new byte[columns * rows * samplesPerPixel * ((bitsAllocated + 7) / 8)];
                                        if (++p < Count)
                                        {
                                            de = this[p];
                                            if (de.Tag == 0xFFFEE000 && de.Length > 0 && de.Length < uint.MaxValue)
                                            {
                                                bt = de.GetValue(0, (int)de.Length, 0);

                                                // A single frame may be split over several items.
                                                // While rows remain, consecutive non-empty
                                                // defined-length items are joined into one buffer,
                                                // stopping at the first other row.
                                                if (framesCount == 1 && p + 2 < Count)
                                                {
                                                    MemoryStream outs = new MemoryStream();
                                                    outs.Write(bt, 0, bt.Length);
                                                    while (++p < Count)
                                                    {
                                                        de = this[p];
                                                        if (de.Tag != 0xFFFEE000 || de.Length == 0 || de.Length == uint.MaxValue)
                                                        {
                                                            break;
                                                        }
                                                        bt = de.GetValue(0, (int)de.Length, 0);
                                                        outs.Write(bt, 0, bt.Length);
                                                    }
                                                    bt = outs.ToArray();
                                                    outs.Close();
                                                }
                                                IntPtr pb = IntPtr.Zero;
                                                IntPtr p1 = IntPtr.Zero;
                                                // The JPEG bytes are copied into unmanaged memory
                                                // for the call and freed right after it. If the
                                                // allocation or the decoding fails, the method
                                                // returns 0, leaving part of the output already
                                                // written.
                                                try
                                                {
                                                    pb = Marshal.AllocHGlobal(bt.Length);
                                                    Marshal.Copy(bt, 0, pb, bt.Length);
                                                    p1 = GetRawData(pb, (uint)bt.Length);
                                                }
                                                catch (Exception e)
                                                {
                                                    Console.WriteLine(e.ToString());
                                                    p1 = IntPtr.Zero;
                                                }
                                                if (pb != IntPtr.Zero)
                                                {
                                                    Marshal.FreeHGlobal(pb);
                                                }
                                                else
                                                {
                                                    return 0;
                                                }
                                                if (p1 == IntPtr.Zero)
                                                {
                                                    return 0;
                                                }
                                                // Three-sample frames are read with rows padded to a
                                                // multiple of 4 bytes and taken from last to first:
                                                // 5 columns give 15 bytes per row and a lineSize of
                                                // 16. The bytes of each triple are copied in reverse
                                                // order, x + 2, x + 1, x.
                                                if (samplesPerPixel == 3)
                                                {
                                                    int rowLength = columns * 3, lineSize = (rowLength + 3) & ~3;
                                                    bt = new byte[lineSize * rows];
                                                    Marshal.Copy(p1, bt, 0, bt.Length);
                                                    for (int y = 0; y < rows; y++)
                                                    {
                                                        for (int x = 0; x < rowLength; x += 3)
                                                        {
                                                            buffer[y * rowLength + x] = bt[(rows - y - 1) * lineSize + x + 2];
                                                            buffer[y * rowLength + x + 1] = bt[(rows - y - 1) * lineSize + x + 1];
                                                            buffer[y * rowLength + x + 2] = bt[(rows - y - 1) * lineSize + x];
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Marshal.Copy(p1, buffer, 0, buffer.Length);
                                                    // Big endian output of samples over 8 bits swaps
                                                    // each byte pair, so 0x34 0x12 becomes 0x12 0x34.
                                                    if (writeOrder == 2 && bitsAllocated > 8)
                                                    {
                                                        for (int r = 0; r < buffer.Length; )
                                                        {
                                                            byte temp = buffer[r];
                                                            buffer[r] = buffer[r + 1];
                                                            buffer[r + 1] = temp;
                                                            r += 2;
                                                        }
                                                    }
                                                }
                                                // The decoded pixels are handed back to the native
                                                // library once they are copied.
                                                MemFree(p1);
                                            }
                                        }
                                        output.Write(buffer, 0, buffer.Length);
                                        fragments++;
                                    }
                                    if ((length % 2) == 1)
                                    {
                                        output.WriteByte(0);
                                    }
                                    break;
                                }
                                else if (de.Length == uint.MaxValue)
                                {
                                    fragments++;
                                }
                                else if (de.Tag == 0xFFFEE0DD || de.Tag == 0xFFFEE00D)
                                {
                                    fragments--;
                                }
                                byte[] b = de.ToArray(order, writeOrder);
                                output.Write(b, 0, b.Length);

                                if (de.Length >= 65536 && de.Length < uint.MaxValue && !(b.Length > 12))
                                {
                                    for (int offset = 0; offset < de.Length; offset += 65536)
                                    {
                                        b = de.GetValue(offset, 65536, writeOrder);
                                        if (b == null)
                                        {
                                            break;
                                        }
                                        output.Write(b, 0, b.Length);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Baseline JPEG branch. Frames are decoded with System.Drawing and always
                        // written as 3 samples of 8 bits, so SamplesPerPixel and
                        // PhotometricInterpretation are written from copies set to 3 and RGB.
                        int framesCount = 1;
                        ushort rows = 0, columns = 0;
                        int fragments = 0;

                        for (int p = 0; p < Count; p++)
                        {
                            DicomRow de = this[p];

                            if (fragments == 0 && de.Tag == 0x00280002)
                            {   //	SamplesPerPixel, written from a copy so a failed save leaves this set as it was
                                de = new DicomRow(de.Tag, de.VR, 0);
                                de.SetValue((ushort)3);
                            }
                            else if (fragments == 0 && de.Tag == 0x00280004)
                            {   //	PhotometricInterpretation
                                de = new DicomRow(de.Tag, de.VR, 0);
                                de.SetValue("RGB");
                            }
                            else if (fragments == 0 && de.Tag == 0x00280008)
                            {
                                framesCount = int.Parse(de.ToString());
                            }
                            else if (fragments == 0 && de.Tag == 0x00280010)
                            {
                                rows = de.ToUInt16();
                            }
                            else if (fragments == 0 && de.Tag == 0x00280011)
                            {
                                columns = de.ToUInt16();
                            }
                            else if (fragments == 0 && de.Tag >= 0x00282110 && de.Tag <= 0x00282114)
                            {	//	Lossy image compression attributes are dropped
                                continue;
                            }
                            else if (fragments == 0 && de.Tag == 0x7FE00010)
                            {
                                // Three bytes per pixel: 5 × 5 × 1 × 3 = 75 is odd, so the row
                                // declares 76 and a pad byte follows the frames.
                                uint length = (uint)columns * rows * (uint)framesCount * 3;
                                if ((length % 2) == 0)
                                {
                                    de = new DicomRow(0x7FE00010, "OB", length);
                                }
                                else
                                {
                                    de = new DicomRow(0x7FE00010, "OB", length + 1);
                                }
                                byte[] bt = de.ToArray(order, writeOrder);
                                output.Write(bt, 0, bt.Length);

                                p++;
                                fragments = 0;
                                while (fragments < framesCount)
                                {	//	Decompress baseline JPEG
                                    byte[] buffer = new byte[columns * rows * 3];
                                    if (++p < Count)
                                    {
                                        de = this[p];
                                        if (de.Tag == 0xFFFEE000 && de.Length > 0 && de.Length < uint.MaxValue)
                                        {
                                            bt = de.GetValue(0, (int)de.Length, 0);

                                            // A frame count of 1 with at least two rows still
                                            // ahead lets the following items be joined as
                                            // fragments of that frame.
                                            if (framesCount == 1 && p + 2 < Count)
                                            {   //  A single frame may come in several fragments
                                                MemoryStream outs = new MemoryStream();
                                                outs.Write(bt, 0, bt.Length);
                                                while (++p < Count)
                                                {
                                                    de = this[p];
                                                    if (de.Tag != 0xFFFEE000 || de.Length == 0 || de.Length == uint.MaxValue)
                                                    {
                                                        break;
                                                    }
                                                    bt = de.GetValue(0, (int)de.Length, 0);
                                                    outs.Write(bt, 0, bt.Length);
                                                }
                                                bt = outs.ToArray();
                                                outs.Close();
                                            }
                                            Bitmap image;
                                            try
                                            {
                                                // A frame the Bitmap constructor can't decode makes
                                                // the method return 0, after the rows before it are
                                                // already written.
                                                image = new Bitmap(new MemoryStream(bt));
                                            }
                                            catch (Exception e)
                                            {
                                                Console.WriteLine(e.ToString());
                                                image = null;
                                            }
                                            if (image != null)
                                            {
                                                // LockBits with Format24bppRgb gives rows from top
                                                // to bottom, padded to 4 bytes, with each pixel
                                                // stored blue, green, red in memory. The triple is
                                                // therefore reversed into red, green, blue order.
                                                int rowLength = columns * 3, lineSize = (rowLength + 3) & ~3;
                                                bt = new byte[rows * lineSize];
                                                System.Drawing.Imaging.BitmapData data = image.LockBits(new Rectangle(0, 0, columns, rows), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                                                Marshal.Copy(data.Scan0, bt, 0, bt.Length);
                                                image.UnlockBits(data);
                                                for (int y = 0; y < rows; y++)
                                                {
                                                    for (int x = 0; x < rowLength; x += 3)
                                                    {
                                                        buffer[y * rowLength + x] = bt[y * lineSize + x + 2];
                                                        buffer[y * rowLength + x + 1] = bt[y * lineSize + x + 1];
                                                        buffer[y * rowLength + x + 2] = bt[y * lineSize + x];
                                                    }
                                                }
                                                image.Dispose();
                                            }
                                            else
                                            {
                                                return 0;
                                            }
                                        }
                                    }
                                    output.Write(buffer, 0, buffer.Length);
                                    fragments++;
                                }
                                if ((length % 2) == 1)
                                {
                                    output.WriteByte(0);
                                }
                                break;
                            }
                            else if (de.Length == uint.MaxValue)
                            {
                                fragments++;
                            }
                            else if (de.Tag == 0xFFFEE0DD || de.Tag == 0xFFFEE00D)
                            {
                                fragments--;
                            }
                            byte[] b = de.ToArray(order, writeOrder);
                            output.Write(b, 0, b.Length);

                            if (de.Length >= 65536 && de.Length < uint.MaxValue && !(b.Length > 12))
                            {
                                for (int offset = 0; offset < de.Length; offset += 65536)
                                {
                                    b = de.GetValue(offset, 65536, writeOrder);
                                    if (b == null)
                                    {
                                        break;
                                    }
                                    output.Write(b, 0, b.Length);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Both syntaxes are uncompressed. Every row, nested ones included, is
                    // re-encoded from order to writeOrder, with large values streamed in
                    // 65536-byte pieces.
                    foreach (DicomRow de in this)
                    {
                        byte[] b = de.ToArray(order, writeOrder);
                        output.Write(b, 0, b.Length);

                        if (de.Length >= 65536 && de.Length < uint.MaxValue && !(b.Length > 12))
                        {
                            for (int offset = 0; offset < de.Length; offset += 65536)
                            {
                                b = de.GetValue(offset, 65536, writeOrder);
                                if (b == null)
                                {
                                    break;
                                }
                                output.Write(b, 0, b.Length);
                            }
                        }
                    }
                }
            }
            else if (uid == "1.2.840.10008.1.2.4.90" || uid == "1.2.840.10008.1.2.4.91")
            {
                // The .4.91 target reads an unset ratio and quality from the first line of
                // LossyCompression.Ratio and LossyCompression.Quality in the working directory.
                // int.TryParse stores 0 for text it can't parse, which then counts as set. The
                // .4.90 target never reads these files.
                if (uid == "1.2.840.10008.1.2.4.91")
                {
                    if (CompressionRatio < 0 && File.Exists("LossyCompression.Ratio"))
                    {
                        StreamReader read = new StreamReader("LossyCompression.Ratio");
                        int.TryParse(read.ReadLine(), out CompressionRatio);
                        read.Close();
                    }
                    if (CompressionQuality < 0 && File.Exists("LossyCompression.Quality"))
                    {
                        StreamReader read = new StreamReader("LossyCompression.Quality");
                        int.TryParse(read.ReadLine(), out CompressionQuality);
                        read.Close();
                    }
                }

                // Defaults apply when the values are still unset. As statics, they persist for
                // later saves in the process.
                if (CompressionRatio < 0)
                {
                    CompressionRatio = 10;
                }
                if (CompressionQuality < 0)
                {
                    CompressionQuality = 0;
                }

                // Compressed source: only the JPEG list below is accepted, and frames are taken
                // from ImageSet.GetRawData before being encoded again.
                if (TransferSyntaxUID != "1.2.840.10008.1.2" && TransferSyntaxUID != "1.2.840.10008.1.2.1" && TransferSyntaxUID != "1.2.840.10008.1.2.2")
                {
                    if (transferSyntax != "1.2.840.10008.1.2.4.51" && transferSyntax != "1.2.840.10008.1.2.4.57" && transferSyntax != "1.2.840.10008.1.2.4.70" &&
                        transferSyntax != "1.2.840.10008.1.2.4.90" && transferSyntax != "1.2.840.10008.1.2.4.91" && transferSyntax != "1.2.840.10008.1.2.4.92" && transferSyntax != "1.2.840.10008.1.2.4.93" && transferSyntax != "1.2.840.10008.1.2.4.94" && transferSyntax != "1.2.840.10008.1.2.4.95")
                    {
                        return 0;
                    }
                    ImageSet images = ImageSet.FromDicomSet(this);
                    if (images == null)
                    {
                        return 0;
                    }

                    // p is the nesting depth until the pixel data row, then the frame counter.
                    int lineSize = images.Columns * images.SamplesPerPixel + 3 & ~3, p = 0;
                    double rescaleIntercept = images.RescaleIntercept;
                    // Applies only to the .4.91 target with signed samples over 8 bits and a
                    // top-level RescaleIntercept row. Samples are moved up by 2^HighBit so they
                    // become unsigned, and the intercept is lowered by the same amount, so HighBit
                    // 11 and intercept -1024 give -3072. A changed intercept is also what triggers
                    // the PixelRepresentation and RescaleIntercept rewrites below.
                    if (uid == "1.2.840.10008.1.2.4.91" && images.HighBit > 7 && images.PixelRepresentation == 1 && this[0x00281052u] != null)
                    {
                        rescaleIntercept = images.RescaleIntercept - (1 << images.HighBit);
                    }
                    foreach (DicomRow de in this)
                    {
                        byte[] b = null;
                        DicomRow d = null;

                        // Replacement rows are new rows encoded with ToArray(writeOrder), while
                        // untouched rows go through ToArray(order, writeOrder).
                        if (p == 0 && de.Tag == 0x00280103 && rescaleIntercept != images.RescaleIntercept)
                        {	//	PixelRepresentation
                            d = new DicomRow(0x00280103, "US", 0);
                            d.SetValue((ushort)0);
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00281052 && rescaleIntercept != images.RescaleIntercept)
                        {	//	RescaleIntercept
                            d = new DicomRow(0x00281052, "DS", 0);
                            d.SetValue(rescaleIntercept.ToString());
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00282110)
                        {	//	LossyImageCompression
                            // LossyImageCompression becomes 01 for the .4.91 target and 00 for
                            // .4.90.
                            d = new DicomRow(0x00282110, "CS", 0);
                            if (uid == "1.2.840.10008.1.2.4.91")
                            {
                                d.SetValue("01");
                            }
                            else
                            {
                                d.SetValue("00");
                            }
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00282112)     // LossyImageCompressionRatio
                        {
                            // For the .4.90 target the ratio and method rows are written with no
                            // value.
                            d = new DicomRow(0x00282112, "DS", 0);
                            if (uid == "1.2.840.10008.1.2.4.91")
                            {
                                d.SetValue("10");
                            }
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00282114)
                        {	//	LossyImageCompressionMethod
                            d = new DicomRow(0x00282114, "CS", 0);
                            if (uid == "1.2.840.10008.1.2.4.91")
                            {
                                d.SetValue("ISO_15444_1");
                            }
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x7FE00010)
                        {	//	PixelData
                            // Pixel data is written with undefined length, then an empty item in
                            // the offset table position, then one item per frame and a sequence
                            // delimiter. Rows after the pixel data are not written.
                            d = new DicomRow(0x7FE00010, "", uint.MaxValue);
                            b = d.ToArray(writeOrder);
                            output.Write(b, 0, b.Length);
                            d = new DicomRow(0xFFFEE000, "", 0);
                            b = d.ToArray(writeOrder);
                            output.Write(b, 0, b.Length);
                            p = 0;
                            // A frame for which GetRawData returns null is passed over, so the
                            // output can hold fewer items than NumberOfFrames.
                            while (p < images.NumberOfFrames)
                            {
                                b = images.GetRawData(p);
                                if (b != null)
                                {
                                    try
                                    {
                                        if (rescaleIntercept != images.RescaleIntercept)
                                        {
                                            // Moves a signed sample of HighBit + 1 bits to
                                            // unsigned by adding 2^HighBit. With HighBit 11, 0
                                            // becomes 2048 and 2047 becomes 4095. 4095 (-1) gives
                                            // 2048 - (4095 ^ 4095) - 1 = 2047, and 2048 (-2048)
                                            // gives 2048 - 2047 - 1 = 0. Samples are read as
                                            // 2-byte little endian pairs.
                                            int minimum = (1 << images.HighBit), maximum = (1 << (images.HighBit + 1)) - 1;
                                            for (int i = 0; i < b.Length; i += 2)
                                            {
                                                int a = b[i] + b[i + 1] * 256;
                                                if (a < minimum)
                                                {
                                                    a += minimum;
                                                }
                                                else
                                                {
                                                    a = minimum - (a ^ maximum) - 1;
                                                }
                                                b[i] = (byte)a;
                                                b[i + 1] = (byte)(a >> 8);
                                            }
                                        }
                                        IntPtr pb = Marshal.AllocHGlobal(b.Length), pc;
                                        if (pb != IntPtr.Zero)
                                        {
                                            Marshal.Copy(b, 0, pb, b.Length);
                                            // Encodes one frame. The bit depth passed is
                                            // BitsStored × SamplesPerPixel, lossless is 1 only for
                                            // the .4.90 target, and the ratio is 0 for images
                                            // under 1024 columns and CompressionRatio otherwise.
                                            pc = RawToJ2K(pb, (uint)b.Length, images.Columns, images.Rows, images.BitsStored * images.SamplesPerPixel, uid == "1.2.840.10008.1.2.4.90" ? 1 : 0, images.Columns < 1024 ? 0 : CompressionRatio, CompressionQuality, 1, 1, 0, 0);
                                            Marshal.FreeHGlobal(pb);
                                            if (pc == IntPtr.Zero)
                                            {
                                                return 0;
                                            }
                                            // The returned buffer starts with a 4-byte size
                                            // followed by the encoded data. size + 4 bytes are
                                            // copied and the item takes its value from offset 4,
                                            // so a size of 5000 copies 5004 bytes. The buffer is
                                            // then handed back through FreeMemory.
                                            int[] size = new int[1];
                                            Marshal.Copy(pc, size, 0, 1);
                                            b = new byte[size[0] + 4];
                                            Marshal.Copy(pc, b, 0, b.Length);
                                            FreeMemory(pc);
                                            d = new DicomRow(0xFFFEE000, "", 0);
                                            d.SetValue(b, 4, size[0]);
                                            b = d.ToArray(writeOrder);
                                            output.Write(b, 0, b.Length);
                                        }
                                        else
                                        {
                                            return 0;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Console.WriteLine(e.ToString());
                                        return 0;
                                    }
                                }
                                p++;
                            }
                            d = new DicomRow(0xFFFEE0DD, "", 0);
                            b = d.ToArray(writeOrder);
                            output.Write(b, 0, b.Length);
                            break;
                        }
                        else
                        {
                            // Rows not replaced above are re-encoded from order to writeOrder.
                            b = de.ToArray(order, writeOrder);
                        }

                        if (b != null)
                        {
                            output.Write(b, 0, b.Length);

                            if (de.Length >= 65536 && de.Length < uint.MaxValue && !(b.Length > 12))
                            {
                                for (int offset = 0; offset < de.Length; offset += 65536)
                                {
                                    b = de.GetValue(offset, 65536, writeOrder);
                                    if (b == null)
                                    {
                                        break;
                                    }
                                    output.Write(b, 0, b.Length);
                                }
                            }
                        }
                        // Depth counting comes after the write, so an undefined-length row is
                        // itself treated as top level while the rows after it are not.
                        if (de.Length == uint.MaxValue)
                        {
                            p++;
                        }
                        else if (de.Tag == 0xFFFEE0DD || de.Tag == 0xFFFEE00D)
                        {
                            p--;
                        }
                    }

                    // Bitmaps created by ImageSet.FromDicomSet are disposed once every row is
                    // written.
                    foreach (Bitmap image in images)
                    {
                        image.Dispose();
                    }
                    images.Clear();
                }
                else
                {
                    // Uncompressed source: only MONOCHROME and RGB photometric interpretations are
                    // encoded, and frames are cut straight from the pixel data value instead of
                    // being decoded.
                    ImageSet images = ImageSet.FromDicomSet(this);
                    if (images == null || (!images.PhotometricInterpretation.StartsWith("MONOCHROME") && images.PhotometricInterpretation != "RGB"))
                    {
                        return 0;
                    }

                    // Frame size in bytes: 512 × 512 × 16 × 1 / 8 = 524288, the stride used to cut
                    // frame i out of the pixel data.
                    int p = 0, frameSize = images.Rows * images.Columns * images.BitsAllocated * images.SamplesPerPixel / 8;
                    double rescaleIntercept = images.RescaleIntercept;
                    if (uid == "1.2.840.10008.1.2.4.91" && images.HighBit > 7 && images.PixelRepresentation == 1 && this[0x00281052u] != null)
                    {
                        rescaleIntercept = images.RescaleIntercept - (1 << images.HighBit);
                    }
                    foreach (DicomRow de in this)
                    {
                        DicomRow d = null;
                        byte[] b = null;

                        // Three-sample output is labelled YBR_RCT. Planar frames are interleaved
                        // below, which is why PlanarConfiguration is written as 0.
                        if (p == 0 && de.Tag == 0x00280004 && images.SamplesPerPixel == 3)
                        {	//	PhotometricInterpretation
                            d = new DicomRow(0x00280004, "CS", 0);
                            d.SetValue("YBR_RCT");
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00280006 && images.PlanarConfiguration == 1)
                        {	//	PlanarConfiguration
                            d = new DicomRow(0x00280006, "US", 0);
                            d.SetValue((ushort)0);
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00280103 && rescaleIntercept != images.RescaleIntercept)
                        {	//	PixelRepresentation
                            d = new DicomRow(0x00280103, "US", 0);
                            d.SetValue((ushort)0);
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00281052 && rescaleIntercept != images.RescaleIntercept)
                        {	//	RescaleIntercept
                            d = new DicomRow(0x00281052, "DS", 0);
                            d.SetValue(rescaleIntercept.ToString());
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00282110)
                        {	//	LossyImageCompression
                            d = new DicomRow(0x00282110, "CS", 0);
                            if (uid == "1.2.840.10008.1.2.4.91")
                            {
                                d.SetValue("01");
                            }
                            else
                            {
                                d.SetValue("00");
                            }
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00282112)     // LossyImageCompressionRatio
                        {
                            d = new DicomRow(0x00282112, "DS", 0);
                            if (uid == "1.2.840.10008.1.2.4.91")
                            {
                                d.SetValue("10");
                            }
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x00282114)
                        {	//	LossyImageCompressionMethod
                            d = new DicomRow(0x00282114, "CS", 0);
                            if (uid == "1.2.840.10008.1.2.4.91")
                            {
                                d.SetValue("ISO_15444_1");
                            }
                            b = d.ToArray(writeOrder);
                        }
                        else if (p == 0 && de.Tag == 0x7FE00010)
                        {
                            // OW when more than 8 bits are allocated, OB otherwise, with undefined
                            // length in either case.
                            d = new DicomRow(0x7FE00010, "OW", uint.MaxValue);
                            if (images.BitsAllocated <= 8)
                            {
                                d.VR = "OB";
                            }
                            b = d.ToArray(writeOrder);
                            output.Write(b, 0, b.Length);
                            d = new DicomRow(0xFFFEE000, "", 0);
                            b = d.ToArray(writeOrder);
                            output.Write(b, 0, b.Length);
                            for (int i = 0; i < images.NumberOfFrames; i++)
                            {
                                d = new DicomRow(0xFFFEE000, "", 0);
                                // The value is read in big endian order (2) when the source syntax
                                // is big endian and in little endian order (1) otherwise. A null
                                // result ends the frame loop early.
                                b = de.GetValue(i * frameSize, frameSize, TransferSyntaxUID == "1.2.840.10008.1.2.2" ? 2 : 1);
                                if (b == null)
                                {
                                    break;
                                }

                                if (images.SamplesPerPixel == 3)
                                {
                                    int rowLength = images.Columns * 3, lineSize = (rowLength + 3) & ~3;
                                    // Planar frames hold all of the first sample, then the second,
                                    // then the third; they are interleaved into rows padded to
                                    // lineSize. With 2 × 1 pixels, R0 R1 G0 G1 B0 B1 becomes R0 G0
                                    // B0 R1 G1 B1 followed by 2 pad bytes.
                                    if (images.PlanarConfiguration == 1)
                                    {
                                        byte[] buffer = new byte[lineSize * images.Rows];
                                        int length = images.Columns * images.Rows;
                                        for (int y = 0; y < images.Rows; y++)
                                        {
                                            for (int x = 0; x < images.Columns; x++)
                                            {
                                                int index = y * images.Columns + x;
                                                buffer[lineSize * y + x * 3] = b[index];
                                                buffer[lineSize * y + x * 3 + 1] = b[length + index];
                                                buffer[lineSize * y + x * 3 + 2] = b[length * 2 + index];
                                            }
                                        }
                                        b = buffer;
                                    }
                                    else if (lineSize != images.Columns * images.Rows * 3)
                                    {
                                        byte[] buffer = new byte[lineSize * images.Rows];
                                        for (int y = 0; y < images.Rows; y++)
                                        {
                                            Array.Copy(b, images.Columns * 3 * y, buffer, lineSize * y, images.Columns * 3);
                                        }
                                        b = buffer;
                                    }
                                }
                                else if (rescaleIntercept != images.RescaleIntercept)
                                {
                                    int minimum = (1 << images.HighBit), maximum = (1 << (images.HighBit + 1)) - 1;
                                    for (int p1 = 0; p1 < b.Length; p1 += 2)
                                    {
                                        int a = b[p1] + b[p1 + 1] * 256;
                                        if (a < minimum)
                                        {
                                            a += minimum;
                                        }
                                        else
                                        {
                                            a = minimum - (a ^ maximum) - 1;
                                        }
                                        b[p1] = (byte)a;
                                        b[p1 + 1] = (byte)(a >> 8);
                                    }
                                }

                                IntPtr ib = Marshal.AllocHGlobal(b.Length), i1;
                                if (ib != IntPtr.Zero)
                                {
                                    Marshal.Copy(b, 0, ib, b.Length);
                                    // Same encode call as in the compressed-source branch, except
                                    // for the final argument, which is 1 here and 0 there.
                                    i1 = RawToJ2K(ib, (uint)b.Length, images.Columns, images.Rows, images.BitsStored * images.SamplesPerPixel, uid == "1.2.840.10008.1.2.4.90" ? 1 : 0, images.Columns < 1024 ? 0 : CompressionRatio, CompressionQuality, 1, 1, 0, 1);
                                    Marshal.FreeHGlobal(ib);
                                    if (i1 == IntPtr.Zero)
                                    {
                                        return 0;
                                    }

                                    int[] size = new int[1];
                                    Marshal.Copy(i1, size, 0, 1);
                                    b = new byte[size[0] + 4];
                                    Marshal.Copy(i1, b, 0, b.Length);
                                    // The encoded data goes into this frame's own item d before
                                    // the native buffer is handed back.
                                    d.SetValue(b, 4, size[0]);
                                    FreeMemory(i1);
                                }
                                else
                                {
                                    return 0;
                                }

                                b = d.ToArray(writeOrder);
                                output.Write(b, 0, b.Length);
                            }
                            d = new DicomRow(0xFFFEE0DD, "", 0);
                            b = d.ToArray(writeOrder);
                            output.Write(b, 0, b.Length);
                            break;
                        }
                        else
                        {
                            b = de.ToArray(order, writeOrder);
                        }

                        if (b != null)
                        {
                            output.Write(b, 0, b.Length);

                            // d is null only for rows written unchanged. Replacement rows already
                            // carry their whole value, so only unchanged large values are streamed
                            // after their header.
                            if (d == null && de.Length >= 65536 && de.Length < uint.MaxValue && !(b.Length > 12))
                            {
                                for (int offset = 0; offset < de.Length; offset += 65536)
                                {
                                    b = de.GetValue(offset, 65536, writeOrder);
                                    if (b == null)
                                    {
                                        break;
                                    }
                                    output.Write(b, 0, b.Length);
                                }
                            }
                        }
                        // Depth is counted after the write, as in the compressed-source branch, so
                        // only top-level rows can match the rewrites above.
                        if (de.Length == uint.MaxValue)
                        {
                            p++;
                        }
                        else if (de.Tag == 0xFFFEE0DD || de.Tag == 0xFFFEE00D)
                        {
                            p--;
                        }
                    }

                    foreach (Bitmap image in images)
                    {
                        image.Dispose();
                    }
                    images.Clear();
                }
            }
            else
            {
                // Targets other than the three uncompressed syntaxes and .4.90 or .4.91 are not
                // handled.
                return 0;
            }
            return output.Position;
        }

        /// <summary>
        /// Writes a whole file: 128 zero bytes, DICM, then a meta header of three elements (SOP
        /// class, SOP instance and transfer syntax) encoded as explicit VR little endian, then the
        /// data set. FileMode.Create truncates any existing file.
        /// </summary>
        public void Save(string path, string tid)
        {
            Stream output = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            DicomRow de;
            byte[] b = new byte[128];

            output.Write(b, 0, b.Length);
            output.Write(System.Text.Encoding.ASCII.GetBytes("DICM"), 0, 4);

            de = new DicomRow(0x00020002, "UI", 0);
            de.SetValue(sopClass);
            // UI uses the short form, so each encoded meta row is its 8-byte header plus the value
            // length.
            output.Write(de.ToArray(1), 0, (int)de.Length + 8);

            de = new DicomRow(0x00020003, "UI", 0);
            de.SetValue(sopInstance);
            output.Write(de.ToArray(1), 0, (int)de.Length + 8);

            // A requested syntax that differs from the current one is recorded in the meta header
            // before conversion. If Save(Stream, string) returns 0, the file is closed and
            // rewritten from scratch by Save(path), so the result is then a complete file in the
            // current syntax.
            if (tid != null && tid != "" && tid != TransferSyntaxUID)
            {
                de = new DicomRow(0x00020010, "UI", 0);
                de.SetValue(tid);
                output.Write(de.ToArray(1), 0, (int)de.Length + 8);

                if (Save(output, tid) == 0)
                {
                    output.Close();
                    Save(path);
                    return;
                }
            }
            else
            {
                de = new DicomRow(0x00020010, "UI", 0);
                de.SetValue(transferSyntax);
                output.Write(de.ToArray(1), 0, (int)de.Length + 8);

                Save(output);
            }
            output.Close();
        }

        /// <summary>
        /// Positional access; an index outside the list makes the CollectionBase list throw.
        /// </summary>
        public DicomRow this[int index]
        {
            get
            {
                return (DicomRow)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        /// <summary>
        /// Returns the first top-level row with the tag, or null. index is the nesting depth; it is
        /// tested before it is updated, so an undefined-length row can match itself but rows inside
        /// it can't. For SQ (undefined), item (undefined), X, item delimiter, sequence delimiter,
        /// X, only the last X matches.
        /// </summary>
        public DicomRow this[uint tag]
        {
            get
            {
                int index = 0;

                foreach (DicomRow de in this)
                {
                    if (index == 0 && de.Tag == tag)
                    {	//	ignore sequence
                        return de;
                    }
                    if (de.Length == uint.MaxValue)
                    {
                        index++;
                    }
                    else if (de.Tag == 0xFFFEE0DD || de.Tag == 0xFFFEE00D)
                    {
                        index--;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Size of the rows as encoded in the set's own syntax, without preamble or meta header: 8
        /// bytes per header, 4 more for long-form VRs outside implicit VR, plus the value. An OB
        /// row of 100 bytes counts 112 in explicit VR and 108 in implicit VR; an undefined-length
        /// row counts only its header.
        /// </summary>
        public long Length
        {
            get
            {
                long offset = 0;

                foreach (DicomRow de in this)
                {
                    if ((de.VR == "OB" || de.VR == "OW" || de.VR == "OF" || de.VR == "UT" || de.VR == "UN" || de.VR == "SQ") && transferSyntax != "1.2.840.10008.1.2")
                    {
                        offset += 4;
                    }
                    offset += 8 + (de.Length < uint.MaxValue ? (int)de.Length : 0);
                }
                return offset;
            }
        }

        /// <summary>
        /// When the cached UID is empty, it falls back to the first 0x00080016 row at any depth and
        /// caches what it finds. If there is none, it searches again on each call and returns an
        /// empty string.
        /// </summary>
        public string SOPClassUID
        {
            get
            {
                if (sopClass == "")
                {
                    foreach (DicomRow de in this)
                    {
                        if (de.Tag == 0x00080016)
                        {
                            sopClass = de.ToString();
                            break;
                        }
                    }
                }
                return sopClass;
            }
        }

        /// <summary>
        /// Same lazy lookup for 0x00080018, cached once found.
        /// </summary>
        public string SOPInstanceUID
        {
            get
            {
                if (sopInstance == "")
                {
                    foreach (DicomRow de in this)
                    {
                        if (de.Tag == 0x00080018)
                        {
                            sopInstance = de.ToString();
                            break;
                        }
                    }
                }
                return sopInstance;
            }
        }

        /// <summary>
        /// Set by the constructors and FromStream. Save(path, tid) compares against it to decide
        /// whether to convert.
        /// </summary>
        public string TransferSyntaxUID
        {
            get
            {
                return transferSyntax;
            }
        }
    }
}
