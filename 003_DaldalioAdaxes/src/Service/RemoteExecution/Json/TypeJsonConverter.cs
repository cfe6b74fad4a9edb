/*
 * Writes a Type as a JSON array of one or two strings and resolves it back through a
 * TypeNameBinder built once in the constructor. Types from the core library that holds string are
 * written by full type name alone. Types from the assembly holding IAdmNamespace carry only that
 * assembly's simple name, and all others carry the assembly's full display name. On read, a
 * one-element array is bound with no assembly and a two-element array names its assembly; any
 * other length throws JsonException.
 */
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting.Serialization;

namespace Daldalio.Adaxes.Service.RemoteExecution.Json
{
    /// <summary>
    /// Implements a converter that converts a type to string and vice-versa.
    /// </summary>
    public class TypeJsonConverter
        : JsonConverter<Type>
    {
        private readonly ITypeNameBinder typeNameBinder;
        private readonly Assembly adsiAssembly;
        private readonly AssemblyName adsiAssemblyName;

        /// <summary>
        /// Initializes a new instance of the TypeJsonConverter class.
        /// </summary>
        public TypeJsonConverter()
        {
            // The assembly and its name are captured once, so Write can compare by reference and
            // Read can substitute the full local name.
            this.adsiAssembly = typeof(IAdmNamespace).Assembly;
            this.adsiAssemblyName = this.adsiAssembly.GetName();

            TypeNameBinderParams binderParams = new TypeNameBinderParams();
            binderParams.AddToBeQualified(this.adsiAssemblyName)
                .AddSystemCoreToAllowed();

            this.typeNameBinder = new TypeNameBinder(binderParams);
        }

        /// <inheritdoc/>
        public override Type? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string[] typeNameParts = JsonSerializer.Deserialize<string[]>(ref reader, options);

            if (typeNameParts.Length == 1)
            {
                return this.typeNameBinder.BindToType(typeNameParts[0], assemblyName: null, suppressException: true);
            }

            if (typeNameParts.Length == 2)
            {
                string typeName = typeNameParts[0];
                string assemblyName = typeNameParts[1];

                // A second element matching the IAdmNamespace assembly's simple name, ignoring
                // case, is bound with this process's full AssemblyName for it. Any other second
                // element is parsed as an assembly display name.
                return StringComparer.OrdinalIgnoreCase.Equals(assemblyName, this.adsiAssemblyName.Name)
                    ? this.typeNameBinder.BindToType(typeName, this.adsiAssemblyName, suppressException: true)
                    : this.typeNameBinder.BindToType(typeName, new AssemblyName(assemblyName), suppressException: true);
            }

            // An empty array, or one with three or more elements, is not a type written by Write.
            throw new JsonException();
        }

        /// <inheritdoc/>
        public override void Write(Utf8JsonWriter writer, Type value, JsonSerializerOptions options)
        {
            ExceptionHelper.ThrowIfNull(writer, nameof(writer));
            ExceptionHelper.ThrowIfNull(value, nameof(value));

            string assemblyName;

            if (value.Assembly == this.adsiAssembly)
            {
                assemblyName = this.adsiAssemblyName.Name;
            }
            else if (value.Assembly == typeof(string).Assembly)
            {
                assemblyName = null;
            }
            else
            {
                assemblyName = value.Assembly.FullName;
            }

            // For System.String this gives ["System.String"]; for a type in another assembly it
            // gives the full type name followed by the full assembly display name.
            string[] property = assemblyName == null ? new[] { value.FullName } : new[] { value.FullName, assemblyName };
            JsonSerializer.Serialize(writer, property, options);
        }
    }
}
