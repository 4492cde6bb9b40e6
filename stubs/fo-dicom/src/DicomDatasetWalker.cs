// Stands in for fo-dicom: DicomDatasetWalker and IDicomDatasetWalker, a depth-first walk over a dataset.
using Dicom.IO.Buffer;

namespace Dicom
{
    /// <summary>Called for each item in tag order; a call that returns false ends the walk.</summary>
    public interface IDicomDatasetWalker
    {
        void OnBeginWalk();
        bool OnElement(DicomElement element);
        bool OnBeginSequence(DicomSequence sequence);
        bool OnBeginSequenceItem(DicomDataset dataset);
        bool OnEndSequenceItem();
        bool OnEndSequence();
        bool OnBeginFragment(DicomFragmentSequence fragment);
        bool OnFragmentItem(IByteBuffer item);
        bool OnEndFragment();
        void OnEndWalk();
    }

    public class DicomDatasetWalker
    {
        private readonly DicomDataset m_Dataset;

        public DicomDatasetWalker(DicomDataset dataset)
        {
            m_Dataset = dataset;
        }

        public void Walk(IDicomDatasetWalker walker)
        {
            walker.OnBeginWalk();
            Walk(walker, m_Dataset);
            walker.OnEndWalk();
        }

        private static bool Walk(IDicomDatasetWalker walker, DicomDataset dataset)
        {
            foreach (DicomItem item in dataset)
            {
                var sequence = item as DicomSequence;
                var fragments = item as DicomFragmentSequence;
                if (sequence != null)
                {
                    if (!walker.OnBeginSequence(sequence)) return false;
                    foreach (DicomDataset sequenceItem in sequence.Items)
                    {
                        if (!walker.OnBeginSequenceItem(sequenceItem) || !Walk(walker, sequenceItem) || !walker.OnEndSequenceItem()) return false;
                    }
                    if (!walker.OnEndSequence()) return false;
                }
                else if (fragments != null)
                {
                    if (!walker.OnBeginFragment(fragments)) return false;
                    foreach (IByteBuffer fragment in fragments.Fragments)
                    {
                        if (!walker.OnFragmentItem(fragment)) return false;
                    }
                    if (!walker.OnEndFragment()) return false;
                }
                else if (!walker.OnElement((DicomElement)item))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
