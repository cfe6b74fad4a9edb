/*
 * Builds LDAP filter strings that limit a directory search to the object types a caller may read,
 * and exposes the readable and container type lists. A null readable list means no restriction. In
 * that case IsObjectTypeReadable accepts every type and CreateDefaultFilter returns null.
 * Otherwise CreateDefaultFilter ORs together the per-type filters from CreateObjectTypeFilter. The
 * deleted-objects flag, fixed at construction, decides whether CreateObjectTypeFilter matches on
 * objectClass or uses the library's object type filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	public class BuildLdapFilterContext : IBuildLdapFilterContext
	{
		public BuildLdapFilterContext(string[] readableObjectTypes, string[] containerObjectTypes, bool isSearchForDeletedObjects)
		{
			if (readableObjectTypes != null)
			{
                // The set ignores case, so "User" and "user" count once and IsObjectTypeReadable
                // matches either spelling.
                this.readableObjectTypes = new HashSet<string>(readableObjectTypes, StringComparer.OrdinalIgnoreCase);
			}

			if (containerObjectTypes == null)
			{
				containerObjectTypes = Array.Empty<string>();
			}

			// ReadOnlyCollection wraps the array it is given instead of copying it. A null list
			// becomes an empty one, so GetContainerObjectTypes never returns null.
			this.containerObjectTypes = new ReadOnlyCollection<string>(containerObjectTypes);
			this.isSearchForDeletedObjects = isSearchForDeletedObjects;
		}

		public virtual bool IsObjectTypeReadable(string objectType)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

			return this.readableObjectTypes == null || this.readableObjectTypes.Contains(objectType);
		}

		public virtual string CreateObjectTypeFilter(string objectClass)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClass, "objectClass");

			// When deleted objects are searched, each type is matched on objectClass alone, as
			// (objectClass=x). Only "user" also gets the computer exclusion and the
			// msExchRecipientTypeDetails clause, all wrapped in (&...).
			if (this.isSearchForDeletedObjects)
			{
				StringBuilder filter = new StringBuilder();

				// If we search users, exclude machine accounts.
				if (StringComparer.OrdinalIgnoreCase.Equals("user", objectClass))
				{
					filter.Append("(&");
					filter.Append(Daldalio.Adaxes.Ldap.FilterBuilder.Create("objectClass", objectClass));
					filter.Append(Daldalio.Adaxes.Ldap.FilterBuilder.CreateNegation(Daldalio.Adaxes.Ldap.FilterBuilder.Create("objectClass", "computer")));
					filter.Append("(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202)))");
					filter.Append(")");
				}
				else
				{
					filter.Append(Daldalio.Adaxes.Ldap.FilterBuilder.Create("objectClass", objectClass));
				}

				return filter.ToString();
			}
			else
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "user"))
				{
					return "(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))";
				}
				else
				{
					return Daldalio.Adaxes.Ldap.FilterBuilder.CreateObjectTypeFilter(objectClass);
				}
			}
		}

		public string CreateObjectTypesFilter(ICollection<string> objectClasses)
		{
			if (objectClasses == null)
			{
				throw new ArgumentNullException("objectClasses");
			}

			if (objectClasses.Count == 0)
			{
				// An empty list yields a negated (objectClass=*), which no object can match. An
				// empty readable set therefore hides everything rather than lifting the
				// restriction.
				return Daldalio.Adaxes.Ldap.FilterBuilder.CreateNegation("(objectClass=*)");
			}

			StringBuilder builder = new StringBuilder();

			// The (|...) wrapper is added only for two or more types. A single type returns its
			// filter unwrapped, so {"group"} gives just CreateObjectTypeFilter("group"). The count
			// comes from the input, not from how many type filters turned out non-empty.
			if (objectClasses.Count > 1)
			{
				builder.Append("(|");
			}

			foreach (string objectClass in objectClasses)
			{
				string typeFilter = this.CreateObjectTypeFilter(objectClass);
				if (!string.IsNullOrEmpty(typeFilter))
				{
					builder.Append(typeFilter);
				}
			}

			if (objectClasses.Count > 1)
			{
				builder.Append(")");
			}

			return builder.ToString();
		}

		public string CreateDefaultFilter()
		{
			// Null means no type restriction. SetFilters passes it on to CombineWithAnd as it is.
			if (this.readableObjectTypes == null)
			{
				return null;
			}

			return this.CreateObjectTypesFilter(this.readableObjectTypes);
		}

		public System.Collections.Generic.IList<string> GetContainerObjectTypes()
		{
			return this.containerObjectTypes;
		}

		public string[] GetReadableObjectTypes()
		{
			// Returns a new array so that callers may modify it.
			return this.readableObjectTypes == null ? null : this.readableObjectTypes.ToArray();
		}

		#region Fields

        private HashSet<string> readableObjectTypes;
		private ReadOnlyCollection<string> containerObjectTypes;
		private bool isSearchForDeletedObjects;

		#endregion
	}
}
