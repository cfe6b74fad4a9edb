/*
 * The tests check that a property pattern merge result serializes with its $type and that a group
 * member sign-in condition survives a round trip through its converter. They also run forms and
 * views normalization on a class found in both directories. The schema fakes come from
 * PinnedReportsTests, and the schema class is made without its constructor.
 */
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
            // The empty collection gives the result no other items, so any $type in the JSON comes
            // from the mailbox database item.
            var result = new PropertyPatternItemMergeResult(new MailboxDatabasePropertyPatternItemDto { PropertyName = "homeMDB" }, []);

            string json = System.Text.Json.JsonSerializer.Serialize(result);

            Assert.Contains("\"$type\":\"MailboxDatabasePropertyPatternItemDto\"", json);
        }

        [Fact]
        public void GroupMemberCondition_ReadsBackThroughTheConverter()
        {
            string json = JsonConvert.SerializeObject(new WebUISignInGroupMemberCondition("c1", ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS, true, null));

            // The JSON is read back as the base type, so only the converter can restore the
            // concrete condition class and its direct-members flag.
            var condition = JsonConvert.DeserializeObject<WebUISignInCondition>(json, new SignInTargetWebUISelectionConditionConverter());

            Assert.True(Assert.IsType<WebUISignInGroupMemberCondition>(condition).CheckDirectMembersOnly);
        }

        [Fact]
        public void NormalizeViews_ClassInBothDirectories_KeepsManagedByParametersOfTheDefaultView()
        {
            // GetUninitializedObject skips the constructor; name and directoryType are then set on
            // the base class's private fields, DirectoryTypes.All standing for the
            // both-directories case.
            var objectClass = (ObjectClass)RuntimeHelpers.GetUninitializedObject(typeof(ObjectClass));
            typeof(DirectorySchemaItem).GetField("name", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(objectClass, "group");
            typeof(DirectorySchemaItem).GetField("directoryType", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(objectClass, DirectoryTypes.All);
            var queries = Fake.Of<IDirectorySchemaQueries>((m, _) => new HashSet<string> { "adm-ManagedByList" });
            // The schema fake answers GetQueries with the query set naming adm-ManagedByList,
            // TryGetObjectClass with the prepared class, and null for any other call.
            var schema = Fake.Of<IServiceDirectorySchema>((m, _) => m.Name == "GetQueries" ? queries : m.Name == "TryGetObjectClass" ? objectClass : null);
            var item = new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList", Parameters = new DirectoryPropertiesSectionItemDnParamsDto() };
            DirectoryObjectViewDto View(params DirectoryObjectViewSectionDtoBase[] sections) => new() { Default = new() { Sections = sections } };
            var settings = new ObjectTypeConfigurationDto
            {
                ObjectType = "group",
                ObjectView = View(new DirectoryPropertiesSectionDto { Items = [item] }),
                CreateForm = View(), ModifyForm = View(), RenameForm = View(),
            };

            // Run calls ApplyModificationsToObjectType with the split-by-directory-type option,
            // changing settings in place.
            new Modifier().Run(settings, schema);

            // The default view keeps the same item instance, now with managed-by parameters, while
            // the Azure view's item still has DN parameters, so the split used a separate item
            // there.
            Assert.IsType<DirectoryPropertiesSectionItemManagedByParamsDto>(item.Parameters);
            Assert.IsType<DirectoryPropertiesSectionItemDnParamsDto>(((DirectoryPropertiesSectionDto)settings.ObjectView.Azure.Sections[0]).Items[0].Parameters);
        }

        private class Modifier() : NormalizeFormsAndViewsModifierBase(NormalizeFormsAndViewsOptions.SplitPropertiesBasedDirectoryType, null)
        {
            protected override IAdaxesService GetAdaxesService() => null!;

            public void Run(ObjectTypeConfigurationDto settings, IServiceDirectorySchema schema) =>
                ApplyModificationsToObjectType(settings, new ModifyConfigurationContext(schema, NormalizeFormsAndViewsOptions.SplitPropertiesBasedDirectoryType));
        }
    }
}
