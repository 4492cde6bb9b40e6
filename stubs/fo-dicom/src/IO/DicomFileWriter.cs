// Stands in for fo-dicom: writes a DICOM Part-10 file (preamble, DICM, group 0002 in explicit VR little
// endian with its group length, then the dataset in the syntax it is held in; sequences, items and
// encapsulated pixel data with undefined length).
using System.IO;
using System.Text;
using Dicom.IO.Buffer;

namespace Dicom.IO
{
    internal static class DicomFileWriter
    {
        internal static void Write(DicomFile file, string fileName)
        {
            DicomTransferSyntax syntax = file.Dataset.InternalTransferSyntax;
            file.FileMetaInfo.AddOrUpdate(DicomTag.TransferSyntaxUID, syntax.UID);

            var meta = new MemoryStream();
            WriteDataset(new BinaryWriter(meta), file.FileMetaInfo, true, true);

            using (var w = new BinaryWriter(File.Create(fileName)))
            {
                w.Write(new byte[128]);
                w.Write(Encoding.ASCII.GetBytes("DICM"));
                WriteHeader(w, new DicomTag(0x0002, 0x0000), DicomVR.UL, 4, true);
                w.Write((uint)meta.Length);
                meta.WriteTo(w.BaseStream);
                // Always written little endian and never deflated; fo-dicom writes big endian and
                // deflated syntaxes in their own form.
                WriteDataset(w, file.Dataset, syntax.IsExplicitVR, false);
            }
        }

        /// <summary>Group lengths are left out (the meta one is written by the caller), and group 0002 outside the meta information.</summary>
        private static void WriteDataset(BinaryWriter w, DicomDataset dataset, bool explicitVR, bool meta = false)
        {
            foreach (DicomItem item in dataset)
            {
                if (item.Tag.Element == 0x0000 || (item.Tag.Group == 0x0002) != meta) continue;

                var sequence = item as DicomSequence;
                var fragments = item as DicomFragmentSequence;
                if (sequence != null)
                {
                    WriteHeader(w, item.Tag, DicomVR.SQ, DicomFileReader.UndefinedLength, explicitVR);
                    foreach (DicomDataset sequenceItem in sequence.Items)
                    {
                        WriteHeader(w, DicomFileReader.Item, null, DicomFileReader.UndefinedLength, false);
                        WriteDataset(w, sequenceItem, explicitVR);
                        WriteHeader(w, DicomFileReader.ItemDelimitation, null, 0, false);
                    }
                    WriteHeader(w, DicomFileReader.SequenceDelimitation, null, 0, false);
                }
                else if (fragments != null)
                {
                    WriteHeader(w, item.Tag, item.ValueRepresentation, DicomFileReader.UndefinedLength, explicitVR);
                    WriteHeader(w, DicomFileReader.Item, null, (uint)fragments.OffsetTable.Count * 4, false);
                    foreach (uint offset in fragments.OffsetTable) w.Write(offset);
                    foreach (IByteBuffer fragment in fragments.Fragments)
                    {
                        WriteHeader(w, DicomFileReader.Item, null, (uint)(fragment.Data.Length + 1) & ~1u, false);
                        WritePadded(w, fragment.Data, 0);
                    }
                    WriteHeader(w, DicomFileReader.SequenceDelimitation, null, 0, false);
                }
                else
                {
                    byte[] data = ((DicomElement)item).Buffer.Data;
                    WriteHeader(w, item.Tag, item.ValueRepresentation, (uint)(data.Length + 1) & ~1u, explicitVR);
                    WritePadded(w, data, item.ValueRepresentation.PaddingValue);
                }
            }
        }

        private static void WriteHeader(BinaryWriter w, DicomTag tag, DicomVR vr, uint length, bool explicitVR)
        {
            w.Write(tag.Group);
            w.Write(tag.Element);
            if (!explicitVR)
            {
                w.Write(length);
                return;
            }
            w.Write(Encoding.ASCII.GetBytes(vr.Code));
            if (vr.Is32BitLength)
            {
                w.Write((ushort)0);
                w.Write(length);
            }
            else
            {
                w.Write((ushort)length);
            }
        }

        private static void WritePadded(BinaryWriter w, byte[] data, byte padding)
        {
            w.Write(data);
            if (data.Length % 2 == 1) w.Write(padding);
        }
    }
}
