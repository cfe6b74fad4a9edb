using System.Linq;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Xunit;

namespace Security.Tests.PowerShellModule
{
    /// <summary>
    /// Issue 46, group h: property values of the PowerShell module.
    /// </summary>
    public class Issue46HTests
    {
        [Fact]
        public void CopyingAPropertyWithTwoIntegerValues_KeepsBothValues()
        {
            var copy = new ADProperty(new ADProperty("badPwdCount", new object[] { 1, 2 }));

            Assert.Equal(new object[] { 1, 2 }, copy.Values.Cast<object>());
        }
    }
}
