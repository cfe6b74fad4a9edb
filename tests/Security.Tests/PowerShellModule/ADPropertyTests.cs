/*
 * Copying an ADProperty through its copy constructor must keep every value of a multi-valued
 * property, here two integers, in their original order.
 */
using System.Linq;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Xunit;

namespace Security.Tests.PowerShellModule
{
    /// <summary>
    /// Property values of the PowerShell module.
    /// </summary>
    public class ADPropertyTests
    {
        [Fact]
        public void CopyingAPropertyWithTwoIntegerValues_KeepsBothValues()
        {
            var copy = new ADProperty(new ADProperty("badPwdCount", new object[] { 1, 2 }));

            Assert.Equal(new object[] { 1, 2 }, copy.Values.Cast<object>());
        }
    }
}
