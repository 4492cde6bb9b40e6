/*
 * Models a DICOM association PDU of type 1 (request) or 2 (accept). FromByteArray parses a
 * received buffer into the public fields, and ToArray serializes them back. ToArray sizes its
 * output from Length, so the two must walk the same items in the same order with the same sizes.
 * Presentation contexts are kept as PresentationContext objects, and ScpRoles holds UID strings
 * that become role selection sub-items. Multi-byte numbers and item lengths are big-endian.
 */
using System;
using System.Collections;
using System.Text;

namespace DicomSharp {
    internal class Associate {
        public string ApplicationContext;
        public string CalledEntityTitle;
        public string CallingEntityTitle;
        public string ImplementationClassUID;
        public string ImplementationVersionName;
        /// <summary>
        /// Written as a 4-byte big-endian value inside the user information item. FromByteArray
        /// leaves it at 0 when the buffer has no item 81.
        /// </summary>
        public uint MaximumLength;
        /// <summary>
        /// Elements are cast to PresentationContext in ToArray and Length, so any other element
        /// type makes them throw.
        /// </summary>
        public ArrayList PresentationContexts;
        public ArrayList ScpRoles = new ArrayList();
        public ushort ProtocolVersion;
        /// <summary>
        /// Must be 1 or 2, or ToArray returns null. It also selects item 32 or 33 and decides which
        /// syntax sub-items are written.
        /// </summary>
        public byte Type;

