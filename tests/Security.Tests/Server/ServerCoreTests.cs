using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using Daldalio.Adaxes;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Scripting;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.CustomCommands;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Reports.Schedule;
using Daldalio.Adaxes.Utils;
using Microsoft.Graph.Beta.Models.ODataErrors;
using Xunit;
using Fake = Security.Tests.WebCore.PinnedReportsTests.Fake;

namespace Security.Tests.Server
{
    /// <summary>
    /// Jobs of the service core (006) that need no directory.
    /// </summary>
    public class ServerCoreTests
    {
        // Exchange reports mailbox quotas as "2 GB (2,147,483,648 bytes)" or "50GB".
        [Fact]
        public void ByteQuantifiedSize_ReadsExchangeQuotaStrings()
        {
            Assert.True(ByteQuantifiedSize.TryParse("2 GB (2,147,483,648 bytes)", out var withBytes));
            Assert.Equal(2147483648UL, withBytes.ToBytes());

            Assert.True(ByteQuantifiedSize.TryParse("50MB", out var scalar));
            Assert.Equal(50UL << 20, scalar.ToBytes());

            Assert.False(ByteQuantifiedSize.TryParse("Unlimited", out _));
        }

        // A fractional size with a unit and no byte count keeps its fraction.
        [Fact]
        public void ByteQuantifiedSize_ReadsFractionalSizeWithoutByteCount()
        {
            Assert.True(ByteQuantifiedSize.TryParse("1.5GB", out var size));
            Assert.Equal(1610612736UL, size.ToBytes());
        }

        // An object info with no client context is written as a self-closing element;
        // reading it moves the reader past that element.
        [Fact]
        public void AdmObjectInfo_ReadsSelfClosingElementAndMovesPastIt()
        {
            var written = new Daldalio.Adaxes.Adsi.AdmObjectInfo(
                new Daldalio.Adaxes.Adsi.AdsPath("LDAP://dc1.example.com/CN=Jane Doe,CN=Users,DC=example,DC=com"),
                true, null, System.Guid.NewGuid());
            var text = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(text, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("objects");
                writer.WriteStartElement("objectInfo");
                written.WriteXml(writer);
                writer.WriteEndElement();
                writer.WriteElementString("next", "x");
                writer.WriteEndElement();
            }

            using var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(text.ToString()));
            reader.ReadToFollowing("objectInfo");
            var read = new Daldalio.Adaxes.Adsi.AdmObjectInfo();
            read.ReadXml(reader);
            reader.MoveToContent();

            Assert.Equal("next", reader.LocalName);
            Assert.Equal(written.ObjectGuid, read.ObjectGuid);
        }

