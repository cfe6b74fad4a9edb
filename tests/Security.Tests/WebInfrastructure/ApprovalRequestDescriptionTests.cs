/*
 * Checks how ApprovalRequestUtils.ParseDescriptionXml splits a description whose additionalData
 * element is self-closing.
 */
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.ApprovalRequests;
using Xunit;

namespace Security.Tests.WebInfrastructure
{
    /// <summary>
    /// 013's approval request description split.
    /// </summary>
    public class ApprovalRequestDescriptionTests
    {
        [Fact]
        public void ParseDescriptionXml_SelfClosingAdditionalData_SplitsWholeElement()
        {
            // Main keeps the trailing space and the split falls where <additionalData/> starts, so
            // the whole element becomes AdditionalData.
            var info = new ApprovalRequestUtils().ParseDescriptionXml("Create user <additionalData/>");

            Assert.Equal("Create user ", info.Main);
            Assert.Equal("<additionalData/>", info.AdditionalData);
        }
    }
}
