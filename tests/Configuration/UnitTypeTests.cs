using Caltetix_Lib.Workspace.Conversions;
using Xunit;

namespace Tests.Configuration
{
    public class UnitTypeTests
    {
        [Fact]
        public void NamesAndEnumsAgree()
        {
            Assert.Equal("feet", UnitType.GetName(UnitType.GetEnum("feet")));
            Assert.Equal(UnitType.UnitTypes.METRIC, UnitType.GetEnum("meters"));
            Assert.Equal(UnitType.UnitTypes.UnitMillimeters, UnitType.UnitTypes.METRIC);
        }
    }
}
