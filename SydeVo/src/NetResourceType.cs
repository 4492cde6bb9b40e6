namespace SydeVo
{
    /// <summary>NETRESOURCE.dwType values for WNetUseConnection (ucInterwork.OpenNetworkFolder).</summary>
    public enum NetResourceType : uint
    {
        DISK = 0x00000001,
    }
}
