using dorvevia.resource;
using Newtonsoft.Json.Linq;
using Xunit;

public class ResourceTests
{
    [Fact]
    public void EveryImageAndIconNameResolvesToAnEmbeddedResource()
    {
        foreach (CResources.enImage e in System.Enum.GetValues(typeof(CResources.enImage)))
            Assert.NotNull(CResources.GetImage(e));
        foreach (CResources.enIcon e in System.Enum.GetValues(typeof(CResources.enIcon)))
            Assert.NotNull(CResources.GetIcon(e));
        Assert.Equal("FileNotFound", CResources.GetMessage(CResources.enMesasge.FileNotFound));
    }

    [Fact]
    public void RadNamesLookUpBothWaysAndBuildCommands()
    {
        Assert.Equal("serviceId", CRad.GetName(CRad.Name.ServiceId));
        Assert.Equal(CRad.Name.FacilityId, CRad.GetName("facilityId"));
        Assert.Equal(CRad.Name.None, CRad.GetName("FacilityId"));
        var cmd = JObject.Parse(CRad.GetCmd(CRad.Name.CmdGetServiceIdAndFacilityId, CRad.Name.UserId, "u1"));
        Assert.Equal("getServiceIdAndFacilityId", (string)cmd["command"]);
        Assert.Equal("u1", (string)cmd["args"]["userId"]);
    }
}
