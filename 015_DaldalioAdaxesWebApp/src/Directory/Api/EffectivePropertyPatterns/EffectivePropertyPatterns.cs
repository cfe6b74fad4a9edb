/*
 * Turns the merged property pattern items for a directory object into a case-insensitive
 * dictionary of effective settings, one per property name. The base handler fetches the merged
 * items from the provider and keeps the first item for each name. Mailbox-storage items become
 * MailboxDB DTOs, username items become Username DTOs carrying the domain options that match the
 * object's domain, and all other items become plain DTOs. Default values are kept only when the
 * item enables them for the current create or edit mode, and they are then wrapped by the
 * value-reference factory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.App.Directory.Api.EffectivePropertyPatterns
{
	/// <summary>
	/// Shared logic for handlers that build effective property patterns; derived handlers supply
	/// the directory object and the create-or-edit mode.
	/// </summary>
	public class GetEffectivePropertyPatternsRequestHandlerBase : AppDirectoryObjectRequestHandlerBase
	{
		private readonly IEffectivePropertyPatternProvider propertyPatternProvider;
		private readonly IPropertyValueWithValueReferencesFactory propertyValueWithValueReferencesFactory;


		/// <summary>
		/// Both dependencies are required; a null argument throws at construction.
		/// </summary>
		public GetEffectivePropertyPatternsRequestHandlerBase(IDirectoryObjectRequestHandlerContext context,
			IEffectivePropertyPatternProvider propertyPatternProvider,
			IPropertyValueWithValueReferencesFactory propertyValueWithValueReferencesFactory)
			: base(context)
		{
			this.propertyPatternProvider = propertyPatternProvider
				?? throw new ArgumentNullException(nameof(propertyPatternProvider));
			this.propertyValueWithValueReferencesFactory = propertyValueWithValueReferencesFactory
				?? throw new ArgumentNullException(nameof(propertyValueWithValueReferencesFactory));
		}


		/// <summary>
		/// Returns null when the item has no default or does not enable it for the mode; otherwise
		/// returns the value wrapped by the factory. targetObjectClass is checked before the
		/// null-default shortcut, so an empty class throws even for items without a default.
		/// </summary>
		protected object GetDefaultValue(DefaultPropertyPatternItemDto defaultItem, bool isCreateObjectMode, string targetObjectClass)
		{
			if (defaultItem == null)
			{
				throw new ArgumentNullException(nameof(defaultItem));
			}
			ExceptionHelper.ThrowIfNullOrEmpty(targetObjectClass, nameof(targetObjectClass));

			var result = defaultItem.DefaultValue;
			if (result == null)
				return null;

			var objectModeOption = isCreateObjectMode
				? PropertyPatternDefaultValueOptions.CreateObject
				: PropertyPatternDefaultValueOptions.EditObject;
			// DefaultValueGenerationOptions is a flag set. For example, options holding only
			// EditObject with isCreateObjectMode true gives CreateObject & options == 0, so the
			// default is dropped.
			if ((defaultItem.DefaultValueGenerationOptions & objectModeOption) == 0)
			{
				// ignore default value if it is not enabled for given mode
				return null;
			}

			// The factory receives the property name and object class alongside the raw value to
			// build the final default.
			result = propertyValueWithValueReferencesFactory.Create(result, defaultItem.PropertyName, targetObjectClass);

			return result;
		}

		protected async Task<IDictionary<string, EffectivePropertyPatternItemDto>> GetEffectivePropertyPatternItems
			(Daldalio.Adaxes.Web.Core.Common.IDirectoryObject directoryObject, bool isCreateObjectMode)
		{

			if (directoryObject == null)
			{
				throw new ArgumentNullException(nameof(directoryObject));
			}
			var effectivePropertyPatternItems = await propertyPatternProvider.GetEffectivePropertyPatternItemsAsync(directoryObject);
			// Capacity is the item count. OrdinalIgnoreCase makes "mail" and "Mail" the same key.
			var result = new Dictionary<string, EffectivePropertyPatternItemDto>(effectivePropertyPatternItems.Length, StringComparer.OrdinalIgnoreCase);
			foreach (var mergeResult in effectivePropertyPatternItems)
			{
				// The first item for a property wins, so the provider's order decides which
				// pattern takes effect.
				if (result.ContainsKey(mergeResult.MergedItem.PropertyName))
				{
					// We already have a pattern with the same property name
					continue;
				}

				// The mailbox-storage case must come before default, because the default branch
				// casts every other item to DefaultPropertyPatternItemDto.
				switch (mergeResult.MergedItem)
				{
					case MailboxStoragePropertyPatternItemDto item:
						result.Add(item.PropertyName,
							new MailboxDBEffectivePropertyPatternItemDto(item.AllowedMailboxStorageDatabases,
								item.MailboxStorageSelectionType, mergeResult.UsedPropertyPatternNames));
						break;
					default:
						var defaultItem = (DefaultPropertyPatternItemDto)mergeResult.MergedItem;
						// The default value is computed once, before the username check, so both
						// branches share it.
						var defaultValue = GetDefaultValue(defaultItem, isCreateObjectMode, directoryObject.Class);

						if (mergeResult.MergedItem is UsernamePropertyPatternItemDto usernamePatternItem)
						{
							result.Add(usernamePatternItem.PropertyName,
								CreateUsernamePropertyPattern(mergeResult, usernamePatternItem, directoryObject, defaultValue));
						}
						else
						{
							result.Add(defaultItem.PropertyName, new EffectivePropertyPatternItemDto(defaultItem.IsPropertyRequired,
								defaultValue, defaultItem.Constraints, defaultItem.Hint, defaultItem.PropertyInfoMode,
								defaultItem.CustomHelpText, mergeResult.UsedPropertyPatternNames));
						}

						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Picks the domain options whose Domain matches the object's domain, ignoring case. With
		/// no loop break, the last match wins, and the result is null when there is no match or
		/// DomainOptions is null.
		/// </summary>
		private static UsernameEffectivePropertyPatternItemDto CreateUsernamePropertyPattern(PropertyPatternItemMergeResult mergeResult, UsernamePropertyPatternItemDto usernamePatternItem, Daldalio.Adaxes.Web.Core.Common.IDirectoryObject directoryObject, object defaultValue)
		{
			// The domain name is derived from the object's own DN.
			var domainName = Transform.ExtractDomainNameFromDN(new DN(directoryObject.GetObjectDN()));
			UsernameDomainSelectionOptionsDto usernameDomainSelectionOptions = null;
			if (usernamePatternItem.DomainOptions != null)
			{
				foreach (var item in usernamePatternItem.DomainOptions)
				{
					if (string.Equals(item.Domain, domainName, StringComparison.OrdinalIgnoreCase))
					{
						usernameDomainSelectionOptions = item;
					}
				}
			}
			return new UsernameEffectivePropertyPatternItemDto(usernamePatternItem.IsPropertyRequired,
				defaultValue, usernamePatternItem.Constraints, usernamePatternItem.Hint, usernamePatternItem.PropertyInfoMode,
				usernamePatternItem.CustomHelpText, mergeResult.UsedPropertyPatternNames, usernameDomainSelectionOptions);
		}
	}

	/// <summary>
	/// Carries the allowed mailbox databases and selection type. The base is always given "not
	/// required", no default value, no constraints, no hint and NotConfigured info mode.
	/// </summary>
	public class MailboxDBEffectivePropertyPatternItemDto : EffectivePropertyPatternItemDto
	{
		private readonly Guid[] allowedMailboxStorageDatabases;
		private readonly PropertyPatternMailboxStorageSelectionType mailboxStorageSelectionType;

		public MailboxDBEffectivePropertyPatternItemDto(Guid[] allowedMailboxStorageDatabases,
			PropertyPatternMailboxStorageSelectionType mailboxStorageSelectionType,
			string[] propertyPatternDisplayNames)
			: base(false, null, null, null, PropertyPatternInfoMode.NotConfigured, null, propertyPatternDisplayNames)
		{
			this.allowedMailboxStorageDatabases = allowedMailboxStorageDatabases;
			this.mailboxStorageSelectionType = mailboxStorageSelectionType;
		}

		public Guid[] AllowedMailboxStorageDatabases => allowedMailboxStorageDatabases;

		public PropertyPatternMailboxStorageSelectionType MailboxStorageSelectionType => mailboxStorageSelectionType;
	}

	/// <summary>
	/// Adds the domain selection options chosen for the object's domain; unlike the base members,
	/// this property is settable.
	/// </summary>
	public class UsernameEffectivePropertyPatternItemDto : EffectivePropertyPatternItemDto
	{
		public UsernameEffectivePropertyPatternItemDto(bool isPropertyRequired, object defaultValue,
			PropertyPatternConstraintInfo[] constraints, string hint, PropertyPatternInfoMode propertyInfoMode,
			string customHelpText, string[] propertyPatternDisplayNames, UsernameDomainSelectionOptionsDto DomainOptions)
			: base(isPropertyRequired, defaultValue, constraints, hint, propertyInfoMode, customHelpText, propertyPatternDisplayNames)
		{
			this.DomainOptions = DomainOptions;
		}

		public UsernameDomainSelectionOptionsDto DomainOptions { get; set; }
	}

	/// <summary>
	/// Read-only effective settings for one property. Constraints and PropertyPatternDisplayNames
	/// are never null, because the constructor replaces null with empty arrays.
	/// </summary>
	public class EffectivePropertyPatternItemDto
	{
		private readonly bool isPropertyRequired;
		private readonly object defaultValue;
		private readonly PropertyPatternConstraintInfo[] constraints;
		private readonly string hint;
		private readonly PropertyPatternInfoMode propertyInfoMode;
		private readonly string customHelpText;
		private readonly string[] propertyPatternDisplayNames;


		public EffectivePropertyPatternItemDto(bool isPropertyRequired, object defaultValue,
			PropertyPatternConstraintInfo[] constraints, string hint, PropertyPatternInfoMode propertyInfoMode,
			string customHelpText, string[] propertyPatternDisplayNames)
		{
			this.isPropertyRequired = isPropertyRequired;
			this.defaultValue = defaultValue;
			this.constraints = constraints ?? Array.Empty<PropertyPatternConstraintInfo>();
			this.hint = hint;
			this.propertyInfoMode = propertyInfoMode;
			this.customHelpText = customHelpText;
			this.propertyPatternDisplayNames = propertyPatternDisplayNames ?? Array.Empty<string>();
		}

		public bool IsPropertyRequired => isPropertyRequired;
		public object DefaultValue => defaultValue;
		public PropertyPatternConstraintInfo[] Constraints => constraints;
		public string Hint => hint;
		public PropertyPatternInfoMode PropertyInfoMode => propertyInfoMode;
		public string CustomHelpText => customHelpText;
		public string[] PropertyPatternDisplayNames => propertyPatternDisplayNames;
	}
}
