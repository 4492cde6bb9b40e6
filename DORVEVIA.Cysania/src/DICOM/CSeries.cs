/*
 * Declares an empty type that has only a parameterless constructor and no state.
 */
namespace DORVEVIA.Cysania.DICOM
{
    public class CSeries
    {
        public CSeries()
        {}
    }
}
