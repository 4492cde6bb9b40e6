/*
 * Checks that CRad maps names to strings and back, with lookup by string case-sensitive
 * ("FacilityId" gives None), and that GetCmd builds JSON holding the command and its argument
 * under "args".
 */
using dorvevia.resource;
using Newtonsoft.Json.Linq;
using Xunit;

public class ResourceTests
{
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
