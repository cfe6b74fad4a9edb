using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.Common;
using Newtonsoft.Json;
using Xunit;
using static Security.Tests.WebCore.PinnedReportsTests;

namespace Security.Tests.WebCore
{
    /// <summary>
    /// 014's property pattern results and sign-in conditions written and read as JSON, and the
    /// forms and views normalization.
    /// </summary>
    public class WebUIConfigurationTests
    {
        [Fact]
        public void MergeResult_WithMailboxDatabaseItem_Serializes()
        {
            var result = new PropertyPatternItemMergeResult(new MailboxDatabasePropertyPatternItemDto { PropertyName = "homeMDB" }, []);

            string json = System.Text.Json.JsonSerializer.Serialize(result);

            Assert.Contains("\"$type\":\"MailboxDatabasePropertyPatternItemDto\"", json);
        }

        [Fact]
        public void GroupMemberCondition_ReadsBackThroughTheConverter()
        {
            string json = JsonConvert.SerializeObject(new WebUISignInGroupMemberCondition("c1", ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS, true, null));

            var condition = JsonConvert.DeserializeObject<WebUISignInCondition>(json, new SignInTargetWebUISelectionConditionConverter());

            Assert.True(Assert.IsType<WebUISignInGroupMemberCondition>(condition).CheckDirectMembersOnly);
        }
    }
}