        // Home directories are given as UNC paths; the share root and bad forms matter.
        [Fact]
        public void UncPath_SplitsServerShareAndPath_AndRejectsEmptyParts()
        {
            Assert.True(UncPath.TryParse(@"\\fs01\home$\users\jdoe\", out var path));
            Assert.Equal("fs01", path!.ServerName);
            Assert.Equal("home$", path.ShareName);
            Assert.Equal(@"users\jdoe", path.Path);

            Assert.True(UncPath.TryParse(@"\\fs01\home$", out var root));
            Assert.True(root!.IsRoot);

            Assert.False(UncPath.TryParse(@"\\fs01", out _));
            Assert.False(UncPath.TryParse(@"\\\home$", out _));
            Assert.False(UncPath.TryParse(@"C:\home", out _));
        }

        // Generated passwords take a character from every set once the length allows it.
        [Fact]
        public void PasswordGenerator_UsesEverySetWithinTheLengthRange()
        {
            for (int i = 0; i < 50; i++)
            {
                string password = PasswordGenerator.Generate(8, 12, "ABC", "abc", "!#", "123", null);

                Assert.InRange(password.Length, 8, 12);
                Assert.Contains(password, c => "ABC".Contains(c));
                Assert.Contains(password, c => "abc".Contains(c));
                Assert.Contains(password, c => "!#".Contains(c));
                Assert.Contains(password, c => "123".Contains(c));
                Assert.All(password, c => Assert.Contains(c, "ABCabc!#123"));
            }
        }

        // A visible position maps to the next index that is not hidden, also when the
        // index first reached is itself hidden.
        [Fact]
        public void PipelinedSearchInfo_CorrectIndex_SkipsHiddenIndexAtTheResult()
        {
            var info = new PipelinedSearchInfo();
            info.AddInvisibleElements(new[] { 2 }, 1, 10);
            Assert.Equal(1, info.CorrectIndex(1));
            Assert.Equal(3, info.CorrectIndex(2));

            info = new PipelinedSearchInfo();
            info.AddInvisibleElements(new[] { 1, 3 }, 1, 10);
            Assert.Equal(2, info.CorrectIndex(1));
            Assert.Equal(4, info.CorrectIndex(2));
        }

        // Widening the before-count steps over a hidden row that is the first one recorded:
        // with rows 2 and 3 hidden, one visible row before row 4 is row 1, three rows back.
        [Fact]
        public void VlvSearchInfo_CorrectLeftOffset_StepsOverTheFirstHiddenRow()
        {
            var infoType = typeof(Daldalio.Adaxes.Adsi.Search.VlvPipelinedSearchResultSource)
                .GetNestedType("VlvSearchInfo", System.Reflection.BindingFlags.NonPublic)!;
            var info = (PipelinedSearchInfo)Activator.CreateInstance(infoType)!;
            info.AddInvisibleElements(new[] { 2, 3 }, 1, 10);

            Assert.Equal(3, infoType.GetMethod("CorrectLeftOffset")!.Invoke(info, new object[] { 4, 1 }));
        }

        // Visio Online needs one of several services; a disabled one listed first does
        // not block the license when a later one is enabled.
        [Fact]
        public void M365ServiceDependencyChecker_AcceptsAnEnabledLaterAlternative()
        {
            var sku = new M365Sku(Guid.NewGuid(), "contoso:VISIOCLIENT", "VISIOCLIENT", 10, 0, null, true, new[]
            {
                new AdmM365Service("VISIOONLINE", true, true),
                new AdmM365Service("SHAREPOINTSTANDARD", false, true),
                new AdmM365Service("ONEDRIVEENTERPRISE", true, true),
            });

            Assert.True(M365ServiceDependencyChecker.CanLicenseWithSkuBeAssigned(sku, out var message));
            Assert.Null(message);
        }

        // A program command line with no arguments is trimmed of all surrounding
        // whitespace, not only spaces.
        [Fact]
        public void ExternalProgramExecutor_SplitsCommandLineEndingWithNewline()
        {
            ScriptExecutor.ExternalProgramExecutor.SplitProgramCommandLine("\tnotepad.exe\r\n", out var fileName, out var args);

            Assert.Equal("notepad.exe", fileName);
            Assert.Equal(string.Empty, args);
        }

        // An enrollment step is stored inside a command; reading it back must stop on its
        // own end tag, both when the enrollment info has only a policy (an empty element) and when
        // it holds question pairs.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SetPasswordSelfServiceEnrollmentInfoAction_ReadsBackAndStopsOnItsEndTag(bool withQuestions)
        {
            var written = new SetPasswordSelfServiceEnrollmentInfoAction
            {
                EnrollmentInfo = new AdmPasswordSelfServiceEnrollmentInfo
                {
                    PolicyGuid = "{6f1e3a52-8c3b-4d0e-9a7f-2b5c1d4e8f90}",
                    QuestionsWithAnswers = withQuestions
                        ? new IAdmPasswordSelfServiceQuestionWithAnswer[]
                        {
                            new AdmPasswordSelfServiceQuestionWithAnswer { Question = "First pet?", Answer = "Rex" },
                        }
                        : new IAdmPasswordSelfServiceQuestionWithAnswer[0],
                },
            };

            var text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("command");
                writer.WriteStartElement("action");
                written.WriteXml(writer);
                writer.WriteEndElement();
                writer.WriteElementString("next", "after");
                writer.WriteEndElement();
            }

            using XmlReader reader = XmlReader.Create(new StringReader(text.ToString()));
            reader.ReadToDescendant("action");
            var read = new SetPasswordSelfServiceEnrollmentInfoAction();
            read.ReadXml(reader);

            Assert.Equal(XmlNodeType.EndElement, reader.NodeType);
            Assert.Equal("action", reader.LocalName);
            Assert.Equal(written.EnrollmentInfo.PolicyGuid, read.EnrollmentInfo.PolicyGuid);
            Assert.Equal(withQuestions ? 1 : 0, read.EnrollmentInfo.QuestionsWithAnswers.Length);
        }

        // Legacy child-object filters may list a type twice, in any letter case.
        [Fact]
        public void ChildObjectsFilterSettings_RepeatedObjectTypeConvertsToCriteria()
        {
            var legacy = new ChildObjectsFilterSettings
            {
                ObjectTypesEnabled = true,
                ObjectTypes = new[] { "user", "group", "User" },
            };

            Assert.NotNull(legacy.ToCriteriaSettings());
        }

        // A scheduled report saved to a share with only the folder or only the file
        // name set (the unset one is stored as no attribute, so it reads back as null).
        [Fact]
        public void ReportDeliveryFile_BuildsFullNameWhenOnePartIsUnset()
        {
            var onlyFolder = new AdmReportDeliveryFile { NetworkPath = @"\\fs01\reports", FileName = null };
            Assert.Equal(@"\\fs01\reports", AdmReportDeliveryFile.BuildFullFileName(onlyFolder));

            var onlyName = new AdmReportDeliveryFile { NetworkPath = null, FileName = "weekly.pdf" };
            Assert.Equal("weekly.pdf", AdmReportDeliveryFile.BuildFullFileName(onlyName));
        }

        // Custom command arguments with parameters left empty are written as empty
        // param elements and must all come back when read.
        [Fact]
        public void CustomCommandArguments_ReadBackEveryEmptyParameter()
        {
            var args = new AdmCustomCommandArguments("{8a0f8b64-1b1e-4a3c-9d0e-2f6c1a7b9e10}");
            args.SetParameterValue("param-first", null);
            args.SetParameterValue("param-second", null);
            args.SetParameterValue("param-third", null);

            string written = WriteArguments(args);
            var readBack = new AdmCustomCommandArguments();
            using (var reader = XmlReader.Create(new StringReader(written)))
            {
                reader.MoveToContent();
                readBack.ReadXml(reader);
            }

            Assert.Equal(written, WriteArguments(readBack));
        }

        // Stepping back from the end of an empty list reaches no item.
        [Fact]
        public void ListIterator_MovePreviousFromEndOfEmptyList_ReportsNoItem()
        {
            var iterator = new ListIterator<string>(new string[0]);
            iterator.End();

            Assert.False(iterator.MovePrevious());
        }

        private static string WriteArguments(AdmCustomCommandArguments args)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("arguments");
                args.WriteXml(writer);
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        // A Graph error whose body has no nested error object falls back to the error's
        // own message instead of failing while the error is handled.
        [Fact]
        public void ODataError_WithoutNestedError_GivesTheFallbackMessage()
        {
            var error = new ODataError();

            Assert.Equal(error.Message, error.ParseErrorMessage());
        }

        // A compare on an object bound by its GUID is checked like one bound by its DN, through
        // the object's distinguished name. (Failing it for a gone object needs Windows' message
        // table, so only the look-up is asserted.)
        [Fact]
        public void ComparePropertyActionChecker_ChecksObjectBoundByGuid()
        {
            var objectInfo = new AdmObjectInfo(new AdsPath(Guid.NewGuid()), true, null, Guid.Empty);
            string? read = null;
            var target = Fake.Of<IAdmObject>((m, args) =>
            {
                if (m.Name == "Get")
                {
                    read = (string)args![0]!;
                    throw new COMException("There is no such object on the server.", unchecked((int)0x80072030));
                }
                return m.Name == "get_ObjectInfo" ? objectInfo : null;
            });
            var action = new ComparePropertyAction { RequestedProperties = new[] { "description" } };
            var command = Fake.Of<ICommand>((m, _) => m.Name == "get_Action" ? action : m.Name == "get_TargetObject" ? target : null);

            Record.Exception(() => ((ICommandChecker)new ComparePropertyActionChecker()).Preprocess(command));

            Assert.Equal("distinguishedName", read);
        }

        // Raising a domain to the Windows Server 2008 functional level writes that level.
        [Fact]
        public void AdmDomainHelper_SetsWindows2008DomainLevel()
        {
            object? written = null;
            var domain = Fake.Of<Daldalio.Adaxes.Interop.Adsi.IAdmTop>((m, args) =>
            {
                if (m.Name == "Put" && (string)args![0]! == "msDS-Behavior-Version")
                {
                    written = args[1];
                }
                return m.Name == "get_DirectoryType" ? Daldalio.Adaxes.Directory.DirectoryType.OnPremise : null;
            });

            AdmDomainHelper.SetDomainFunctionalLevel(domain,
                Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008);

            Assert.Equal((int)MsDsBehaviorVersion.Windows2008, written);
        }

        // When the Exchange configuration cannot be built, a reader waiting for it gets the
        // not-ready error instead of waiting for ever.
        [Fact]
        public void ExchangeConfigurationCache_FailedBuildWakesWaitingReader()
        {
            var builder = Fake.Of<Daldalio.Adaxes.Adsi.Exchange.Configuration.IExchangeConfigurationBuilder>(
                (_, _) => throw new InvalidOperationException("The directory is unreachable."));
            using var cache = new Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeConfigurationCache(
                TimeSpan.FromMilliseconds(50), builder);

            var read = System.Threading.Tasks.Task.Run(() => cache.ExchangeConfiguration);

            Assert.True(((IAsyncResult)read).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.IsType<Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException>(read.Exception!.InnerException);
        }

        internal interface IFakeRecipient : IAdmObject, IExchangeRecipient,
            Daldalio.Adaxes.Interop.Adsi.Exchange.IAdmExchangeMailOps2
        {
        }

        private static IFakeRecipient FakeRecipient(ExchangeRecipientType type, Func<System.Reflection.MethodInfo, object?[]?, object?> handler) =>
            Fake.Of<IFakeRecipient>((m, args) => m.Name == "GetRecipientInfo"
                ? new ExchangeRecipientInfo(type, Daldalio.Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN, null!, null!)
                : handler(m, args));

        // Deleting the mailbox of an on-premises room mailbox goes on to read its mailbox
        // database instead of being refused as a recipient without a mailbox.
        [Fact]
        public void DeleteMailboxOperation_AcceptsRoomMailbox()
        {
            string? read = null;
            var recipient = FakeRecipient(ExchangeRecipientType.RoomMailbox, (m, args) =>
            {
                if (m.Name == "Get")
                {
                    read = (string)args![0]!;
                    throw new COMException("The directory property cannot be found in the cache.", unchecked((int)0x8000500D));
                }
                return m.Name switch
                {
                    "get_RecipientType" => Daldalio.Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_ROOMMAILBOX,
                    "get_RecipientLocation" => Daldalio.Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_ONPREMISE,
                    _ => null,
                };
            });

            Record.Exception(() => new Daldalio.Adaxes.Adsi.Exchange.Operations.DeleteMailboxOperation(recipient, null!));

            Assert.Equal("homeMDB", read);
        }

        // Only unified messaging (eum:) addresses are extensions; a custom address stays as it is.
        [Fact]
        public void UMExtensionModificationApplier_KeepsCustomAddressAsOrdinary()
        {
            var applier = new UMExtensionModificationApplier(() => null, new[] { "SMTP:a@example.com", "x400:c=US;a= ;p=Org" });
            var apply = typeof(UMExtensionModificationApplier).GetMethod("ApplyModificationsToEmailAddresses")!;
            object noEdits = Activator.CreateInstance(apply.GetParameters()[0].ParameterType.Assembly
                .GetType("Daldalio.Adaxes.Adsi.Exchange.AdmExchangeUMProxyAddressModificationCollection")!)!;

            var result = (Array)apply.Invoke(applier, new[] { noEdits })!;

            Assert.Equal(new[] { "SMTP:a@example.com", "x400:c=US;a= ;p=Org" }, result.Cast<object>().Select(x => x.ToString()));
        }

        // Clearing an attribute that holds values counts as changing it.
        [Fact]
        public void AttributeChangedCondition_CountsClearingHeldValuesAsChange()
        {
            var entry = Fake.Of<Daldalio.Adaxes.Interop.Adsi.Cache.IADsPropertyEntry>((m, _) => m.Name switch
            {
                "get_Name" => "department",
                "get_ControlCode" => Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                _ => null,
            });
            var list = Fake.Of<Daldalio.Adaxes.Interop.Adsi.Cache.IAdmPropertyList>((m, _) => m.Name == "Item" ? entry : null);
            var action = Fake.Of<Daldalio.Adaxes.Interop.Adsi.IAdmSetPropertiesAction>((m, _) => m.Name == "get_PropertyList" ? list : null);
            var target = Fake.Of<IAdmObject>((m, _) => m.Name == "GetEx" ? new object[] { "Sales" } : null);
            var command = Fake.Of<ICommand>((m, _) => m.Name == "get_TargetObject" ? target : null);
            var check = typeof(Daldalio.Adaxes.BusinessRules.AttributeChangedCondition).GetMethod("IsAttributeBeingModified",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;

            Assert.True((bool)check.Invoke(null, new object[] { "department", action, command })!);
        }

        // A not-in location condition whose DN template cannot be bound fails.
        [Fact]
        public void LocationCondition_NotInFailsWhenTemplateCannotBeBound()
        {
            var condition = new Daldalio.Adaxes.BusinessRules.LocationCondition
            {
                IsOperator = Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT,
                ContainerDnTemplate = "OU=Sales,DC=example,DC=com",
            };
            var target = Fake.Of<IAdmObject>((_, _) => null);

            Assert.False(condition.Test(Fake.Of<ICommand>((m, _) => m.Name == "get_TargetObject" ? target : null)));
        }

        // Objects excluded from one members search stay out of the rule's own criteria.
        [Fact]
        public void BusinessUnitQueryRule_KeepsExclusionOffRuleCriteria()
        {
            var rule = new Daldalio.Adaxes.BusinessUnits.BusinessUnitQueryRule(null!, null!, null!, false);

            Record.Exception(() => ((Daldalio.Adaxes.BusinessUnits.IBusinessUnitMembersSearchResultSourceProvider)rule)
                .GetMembersSearchResultSource(null!, new System.Collections.Generic.HashSet<Guid> { Guid.NewGuid() }, null!));

            Assert.Null(rule.GetCriteriaForSearch().PostFilter);
        }

        // A false cannot-change-password is left out of the command for an LDAP target only;
        // the action keeps it for a later target of another directory type.
        [Fact]
        public void SetAccountOptionsAction_KeepsCannotChangePasswordAfterLdapTarget()
        {
            var action = new SetAccountOptionsAction(new ClientContext(), false);
            ((Daldalio.Adaxes.Interop.Adsi.Cache.IADsPropertyList)action.PropertyList).PutPropertyItem(new AdsPropertyEntry
            {
                Name = "adm-CanNotChangePassword",
                ADsType = Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_BOOLEAN,
                ControlCode = Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                Values = new object[] { new AdsPropertyValue { Boolean = 0 } },
            });
            var ldapUser = Fake.Of<IAdmObject>((m, _) => m.Name == "get_DirectoryType" ? Daldalio.Adaxes.Directory.DirectoryType.OnPremise : null);

            ICommand command = action.ToCommand(ldapUser, CommandSender.Client, new ClientContext());

            Assert.Equal(0, ((SetAccountOptionsAction)command.Action).PropertyList.PropertyCount);
            Assert.Equal(1, action.PropertyList.PropertyCount);
        }

        // An integer member narrower than int is written to an Int32 or string attribute and read
        // back as its own type.
        [Fact]
        public void DataTypeConvertor_WritesAndReadsUInt16()
        {
            var convertor = Daldalio.Adaxes.Directory.Serialization.DataTypeConvertor.GetConvertor(typeof(ushort), null!);
            var int32 = Daldalio.Adaxes.Directory.Schema.SyntaxType.Int32;
            var text = Daldalio.Adaxes.Directory.Schema.SyntaxType.String;

            Assert.Equal(new object[] { 7 }, convertor.ConvertToDirectoryType((ushort)7, int32));
            Assert.Equal(new object[] { "7" }, convertor.ConvertToDirectoryType((ushort)7, text));
            Assert.Equal((ushort)7, convertor.ConvertFromDirectoryType(new object[] { 7 }, int32));
            Assert.Equal((ushort)7, convertor.ConvertFromDirectoryType(new object[] { "7" }, text));
        }

        // A local facility is sent with its standard code: Local0 and Warning give priority 132.
        [Fact]
        public void SyslogMessage_SendsLocal0WithStandardPriority()
        {
            var message = new Daldalio.Adaxes.Logging.Syslog.SyslogMessage(
                Daldalio.Adaxes.Logging.Syslog.SyslogFacilities.Local0, 4, new DateTime(2024, 1, 2), "host", "tag", "text");

            Assert.StartsWith("<132>", System.Text.Encoding.ASCII.GetString(message.ToSyslogFormat(0, System.Text.Encoding.ASCII)));
        }

        // Web interface reset-MFA settings, in a group of actions, are stored and read back in the
        // schema's namespace as the other actions' ones.
        [Fact]
        public void ResetMfaWebAction_CustomizationInGroupSurvivesSaving()
        {
            var action = new Daldalio.Adaxes.Management.WebInterface.Actions.ResetMfaAction();
            action.ParametersCustomization.OverrideDefaults = true;
            var group = Daldalio.Adaxes.Management.WebInterface.Actions.Utils.ActionGroupCollection.Create();
            group.Actions.Add(action);
            var settings = new Daldalio.Adaxes.Management.WebInterface.TopLevelElements.ActionsSettings();
            settings.Groups.Add(group);

            string xml = XmlSerializationHelper.SerializeObjectByXmlSerializer(settings);
            var read = XmlSerializationHelper.DeserializeObjectByXmlSerializer<Daldalio.Adaxes.Management.WebInterface.TopLevelElements.ActionsSettings>(xml);

            Assert.Contains("<parametersCustomization overrideDefaults=\"true\" />", xml);

            var readAction = (Daldalio.Adaxes.Management.WebInterface.Actions.ResetMfaAction)read.Groups.GetItem(0).Actions.GetItem(0);
            Assert.True(readAction.ParametersCustomization.OverrideDefaults);
        }

        // Legacy criteria: all types with a condition, plus users and groups with none of their own.
        [Fact]
        public void CriteriaSettings_LegacyAllTypesWithTwoTypesMatchesEachType()
        {
            var legacy = new Daldalio.Adaxes.Directory.Criteria.Criteria()
                .AddType("*", new Daldalio.Adaxes.Directory.Criteria.SimpleCriteriaItem { Property = "department", Values = { "IT" } })
                .AddType("user")
                .AddType("group");
            var settings = new CriteriaSettings();

            settings.FromCriteria(legacy);

            var item = settings.Default.Item;
            Assert.Equal(Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or, item.LogicalOperator);
            Assert.Equal(new[] { "user", "group" }, item.Items.OfType<Daldalio.Adaxes.Directory.Criteria.SimpleCriteriaItem>()
                .Where(i => i.Operator == "eq").Select(i => (string)i.Values[0]));
        }

        // A date parameter given as an ordinary date string is checked against its bounds.
        [Fact]
        public void DateTimeParameter_ChecksDateStringAgainstMaxDate()
        {
            var parameter = new Daldalio.Adaxes.Parameters.AdmParameterDateTime { DisplayName = "Until", MaxDate = "2000-01-01" };

            Assert.Throws<Daldalio.Adaxes.Parameters.InvalidParameterValueException>(() =>
                parameter.ValueToString("2030-01-01", Daldalio.Adaxes.Interop.Adsi.ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR));
        }

        // Schema refresh: a second cached server named after the forest still gets a slot, so
        // no null is left at the end of the sorted list.
        [Fact]
        public void OnPremiseServerInfoFactory_SortKeepsSecondForestNamedServer()
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            var rootDseType = typeof(Daldalio.Adaxes.Directory.ServerInfo.NtdsRootDse);
            object rootDse = RuntimeHelpers.GetUninitializedObject(rootDseType);
            rootDseType.GetField("supportedCapabilities", Private)!.SetValue(rootDse, new[] { "1.2.840.113556.1.4.800" });
            rootDseType.GetField("rootDomainNamingContext", Private)!.SetValue(rootDse, "DC=corp,DC=local");
            rootDseType.GetField("defaultNamingContext", Private)!.SetValue(rootDse, "DC=corp,DC=local");
            var infoType = typeof(Daldalio.Adaxes.Directory.Connectors.OnPremise.NtdsServerInfo);
            var infos = new System.Collections.Generic.List<Daldalio.Adaxes.Directory.Connectors.OnPremise.NtdsServerInfo>();
            foreach (string server in new[] { "corp.local", "corp.local:389" })
            {
                var id = new Daldalio.Adaxes.Directory.ServerInfo.NtdsDirectoryIdentifier(server);
                var info = (Daldalio.Adaxes.Directory.Connectors.OnPremise.NtdsServerInfo)RuntimeHelpers.GetUninitializedObject(infoType);
                infoType.GetField("directoryId", Private)!.SetValue(info, id);
                infoType.GetField("rootDse", Private)!.SetValue(info, Activator.CreateInstance(infoType.GetNestedType("OnPremiseDirectoryRootDse", BindingFlags.NonPublic)!, rootDse, id));
                infos.Add(info);
            }

            var sorted = (Array)typeof(Daldalio.Adaxes.Directory.Connectors.OnPremise.OnPremiseServerInfoFactory)
                .GetMethod("SortServerInfos", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { infos })!;

            Assert.DoesNotContain(null, sorted.Cast<object?>());
        }

        // A negated two-flag bitwise userAccountControl test means "not all flags set", so the
        // cleared flags are joined with Or.
        [Fact]
        public void AccountOptionsDetector_NegatedBitAndOfTwoFlagsJoinsWithOr()
        {
            var uac = (Daldalio.Adaxes.Directory.Schema.AttributeType)RuntimeHelpers.GetUninitializedObject(typeof(Daldalio.Adaxes.Directory.Schema.AttributeType));
            typeof(Daldalio.Adaxes.Directory.Schema.AttributeType).GetField("syntax", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(uac, Daldalio.Adaxes.Directory.Schema.Syntax.GetSyntax(Daldalio.Adaxes.Directory.Schema.SyntaxType.Int32));
            var schema = Fake.Of<Daldalio.Adaxes.Directory.Schema.IServiceDirectorySchema>((m, _) => m.Name == "TryGetAttributeType" ? uac : null);
            var service = Fake.Of<Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmServiceContext>((m, _) => m.Name == "get_Schema" ? schema : null);

            // (&(userAccountControl=*)(!(userAccountControl:1.2.840.113556.1.4.803:=65538))), built
            // as a tree: the string parser needs Windows.
            var componentType = typeof(Daldalio.Adaxes.Utils.TreeNode<>).Assembly.GetType("Daldalio.Adaxes.Ldap.Filter.LdapFilterComponent")!;
            var treeType = typeof(Daldalio.Adaxes.Utils.TreeNode<>).MakeGenericType(componentType);
            object Component(string name, params object[] args) => componentType.GetMethod(name, args.Select(a => a.GetType()).ToArray())!.Invoke(null, args)!;
            object Add(object parent, object child) => treeType.GetMethod("CreateAndAddAsChild")!.Invoke(parent, new[] { child })!;
            object root = treeType.GetMethod("CreateRootNode")!.Invoke(null, new[] { Component("CreateAndComponent") })!;
            Add(root, Component("CreatePresentComponent", "userAccountControl"));
            Add(Add(root, Component("CreateNotComponent")), Component("CreateExtensibleMatchComponent", "userAccountControl", false, "1.2.840.113556.1.4.803", "65538"));
            var parser = typeof(Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.CriteriaParser);
            object tree = parser.GetMethod("ConvertTree", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new[] { root, null })!;

            var criteria = (Daldalio.Adaxes.Directory.Criteria.Criteria)typeof(Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection.AccountOptionsDetector)
                .GetMethod("DetectDirectly")!.Invoke(null, new[] { tree, new Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.CriteriaParsingContext(false, false, service) })!;

            Assert.Equal(Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or, criteria["*"].LogicalOperator);
        }

        // A report whose parameter list holds an LDAP filter parameter loads.
        [Fact]
        public void ReportParameters_ReadsLdapFilterParameter()
        {
            var saved = new Daldalio.Adaxes.Reports.Parameters.ReportParameters
            {
                Parameters = new Daldalio.Adaxes.Interop.Adsi.Parameters.IAdmParameter[] { new Daldalio.Adaxes.Reports.Parameters.AdmReportParameterLdapFilter { Name = "filter" } },
            };
            var loaded = new Daldalio.Adaxes.Reports.Parameters.ReportParameters();

            loaded.Deserialize(saved.Serialize());

            Assert.IsType<Daldalio.Adaxes.Reports.Parameters.AdmReportParameterLdapFilter>(Assert.Single(loaded.Parameters));
        }

        // An anixis.ppe element that only enables support keeps the built-in port, timeout and retries.
        [Fact]
        public void AnixisPpeSettingsElement_OmittedAttributesKeepDefaults()
        {
            var element = new AnixisPpeSettingsElement();
            using (var reader = XmlReader.Create(new StringReader("<anixis.ppe enableSupport=\"true\" />")))
            {
                reader.MoveToContent();
                typeof(System.Configuration.ConfigurationElement).GetMethod("DeserializeElement", BindingFlags.NonPublic | BindingFlags.Instance)!
                    .Invoke(element, new object[] { reader, false });
            }

            Assert.Equal((1333, 1000, 2), (element.Port, element.Timeout, element.Retries));
        }

        // A background credential refresh that fails on a storage read lets a later read start
        // another refresh.
        [Fact]
        public void CredentialManager_FailedRefreshClearsUpdateFlag()
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            var manager = new Daldalio.Adaxes.Utils.Security.ExternalDbCredentialManager();
            var type = typeof(Daldalio.Adaxes.Utils.Security.CredentialManager<string>);
            type.GetField("initialized", Private)!.SetValue(manager, true);
            type.GetField("cache", Private)!.SetValue(manager, type.GetMethod("CreateCache", Private)!.Invoke(manager, null));
            var flag = type.GetField("cacheIsBeingUpdated", Private)!;
            flag.SetValue(manager, true);

            type.GetMethod("UpdateCacheThreadProc", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { manager });

            Assert.False((bool)flag.GetValue(manager)!);
        }

        // A stored credential with accented letters reads back unchanged.
        [Fact]
        public void CredentialManagerItem_KeepsNonAsciiCharacters()
        {
            var blob = Daldalio.Adaxes.Utils.Security.CredentialManagerItem.CredentialToByteArray(
                new System.Net.NetworkCredential("josé", "pässwörd", "société"));

            var read = new Daldalio.Adaxes.Utils.Security.CredentialManagerItem(
                new Daldalio.Adaxes.Utils.Security.ReplicableSecureStorageData(blob, Guid.NewGuid())).Credential;

            Assert.Equal(("josé", "société", "pässwörd"), (read.UserName, read.Domain, read.Password));
        }

        // In update mode the regenerated manager flag stays dirty, so it is written back, also
        // when the user has no permission for it.
        [Fact]
        public void EditDirectoryValuesSession_RegeneratedManagerFlagStaysDirty()
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            const string Flag = "adm-ManagerCanUpdateMembershipViaNativeTools";
            var sessionType = typeof(Daldalio.Adaxes.Directory.EditValues.EditDirectoryValuesSession);
            Type Nested(string name) => sessionType.GetNestedType(name, BindingFlags.NonPublic)!;
            object session = RuntimeHelpers.GetUninitializedObject(sessionType);
            object state = Activator.CreateInstance(Nested("SessionState"))!;
            sessionType.GetField("state", Private)!.SetValue(session, state);
            sessionType.GetField("mode", Private)!.SetValue(session, Daldalio.Adaxes.Directory.EditValues.EditDirectoryValuesMode.UpdateObject);
            object handler = Activator.CreateInstance(Nested("PrimaryManagedByHandler"), session, Activator.CreateInstance(Nested("DefaultPropertyHandler"), session))!;
            sessionType.GetField("propertyHandler", Private)!.SetValue(session, handler);

            var attribute = (Daldalio.Adaxes.Directory.Schema.AttributeType)RuntimeHelpers.GetUninitializedObject(typeof(Daldalio.Adaxes.Directory.Schema.AttributeType));
            typeof(Daldalio.Adaxes.Directory.Schema.DirectorySchemaItem).GetField("name", Private)!.SetValue(attribute, Flag);
            typeof(Daldalio.Adaxes.Directory.Schema.AttributeType).GetField("syntax", Private)!
                .SetValue(attribute, Daldalio.Adaxes.Directory.Schema.Syntax.GetSyntax(Daldalio.Adaxes.Directory.Schema.SyntaxType.Boolean));
            object property = Activator.CreateInstance(Nested("PropertyState"), session)!;
            property.GetType().GetProperty("AttributeType")!.SetValue(property, attribute);
            property.GetType().GetProperty("NoPermissions")!.SetValue(property, true);
            object converter = sessionType.GetMethod("GetValueConvertor", Private, new[] { typeof(Daldalio.Adaxes.Directory.Schema.AttributeType) })!.Invoke(session, new object[] { attribute })!;
            object values = Activator.CreateInstance(Nested("PropertyValuesState"), converter, new object?[] { true }, 0)!;
            ((System.Collections.IDictionary)state.GetType().GetProperty("Properties")!.GetValue(state)!)[Flag] = property;
            ((System.Collections.IDictionary)state.GetType().GetProperty("Values")!.GetValue(state)!)[Flag] = values;

            handler.GetType().GetMethod("UpdateDependentValues")!.Invoke(handler, new[] { property,
                new System.Collections.Generic.Dictionary<string, object?[]?> { [Flag] = new object?[] { false } }, 1 });

            Assert.True((bool)values.GetType().GetProperty("Dirty")!.GetValue(values)!);
        }
    }

    /// <summary>
    /// The service log (006) in its local SQLite database.
    /// </summary>
    [Collection(WebConfigurator.WebConfiguratorStartTests.ComputerName)]
    public class ServerLogTests
    {
        // Log records can be read sorted by result.
        [Fact]
        public void SQLiteAccessProvider_ReadsRecordsSortedByResult()
        {
            // The host name comes from a Windows call; the cached value stands in for it.
            var hostName = typeof(AdaxesEnvironment).GetField("currentComputerDnsFullyQualifiedName",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;
            hostName.SetValue(null, "host.example");
            var provider = new Daldalio.Adaxes.Logging.SQLiteAccessProvider();
            var search = new Daldalio.Adaxes.Logging.SearchParams
            {
                Sort = new Daldalio.Adaxes.Logging.AdmSortOptions(
                    Daldalio.Adaxes.Interop.Adsi.Logging.ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_RESULT,
                    Daldalio.Adaxes.Interop.Adsi.Logging.ADM_SORTDIRECTION_ENUM.ADM_SORTDIRECTION_ASCENDING),
            };

            try
            {
                Assert.NotNull(provider.GetRecords(search, 0));
            }
            finally
            {
                hostName.SetValue(null, null);
            }
        }
    }
}
