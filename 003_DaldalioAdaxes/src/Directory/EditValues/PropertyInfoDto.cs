namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using System.Reflection;
    using System.Runtime.Serialization;
    using Adsi.Resources;
    using Models.Directory;
    using Schema;
    using Utils;
    using Utils.Json;

    /// <summary>
    /// Custom ISerializable so the abstract ExtraData field can fall back to JSON when its concrete
    /// type cannot go through binary serialization. Auto-property backing fields are what get
    /// serialized, so their names act as keys.
    /// </summary>
    [Serializable]
    public class PropertyInfoDto : ISerializable
    {
        // object fields that inherit from PropertyExtraDataDto cannot be serialized regularly due to abstract parent class
        // but can be serialized as json strings
        private const string jsonNameSuffix = "<Json>";

        /// <summary>
        /// Keeps all the declared non-public instance fields of the type.
        /// </summary>
        private static readonly Lazy<FieldInfo[]> fieldsToSerialize = new Lazy<FieldInfo[]>(
            () => typeof(PropertyInfoDto).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));

        /// <summary>
        /// Each auto-property adds a backing field picked up by fieldsToSerialize; renaming a
        /// property changes its serialized key and breaks data written before.
        /// </summary>
        public string Property { get; set; } = null!;

        public string Hint { get; set; } = null!;

        public string? Help { get; set; } // can be null

        public bool NoPerms { get; set; }

        public bool SyncInProgress { get; set; }

        public bool Required { get; set; }

        public int? MinRange { get; set; } // can be null

        public int? MaxRange { get; set; } // can be null

        /// <summary>
        /// If the included schema group <see cref="AdmSchemaGroup.RestrictionType" />
        /// is <see cref="RestrictionType.OneOf"/> or there are any other included groups
        /// or group <see cref="AdmSchemaGroup.Properties" />  have predefined values,
        /// then it returns all of them combined in one array.
        /// </summary>
        public DirectoryValueDto[] PredefinedValues { get; set; } = null!;

        public SyntaxType Syntax { get; set; }

        public string[] DependentProperties { get; set; } = null!;

        public PropertyExtraDataDto? ExtraData { get; set; }

        public int Usn { get; set; }

        public PropertyInfoDto() // created by JSON deserializer and reflection
        {
        }

        /// <summary>
        /// Reads every field by name. A failed read of the ExtraData field retries under the name
        /// with the Json suffix; any other failed field is set to null.
        /// </summary>
        protected PropertyInfoDto(SerializationInfo info, StreamingContext context) // called by serializer
        {
            foreach (FieldInfo fieldInfo in fieldsToSerialize.Value)
            {
                object? fieldValue;

                try
                {
                    // Throws SerializationException when the key is missing, which is what sends
                    // JSON-stored ExtraData into the catch branch.
                    fieldValue = info.GetValue(fieldInfo.Name, fieldInfo.FieldType);
                }
                catch (SerializationException)
                {
                    // Default for any field that cannot be read, so a missing value type field
                    // gets null; SetValue on a value type turns null into its default.
                    fieldValue = null;

                    // Check if the field is abstract. 
                    if (fieldInfo.FieldType == typeof(PropertyExtraDataDto)) 
                    {
                        string jsonFieldName = GetJsonSerializedField(fieldInfo.Name);
                        // Null when the JSON key holds null, in which case the field stays null.
                        string? json = info.GetString(jsonFieldName);

                        // Bad JSON leaves the field null rather than failing the whole object.
                        if (json != null &&
                            JsonSerializationHelper.TryDeserialize<PropertyExtraDataDto>(json, out var propertyExtraData))
                        {
                            fieldValue = propertyExtraData;
                        }
                    }
                }

                fieldInfo.SetValue(this, fieldValue);
            }
        }

        /// <summary>
        /// Writes every field under its own name, except ExtraData of a type not in the plain list,
        /// which goes as a JSON string under the suffixed name.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ExceptionHelper.ThrowIfNull(info, nameof(info));

            foreach (FieldInfo fieldInfo in fieldsToSerialize.Value)
            {
                object? fieldValue = fieldInfo.GetValue(this);

                if (fieldValue == null)
                {
                    // Null is written under the plain name, so the reader finds it and never tries
                    // the JSON key.
                    info.AddValue(fieldInfo.Name, null);
                    continue;
                }

                if (fieldInfo.FieldType == typeof(PropertyExtraDataDto))
                {
                    // check for abstract-classes that need to be serialized separately as json
                    var propertyExtraData = (PropertyExtraDataDto)fieldValue;

                    // Types listed in ShouldSerializeAsJson go as plain objects; every other
                    // subclass, such as DNExtraDataDto, goes as JSON.
                    if (ShouldSerializeAsJson(propertyExtraData))
                    {
                        string json = JsonSerializationHelper.Serialize(propertyExtraData);
                        string jsonFieldName = GetJsonSerializedField(fieldInfo.Name);
                            
                        info.AddValue(jsonFieldName, json);
                        continue;
                    }
                }
                
                info.AddValue(fieldInfo.Name, fieldValue);
            }
        }
        
        /// <summary>
        /// Example: a backing field named "&lt;ExtraData&gt;k__BackingField" becomes
        /// "&lt;ExtraData&gt;k__BackingField&lt;Json&gt;".
        /// </summary>
        private static string GetJsonSerializedField(string fieldName)
        {
            return fieldName + jsonNameSuffix;
        }

        /// <summary>
        /// A new subclass that is not Serializable must stay off this list, or binary serialization
        /// of it throws.
        /// </summary>
        private static bool ShouldSerializeAsJson(PropertyExtraDataDto value)
        {
            var type = value.GetType();
            
           // list of types that can be serialized regularly
                return type != typeof(BooleanExtraDataDto)
                   && type != typeof(EmailFormatExtraDataDto)
                   && type != typeof(GroupMembershipTypeExtraDataDto)
                   && type != typeof(GroupTypeExtraDataDto)
                   && type != typeof(M365LicensesExtraDataDto)
                   && type != typeof(UnicodePwdExtraDataDto)
                   && type != typeof(UserAccountControlExtraDataDto);
        }
    }
}
