// Stands in for fo-dicom: the association event arguments the program's client event handlers take.
using System;

namespace Dicom.Network
{
    public class AssociationAcceptedEventArgs : EventArgs
    {
    }

    public class AssociationRejectedEventArgs : EventArgs
    {
    }
}
