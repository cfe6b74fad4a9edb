using System;
using System.Collections;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Metadata
{
    /// <summary>
    /// Provides a <see cref="DirectoryObjectTypeAttribute"/> for types having this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class , AllowMultiple = true)]
    public sealed class DirectoryObjectTypeAttribute : Attribute 
    {
        /// <summary>
        /// Gets the object type.
        /// </summary>
        public string ObjectType { get; }
        /// <summary>
        /// Gets or sets directory object type (or short object type), which this type extends.
        /// </summary>
        public string Extending { get; set; }
        /// <summary>
        /// Gets or sets an array of auxiliary directory object types or short object types for this type.
        /// </summary>
        public string[] Auxiliary { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="DirectoryObjectTypeAttribute"/> class with the given object type.
        /// </summary>
        /// <param name="type">The given object type.</param>
        public DirectoryObjectTypeAttribute(string type)
        {
            ObjectType = type;
        }
    }

    /// <summary>
    /// Represents a type of directory object loaded into the Adaxes client context.
    /// </summary>
    public class ObjectTypeMetadata
    {
        /// <summary>
        /// Gets the constructor used to create a new instances of <see cref="IAdmObject"/> objects based on this object type.
        /// </summary>
        public System.Reflection.ConstructorInfo Constructor { get; }
        /// <summary>
        /// Gets the directory object type (or short object type), which this type extends.
        /// </summary>
        public string ExtendingObjectType { get; }
        /// <summary>
        /// Gets the list of auxiliary directory object types or short object types for this type.
        /// </summary>
        public IReadOnlyList<string> AuxiliaryObjectTypes { get; }

        /// <summary>
        /// Creates a new instance of <see cref="ObjectTypeMetadata"/> class.
        /// </summary>
        /// <param name="ctor">The constructor to create object instances.</param>
        /// <param name="ext">The extending object type.</param>
        /// <param name="aux">The array of auxiliary object types.</param>
        public ObjectTypeMetadata(System.Reflection.ConstructorInfo ctor, string ext, string[] aux)
        {
            Constructor = ctor;
            ExtendingObjectType = ext;
            // A missing auxiliary list becomes an empty one, so callers can enumerate it without a
            // null check.
            AuxiliaryObjectTypes = aux ?? Array.Empty<string>();
        }
    }

    /// <summary>
    /// Provides <see cref="ObjectTypeMetadata"/> for known objects types.
    /// </summary>
    internal static class ObjectTypeMetadataProvider
    {
        /// <summary>
        /// Built once, when the class is first used; any exception from Init surfaces as a
        /// TypeInitializationException on every later access.
        /// </summary>
        private static readonly Dictionary<string, ObjectTypeMetadata> map = Init();

        /// <summary>
        /// Gets an <see cref="ObjectTypeMetadata"/> for the given object type.
        /// </summary>
        /// <param name="objectType">The given object type.</param>
        /// <returns>An <see cref="ObjectTypeMetadata"/> for the given object type.</returns>
        public static ObjectTypeMetadata Get(string objectType)
        {
            // Returns null for an unregistered type instead of throwing; a null objectType makes
            // TryGetValue throw ArgumentNullException.
            return map.TryGetValue(objectType, out ObjectTypeMetadata md) ? md : null;
        }

        internal static IEnumerable<ObjectTypeMetadata> GetRegisteredMetadata()
        {
            return map.Values;
        }

        private static Dictionary<string, ObjectTypeMetadata> Init()
        {
            // Keys compare without regard to case, so a lookup by "User" finds a type registered
            // as "user".
            var result = new Dictionary<string, ObjectTypeMetadata>(StringComparer.OrdinalIgnoreCase);
            var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            var directoryObjectTypeAttribute = typeof(DirectoryObjectTypeAttribute);
            var baseConstructorParameterTypes = new[] { typeof(AdmObjectInfo), typeof(Search.AdmSearchResult) };
            foreach (var type in executingAssembly.GetTypes())
            {
                // Only attributes declared on the type itself count; a subclass does not inherit
                // its base class's registrations.
                var attrs = type.GetCustomAttributes(directoryObjectTypeAttribute, false);
                System.Reflection.ConstructorInfo ci = null;
                foreach (var attr in attrs)
                {
                    var dirAttr = attr as DirectoryObjectTypeAttribute;
                    if (dirAttr == null)
                        continue;
                    // The constructor is looked up once per class and shared by every attribute on
                    // it, since one class may register several object types.
                    ci ??= GetConstructorInfo(type, baseConstructorParameterTypes);
                    var metadata = new ObjectTypeMetadata(ci, dirAttr.Extending, dirAttr.Auxiliary);
                    // Add throws on a duplicate key, so two attributes anywhere in the assembly
                    // naming the same object type make the type initializer fail and leave the
                    // whole provider unusable.
                    result.Add(dirAttr.ObjectType, metadata);
                }
            }
            return result;
        }

        private static System.Reflection.ConstructorInfo GetConstructorInfo(Type type, Type[] constructorArgs)
        {
            // A registered class must be concrete and have a public constructor taking exactly
            // (AdmObjectInfo, AdmSearchResult); otherwise startup fails here.
            if (type.IsAbstract)
                throw new InvalidOperationException();

            var ci = type.GetConstructor(constructorArgs);
            if (ci == null)
                throw new InvalidOperationException();

            return ci;
        }
    }
}
