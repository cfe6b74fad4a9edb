/*
 * Collects the script references a control type needs, in load order, and runs its script block
 * providers. The walk goes from the base class nearest object down to the type itself; for each
 * class it follows RequiredScript attributes first, adding a named script or recursing into
 * another control type and its bases, then adds the class's own ClientScriptReference entries
 * sorted by LoadOrder, then invokes any ScriptBlockProvider method. processedTypes keeps each type
 * from being handled twice, so shared bases and required types appear once.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using System.Reflection;

namespace Daldalio.Adaxes.Web.UI.Core
{
	class ScriptReferenceBuilder
	{
		/// <summary>
		/// Holds either a file path or a resource name plus assembly; whether ScriptFilePath is set
		/// decides which ScriptReference constructor is used.
		/// </summary>
		class ResourceEntry : IComparable<ResourceEntry>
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

			#region IComparable<ResourceEntry> Members

			public int CompareTo(ResourceEntry other)
			{
				// Ascending by Order; orders 3 and 1 sort as 1 then 3.
				return this.Order - other.Order;
			}

			#endregion
		}

		/// <summary>
		/// Shared by every instance and request, so all access goes through a lock; entries are
		/// never removed.
		/// </summary>
		private static readonly Dictionary<Type, List<RequiredScriptAttribute>> attributeCache =
			new Dictionary<Type, List<RequiredScriptAttribute>>();

		private readonly Type controlType;
		private readonly ClientScriptManager clientScriptManager;
		private readonly List<ScriptReference> result;
		private readonly Dictionary<Type, bool> processedTypes;

		public ScriptReferenceBuilder(Type controlType, ClientScriptManager clientScriptManager)
		{
			if(controlType == null)
			{
				throw new ArgumentNullException("controlType");
			}

			if(clientScriptManager == null)
			{
				throw new ArgumentNullException("clientScriptManager");
			}

			this.controlType = controlType;
			this.clientScriptManager = clientScriptManager;
			this.result = new List<ScriptReference>();
			this.processedTypes = new Dictionary<Type, bool>();
		}

		public IEnumerable<ScriptReference> BuildScriptReferences()
		{
			// The same list instance is cleared and refilled, so a result returned earlier by this
			// builder changes on the next call.
			result.Clear();
			processedTypes.Clear();

			AddTypeAndBaseTypesScriptReferences(controlType);

			return result;
		}

		private void AddTypeAndBaseTypesScriptReferences(Type type)
		{
			List<Type> baseTypes = new List<Type>();

			Type baseType = type.BaseType;

			// For a type deriving from B, which derives from A, then object, the list becomes [B,
			// A] and is visited as A, B, then the type.
			while(baseType != typeof(object) && baseType != null)
			{
				baseTypes.Add(baseType);

				baseType = baseType.BaseType;
			}

			if(baseTypes.Count > 0)
			{
				for(int i = baseTypes.Count - 1; i >= 0; i--)
				{
					AddTypeScriptReferences(baseTypes[i]);
				}
			}

			AddTypeScriptReferences(type);
		}

		private void AddTypeScriptReferences(Type type)
		{
			if(processedTypes.ContainsKey(type))
			{
				return;
			}

			// Add fake type into dictionary to prevent stack overflow
			processedTypes.Add(type, false);

			// Required scripts are added before the type's own scripts, so dependencies come
			// first.
			AddRequiredScriptReferences(type);
			AddResourceScriptReferences(type);
			RegisterScriptBlock(type);
		}

		private void AddRequiredScriptReferences(Type type)
		{
			List<RequiredScriptAttribute> requiredAttributes = GetRequiredScriptAttributes(type);

			foreach(RequiredScriptAttribute requiredScriptAttribute in requiredAttributes)
			{
				if(!string.IsNullOrEmpty(requiredScriptAttribute.ScriptName))
				{
					result.Add(new ScriptReference(requiredScriptAttribute.ScriptName));
				}
				else
				{
					// A required control type is expanded with its whole base chain; visited types
					// are skipped, which ends cycles between types requiring each other.
					AddTypeAndBaseTypesScriptReferences(requiredScriptAttribute.ControlType);
				}
			}
		}

        private static List<RequiredScriptAttribute> GetRequiredScriptAttributes(Type type)
		{
            lock (attributeCache)
			{
				if(attributeCache.ContainsKey(type))
				{
					return attributeCache[type];
                }
                
                // inherit is false because base classes are visited separately, each contributing
                // only its own attributes.
                object[] attributes = type.GetCustomAttributes(typeof(RequiredScriptAttribute), false);
				List<RequiredScriptAttribute> result = new List<RequiredScriptAttribute>();

				if(attributes != null)
				{
					for(int i = 0; i < attributes.Length; i++)
					{
						RequiredScriptAttribute attribute = attributes[i] as RequiredScriptAttribute;

						if(attribute != null)
						{
							result.Add(attribute);
						}
					}
				}

				// Sorted once before caching; ties in LoadOrder have no guaranteed order because
				// List.Sort is not stable.
				result.Sort(CompareRequiredScriptAttributes);
				attributeCache[type] = result;

				return result;
			}
		}

		private void AddResourceScriptReferences(Type type)
		{
			List<ResourceEntry> resourceEntries = new List<ResourceEntry>();
			object[] attributes = type.GetCustomAttributes(typeof(ClientScriptReferenceAttribute), false);
			
			foreach(ClientScriptReferenceAttribute clientScriptReferenceAttribute in attributes)
			{
				if(!string.IsNullOrEmpty(clientScriptReferenceAttribute.ScriptFilePath))
				{
				    resourceEntries.Add(new ResourceEntry(clientScriptReferenceAttribute.ScriptFilePath, 
				        clientScriptReferenceAttribute.LoadOrder));
				}
				else
				{
					// Without a file path the reference is an embedded resource in the assembly
					// declaring the type.
					resourceEntries.Add(new ResourceEntry(clientScriptReferenceAttribute.ResourceName,
						type.Assembly.FullName, clientScriptReferenceAttribute.LoadOrder));
				}
			}

			resourceEntries.Sort();

			foreach(ResourceEntry entry in resourceEntries)
			{
				if(!string.IsNullOrEmpty(entry.ScriptFilePath))
				{
					result.Add(new ScriptReference(entry.ScriptFilePath));
                }
				else
				{
					result.Add(new ScriptReference(entry.ResourceName, entry.AssemblyName));
				}
			}
		}

		private static int CompareRequiredScriptAttributes(RequiredScriptAttribute left,
			RequiredScriptAttribute right)
		{
			return left.LoadOrder - right.LoadOrder;
		}

		private void RegisterScriptBlock(Type type)
		{
			object[] attributes = type.GetCustomAttributes(typeof(ScriptBlockProviderAttribute), false);
			
			foreach(object attribute in attributes)
			{
				ScriptBlockProviderAttribute scriptBlockProviderAttribute = attribute as
					ScriptBlockProviderAttribute;
				
				if(scriptBlockProviderAttribute != null)
				{
					// Finds only a public method taking a single ClientScriptManager; invoking
					// with a null target needs it to be static. A name that matches nothing is
					// skipped silently.
					MethodInfo method = type.GetMethod(scriptBlockProviderAttribute.MethodName,
						new Type[] {typeof(ClientScriptManager)});
					
					if(method != null)
					{
						method.Invoke(null, new object[] {clientScriptManager});
					}
				}
			}
		}
	}
}
