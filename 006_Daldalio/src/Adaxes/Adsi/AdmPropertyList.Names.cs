/*
 * Holds property names for the property list as consts that alias AttributeNames members, nested
 * so that callers write AdmPropertyList.Names.X; because they are const, they can serve as switch
 * labels.
 */
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi
{
	public partial class AdmPropertyList
	{
		/// <summary>
		/// Names of the properties that the property pattern items and their constraints read
		/// through a property list; the same names <see cref="AttributeNames"/> holds.
		/// </summary>
		public static class Names
		{
			public const string ObjectClass = AttributeNames.ObjectClass;
			public const string ObjectGuid = AttributeNames.ObjectGuid;
			/// <summary>
			/// Each ADM_ constant aliases the matching Adm-prefixed AttributeNames member, keeping
			/// the underscore form in its own name.
			/// </summary>
			public const string ADM_AttributeName = AttributeNames.AdmAttributeName;
			/// <summary>
			/// Creating and editing have separate default-value generation names; the next line is
			/// the editing one.
			/// </summary>
			public const string ADM_GenerateDefaultValueDuringCreating = AttributeNames.AdmGenerateDefaultValueDuringCreating;
			public const string ADM_GenerateDefaultValueDuringEditing = AttributeNames.AdmGenerateDefaultValueDuringEditing;
			public const string ADM_HelpText = AttributeNames.AdmHelpText;
			public const string ADM_HintText = AttributeNames.AdmHintText;
			public const string ADM_IsPropertyRequired = AttributeNames.AdmIsPropertyRequired;
			public const string ADM_PropertyConstraints = AttributeNames.AdmPropertyConstraints;
			public const string ADM_PropertyDefaultValue = AttributeNames.AdmPropertyDefaultValue;
			/// <summary>
			/// The type of the default value has its own name, separate from the value on the line
			/// above.
			/// </summary>
			public const string ADM_PropertyDefaultValueType = AttributeNames.AdmPropertyDefaultValueType;
			public const string ADM_PropertyInfoMode = AttributeNames.AdmPropertyInfoMode;
			public const string ADM_PropertyPatternItems = AttributeNames.AdmPropertyPatternItems;
			public const string ADM_UsernameDomainSelectionOptions = AttributeNames.AdmUsernameDomainSelectionOptions;
		}
	}
}
