/*
 * Defines what an artificial object class provider does: it adds schema classes, gives their
 * display names, tags search results and rewrites LDAP filters. It exposes one shared instance,
 * MailboxClassProvider. Subclasses pass their required attribute names to the constructor, and the
 * shared helper builds each artificial class as a structural subclass of user.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory
{
	internal abstract partial class ArtificialObjectClassProvider
	{
		#region Constants

		private const string ObjectClassUser = "user";
		private const string ObjectClassOidUser = "1.2.840.113556.1.5.9";

		#endregion // Constants

		#region Public fields

		/// <summary>
		/// Created once, when the type is initialized, and shared by all callers.
		/// </summary>
		public static readonly ArtificialObjectClassProvider MailboxClassProvider =
			new MailboxArtificialObjectClassProvider();

		#endregion // Public fields

		public abstract void AddSchemaObjectClasses(
			ServerInfo.AddArtificialSchemaItemsContext context);

		public abstract string GetDisplayName(string objectClassName);

		public abstract void ProcessSearchResult(
			AdmSearchResultProperty objectClassProperty,
			AdmSearchResult searchResult);

		public abstract string UpdateLdapFilter(
			string ldapFilter,
			bool isSearchInTombstone);


		#region Protected methods

		protected ArtificialObjectClassProvider(
			string[] requiredProperties)
		{
			// Stores the caller's array reference without copying it, so RequiredProperties
			// returns that same array.
			this.requiredProperties = requiredProperties;
		}

		public IReadOnlyList<string> RequiredProperties
		{
			get { return requiredProperties; }
		}

		#endregion // Protected methods

		#region Private methods

		/// <summary>
		/// Builds a structural class with the given name, OID and GUID, a single superior user, RDN
		/// cn and IsArtificial set, and adds it to context. If context holds a content rule for the
		/// user OID, a similar rule under the new name and OID is added as well; otherwise no
		/// content rule is added.
		/// </summary>
		private static void AddMailboxArtificialObjectClass(
			AddArtificialSchemaItemsContext context,
			string name,
			string oid,
			Guid guid,
			string displayName)
		{
			var objectClassObject = new NtdsObjectClassInitInfo();
			objectClassObject.names = new [] { name };
			objectClassObject.id = oid;
			objectClassObject.superior = ObjectClassUser;
			objectClassObject.superiors = new [] { objectClassObject.superior };
			objectClassObject.CommonName = name;
			objectClassObject.Guid = guid;
			objectClassObject.RdnAttribute = "cn";
			objectClassObject.Category = ObjectClassCategory.Structural;
			objectClassObject.AdminDisplayName = displayName;
			objectClassObject.IsArtificial = true;
			var objectClass = new NtdsObjectClass(objectClassObject);

			context.AddObjectClass(objectClass);

			var userContentRule = context.GetContentRule(
				ObjectClassOidUser);

			if (userContentRule != null)
			{
				LdapContentRule mailboxContentRule = userContentRule.CreateSimilar(
					name,
					oid);
				context.AddContentRule(mailboxContentRule);
			}
		}

		#endregion // Private methods

		#region Private fields

		private string[] requiredProperties;

		#endregion // Private fields
	}
}
