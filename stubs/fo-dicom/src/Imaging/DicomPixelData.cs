// Stands in for fo-dicom: DicomPixelData (the image pixel module of a dataset, its frames) and PhotometricInterpretation.
using System;
using Dicom.Imaging.Render;
using Dicom.IO.Buffer;

namespace Dicom.Imaging
{
    public class DicomPixelData
    {
        private DicomPixelData(DicomDataset dataset)
        {
            Dataset = dataset;
        }

        internal DicomDataset Dataset { get; }

        /// <summary>
        /// The pixel data of <paramref name="dataset"/>; with <paramref name="newPixelData"/> an empty one
        /// (fragments in a compressed syntax, else OB/OW by Bits Allocated) replaces what it held.
        /// </summary>
        public static DicomPixelData Create(DicomDataset dataset, bool newPixelData = false)
        {
            var pixelData = new DicomPixelData(dataset);
            if (newPixelData)
            {
                if (dataset.InternalTransferSyntax.IsEncapsulated)
                    dataset.AddOrUpdate(new DicomFragmentSequence(DicomTag.PixelData, DicomVR.OB));
                else
                    dataset.AddOrUpdate(new DicomElement(DicomTag.PixelData, pixelData.BitsAllocated > 8 ? DicomVR.OW : DicomVR.OB, new MemoryByteBuffer(new byte[0]), null));
            }
            else if (!dataset.Contains(DicomTag.PixelData))
            {
                throw new InvalidOperationException("Dataset has no pixel data");
            }
            return pixelData;
        }

        public ushort Width => Dataset.GetValueOrDefault<ushort>(DicomTag.Columns, 0, 0);
        public ushort Height => Dataset.GetValueOrDefault<ushort>(DicomTag.Rows, 0, 0);
        public ushort BitsAllocated => Dataset.GetValueOrDefault<ushort>(DicomTag.BitsAllocated, 0, 0);
        private int NumberOfFrames => Dataset.GetValueOrDefault(DicomTag.NumberOfFrames, 0, 1);

        public ushort BitsStored
        {
            get { return Dataset.GetValueOrDefault<ushort>(DicomTag.BitsStored, 0, 0); }
            set { Dataset.AddOrUpdate(DicomTag.BitsStored, value); }
        }

        public ushort HighBit
        {
            get { return Dataset.GetValueOrDefault<ushort>(DicomTag.HighBit, 0, 0); }
            set { Dataset.AddOrUpdate(DicomTag.HighBit, value); }
        }

        public ushort SamplesPerPixel
        {
            get { return Dataset.GetValueOrDefault<ushort>(DicomTag.SamplesPerPixel, 0, 1); }
            set { Dataset.AddOrUpdate(DicomTag.SamplesPerPixel, value); }
        }

        /// <summary>0 unsigned, 1 two's complement.</summary>
        public ushort PixelRepresentation
        {
            get { return Dataset.GetValueOrDefault<ushort>(DicomTag.PixelRepresentation, 0, 0); }
            set { Dataset.AddOrUpdate(DicomTag.PixelRepresentation, value); }
        }

        /// <summary>0 colour-by-pixel, 1 colour-by-plane.</summary>
        public ushort PlanarConfiguration
        {
            get { return Dataset.GetValueOrDefault<ushort>(DicomTag.PlanarConfiguration, 0, 0); }
            set { Dataset.AddOrUpdate(DicomTag.PlanarConfiguration, value); }
        }

        public PhotometricInterpretation PhotometricInterpretation
        {
            get { return PhotometricInterpretation.Parse(Dataset.GetValueOrDefault(DicomTag.PhotometricInterpretation, 0, "")); }
            set { Dataset.AddOrUpdate(DicomTag.PhotometricInterpretation, value.Value); }
        }

        private int FrameSize => PixelFrames.NativeFrameSize(Width, Height, SamplesPerPixel, BitsAllocated);

        /// <summary>The bytes of one frame: native pixels, or the compressed bitstream of an encapsulated frame.</summary>
        public IByteBuffer GetFrame(int frame)
        {
            var fragments = Dataset.GetItem(DicomTag.PixelData) as DicomFragmentSequence;
            if (fragments != null)
                return PixelFrames.EncapsulatedFrame(fragments, NumberOfFrames, frame);
            return PixelFrames.NativeFrame(((DicomElement)Dataset.GetItem(DicomTag.PixelData)).Buffer.Data, FrameSize, frame);
        }

        /// <summary>Appends a frame (a fragment when encapsulated); Number of Frames follows where the dataset has it.</summary>
        public void AddFrame(IByteBuffer data)
        {
            DicomItem item = Dataset.GetItem(DicomTag.PixelData);
            var fragments = item as DicomFragmentSequence;
            int frames;
            if (fragments != null)
            {
                // Unlike fo-dicom, whose AddFrame also adds an entry for the new frame to the
                // Basic Offset Table, this stub leaves the offset table unchanged.
                fragments.Fragments.Add(data);
                frames = fragments.Fragments.Count;
            }
            else
            {
                var element = (DicomElement)item;
                byte[] joined = PixelFrames.Append(element.Buffer.Data, data.Data);
                Dataset.AddOrUpdate(new DicomElement(DicomTag.PixelData, element.ValueRepresentation, new MemoryByteBuffer(joined), null));
                frames = joined.Length / FrameSize;
            }
            // Number of Frames is written only where the tag is already present, while fo-dicom's
            // AddFrame increments it and so adds it when it is absent.
            if (Dataset.Contains(DicomTag.NumberOfFrames))
                Dataset.AddOrUpdate(DicomTag.NumberOfFrames, frames);
        }
    }

    public sealed class PhotometricInterpretation
    {
        private PhotometricInterpretation(string value)
        {
            Value = value;
        }

        internal string Value { get; }

        public override string ToString() => Value;

        public static readonly PhotometricInterpretation Rgb = new PhotometricInterpretation("RGB");

        internal static PhotometricInterpretation Parse(string value) => value == Rgb.Value ? Rgb : new PhotometricInterpretation(value);
    }
}
