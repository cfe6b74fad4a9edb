/*
 * Converts action JSON for clients with a compatibility version older than Adaxes20262. On write,
 * a ManageGroupMembersActionDto is reshaped into a private legacy form that holds plain
 * MemberManagement settings instead of the customization wrapper. Every other action is written by
 * the base polymorphic converter. On read, the base converter parses first; a manage-group-members
 * result is then parsed again into the legacy form and converted back.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public class LegacyActionDtoBaseJsonConverter : LegacyPolymorphicJsonConverter<ActionDtoBase, ActionDtoBase.IStronglyTypedAction>
	{
		/// <inheritdoc />
		public override void Write(Utf8JsonWriter writer, ActionDtoBase value, JsonSerializerOptions options)
		{
			if (value is ManageGroupMembersActionDto modern)
			{
				var legacy = new LegacyManageGroupMembersActionDto(modern);
				JsonSerializer.Serialize(writer, legacy, options);
			}
			else
			{
				base.Write(writer, value, options);
			}
		}

		/// <inheritdoc />
		public override ActionDtoBase Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// Utf8JsonReader is a struct, so this copy keeps the start position while the base
			// read moves the original past the object.
			var originalReader = reader;
			var actionDto = base.Read(ref reader, typeToConvert, options);
			if (actionDto.Type == ActionType.ManageGroupMembers)
			{
				actionDto = JsonSerializer.Deserialize<LegacyManageGroupMembersActionDto>(ref originalReader, options).ToModern();
			}
			return actionDto;
		}

		public static void RegisterIfRequired(Version compatibilityVersion, IList<JsonConverter> container)
		{
			ExceptionHelper.ThrowIfNull(container, nameof(container));

			// A null version means no compatibility mode is requested, so nothing is registered.
			if (compatibilityVersion != null && compatibilityVersion < AdaxesVersions.Adaxes20262)
			{
				container.Add(new LegacyActionDtoBaseJsonConverter());
			}
		}

		private class LegacyManageGroupMembersActionDto : ActionDtoBase
		{
			public override ActionType Type => ActionType.ManageGroupMembers;

			public TargetGroupSelectionDto GroupSelection { get; set; }

			public ManageGroupMembersSettingsDto MemberManagement { get; set; }

			[JsonConstructor]
			public LegacyManageGroupMembersActionDto()
			{
			}

			public LegacyManageGroupMembersActionDto(ManageGroupMembersActionDto prototype)
			{
				Copy(prototype, this);
				GroupSelection = prototype.GroupSelection;
				// The legacy form cannot express the default (non-overridden) settings, so a
				// configuration that uses them is rejected.
				if (!prototype.MemberManagementCustomization.OverrideDefaults)
				{
					throw new NotSupportedException();
				}
				MemberManagement = prototype.MemberManagementCustomization.CustomizedValue;
			}

			public ManageGroupMembersActionDto ToModern()
			{
				var modern = new ManageGroupMembersActionDto();
				Copy(this, modern);
				modern.GroupSelection = GroupSelection;
				// Legacy settings always become an explicit override, so a legacy round trip marks
				// the defaults as overridden.
				modern.MemberManagementCustomization = new ManageGroupMembersSettingsCustomizationDto()
				{
					OverrideDefaults = true,
					CustomizedValue = MemberManagement
				};
				return modern;
			}
		}
	}
}
