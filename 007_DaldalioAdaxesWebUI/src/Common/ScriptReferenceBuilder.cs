/*
 * Builds the ordered list of client script references one control type needs, and runs any
 * script-block providers it declares against the given ClientScriptManager. BuildScriptReferences
 * resets the shared result list and the processed-type set, then walks the control's base types
 * from the one nearest object down to the control itself. For each unseen type it adds required
 * scripts first, which are either hosted files or another control's whole chain pulled in
 * recursively. It then adds its own file or resource scripts in load order and finally invokes its
 * script-block methods. The processed set is shared across the recursion, so a type reached twice
 * contributes only once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;
using Daldalio.Adaxes.Web.UI.Utils;

namespace Daldalio.Adaxes.Web.UI.Common
{
    internal class ScriptReferenceBuilder
    {
        private readonly Type controlType;
        private readonly ClientScriptManager clientScriptManager;

        /// <summary>
        /// Collects references in the order they are found. BuildScriptReferences returns this same
        /// list instance, so the next build on this builder clears what an earlier caller received.
        /// </summary>
        private readonly List<ScriptReference> result;
        /// <summary>
        /// Used as a set: only the keys matter and every value stored is false. It keeps a type's
        /// scripts from being added twice, for example when two required controls share a base
        /// class.
        /// </summary>
        private readonly Dictionary<Type, bool> processedTypes;

        /// <summary>
        /// Both arguments are required. The builder can be reused because each build starts by
        /// clearing its state.
        /// </summary>
        public ScriptReferenceBuilder(Type controlType, ClientScriptManager clientScriptManager)
        {
            if (controlType == null)
            {
                throw new ArgumentNullException("controlType");
            }

            if (clientScriptManager == null)
            {
                throw new ArgumentNullException("clientScriptManager");
            }

            this.controlType = controlType;
            this.clientScriptManager = clientScriptManager;

            result = new List<ScriptReference>();
            processedTypes = new Dictionary<Type, bool>();
        }

        public IEnumerable<ScriptReference> BuildScriptReferences()
        {
            // Without clearing processedTypes, a second call would skip every type already seen
            // and return an empty list.
            result.Clear();
            processedTypes.Clear();

            AddTypeAndBaseTypesScriptReferences(controlType);

            return result;
        }

        /// <summary>
        /// Collects the base chain nearest-first, stopping before object, then processes it in
        /// reverse so ancestors' scripts come before derived ones. Example: for C : B : A : object,
        /// baseTypes is [B, A] and the processing order is A, B, C.
        /// </summary>
        private void AddTypeAndBaseTypesScriptReferences(Type type)
        {
            List<Type> baseTypes = new List<Type>();

            Type c = type.BaseType;
            // The null check ends the walk for types whose BaseType is null, such as interfaces or
            // object itself.
            while (c != typeof(object) && c != null)
            {
                baseTypes.Add(c);
                c = c.BaseType;
            }

            if (baseTypes.Count > 0)
            {
                for (int i = baseTypes.Count - 1; i >= 0; i--)
                {
                    AddTypeScriptReferences(baseTypes[i]);
                }
            }

            AddTypeScriptReferences(type);
        }

        private void AddTypeScriptReferences(Type type)
        {
            // e.g. control is inherited from another control, so the type is processed

            if (processedTypes.ContainsKey(type))
            {
                return;
            }

            // The type is marked before its dependencies are processed. If a required control
            // leads back to this type, the walk stops here instead of recursing without end.
            processedTypes.Add(type, false);

            // Within one type, its required scripts come first, then its own file or resource
            // scripts, then its script blocks.
            AddRequiredScriptReferences(type);
            AddResourceScriptReferences(type);
            RegisterScriptBlock(type);
        }

        private void AddRequiredScriptReferences(Type type)
        {
            List<RequiredScriptAttribute> attributes = GetRequiredScriptAttributes(type);

            foreach (RequiredScriptAttribute attribute in attributes)
            {
                // An attribute with a ScriptName adds that script directly. Otherwise it pulls in
                // the named control's whole base chain and dependencies, which land before this
                // type's own scripts.
                if(!string.IsNullOrEmpty(attribute.ScriptName))
                {
                    // Hosted script file
                    result.Add(new ScriptReference(attribute.ScriptName));
                }
                else
                {
                    // Another Control
                    AddTypeAndBaseTypesScriptReferences(attribute.ControlType);
                }
            }
        }

        /// <summary>
        /// Returns the type's own RequiredScript attributes sorted by LoadOrder. They are computed
        /// once per type and kept in a static cache shared by all builders, and the lock guards
        /// that shared dictionary across concurrent requests. The cached list instance itself is
        /// returned, so callers must not change it.
        /// </summary>
        private static List<RequiredScriptAttribute> GetRequiredScriptAttributes(Type type)
        {
            lock (attributeCache)
            {
                if(attributeCache.ContainsKey(type))
                {
                    return attributeCache[type];
                }

                // Inherited attributes are not read because each base type is processed on its
                // own.
                object[] objAttributes = type.GetCustomAttributes(typeof(RequiredScriptAttribute), false);
                List<RequiredScriptAttribute> attributes = new List<RequiredScriptAttribute>();
                if (objAttributes != null)
                {
                    for (int i = 0; i < objAttributes.Length; i++)
                    {
                        RequiredScriptAttribute attribute = objAttributes[i] as RequiredScriptAttribute;
                        if (attribute != null)
                        {
                            attributes.Add(attribute);
                        }
                    }
                }

                // List.Sort is not stable, so attributes with equal LoadOrder keep no guaranteed
                // relative order.
                attributes.Sort(CompareRequiredScriptAttributes);
                attributeCache[type] = attributes;
                return attributes;
            }
        }

        private static readonly Dictionary<Type, List<RequiredScriptAttribute>> attributeCache
            = new Dictionary<Type, List<RequiredScriptAttribute>>();

        private void AddResourceScriptReferences(Type type)
        {
            List<ResourceEntry> list = new List<ResourceEntry>();

            // Unlike required scripts, these attributes are read on every call and not cached.
            object[] objAttributes = type.GetCustomAttributes(typeof(ClientScriptReferenceAttribute), false);
            foreach (ClientScriptReferenceAttribute attribute in objAttributes)
            {
                if (!string.IsNullOrEmpty(attribute.ScriptFilePath))
                {
                    // A file path is turned into a versioned URL before it is stored.
                    list.Add(new ResourceEntry(HtmlUtils.CreateVersionedUrl(attribute.ScriptFilePath), attribute.LoadOrder));
                }
                else
                {
                    // The assembly is that of the type being processed, which is the type
                    // declaring the attribute. A base class's resources therefore resolve against
                    // the base class's own assembly.
                    list.Add(new ResourceEntry(attribute.ResourceName, type.Assembly.FullName, attribute.LoadOrder));
                }
            }

            list.Sort();

            foreach (ResourceEntry entry in list)
            {
                // Entries made by the file-path constructor carry a ScriptFilePath. Entries made
                // by the resource constructor leave it null and carry a resource name and an
                // assembly name instead.
                if (!string.IsNullOrEmpty(entry.ScriptFilePath))
                {
                    result.Add(new ScriptReference(entry.ScriptFilePath));
                }
                else
                {
                    result.Add(new ScriptReference(entry.ResourceName, entry.AssemblyName));
                }
            }
        }

        private static int CompareRequiredScriptAttributes(RequiredScriptAttribute left, RequiredScriptAttribute right)
        {
            // A negative result means left loads first. For example, orders 1 and 3 give -2, so
            // left sorts ahead.
            return left.LoadOrder - right.LoadOrder;
        }

        /// <summary>
        /// For each ScriptBlockProvider attribute, finds a public method on the type with that name
        /// taking a single ClientScriptManager. It invokes that method with a null target, as a
        /// static method, passing this builder's manager. A missing name or a different signature
        /// is skipped silently.
        /// </summary>
        private void RegisterScriptBlock(Type type)
        {
            object[] objAttributes = type.GetCustomAttributes(typeof(ScriptBlockProviderAttribute), false);
            foreach (object item in objAttributes)
            {
                ScriptBlockProviderAttribute attribute = item as ScriptBlockProviderAttribute;
                if(attribute != null)
                {
                    MethodInfo method = type.GetMethod(attribute.MethodName, new Type[] { typeof(ClientScriptManager) });
                    if(method != null)
                    {
                        method.Invoke(null, new object[] { clientScriptManager });
                    }
                }
            }
        }

        /// <summary>
        /// Holds one script source and its load order. Only one of ScriptFilePath or ResourceName
        /// is set, depending on which constructor made the entry.
        /// </summary>
        private class ResourceEntry : IComparable<ResourceEntry>
        {
            public readonly string ScriptFilePath;
            public readonly string ResourceName;
            public readonly string AssemblyName;
            public readonly int Order;

            public ResourceEntry(string resourceName, string assemblyName, int order)
            {
                ResourceName = resourceName;
                AssemblyName = assemblyName;
                Order = order;
            }

            public ResourceEntry(string scriptFilePath, int order)
            {
                ScriptFilePath = scriptFilePath;
                Order = order;
            }

            public int CompareTo(ResourceEntry other)
            {
                // A null other sorts before this entry.
                if(other == null)
                {
                    return 1;
                }

                // Ascending by Order; for example, Order 5 against Order 2 returns 3, so this
                // entry goes after the other.
                return Order - other.Order;
            }
        }
    }
}
