/*
 * Wraps the Exchange mail-parameters object of one directory object and turns its contents into
 * web DTOs, each paired with warnings. Every public method locks one shared sync object before it
 * touches the adaptee, so calls on an instance run one at a time. GetCore converts the whole
 * parameter set through the converter. It then adds the linked master account, the recipient
 * location, a unified messaging extension prefill and metadata entries for the UM policy and dial
 * plans, and merges adaptee warnings with per-feature load errors. The narrower getters each read
 * one area and return the warnings for the matching mode, while ApplyModifications writes a DTO
 * back through the converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
	[ServiceRegistration(typeof(IExchangeProperties))]
	public class ExchangeProperties : BaseAdsiAdapter<IAdmExchangeMailParameters3>, IExchangeProperties
	{
		/// <summary>
		/// Every public method takes this lock; the private helpers assume their caller already
		/// holds it.
		/// </summary>
		private readonly object syncRoot = new object();
		private readonly CreateExchangePropertiesParams createParams;
		private readonly IExchangeConvert exchangeConvert;
		private readonly IExchangeQueries exchangeQueries;

		/// <summary>
		/// The adaptee is cast straight to IAdmExchangeMailParameters3, so an object that lacks
		/// that interface fails here with InvalidCastException. Only createParams is null-checked.
		/// </summary>
		public ExchangeProperties(IAdmExchangeMailParameters adaptee, AdsiAdapterContext context,
			CreateExchangePropertiesParams createParams, IExchangeConvert exchangeConvert,
			IExchangeQueries exchangeQueries)
			: base((IAdmExchangeMailParameters3)adaptee, context)
		{
			ExceptionHelper.ThrowIfNull(createParams, "createParams");

			this.createParams = createParams;
			this.exchangeConvert = exchangeConvert;
			this.exchangeQueries = exchangeQueries;
		}

		public DirectoryObjectKey GetLinkedMailboxKey()
		{
			lock (syncRoot)
			{
				// The linked-mailbox interface is optional, so the result is null when the adaptee
				// lacks it or has no linked mailbox set.
				var linkedInfo = Adaptee as IAdmExchangeLinkedMailboxInfo;
				if (linkedInfo != null && linkedInfo.LinkedMailbox != null)
				{
					return ((ConcreteDirectoryObjectReferenceDto)linkedInfo.LinkedMailbox.ToDto()).Id;
				}

				return null;
			}
		}

		public ExchangePropertiesResultDto<ExchangePropertiesDto> GetCore()
		{
			lock (syncRoot)
			{
				// The context lets the converter resolve configuration object names against this
				// same directory object.
				var convertContext = new ConvertMailParametersContext(createParams.Object, exchangeQueries);
				ExchangePropertiesDto props = exchangeConvert.ConvertMailParameters(Adaptee, convertContext);

				if (createParams.LinkedMasterAccount != null)
				{
					// Creates the mailbox section when the converter produced none, so the master
					// account is still reported.
					props.AsMailbox ??= new ExchangeMailboxPropertiesDto();
					props.AsMailbox.LinkedMasterAccount = createParams.LinkedMasterAccount;
				}

				props.Location = createParams.RecipientInfo.RecipientLocation;

				var features = props.AsMailbox?.Features;
				if (features?.Um != null)
				{
					var umParamsDto = features.Um;
					// When UM is not enabled but the object has a telephone number, an extension
					// is prefilled with its digits only; for example, "+1 (555) 123-4567" becomes
					// "15551234567". Because of ??=, any Params already present are kept.
					if (false == umParamsDto.Enabled)
					{
						var dn = createParams.Object.GetPropertyValue<string>("telephoneNumber");
						if (false == string.IsNullOrEmpty(dn))
						{
							umParamsDto.Params ??= new ExchangeMailboxFeatureUmEnableParamsDto
							{
								Extension = TrimTelephoneNumber(dn),
							};
						}
					}

					if (true == umParamsDto.Enabled)
					{
						// In the enabled branch, the params are read as full UM settings, which
						// carry a policy and extensions.
						var umDto = umParamsDto.GetParamsAs<ExchangeMailboxFeatureUmParamsDto>();

						var umPolicy = umDto.Policy;
						if (umPolicy != null)
						{
							var umPolicies = exchangeQueries.GetUMMailboxPolicy(umPolicy.Id);
							// The looked-up policy goes into props.Metadata under a fresh GUID
							// key, and the DTO keeps only that key.
							umPolicy.MetadataId = AddToMetadata(props, Guid.NewGuid(), umPolicies);
						}

						if (false == umDto.Extensions.IsNullOrEmpty())
						{
							// Dial plans are queried once for this object and then matched to each
							// extension by phone context, ignoring case.
							var dialPlans = exchangeQueries.GetConfigurationObjects(ExchangeConfigurationObjectType.UMDialPlan,
								new DirectoryObjectKey[] { new DNDirectoryObjectKey(createParams.Object.GetObjectDN()) });

							foreach (var address in umDto.Extensions)
							{
								if (false == string.IsNullOrEmpty(address.PhoneContext))
								{
									var dialPlanObj = (UMDialPlanDto)dialPlans.FirstOrDefault(p => StringComparer.OrdinalIgnoreCase.Equals((p as UMDialPlanDto)?.PhoneContext, address.PhoneContext));
									// When no dial plan matches, null is stored under the new key
									// and the extension still receives that key.
									address.DialPlanMetadataId = AddToMetadata(props, Guid.NewGuid(), dialPlanObj);
								}
							}
						}
					}
				}

				// Warnings keep this order: adaptee warnings in Initial mode first, then load
				// errors for Um, Archive, LitigationHold and RetentionHold.
				List<string> warnings = new List<string>();
				warnings.AddRange(Adaptee.GetWarnings(GetExchangeParameterMode.Initial));

				if (props.AsMailbox?.Features != null)
				{
					var featuresDto = props.AsMailbox.Features;
					AddLoadParametersErrorsAsWarnings(warnings, featuresDto.Um, featuresDto.Archive,
						featuresDto.LitigationHold, featuresDto.RetentionHold);
				}

				return new ExchangePropertiesResultDto<ExchangePropertiesDto>
				{
					Value = props,
					Warnings = warnings.ToArray(),
				};
			}
		}

		public ExchangePropertiesResultDto<ExchangeMailboxUsageInfo> GetUsageInfo()
		{
			lock (syncRoot)
			{
				// Throws InappropriateDirectoryObjectException unless the recipient is a plain
				// mailbox.
				IAdmExchangeMailboxParameters mailboxParams = GetAdapteeAsMailboxParams();
				var usageDto = exchangeConvert.ConvertMailboxUsageInfo(mailboxParams.UsageInfo);
				return new ExchangePropertiesResultDto<ExchangeMailboxUsageInfo>
				{
					Value = usageDto,
					Warnings = Adaptee.GetWarnings(GetExchangeParameterMode.MailboxUsageOnly),
				};
			}
		}

		public ExchangePropertiesResultDto<ExchangeAutoReplyValueDto> GetAutoReply()
		{
			lock (syncRoot)
			{
				IAdmExchangeMailboxParameters mailboxParams = GetAdapteeAsMailboxParams();
				var autoReplyDto = exchangeConvert.ConvertAutoReply(mailboxParams.AutoReplyConfiguration);

				return new ExchangePropertiesResultDto<ExchangeAutoReplyValueDto>
				{
					Value = autoReplyDto,
					Warnings = Adaptee.GetWarnings(GetExchangeParameterMode.AutoRelpyOnly),
				};
			}
		}

		public ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto> GetSendAs()
		{
			lock (syncRoot)
			{
				var dtoObjects = exchangeConvert.ConvertFromAdmObjectReferences(Adaptee.SendAs);
				return new ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>
				{
					Value = new ExchangeDirectoryObjectsValueDto { Objects = dtoObjects },
					Warnings = Adaptee.GetWarnings(GetExchangeParameterMode.SendAsOnly),
				};
			}
		}

		public ExchangePropertiesResultDto<ExchangeCalendarAccessValueDto> GetCalendarPermission()
		{
			lock (syncRoot)
			{
				// The cast assumes the mailbox parameters also implement
				// IAdmExchangeMailboxParameters2; otherwise it throws InvalidCastException.
				var mailboxParams = (IAdmExchangeMailboxParameters2)GetAdapteeAsMailboxParams();
				var dto = exchangeConvert.ConvertCalendarPermissions(mailboxParams.CalendarPermissions);
				return new ExchangePropertiesResultDto<ExchangeCalendarAccessValueDto>
				{
					Value = dto,
					Warnings = Adaptee.GetWarnings(GetExchangeParameterMode.CalendarPermissionsOnly),
				};
			}
		}

		/// <summary>
		/// The steps are: fetch the rights object, build one entry per full-access trustee that is
		/// not a well-known principal, optionally fill in the auto-mapping states, then flatten the
		/// entries into the DTO.
		/// </summary>
		public ExchangePropertiesResultDto<ExchangeFullAccessValueDto> GetFullAccessPermissions(bool inheritedPermissions, bool autoMapping)
		{
			lock (syncRoot)
			{
				var mailboxRights2 = GetAdmExchangeMailboxRights2();
				ExchangeFullAccessItemBuilder[] builders = CreateFullAccessItemBuilders(mailboxRights2, inheritedPermissions);
				if (autoMapping)
				{
					SetAutoMappingParameters(mailboxRights2, builders);
				}

				var dto = CreateFullAccessItems(builders, inheritedPermissions, autoMapping);

				return new ExchangePropertiesResultDto<ExchangeFullAccessValueDto>
				{
					Value = dto,
					Warnings = Adaptee.GetWarnings(GetExchangeParameterMode.MailboxRightsOnly),
				};
			}
		}

		public ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]> GetMobileDevices()
		{
			lock (syncRoot)
			{
				var mailboxParams = GetAdapteeAsMailboxParams();
				// The ActiveSync feature is fetched by type and cast to its second interface. This
				// result carries no warnings.
				var activeSync = (IAdmExchangeMailboxActiveSyncFeature2)mailboxParams.MailboxFeatures.GetItemByType(
					ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC);

				var dto = exchangeConvert.ConvertMobileDevices(activeSync.MobileDevices);

				return new ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>
				{
					Value = dto,
				};
			}
		}

		public void ApplyModifications(ExchangePropertiesDto value)
		{
			ExceptionHelper.ThrowIfNull(value, "value");
			lock (syncRoot)
			{
				// A cast failure inside the converter is reported as
				// InappropriateDirectoryObjectException, the same error the getters raise for
				// unsupported recipient types.
				try
				{
					exchangeConvert.ModifyMailParameters(Adaptee, value);
				}
				catch (InvalidCastException)
				{
					throw new InappropriateDirectoryObjectException();
				}
			}
		}

		/// <summary>
		/// Accepts plain mailboxes only. Resource mailboxes are rejected here, although
		/// GetAdmExchangeMailboxRights2 accepts them.
		/// </summary>
		private IAdmExchangeMailboxParameters GetAdapteeAsMailboxParams()
		{
			if (Adaptee.ParametersType != ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX)
			{
				throw new InappropriateDirectoryObjectException();
			}

			return (IAdmExchangeMailboxParameters)Adaptee;
		}

		/// <summary>
		/// Mailbox rights come from either plain or resource mailbox parameters; any other
		/// recipient type is rejected.
		/// </summary>
		private IAdmExchangeMailboxRights2 GetAdmExchangeMailboxRights2()
		{
			IAdmExchangeMailboxRights right;
			switch (Adaptee.ParametersType)
			{
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
					var mailboxParams = (IAdmExchangeMailboxParameters)Adaptee;
					right = mailboxParams.MailboxRights;
					break;

				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX:
					var resourceParams = (IAdmExchangeResourceMailboxParameters)Adaptee;
					right = resourceParams.MailboxRights;
					break;

				default:
					throw new InappropriateDirectoryObjectException();
			}

			return (IAdmExchangeMailboxRights2)right;
		}

		private ExchangeFullAccessItemBuilder[] CreateFullAccessItemBuilders(IAdmExchangeMailboxRights2 mailboxRights2, bool includeInheritedPermissions)
		{
			const ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM faRights = ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS;

			// The inherited flag is passed through to the trustee lookup, so inherited grants
			// appear only when requested.
			IAdmObjectReference[] adminRefs = mailboxRights2.GetTrusteesGrantedRights(faRights, includeInheritedPermissions);
			List<ExchangeFullAccessItemBuilder> builders = new List<ExchangeFullAccessItemBuilder>(adminRefs.Length);
			foreach (var adminRef in adminRefs)
			{
				// Well-known principals are dropped, so the result can be shorter than adminRefs.
				if (!IsWellKnownSecurityPrincipal(adminRef))
				{
					var dtoRef = exchangeConvert.ConvertFromAdmObjectReference(adminRef);
					builders.Add(new ExchangeFullAccessItemBuilder(adminRef, dtoRef));
				}
			}

			return builders.ToArray();
		}

		/// <summary>
		/// A reference without a SID is never treated as well-known.
		/// </summary>
		private static bool IsWellKnownSecurityPrincipal(IAdmObjectReference reference)
		{
			if (!string.IsNullOrEmpty(reference.ObjectSid)
				&& WellKnownSecurityPrincipalInfo.IsWellKnown(new Sid(reference.ObjectSid)))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The refs array is built in the same order as the builders, and the returned states are
		/// read back by index. This relies on GetAutoMappingsFor returning one state per reference,
		/// in the same order.
		/// </summary>
		private void SetAutoMappingParameters(IAdmExchangeMailboxRights2 mailboxRights2, ExchangeFullAccessItemBuilder[] fullAccessItemBuilders)
		{
			int len = fullAccessItemBuilders.Length;
			IAdmObjectReference[] refs = new IAdmObjectReference[len];
			for (int i = 0; i < len; i++)
			{
				refs[i] = fullAccessItemBuilders[i].AdmObjectReference;
			}

			var automappings = mailboxRights2.GetAutoMappingsFor(refs);
			for (int i = 0; i < len; i++)
			{
				fullAccessItemBuilders[i].AutoMapping = automappings[i];
			}
		}

		/// <summary>
		/// The Automapping array is allocated only when auto-mapping was requested; otherwise it
		/// stays unset.
		/// </summary>
		private static ExchangeFullAccessValueDto CreateFullAccessItems(ExchangeFullAccessItemBuilder[] builders, bool includeInherited, bool autoMappings)
		{
			int len = builders.Length;
			var result = new ExchangeFullAccessValueDto
			{
				Objects = new ExchangeObjectReferenceDto[len],
				IncludeInherited = includeInherited,
			};

			if (autoMappings)
			{
				result.Automapping = new ExchangeObjectRefWithValueDto<bool>[len];
			};

			for (int i = 0; i < len; i++)
			{
				var builder = builders[i];
				result.Objects[i] = builder.DirectoryObjectReference;
				if (autoMappings)
				{
					// ObjectRef is an index into Objects, so Automapping[2] describes Objects[2].
					// Value is true only for the ENABLED state; a null state or any other state
					// yields false.
					result.Automapping[i] = new ExchangeObjectRefWithValueDto<bool>
					{
						ObjectRef = i,
						Value = builder.AutoMapping == ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM.ADM_EXCHANGE_AUTOMAPINGSTATE_ENABLED,
					};
				}
			}

			return result;
		}

		/// <summary>
		/// Keeps only the characters char.IsDigit accepts, returning an empty string for null,
		/// empty or digit-free input.
		/// </summary>
		private static string TrimTelephoneNumber(string phoneNumber)
		{
			if (string.IsNullOrEmpty(phoneNumber))
			{
				return string.Empty;
			}

			var sb = new System.Text.StringBuilder();
			foreach (var c in phoneNumber)
			{
				if (char.IsDigit(c))
				{
					sb.Append(c);
				}
			}

			if (sb.Length == 0)
			{
				return string.Empty;
			}

			return sb.ToString();
		}

		private static string AddToMetadata(ExchangePropertiesDto props, Guid id, object value)
		{
			// The "D" format gives 32 hex digits in hyphenated groups, which serves as the
			// metadata key the DTO refers to.
			var idStr = id.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
			// The metadata dictionary is created on first use and shared by every entry added
			// during one GetCore call.
			props.Metadata ??= new Dictionary<string, object>();
			props.Metadata[idStr] = value;
			return idStr;
		}

		/// <summary>
		/// Null features and features whose ParamsError is empty are skipped.
		/// </summary>
		private static void AddLoadParametersErrorsAsWarnings(List<string> warnings, params ExchangeMailboxFeatureDto[] features)
		{
			foreach (var feature in features)
			{
				var paramsErr = feature?.ParamsError;
				if (false == string.IsNullOrEmpty(paramsErr))
				{
					warnings.Add(paramsErr);
				}
			}
		}

		//
		// Internal classes
		//

		private class ExchangeFullAccessItemBuilder
		{
			/// <summary>
			/// Pairs the raw reference, which the auto-mapping lookup needs, with its converted
			/// DTO. AutoMapping stays null until SetAutoMappingParameters fills it.
			/// </summary>
			public ExchangeFullAccessItemBuilder(
				IAdmObjectReference admObjectReference, 
				ExchangeObjectReferenceDto directoryObjectReference)
			{
				this.admObjectReference = admObjectReference;
				this.directoryObjectReference = directoryObjectReference;
			}

			private readonly IAdmObjectReference admObjectReference;

			public IAdmObjectReference AdmObjectReference
			{
				get { return admObjectReference; }
			}

			private readonly ExchangeObjectReferenceDto directoryObjectReference;

			public ExchangeObjectReferenceDto DirectoryObjectReference
			{
				get { return directoryObjectReference; }
			}

			private ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM? autoMapping;

			public ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM? AutoMapping
			{
				get { return autoMapping; }
				set { autoMapping = value; }
			}
		}

		/// <summary>
		/// Gives the converter name-based lookups scoped to this directory object.
		/// </summary>
		private class ConvertMailParametersContext : IConvertMailParametersContext
		{
			public ConvertMailParametersContext(IDirectoryObject obj, IExchangeQueries queries)
			{
				this.obj = obj;
				this.queries = queries;
			}

			private readonly IDirectoryObject obj;

			private readonly IExchangeQueries queries;

			/// <summary>
			/// Looks up configuration objects of the given type for this object's DN and takes the
			/// first whose display name matches, ignoring case. Returns null when none matches.
			/// </summary>
			public ExchangeConfigObjectIdDto CreateFromObjectName(string name, ExchangeConfigurationObjectType objectType)
			{
				var objRef = new DNDirectoryObjectKey(obj.GetObjectDN());

				ExchangeConfigurationObjectDto configObject = queries.GetConfigurationObjects(objectType, new DirectoryObjectKey[] { objRef })
					.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.DisplayName, name));

				if (configObject == null)
				{
					return null;
				}

				return new ExchangeConfigObjectIdDto(configObject.Id, configObject.DisplayName);
			}
		}
	}
}
