// Stands in for fo-dicom: DicomDataset, the items of a dataset in tag order with the transfer syntax they are kept in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dicom.Imaging.Codec;
using Dicom.IO.Buffer;
using Dicom.Serialization;

namespace Dicom
{
    public class DicomDataset : IEnumerable<DicomItem>
    {
        private readonly SortedDictionary<DicomTag, DicomItem> m_Items = new SortedDictionary<DicomTag, DicomItem>();

        public DicomDataset()
        {
            InternalTransferSyntax = DicomTransferSyntax.ExplicitVRLittleEndian;
        }

        /// <summary>The syntax the pixel data is held in, and the one a file made of this dataset is written in.</summary>
        public DicomTransferSyntax InternalTransferSyntax { get; internal set; }

        /// <summary>Adds the items; a tag already present is an error.</summary>
        public DicomDataset Add(params DicomItem[] items)
        {
            foreach (DicomItem item in items)
            {
                if (m_Items.ContainsKey(item.Tag))
                    throw new ArgumentException("Dataset already contains tag " + item.Tag);
                m_Items.Add(item.Tag, item);
            }
            return this;
        }

        /// <summary>Adds an element with the dictionary VR of the tag; a tag already present is an error.</summary>
        public DicomDataset Add<T>(DicomTag tag, params T[] values)
        {
            return Add(CreateElement(tag.DictionaryEntry.VR, tag, values));
        }

        internal DicomDataset AddOrUpdate(params DicomItem[] items)
        {
            foreach (DicomItem item in items)
                m_Items[item.Tag] = item;
            return this;
        }

        public DicomDataset AddOrUpdate<T>(DicomTag tag, params T[] values)
        {
            return AddOrUpdate(tag.DictionaryEntry.VR, tag, values);
        }

        public DicomDataset AddOrUpdate<T>(DicomVR vr, DicomTag tag, params T[] values)
        {
            return AddOrUpdate(CreateElement(vr, tag, values));
        }

        public DicomDataset Remove(params DicomTag[] tags)
        {
            foreach (DicomTag tag in tags)
                m_Items.Remove(tag);
            return this;
        }

        internal bool Contains(DicomTag tag) => m_Items.ContainsKey(tag);

        internal DicomItem GetItem(DicomTag tag)
        {
            DicomItem item;
            return m_Items.TryGetValue(tag, out item) ? item : null;
        }

        /// <summary>Value <paramref name="index"/> of an element, or <paramref name="defaultValue"/> where there is none.</summary>
        internal T GetValueOrDefault<T>(DicomTag tag, int index, T defaultValue)
        {
            var element = GetItem(tag) as DicomElement;
            return element != null && element.Count > index ? element.Get<T>(index) : defaultValue;
        }

        /// <summary>Text encoding the Specific Character Set of this dataset names.</summary>
        internal Encoding Encoding => DicomValueCodec.GetEncoding(GetValueOrDefault<string>(DicomTag.SpecificCharacterSet, -1, null));

        private DicomElement CreateElement<T>(DicomVR vr, DicomTag tag, T[] values)
        {
            Encoding encoding = tag == DicomTag.SpecificCharacterSet ? Encoding.ASCII : Encoding;
            return new DicomElement(tag, vr, new MemoryByteBuffer(DicomValueCodec.Encode(vr, values, encoding)), encoding);
        }

        /// <summary>
        /// A copy held in <paramref name="syntax"/>. Only the encoding of the dataset changes between
        /// native syntaxes; pixel data to or from a compressed syntax would need a codec, which this has not.
        /// </summary>
        public DicomDataset Clone(DicomTransferSyntax syntax, DicomCodecParams parameters = null)
        {
            if (syntax != InternalTransferSyntax && Contains(DicomTag.PixelData) && (syntax.IsEncapsulated || InternalTransferSyntax.IsEncapsulated))
                throw new DicomCodecException(string.Format("No codec to transcode pixel data from {0} to {1}", InternalTransferSyntax, syntax));
            return Copy(syntax);
        }

        private DicomDataset Copy(DicomTransferSyntax syntax)
        {
            var clone = new DicomDataset { InternalTransferSyntax = syntax };
            foreach (DicomItem item in this)
            {
                var sequence = item as DicomSequence;
                var fragments = item as DicomFragmentSequence;
                if (sequence != null)
                {
                    clone.Add(new DicomSequence(sequence.Tag, sequence.Items.Select(d => d.Copy(syntax)).ToArray()));
                }
                else if (fragments != null)
                {
                    var copy = new DicomFragmentSequence(fragments.Tag, fragments.ValueRepresentation);
                    foreach (uint offset in fragments.OffsetTable) copy.OffsetTable.Add(offset);
                    foreach (IByteBuffer fragment in fragments.Fragments) copy.Fragments.Add(fragment);
                    clone.Add(copy);
                }
                else
                {
                    clone.Add(item);
                }
            }
            return clone;
        }

        public IEnumerator<DicomItem> GetEnumerator() => m_Items.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