        public Associate(byte type) {
            Type = type;
            ProtocolVersion = 1;
            CalledEntityTitle = "";
            CallingEntityTitle = "";
            // Default application context name, written as item 16 by ToArray and replaced when a
            // parsed buffer contains that item.
            ApplicationContext = "1.2.840.10008.3.1.1.1";
            PresentationContexts = new ArrayList();
            MaximumLength = 0;
            ImplementationClassUID = "";
            ImplementationVersionName = "";
        }
        //---------------------------------------------------------------------------
        public static Associate FromByteArray(byte[] buffer) {
            if (buffer == null) {
                return null;
            }
            if (buffer.Length < 74) {
                return null;
            }
            if ((buffer[0] != 1) && (buffer[0] != 2)) {
                return null;
            }
            var oAssociate = new Associate(buffer[0]);
            // The PDU length counts the bytes after the 6-byte header and is big-endian. Bytes 00
            // 00 01 00 give 256, so the buffer needs at least 262 bytes.
            var nLength = (buffer[2] * 16777216) + (buffer[3] * 65536) + (buffer[4] * 256) + buffer[5];
            if (buffer.Length < (nLength + 6)) {
                return null;
            }
            oAssociate.ProtocolVersion = (ushort)((buffer[6] * 256) + buffer[7]);
            // AE titles are fixed 16-byte space-padded fields at offsets 10 and 26, and trailing
            // spaces are trimmed.
            oAssociate.CalledEntityTitle = Encoding.ASCII.GetString(buffer, 10, 16).TrimEnd(' ');
            oAssociate.CallingEntityTitle = Encoding.ASCII.GetString(buffer, 26, 16).TrimEnd(' ');
            PresentationContext oPresentationContext = null;
            var i = 74;
            var nItemLength = 0;
            // An item header is 4 bytes, so the last one can start no later than nLength + 2,
            // which keeps it inside the nLength + 6 bytes of the PDU.
            while (i <= (nLength + 2)) {
                nItemLength = (buffer[i + 2] * 256) + buffer[i + 3];
                if ((i + 4 + nItemLength) > buffer.Length) {
                    return oAssociate;
                }
                // These item types read the four bytes after their header, so eight bytes must be
                // present before they are parsed.
                if ((buffer[i] == 81 || buffer[i] == 32 || buffer[i] == 33) && (i + 8) > buffer.Length) {
                    return oAssociate;
                }
                switch (buffer[i]) {
                    // Zeroing the length makes the step below land on the first sub-item inside
                    // the user information item, so its 81, 82 and 85 sub-items are parsed by this
                    // same loop.
                    case 80:
                        nItemLength = 0;
                        break;
                    case 81:
                        oAssociate.MaximumLength = (uint)((buffer[i + 4] * 16777216) + (buffer[i + 5] * 65536) +
                                                          (buffer[i + 6] * 256) + buffer[i + 7]);
                        break;
                    case 82:
                        oAssociate.ImplementationClassUID = Encoding.ASCII.GetString(buffer, i + 4, nItemLength);
                        break;
                    case 85:
                        oAssociate.ImplementationVersionName = Encoding.ASCII.GetString(buffer, i + 4, nItemLength);
                        break;
                    case 64:
                        // Syntax sub-items attach to the most recently opened presentation
                        // context. Any that appear before a context exists are dropped.
                        oPresentationContext?.TransferSyntaxes.Add(Encoding.ASCII.GetString(buffer, i + 4, nItemLength));
                        break;
                    case 48:
                        if (oPresentationContext != null) {
                            oPresentationContext.AbstractSyntax = Encoding.ASCII.GetString(buffer, i + 4, nItemLength);
                        }
                        break;
                    case 32:
                    case 33:
                        // Only the context ID (byte 4) and result (byte 6) are kept here. The
                        // abstract syntax is filled in later by a following item 48.
                        oPresentationContext = new PresentationContext(buffer[i + 4], buffer[i + 6],
                            "");
                        oAssociate.PresentationContexts.Add(oPresentationContext);
                        // Stepping over only the 4 context fields, not the whole item, makes the
                        // loop visit the syntax sub-items nested inside it. For example, a context
                        // at 100 is followed by its first sub-item at 108.
                        nItemLength = 4;
                        break;
                    case 16:
                        oAssociate.ApplicationContext = Encoding.ASCII.GetString(buffer, i + 4,
                            nItemLength);
                        break;
                }
                i += 4 + nItemLength;
            }
            return oAssociate;
        }
        //---------------------------------------------------------------------------
        public byte[] ToArray() {
            if (Type != 1 && Type != 2) {
                return null;
            }
            var bytes = new byte[Length + 6];
            bytes[0] = Type;
            // Bytes 2-5 hold the big-endian PDU length, which excludes the 6 header bytes.
            bytes[2] = (byte)((bytes.Length - 6) >> 24);
            bytes[3] = (byte)((bytes.Length - 6) >> 16);
            bytes[4] = (byte)((bytes.Length - 6) >> 8);
            bytes[5] = (byte)(bytes.Length - 6);
            bytes[6] = (byte)(ProtocolVersion >> 8);
            bytes[7] = (byte)ProtocolVersion;
            var i = 0;
            // Titles are truncated or space-padded to exactly 16 bytes.
            for (; i < 16; i++) {
                if (i < CalledEntityTitle.Length) {
                    bytes[10 + i] = (byte)CalledEntityTitle[i];
                }
                else {
                    bytes[10 + i] = (byte)' ';
                }
            }
            for (i = 0; i < 16; i++) {
                if (i < CallingEntityTitle.Length) {
                    bytes[26 + i] = (byte)CallingEntityTitle[i];
                }
                else {
                    bytes[26 + i] = (byte)' ';
                }
            }
            i = 74;
            bytes[i] = 16;
            bytes[i + 2] = (byte)(ApplicationContext.Length / 256);
            bytes[i + 3] = (byte)(ApplicationContext.Length % 256);
            Encoding.ASCII.GetBytes(ApplicationContext).CopyTo(bytes, i + 4);
            i += 4 + ApplicationContext.Length;
            foreach (PresentationContext oPresentationContext in PresentationContexts) {
                var nItemStart = i;
                // Gives item 32 for a request and 33 for an accept, matching the two cases
                // FromByteArray reads.
                bytes[i] = (byte)(32 + Type - 1);
                bytes[i + 4] = oPresentationContext.ID;
                bytes[i + 6] = oPresentationContext.Result;
                i += 8;
                // A request lists the abstract syntax and every transfer syntax. A context lacking
                // an abstract syntax or transfer syntaxes is written with no sub-items.
                if (Type == 1 && oPresentationContext.AbstractSyntax != null &&
                    oPresentationContext.AbstractSyntax != "" &&
                    oPresentationContext.TransferSyntaxes.Count > 0) {
                    bytes[i] = 48;
                    bytes[i + 2] = (byte)(oPresentationContext.AbstractSyntax.Length / 256);
                    bytes[i + 3] = (byte)(oPresentationContext.AbstractSyntax.Length % 256);
                    Encoding.ASCII.GetBytes(oPresentationContext.AbstractSyntax).CopyTo(bytes, i + 4);
                    i += 4 + oPresentationContext.AbstractSyntax.Length;
                    var oEnumerator = oPresentationContext.TransferSyntaxes.GetEnumerator();
                    while (oEnumerator.MoveNext()) {
                        var sValue = (string)oEnumerator.Current;
                        bytes[i] = 64;
                        bytes[i + 2] = (byte)(sValue.Length / 256);
                        bytes[i + 3] = (byte)(sValue.Length % 256);
                        Encoding.ASCII.GetBytes(sValue).CopyTo(bytes, i + 4);
                        i += 4 + sValue.Length;
                    }
                }
                else {
                    // An accept carries only the first transfer syntax in the list.
                    if (Type == 2 && oPresentationContext.TransferSyntaxes.Count > 0) {
                        var sValue = (string)oPresentationContext.TransferSyntaxes[0];
                        bytes[i] = 64;
                        bytes[i + 2] = (byte)(sValue.Length / 256);
                        bytes[i + 3] = (byte)(sValue.Length % 256);
                        Encoding.ASCII.GetBytes(sValue).CopyTo(bytes, i + 4);
                        i += 4 + sValue.Length;
                    }
                }
                // The context length is known only after its sub-items are written, so it is
                // patched into the header afterwards. A 20-character abstract syntax plus one
                // 18-character transfer syntax give 4 + 24 + 22 = 50.
                bytes[nItemStart + 2] = (byte)((i - nItemStart - 4) / 256);
                bytes[nItemStart + 3] = (byte)((i - nItemStart - 4) % 256);
            }
            bytes[i] = 80;
            // User information is the last item, so its length runs from after its header to the
            // end of the array.
            bytes[i + 2] = (byte)((bytes.Length - i - 4) / 256);
            bytes[i + 3] = (byte)((bytes.Length - i - 4) % 256);
            i += 4;
            bytes[i] = 81;
            bytes[i + 2] = 0;
            bytes[i + 3] = 4;
            bytes[i + 4] = (byte)((MaximumLength & 0xff000000) >> 24);
            bytes[i + 5] = (byte)((MaximumLength & 0x00ff0000) >> 16);
            bytes[i + 6] = (byte)((MaximumLength & 0x0000ff00) >> 8);
            bytes[i + 7] = (byte)(MaximumLength & 0x000000ff);
            i += 8;
            bytes[i] = 82;
            bytes[i + 2] = (byte)(ImplementationClassUID.Length / 256);
            bytes[i + 3] = (byte)(ImplementationClassUID.Length % 256);
            Encoding.ASCII.GetBytes(ImplementationClassUID).CopyTo(bytes, i + 4);
            i += 4 + ImplementationClassUID.Length;
            // Role selection: SCU role 0, SCP role 1 for each SOP class in ScpRoles.
            foreach (string sUid in ScpRoles) {
                // Each entry is a 4-byte item header, a 2-byte UID length, the UID, an SCU role
                // byte and an SCP role byte, 8 + UID length bytes in all. Only the low bytes of
                // the item length (UID length + 4) and UID length are written; the high bytes stay
                // zero.
                bytes[i] = 84;
                bytes[i + 3] = (byte)(sUid.Length + 4);
                bytes[i + 5] = (byte)sUid.Length;
                Encoding.ASCII.GetBytes(sUid).CopyTo(bytes, i + 6);
                bytes[i + 7 + sUid.Length] = 1;
                i += 8 + sUid.Length;
            }
            // The version name sub-item is written only when non-empty, and Length applies the
            // same test.
            if (!(ImplementationVersionName == null || ImplementationVersionName == "")) {
                bytes[i] = 85;
                bytes[i + 2] = (byte)(ImplementationVersionName.Length / 256);
                bytes[i + 3] = (byte)(ImplementationVersionName.Length % 256);
                Encoding.ASCII.GetBytes(ImplementationVersionName).CopyTo(bytes, i + 4);
                i += 4 + ImplementationVersionName.Length;
            }
            return bytes;
        }
        //---------------------------------------------------------------------------
        public int Length {
            get {
                var length = 68;
                length += 4 + ApplicationContext.Length;
                foreach (PresentationContext oPresentationContext in PresentationContexts) {
                    length += 8;
                    if (Type == 1 && oPresentationContext.AbstractSyntax != null &&
                        oPresentationContext.AbstractSyntax != "" &&
                        oPresentationContext.TransferSyntaxes.Count > 0) {
                        length += 4 + oPresentationContext.AbstractSyntax.Length;
                        foreach (string sValue in oPresentationContext.TransferSyntaxes) {
                            length += 4 + sValue.Length;
                        }
                    }
                    else {
                        if (Type == 2 && oPresentationContext.TransferSyntaxes.Count > 0) {
                            length += 4 + ((string)oPresentationContext.TransferSyntaxes[0]).Length;
                        }
                    }
                }
                // The 4-byte user information header plus the 8-byte maximum length sub-item, both
                // of which ToArray always writes.
                length += 12;
                length += 4 + ImplementationClassUID.Length;
                foreach (string sUid in ScpRoles) {
                    length += 8 + sUid.Length;
                }
                if (!(ImplementationVersionName == null || ImplementationVersionName == "")) {
                    length += 4 + ImplementationVersionName.Length;
                }
                return length;
            }
        }
        //---------------------------------------------------------------------------
    }
}
