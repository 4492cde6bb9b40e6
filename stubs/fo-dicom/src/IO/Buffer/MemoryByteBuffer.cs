// Stands in for fo-dicom: IByteBuffer and MemoryByteBuffer, the bytes of a value or a pixel data fragment.
namespace Dicom.IO.Buffer
{
    public interface IByteBuffer
    {
        byte[] Data { get; }
    }

    public class MemoryByteBuffer : IByteBuffer
    {
        public MemoryByteBuffer(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
