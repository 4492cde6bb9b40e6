/*
 * Represents one DICOM data element: a tag split into group and element numbers, a two-letter VR
 * and a value. The value lives either in an in-memory buffer of even length, kept little-endian,
 * or, for values of 65536 bytes or more read from a stream, as an offset and length into that
 * stream. SetValue overloads fill the value, and GetValue and the To* methods read it back.
 * ToArray serializes the element in implicit little-endian (0), explicit little-endian (1) or
 * explicit big-endian (2) form, re-encoding nested sequence items through DicomSet. VR should be
 * assigned before SetValue, since string padding and byte swapping depend on it.
 */
using System;
using System.IO;
using System.Text;

namespace DicomSharp {
    internal class DicomRow {
        public ushort ElementNumber;
        public ushort GroupNumber;
        /// <summary>
        /// Holds the value when it was set from bytes or read from a stream in under 65536 bytes.
        /// When non-null it takes priority over the stream fields in GetValue, Length and ToArray.
        /// </summary>
        private byte[] valueBuffer;
        /// <summary>
        /// Length of a stream-backed value, or a length set directly through Length when no buffer
        /// exists.
        /// </summary>
        private uint valueLength;
        /// <summary>
        /// Absolute stream offset where a stream-backed value starts.
        /// </summary>
        private long valuePosition;
        /// <summary>
        /// The two ASCII VR characters packed into a ushort by BitConverter. Zero means unset and
        /// reads back as "UN".
        /// </summary>
        private ushort valueRepresentation;
        /// <summary>
        /// Reference to the caller's stream for large values. GetValue seeks on it later and
        /// returns null once it can no longer be read.
        /// </summary>
        private Stream valueStream;
        //---------------------------------------------------------------------------

