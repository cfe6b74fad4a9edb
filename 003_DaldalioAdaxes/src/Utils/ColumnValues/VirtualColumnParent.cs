/*
 * Adds a column showing the distinguished name of each object's parent, computed by parsing the DN
 * taken from the object's adspath.
 */
using System;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	#region VirtualColumnParent

	internal class VirtualColumnParent : VirtualColumn
	{
		#region Overrides

		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnParent);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.DN;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return new[] { "adspath" };
		}

		/// <summary>
		/// An unparsable DN gives null instead of throwing. CN=User1,OU=Sales,DC=example,DC=com
		/// yields OU=Sales,DC=example,DC=com. A domain root such as DC=example,DC=com, made only of
		/// dc RDNs, yields null.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			string originalDn = GetDnFromSearchResult(searchResult);
			if (string.IsNullOrEmpty(originalDn))
			{
				return null;
			}

			DN dn;
			try
			{
				dn = new DN(originalDn);
			}
			catch (InvalidDNException)
			{
				return null;
			}
			return AreAllRdnsDcRdnTypes(dn) ? null : dn.Parent.ToString();
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			return null;
		}

		#endregion

		#region PrivateMethods

		/// <summary>
		/// The RDN type is compared to "dc" ignoring case. Any RDN of another type, such as OU or
		/// CN, makes the result false.
		/// </summary>
		private static bool AreAllRdnsDcRdnTypes(DN dn)
		{
			foreach (Rdn rdn in dn.Rdns)
			{
				if (!StringComparer.OrdinalIgnoreCase.Equals("dc", rdn.Type))
				{
					return false;
				}
			}
			return true;
		}

		#endregion
	}
	#endregion
}
