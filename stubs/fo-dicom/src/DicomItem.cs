// Stands in for fo-dicom: DicomItem and its kinds DicomElement, DicomSequence and DicomFragmentSequence.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Dicom.IO.Buffer;
using Dicom.Serialization;

namespace Dicom
{
    public abstract class DicomItem
    {
        protected DicomItem(DicomTag tag)
        {
            Tag = tag;
        }

        public DicomTag Tag { get; }
        public abstract DicomVR ValueRepresentation { get; }
    }

    /// <summary>One element: its value bytes as stored in the file (little endian, text in <see cref="Encoding"/>).</summary>
    public class DicomElement : DicomItem
    {
        private readonly DicomVR m_VR;

        internal DicomElement(DicomTag tag, DicomVR vr, IByteBuffer buffer, Encoding encoding) : base(tag)
        {
            m_VR = vr;
            Buffer = buffer;
            Encoding = encoding;
        }

        public override DicomVR ValueRepresentation => m_VR;
        internal IByteBuffer Buffer { get; }
        internal Encoding Encoding { get; }

        public long Length => Buffer.Data.Length;

        public int Count => DicomValueCodec.Decode(m_VR, Buffer.Data, Encoding).Length;

        /// <summary>
        /// string[]: every value as text; string: all values joined by backslash (item &lt; 0) or one value;
        /// DicomUID or a number type: value <paramref name="item"/> (the first when item &lt; 0).
        /// </summary>
        public T Get<T>(int item = -1)
        {
            object[] values = DicomValueCodec.Decode(m_VR, Buffer.Data, Encoding);
            if (typeof(T) == typeof(string[]))
                return (T)(object)values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray();
            if (typeof(T) == typeof(string) && item < 0)
                return (T)(object)string.Join("\\", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
            object value = values[item < 0 ? 0 : item];
            if (typeof(T) == typeof(DicomUID))
                return (T)(object)DicomUID.Parse((string)value);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class DicomSequence : DicomItem
    {
        public DicomSequence(DicomTag tag, params DicomDataset[] items) : base(tag)
        {
            Items = new List<DicomDataset>(items);
        }

        public override DicomVR ValueRepresentation => DicomVR.SQ;
        public IList<DicomDataset> Items { get; }
    }

    /// <summary>Encapsulated pixel data: the basic offset table, then one buffer per fragment.</summary>
    public class DicomFragmentSequence : DicomItem
    {
        private readonly DicomVR m_VR;

        internal DicomFragmentSequence(DicomTag tag, DicomVR vr) : base(tag)
        {
            m_VR = vr;
        }

        public override DicomVR ValueRepresentation => m_VR;
        public IList<uint> OffsetTable { get; } = new List<uint>();
        public IList<IByteBuffer> Fragments { get; } = new List<IByteBuffer>();
    }
}
