/*
 * Adds a column that turns a GUID stored in a configurable property into the distinguished name of
 * the object it identifies. The GUID can optionally be paired with a domain name from a second
 * property. GetRawValue resolves the object through the context and returns the DN of its actual
 * ADsPath. This column never groups its values.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	#region VirtualColumnObjectId

	internal class VirtualColumnObjectId : VirtualColumn
	{
		private readonly InjectableResourceId titleResourceId;
		private readonly string objectIdProperty;
		private readonly string objectDomainProperty;
		private readonly string[] propertiesToLoad;

		/// <summary>
		/// The list of properties to load is built once here. It holds either the ID property alone
		/// or the ID property and the domain property.
		/// </summary>
		public VirtualColumnObjectId(InjectableResourceId titleResourceId, string objectIdProperty, string objectDomainProperty = null)
		{
			this.titleResourceId = titleResourceId;
			this.objectIdProperty = objectIdProperty;
			this.objectDomainProperty = objectDomainProperty;
			this.propertiesToLoad = this.objectDomainProperty == null
				? new[] { this.objectIdProperty }
				: new[] { this.objectIdProperty, this.objectDomainProperty };
		}

		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(titleResourceId);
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
			return propertiesToLoad;
		}

		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			// The property must hold the raw 16-byte GUID; new Guid(byte[]) throws
			// ArgumentException for any other length.
			byte[] rawValue = AdmSearchResultExtensions.GetPropertyValue<byte[]>(searchResult, objectIdProperty, null);
			if (rawValue == null)
			{
				return null;
			}

			Guid value = new Guid(rawValue);

			string domainName = null;
			if (objectDomainProperty != null)
			{
				domainName = AdmSearchResultExtensions.GetPropertyValue<string>(searchResult, objectDomainProperty, null);
			}

			// The object is first looked up by domain plus GUID. If that finds nothing and a
			// domain was given, the lookup is retried with the GUID alone. Without a domain only
			// the first lookup runs.
			AdsPath objectAdsPath = new AdsPath(domainName, value);
			IAdmTop objectTop = context.GetObject(objectAdsPath);
			if (objectTop == null && domainName != null)
			{
				objectAdsPath = new AdsPath(value);
				objectTop = context.GetObject(objectAdsPath);
			}
			if (objectTop == null)
			{
				return null;
			}

			// The DN is taken from the ADsPath of the object that was found, not from the path
			// used to look it up.
			objectAdsPath = new AdsPath(objectTop.ADsPath);
			return objectAdsPath.DN;
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			return null;
		}
	}
	#endregion VirtualColumnObjectId
}
