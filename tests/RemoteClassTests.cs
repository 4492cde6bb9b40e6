using RemoteClass;
using Xunit;

public class RemoteClassTests
{
    [Fact]
    public void MessageSetByOneClientReachesEveryReceiverOnce()
    {
        var hub = new CRMClass();
        string sender = hub.ClientAdd(CRMClient.enState.SendClient, "sender");
        string a = hub.ClientAdd(CRMClient.enState.ReceiveClient, "a");
        string b = hub.ClientAdd(CRMClient.enState.ReceiveClient, "b");

        hub.SetMessage("study ready");
        hub.SetMessage("   ");

        Assert.Equal("study ready", hub.GetMessage(a));
        Assert.Equal("study ready", hub.GetMessage(b));
        Assert.Equal("", hub.GetMessage(a));
        Assert.Equal("", hub.GetMessage(sender));
        Assert.True(hub.ClientRemote(b));
        Assert.Null(hub.ClientGet(b));
    }
}
