/*
 * Pairs two strings, Name and Id, in a mutable value type.
 */
using DORVEVIA.Cysania;

namespace SydeVo
{
    /// <summary>
    /// Assignment copies the value, and a default instance leaves both strings null.
    /// </summary>
    public struct ServiceInfo
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }
}
