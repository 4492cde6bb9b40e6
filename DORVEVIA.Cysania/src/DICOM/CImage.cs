/*
 * Holds a list of integers, which starts empty and can be read or replaced through its property.
 */
using System.Collections.Generic;

namespace DORVEVIA.Cysania.DICOM
{
    public class CImage
    {
        private List<int> m_nlstTagIndexList = new List<int>();
        public List<int> TagIndexList { get { return m_nlstTagIndexList; } set { m_nlstTagIndexList = value; } }
    
        public CImage()
        {}
    }
}
