/*
 * Declares two empty types, each with only a parameterless constructor and no state.
 */
using System.Windows.Forms;

namespace DORVEVIA.Cysania.DICOM
{
    public class CStudy
    {
        public CStudy()
        {}
    }

    public class CStudyList
    {
        public CStudyList()
        {}
    }
}
