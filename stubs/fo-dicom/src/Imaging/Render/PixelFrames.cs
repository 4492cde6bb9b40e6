// Stands in for fo-dicom: the frame layout of pixel data (where each frame's bytes lie).
using System;
using System.Linq;
using Dicom.IO.Buffer;

namespace Dicom.Imaging.Render
{
    internal static class PixelFrames
    {
        internal static int NativeFrameSize(int width, int height, int samplesPerPixel, int bitsAllocated)
        {
            return (width * height * samplesPerPixel * bitsAllocated + 7) / 8;
        }

        internal static IByteBuffer NativeFrame(byte[] data, int frameSize, int frame)
        {
            byte[] bytes = new byte[frameSize];
            Array.Copy(data, (long)frameSize * frame, bytes, 0, frameSize);
            return new MemoryByteBuffer(bytes);
        }

        /// <summary>A single frame is all fragments joined; of several frames each has one fragment.</summary>
        internal static IByteBuffer EncapsulatedFrame(DicomFragmentSequence fragments, int numberOfFrames, int frame)
        {
            if (numberOfFrames == 1 && frame == 0)
                return new MemoryByteBuffer(fragments.Fragments.SelectMany(f => f.Data).ToArray());
            if (fragments.Fragments.Count == numberOfFrames)
                return fragments.Fragments[frame];
            // fo-dicom splits such pixel data into frames by the Basic Offset Table, while this
            // stub throws instead.
            throw new NotSupportedException("Frames spread over several fragments in a multi-frame image");
        }

        internal static byte[] Append(byte[] data, byte[] frame)
        {
            byte[] joined = new byte[data.Length + frame.Length];
            Buffer.BlockCopy(data, 0, joined, 0, data.Length);
            Buffer.BlockCopy(frame, 0, joined, data.Length, frame.Length);
            return joined;
        }
    }
}