        public DicomRow() {
            valueRepresentation = 0;
            valueBuffer = null;
            valueStream = null;
            valuePosition = 0;
            valueLength = 0;
            Tag = 0;
        }
        //---------------------------------------------------------------------------
        public DicomRow(uint tag, string vr, uint length) {
            valueRepresentation = 0;
            valueBuffer = null;
            valueStream = null;
            valuePosition = 0;
            valueLength = 0;
            Tag = tag;
            VR = vr;
            Length = length;
        }
        //---------------------------------------------------------------------------
        public byte[] GetValue(int index, int count, int order = 0) {
            byte[] bytes = null;
            if (valueBuffer != null) {
                if (valueBuffer.Length >= index + count) {
                    bytes = new byte[count];
                    Array.Copy(valueBuffer, index, bytes, 0, count);
                }
                else if (valueBuffer.Length > index) {
                    bytes = new byte[valueBuffer.Length - index];
                    Array.Copy(valueBuffer, index, bytes, 0, bytes.Length);
                }
            }
            else {
                if (valueStream != null && valueStream.CanRead) {
                    if (valueLength >= index + count) {
                        bytes = new byte[count];
                        // The stream is repositioned for each read because SetValue left its
                        // position after the value.
                        valueStream.Position = valuePosition + index;
                        valueStream.Read(bytes, 0, count);
                    }
                    else if (valueLength > index) {
                        bytes = new byte[valueLength - index];
                        valueStream.Position = valuePosition + index;
                        valueStream.Read(bytes, 0, bytes.Length);
                    }
                }
            }
            if (order == 2 && bytes != null) {
                byte temp;
                int i;
                // For example, a US value stored as 02 01 comes out as 01 02.
                if (VR == "OW" || VR == "SS" || VR == "US") {
                    i = 0;
                    for (; i <= bytes.Length - 2; i += 2) {
                        temp = bytes[i];
                        bytes[i] = bytes[i + 1];
                        bytes[i + 1] = temp;
                    }
                }
                else {
                    if (VR == "SL" || VR == "UL" || VR == "FL" || VR == "OF") {
                        i = 0;
                        for (; i <= bytes.Length - 4; i += 4) {
                            temp = bytes[i];
                            bytes[i] = bytes[i + 3];
                            bytes[i + 3] = temp;
                            temp = bytes[i + 1];
                            bytes[i + 1] = bytes[i + 2];
                            bytes[i + 2] = temp;
                        }
                    }
                    else {
                        if (VR == "FD") {
                            i = 0;
                            for (; i <= bytes.Length - 8; i += 8) {
                                temp = bytes[i];
                                bytes[i] = bytes[i + 7];
                                bytes[i + 7] = temp;
                                temp = bytes[i + 1];
                                bytes[i + 1] = bytes[i + 6];
                                bytes[i + 6] = temp;
                                temp = bytes[i + 2];
                                bytes[i + 2] = bytes[i + 5];
                                bytes[i + 5] = temp;
                                temp = bytes[i + 3];
                                bytes[i + 3] = bytes[i + 4];
                                bytes[i + 4] = temp;
                            }
                        }
                    }
                }
            }
            return bytes;
        }
        //---------------------------------------------------------------------------
        public void SetValue(byte[] value) {
            // A null array clears the value; otherwise the whole array is used.
            SetValue(value, 0, value != null ? value.Length : 0);
        }
        //---------------------------------------------------------------------------
        public void SetValue(short value) {
            // Reinterprets the bits, so -1 is stored as FF FF.
            SetValue((ushort)value);
        }
        //---------------------------------------------------------------------------
        public void SetValue(int value) {
            SetValue((uint)value);
        }
        //---------------------------------------------------------------------------
        public void SetValue(string value) {
            if (value != null) {
                // Odd-length text gets a trailing space, so "ABC" becomes "ABC ". UI values are
                // instead padded with a zero byte by the even-size rounding in SetValue(byte[],
                // int, int).
                if (value.Length % 2 == 1 && VR != "UI") {
                    value += " ";
                }
                // Uses the platform default encoding, so the byte count can differ from
                // value.Length. The even-size rounding still applies to the encoded bytes.
                SetValue(Encoding.Default.GetBytes(value));
            }
            else {
                SetValue((byte[])null);
            }
        }
        //---------------------------------------------------------------------------
        public void SetValue(ushort value) {
            // Little-endian, matching ToUInt16: 0x1234 is stored as 34 12.
            var bytes = new byte[]
                {
                    (byte)value,
                    (byte)(value >> 8)
                };
            SetValue(bytes);
        }
        //---------------------------------------------------------------------------
        public void SetValue(uint value) {
            var bytes = new byte[]
                {
                    (byte)value,
                    (byte)(value >> 8),
                    (byte)(value >> 16),
                    (byte)(value >> 24)
                };
            SetValue(bytes);
        }
        //---------------------------------------------------------------------------
        public void SetValue(byte[] value, int index, int count) {
            if (value != null && index < value.Length) {
                valueBuffer = new byte[((count + 1)/2)*2];
                Array.Copy(value, index, valueBuffer, 0, count);
            }
            else {
                valueBuffer = null;
                valueStream = null;
                valuePosition = 0;
                valueLength = 0;
            }
        }
        //---------------------------------------------------------------------------
        public void SetValue(Stream input, long offset, int size, int order) {
            if (input.Position != offset) {
                input.Position = offset;
            }
            if (size > 0 && size < 65536) {
                var buffer = new byte[((size + 1)/2)*2];
                input.Read(buffer, 0, size);
                if (order == 2) {
                    byte temp;
                    int i;
                    if (VR == "OW" || VR == "SS" || VR == "US") {
                        i = 0;
                        for (; i <= buffer.Length - 2; i += 2) {
                            temp = buffer[i];
                            buffer[i] = buffer[i + 1];
                            buffer[i + 1] = temp;
                        }
                    }
                    else {
                        if (VR == "SL" || VR == "UL" || VR == "FL" || VR == "OF") {
                            i = 0;
                            for (; i <= buffer.Length - 4; i += 4) {
                                temp = buffer[i];
                                buffer[i] = buffer[i + 3];
                                buffer[i + 3] = temp;
                                temp = buffer[i + 1];
                                buffer[i + 1] = buffer[i + 2];
                                buffer[i + 2] = temp;
                            }
                        }
                        else {
                            if (VR == "FD") {
                                i = 0;
                                for (; i <= buffer.Length - 8; i += 8) {
                                    temp = buffer[i];
                                    buffer[i] = buffer[i + 7];
                                    buffer[i + 7] = temp;
                                    temp = buffer[i + 1];
                                    buffer[i + 1] = buffer[i + 6];
                                    buffer[i + 6] = temp;
                                    temp = buffer[i + 2];
                                    buffer[i + 2] = buffer[i + 5];
                                    buffer[i + 5] = temp;
                                    temp = buffer[i + 3];
                                    buffer[i + 3] = buffer[i + 4];
                                    buffer[i + 4] = temp;
                                }
                            }
                        }
                    }
                }
                valueBuffer = buffer;
            }
            else if (size >= 65536) {
                valueBuffer = null;
                valueStream = input;
                valuePosition = offset;
                valueLength = (uint)size;
                // Skipping the bytes leaves the stream just past the value, as the small-value
                // branch does by reading them.
                input.Position += size;
            }
        }
        //---------------------------------------------------------------------------
        public byte[] ToArray(int byteOrder) {
            return ToArray(byteOrder, byteOrder);
        }
        //---------------------------------------------------------------------------
        public byte[] ToArray(string uid) {
            int byteOrder;
            if (uid == "1.2.840.10008.1.2") {
                byteOrder = 0;
            }
            else if (uid != "1.2.840.10008.1.2.2") {
                byteOrder = 1;
            }
            else {
                byteOrder = 2;
            }
            return ToArray(byteOrder);
        }
        //---------------------------------------------------------------------------
        public byte[] ToArray(int fromOrder, int toOrder) {
            byte[] bytes;
            var oBytes = valueBuffer;
            var newOrder = toOrder;
            if (GroupNumber < 2) {
                newOrder = 0;
            }
            else if (GroupNumber == 2) {
                newOrder = 1;
            }
            // When the orders differ, a sequence or item with a defined length of at least 8 bytes
            // has its content parsed as a DicomSet in fromOrder, and each nested row is
            // re-serialized in toOrder recursively. The undefined length 0xFFFFFFFF is excluded,
            // so such content is copied as it is.
            if (fromOrder != toOrder && (VR == "SQ" || Tag == 0xFFFEE000) && Length >= 8 && Length < 0xFFFFFFFF) {
                // Goes through GetValue, so stream-backed content is included as well.
                var oStream = new MemoryStream(GetValue(0, (int)Length, 0));
                var oDicomSet = DicomSet.FromStream(oStream, fromOrder);
                // If parsing yields nothing, the original bytes are kept.
                if (oDicomSet != null) {
                    oStream = new MemoryStream();
                    foreach (DicomRow oDicomRow in oDicomSet) {
                        bytes = oDicomRow.ToArray(fromOrder, toOrder);
                        oStream.Write(bytes, 0, bytes.Length);
                    }
                    oBytes = oStream.ToArray();
                    oStream.Close();
                    oDicomSet.Dispose();
                }
            }
            bytes = null;
            var valueSize = oBytes != null ? oBytes.Length : 0;
            // The header length is the buffer size when a buffer exists, otherwise Length. A
            // stream-backed row therefore produces only a header carrying valueLength, with the
            // value bytes absent from the result.
            var length = valueSize > 0 ? (uint)valueSize : Length;
            switch (newOrder) {
                case 0:
                    // Form 0 is little-endian group, element and 32-bit length with no VR. For
                    // example, tag 0x00100010 with a 4-byte value starts 10 00 10 00 04 00 00 00.
                    bytes = new byte[8 + valueSize];
                    bytes[0] = (byte)GroupNumber;
                    bytes[1] = (byte)(GroupNumber >> 8);
                    bytes[2] = (byte)ElementNumber;
                    bytes[3] = (byte)(ElementNumber >> 8);
                    bytes[4] = (byte)length;
                    bytes[5] = (byte)(length >> 8);
                    bytes[6] = (byte)(length >> 16);
                    bytes[7] = (byte)(length >> 24);
                    if (oBytes != null) {
                        oBytes.CopyTo(bytes, 8);
                    }
                    break;
                case 1:
                    // Group 0xFFFE rows report an empty VR, so they take the VR-less layout. This
                    // check has to come first because VR[0] cannot be read on them.
                    if (GroupNumber == 0xFFFE) {
                        bytes = new byte[8 + valueSize];
                        bytes[0] = (byte)GroupNumber;
                        bytes[1] = (byte)(GroupNumber >> 8);
                        bytes[2] = (byte)ElementNumber;
                        bytes[3] = (byte)(ElementNumber >> 8);
                        bytes[4] = (byte)length;
                        bytes[5] = (byte)(length >> 8);
                        bytes[6] = (byte)(length >> 16);
                        bytes[7] = (byte)(length >> 24);
                        if (oBytes != null) {
                            oBytes.CopyTo(bytes, 8);
                        }
                    }
                    else {
                        // These VRs use a 12-byte header: VR, two zero reserved bytes, then a
                        // 32-bit length. Other VRs use an 8-byte header with a 16-bit length.
                        if (VR == "OB" || VR == "OW" || VR == "OF" || VR == "UT" || VR == "UN" || VR == "SQ") {
                            bytes = new byte[12 + valueSize];
                            bytes[0] = (byte)GroupNumber;
                            bytes[1] = (byte)(GroupNumber >> 8);
                            bytes[2] = (byte)ElementNumber;
                            bytes[3] = (byte)(ElementNumber >> 8);
                            bytes[4] = (byte)VR[0];
                            bytes[5] = (byte)VR[1];
                            bytes[8] = (byte)length;
                            bytes[9] = (byte)(length >> 8);
                            bytes[10] = (byte)(length >> 16);
                            bytes[11] = (byte)(length >> 24);
                            if (oBytes != null) {
                                oBytes.CopyTo(bytes, 12);
                            }
                        }
                        else {
                            bytes = new byte[8 + valueSize];
                            bytes[0] = (byte)GroupNumber;
                            bytes[1] = (byte)(GroupNumber >> 8);
                            bytes[2] = (byte)ElementNumber;
                            bytes[3] = (byte)(ElementNumber >> 8);
                            bytes[4] = (byte)VR[0];
                            bytes[5] = (byte)VR[1];
                            bytes[6] = (byte)length;
                            bytes[7] = (byte)(length >> 8);
                            if (oBytes != null) {
                                oBytes.CopyTo(bytes, 8);
                            }
                        }
                    }
                    break;
                case 2:
                    int i;
                    // Form 2 writes the same layouts as form 1 but with every header number
                    // big-endian. i marks where the value starts, so only value bytes are swapped
                    // below.
                    if (GroupNumber == 0xFFFE) {
                        bytes = new byte[8 + valueSize];
                        bytes[1] = (byte)GroupNumber;
                        bytes[0] = (byte)(GroupNumber >> 8);
                        bytes[3] = (byte)ElementNumber;
                        bytes[2] = (byte)(ElementNumber >> 8);
                        bytes[7] = (byte)length;
                        bytes[6] = (byte)(length >> 8);
                        bytes[5] = (byte)(length >> 16);
                        bytes[4] = (byte)(length >> 24);
                        if (oBytes != null) {
                            oBytes.CopyTo(bytes, 8);
                        }
                        i = 8;
                    }
                    else {
                        if (VR == "OB" || VR == "OW" || VR == "OF" || VR == "UT" || VR == "UN" || VR == "SQ") {
                            bytes = new byte[12 + valueSize];
                            bytes[1] = (byte)GroupNumber;
                            bytes[0] = (byte)(GroupNumber >> 8);
                            bytes[3] = (byte)ElementNumber;
                            bytes[2] = (byte)(ElementNumber >> 8);
                            bytes[4] = (byte)VR[0];
                            bytes[5] = (byte)VR[1];
                            bytes[11] = (byte)length;
                            bytes[10] = (byte)(length >> 8);
                            bytes[9] = (byte)(length >> 16);
                            bytes[8] = (byte)(length >> 24);
                            if (oBytes != null) {
                                oBytes.CopyTo(bytes, 12);
                            }
                            i = 12;
                        }
                        else {
                            bytes = new byte[8 + valueSize];
                            bytes[1] = (byte)GroupNumber;
                            bytes[0] = (byte)(GroupNumber >> 8);
                            bytes[3] = (byte)ElementNumber;
                            bytes[2] = (byte)(ElementNumber >> 8);
                            bytes[4] = (byte)VR[0];
                            bytes[5] = (byte)VR[1];
                            bytes[7] = (byte)length;
                            bytes[6] = (byte)(length >> 8);
                            if (oBytes != null) {
                                oBytes.CopyTo(bytes, 8);
                            }
                            i = 8;
                        }
                    }
                    byte temp;
                    // The stored value is reversed unit by unit here; for example, an FD value's
                    // eight bytes are written last to first.
                    if (VR == "OW" || VR == "SS" || VR == "US") {
                        for (; i <= bytes.Length - 2; i += 2) {
                            temp = bytes[i];
                            bytes[i] = bytes[i + 1];
                            bytes[i + 1] = temp;
                        }
                    }
                    else if (VR == "SL" || VR == "UL" || VR == "FL" || VR == "OF") {
                        for (; i <= bytes.Length - 4; i += 4) {
                            temp = bytes[i];
                            bytes[i] = bytes[i + 3];
                            bytes[i + 3] = temp;
                            temp = bytes[i + 1];
                            bytes[i + 1] = bytes[i + 2];
                            bytes[i + 2] = temp;
                        }
                    }
                    else if (VR == "FD") {
                        for (; i <= bytes.Length - 8; i += 8) {
                            temp = bytes[i];
                            bytes[i] = bytes[i + 7];
                            bytes[i + 7] = temp;
                            temp = bytes[i + 1];
                            bytes[i + 1] = bytes[i + 6];
                            bytes[i + 6] = temp;
                            temp = bytes[i + 2];
                            bytes[i + 2] = bytes[i + 5];
                            bytes[i + 5] = temp;
                            temp = bytes[i + 3];
                            bytes[i + 3] = bytes[i + 4];
                            bytes[i + 4] = temp;
                        }
                    }
                    break;
            }
            return bytes;
        }
        //---------------------------------------------------------------------------
        public short ToInt16() {
            return (short)ToUInt16();
        }
        //---------------------------------------------------------------------------
        public int ToInt32() {
            return (int)ToUInt32();
        }
        //---------------------------------------------------------------------------
        public override string ToString() {
            // Decodes up to the first zero byte and drops trailing spaces. "ABC " gives "ABC", and
            // a UI value "1.2" padded with a zero byte gives "1.2". An empty, zero-leading or
            // stream-backed value gives an empty string.
            if (valueBuffer != null) {
                var nIndex = 0;
                while (nIndex < valueBuffer.Length) {
                    if (valueBuffer[nIndex] == 0) {
                        break;
                    }
                    nIndex++;
                }
                if (nIndex > 0) {
                    return Encoding.Default.GetString(valueBuffer, 0, nIndex).TrimEnd(' ');
                }
            }
            return "";
        }
        //---------------------------------------------------------------------------
        public ushort ToUInt16() {
            // Reads only an exactly 2-byte buffer, little-endian: 10 00 gives 16. Any other size,
            // or a stream-backed value, gives 0.
            if (valueBuffer != null && valueBuffer.Length == 2) {
                return (ushort)(valueBuffer[0] + (valueBuffer[1] * 256));
            }
            return 0;
        }
        //---------------------------------------------------------------------------
        public uint ToUInt32() {
            // Same rule for 4 bytes: 00 01 00 00 gives 256.
            if (valueBuffer != null && valueBuffer.Length == 4) {
                return valueBuffer[0] + (valueBuffer[1] * 256u) + (valueBuffer[2] * 65536u) + (valueBuffer[3] * 16777216u);
            }
            return 0;
        }
        //---------------------------------------------------------------------------
        public uint Length {
            // The buffer's size takes priority, so after SetValue, Length reports the even-padded
            // size, such as 6 for a 5-character UI value.
            get {
                if (valueBuffer != null) {
                    return (uint)valueBuffer.Length;
                }
                return valueLength;
            }
            set { valueLength = value; }
        }
        //---------------------------------------------------------------------------
        public uint Tag {
            // Group is the high 16 bits, so tag 0x00100020 splits into group 0x0010 and element
            // 0x0020.
            get { return (uint)((GroupNumber * 65536) + ElementNumber); }
            set {
                GroupNumber = (ushort)(value/65536);
                ElementNumber = (ushort)(value%65536);
            }
        }
        //---------------------------------------------------------------------------
        public string VR {
            // Group 0xFFFE rows always report an empty VR, and an unset VR reads as "UN". The
            // characters are packed and unpacked with BitConverter in the same byte order, so they
            // round-trip.
            get {
                var sValueRepresentation = "UN";
                if (GroupNumber != 0xFFFE) {
                    if (valueRepresentation > 0) {
                        sValueRepresentation = Encoding.ASCII.GetString(BitConverter.GetBytes(valueRepresentation));
                    }
                }
                else {
                    return "";
                }
                return sValueRepresentation;
            }
            set {
                // Anything other than exactly two characters, including null, clears the VR, which
                // then reads as "UN".
                if (value != null && value.Length == 2) {
                    valueRepresentation = BitConverter.ToUInt16(Encoding.ASCII.GetBytes(value), 0);
                }
                else {
                    valueRepresentation = 0;
                }
            }
        }
    }
}
