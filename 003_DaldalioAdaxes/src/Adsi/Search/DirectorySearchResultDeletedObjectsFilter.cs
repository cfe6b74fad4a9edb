/*
 * Keeps only deleted objects whose lastKnownParent is the base container or lies below it. The
 * base DN is fixed at construction. It is serialized as a plain string under "baseObjectDN" and
 * parsed back into a DN by the protected constructor. IsMatch first checks that every required
 * attribute was loaded, then compares the parent DN with the base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Search
{
	[Serializable]
	[SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
	internal class DirectorySearchResultDeletedObjectsFilter : DirectorySearchResultFilter, ISerializable
	{
		/// <summary>
		/// A null DN throws at once. The string is parsed into a DN here, once, and each later
		/// comparison reuses it.
		/// </summary>
		public DirectorySearchResultDeletedObjectsFilter(string baseObjectDn)
		{
			if(baseObjectDn == null)
			{
				throw new ArgumentNullException(nameof(baseObjectDn));
			}

			this.baseObjectDn = new DN(baseObjectDn);
		}

		/// <summary>
		/// Deserialization path: it reads the string that GetObjectData wrote under the same key
		/// and parses it again.
		/// </summary>
		protected DirectorySearchResultDeletedObjectsFilter(SerializationInfo info, StreamingContext context)
		{
			if(info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			this.baseObjectDn = new DN(info.GetString(dnFieldName));
		}

		#region ISerializable

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if(info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			// Only the base DN's string form is stored, which keeps the payload free of the DN
			// type.
			info.AddValue(dnFieldName, baseObjectDn.ToString());
		}

		#endregion // ISerializable

		#region DirectorySearchResultFilter

		public override string[] RequiredAttributes
		{
			get { return requiredAttributes; }
		}

		public override bool IsMatch(AdmSearchResult searchResult)
		{
			// An entry without lastKnownParent is rejected, unlike the assigned-groups filter,
			// which passes entries that lack its attribute.
			if(!IsRequiredAttributesLoaded(searchResult))
			{
				return false;
			}

			return IsFromBaseContainer(searchResult);
		}

		#endregion // DirectorySearchResultFilter

		/// <summary>
		/// Returns false at the first required attribute absent from the result. It returns true
		/// for an empty list.
		/// </summary>
		private bool IsRequiredAttributesLoaded(AdmSearchResult searchResult)
		{
			for(int i = 0; i < RequiredAttributes.Length; ++i)
			{
				string attributeName = RequiredAttributes[i];
				if(!searchResult.ContainsProperty(attributeName))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A null value fails. Otherwise the value's string form is parsed as a DN.
		/// </summary>
		private bool IsFromBaseContainer(AdmSearchResult searchResult)
		{
			object value = AdmSearchResult.ExtractValue(searchResult, lastKnownParent);
			if(value != null)
			{
				var lastKnownParentDn = new DN(value.ToString());
				// IsDescendantOf is combined with Equals so that objects deleted directly from the
				// base container also pass.
				if(lastKnownParentDn.IsDescendantOf(baseObjectDn) || lastKnownParentDn.Equals(baseObjectDn))
				{
					return true;
				}
			}

			return false;
		}

		private readonly DN baseObjectDn;

		/// <summary>
		/// Shared static array returned by RequiredAttributes. Callers receive this same instance
		/// on every read.
		/// </summary>
		private static readonly string[] requiredAttributes =
		{
			lastKnownParent
		};

		private const string dnFieldName = "baseObjectDN";
		private const string lastKnownParent = "lastKnownParent";
	}
}
