// Stands in for fo-dicom: reads a DICOM Part-10 file (preamble, DICM, group 0002 in explicit VR little
// endian, then the dataset in implicit or explicit VR little endian, sequences and encapsulated pixel
// data with defined or undefined length).
using System;
using System.IO;
using System.Text;
using Dicom.IO.Buffer;
using Dicom.Serialization;

namespace Dicom.IO
{
    internal class DicomFileReader
    {
        internal const uint UndefinedLength = 0xFFFFFFFF;
        internal static readonly DicomTag Item = new DicomTag(0xFFFE, 0xE000);
        internal static readonly DicomTag ItemDelimitation = new DicomTag(0xFFFE, 0xE00D);
        internal static readonly DicomTag SequenceDelimitation = new DicomTag(0xFFFE, 0xE0DD);

        private readonly byte[] m_Data;
        private int m_Pos;

        private DicomFileReader(byte[] data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Reads a file. One without "DICM" after the 128-byte preamble is read as a bare dataset,
        /// explicit VR when a VR code follows its first tag, else implicit VR.
        /// </summary>
        internal static DicomFile Read(string fileName)
        {
            // The whole file is loaded into memory and every value is copied out at once, where
            // fo-dicom reads through a byte source and can defer large values.
            var reader = new DicomFileReader(File.ReadAllBytes(fileName));
            var file = new DicomFile();
            byte[] data = reader.m_Data;
            DicomTransferSyntax syntax;
            if (data.Length >= 132 && Encoding.ASCII.GetString(data, 128, 4) == "DICM")
            {
                reader.m_Pos = 132;
                reader.ReadDataset(file.FileMetaInfo, data.Length, true, Encoding.ASCII, true);
                // DicomTransferSyntax.Parse throws here for explicit VR big endian and deflated
                // files, which fo-dicom reads.
                syntax = DicomTransferSyntax.Parse(file.FileMetaInfo.GetValueOrDefault(DicomTag.TransferSyntaxUID, 0, DicomUID.ImplicitVRLittleEndian.UID));
            }
            else
            {
                syntax = data.Length > 5 && char.IsUpper((char)data[4]) && char.IsUpper((char)data[5])
                    ? DicomTransferSyntax.ExplicitVRLittleEndian : DicomTransferSyntax.ImplicitVRLittleEndian;
            }
            file.Dataset.InternalTransferSyntax = syntax;
            reader.ReadDataset(file.Dataset, data.Length, syntax.IsExplicitVR, Encoding.Default, false);
            return file;
        }

        /// <summary>
        /// Reads items into <paramref name="dataset"/> up to <paramref name="end"/>, an item delimiter, or
        /// (for the meta information) the first tag past group 0002.
        /// </summary>
        private void ReadDataset(DicomDataset dataset, long end, bool explicitVR, Encoding encoding, bool metaOnly)
        {
            while (m_Pos < end)
            {
                var tag = new DicomTag(BitConverter.ToUInt16(m_Data, m_Pos), BitConverter.ToUInt16(m_Data, m_Pos + 2));
                if (metaOnly && tag.Group != 0x0002) return;
                m_Pos += 4;

                DicomVR vr;
                uint length;
                if (explicitVR && tag.Group != 0xFFFE)
                {
                    vr = DicomVR.Parse(Encoding.ASCII.GetString(m_Data, m_Pos, 2));
                    m_Pos += 2;
                    if (vr.Is32BitLength)
                    {
                        length = BitConverter.ToUInt32(m_Data, m_Pos + 2);
                        m_Pos += 6;
                    }
                    else
                    {
                        length = BitConverter.ToUInt16(m_Data, m_Pos);
                        m_Pos += 2;
                    }
                }
                else
                {
                    length = BitConverter.ToUInt32(m_Data, m_Pos);
                    m_Pos += 4;
                    vr = tag.DictionaryEntry.VR;
                }

                if (tag == ItemDelimitation) return;

                if (tag == DicomTag.PixelData && length == UndefinedLength)
                {
                    dataset.AddOrUpdate(ReadFragments(tag, vr));
                }
                else if (vr == DicomVR.SQ || length == UndefinedLength || (vr == DicomVR.UN && StartsWithItem(length)))
                {
                    // An undefined-length UN is a sequence in implicit VR little endian.
                    dataset.AddOrUpdate(ReadSequence(tag, length, explicitVR && vr != DicomVR.UN, encoding, dataset.InternalTransferSyntax));
                }
                else
                {
                    byte[] value = new byte[length];
                    Array.Copy(m_Data, m_Pos, value, 0, length);
                    m_Pos += (int)length;
                    if (tag == DicomTag.SpecificCharacterSet)
                    {
                        dataset.AddOrUpdate(new DicomElement(tag, vr, new MemoryByteBuffer(value), Encoding.ASCII));
                        encoding = dataset.Encoding;
                    }
                    else
                    {
                        dataset.AddOrUpdate(new DicomElement(tag, vr, new MemoryByteBuffer(value), encoding));
                    }
                }
            }
        }

        private bool StartsWithItem(uint length)
        {
            return length >= 8 && BitConverter.ToUInt16(m_Data, m_Pos) == Item.Group && BitConverter.ToUInt16(m_Data, m_Pos + 2) == Item.Element;
        }

        private DicomSequence ReadSequence(DicomTag tag, uint length, bool explicitVR, Encoding encoding, DicomTransferSyntax syntax)
        {
            var sequence = new DicomSequence(tag);
            long end = length == UndefinedLength ? m_Data.Length : m_Pos + (long)length;
            while (m_Pos < end)
            {
                var itemTag = new DicomTag(BitConverter.ToUInt16(m_Data, m_Pos), BitConverter.ToUInt16(m_Data, m_Pos + 2));
                uint itemLength = BitConverter.ToUInt32(m_Data, m_Pos + 4);
                m_Pos += 8;
                if (itemTag == SequenceDelimitation) break;

                var item = new DicomDataset { InternalTransferSyntax = syntax };
                ReadDataset(item, itemLength == UndefinedLength ? m_Data.Length : m_Pos + (long)itemLength, explicitVR, encoding, false);
                sequence.Items.Add(item);
            }
            return sequence;
        }

        private DicomFragmentSequence ReadFragments(DicomTag tag, DicomVR vr)
        {
            var fragments = new DicomFragmentSequence(tag, vr);
            bool first = true;
            while (m_Pos < m_Data.Length)
            {
                var itemTag = new DicomTag(BitConverter.ToUInt16(m_Data, m_Pos), BitConverter.ToUInt16(m_Data, m_Pos + 2));
                uint length = BitConverter.ToUInt32(m_Data, m_Pos + 4);
                m_Pos += 8;
                if (itemTag == SequenceDelimitation) break;

                byte[] value = new byte[length];
                Array.Copy(m_Data, m_Pos, value, 0, length);
                m_Pos += (int)length;
                if (first)
                {
                    for (int i = 0; i + 4 <= value.Length; i += 4)
                        fragments.OffsetTable.Add(BitConverter.ToUInt32(value, i));
                    first = false;
                }
                else
                {
                    fragments.Fragments.Add(new MemoryByteBuffer(value));
                }
            }
            return fragments;
        }
    }
}
