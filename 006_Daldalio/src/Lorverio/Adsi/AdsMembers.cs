/*
 * Exposes the objects named by one attribute of a directory object as a COM-visible collection.
 * Count reads the attribute's values once and caches how many there are. Enumeration runs a
 * base-scope, attribute-scoped query on the parent object over that attribute, optionally limited
 * to the object classes set through Filter.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using Daldalio.Lorverio.Resources;
using Daldalio.Lorverio.Interop.Adsi;
using Daldalio.Lorverio.Adsi.Search;
using Daldalio.Lorverio.Utils;
using Daldalio.Lorverio.Remoting;
using Daldalio.Lorverio.Ldap;
namespace Daldalio.Lorverio.Adsi
{
	[ComVisible(true)]
	public class AdsMembers : AdmMarshalByRefObject, Daldalio.Lorverio.Interop.Adsi.PersistentObjects.IADsMembers, IEnumerable, 
		System.Collections.Generic.IEnumerable<IAdmTop>
	{
		private readonly string attributeName;
		private readonly IAdmObject parent;
		/// <summary>
		/// Object classes to enumerate; null means every class.
		/// </summary>
		private string[] filter;
		/// <summary>
		/// Cached after the first successful Count read; it counts all values whatever Filter
		/// holds.
		/// </summary>
		private System.Nullable<int> itemsCount;
		public AdsMembers(IAdmObject parent, string attributeName)
		{
			if (parent == null)
			{
				throw new System.ArgumentNullException("parent");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");
			this.attributeName = attributeName;
			this.parent = parent;
		}
		public int Count
		{
			get
			{
				// One specific COM error code is taken as an empty attribute and yields 0. Any
				// other COM error propagates and leaves the count uncached.
				if (!this.itemsCount.HasValue)
				{
					try
					{
						this.itemsCount = new System.Nullable<int>(AdsiHelper.GetRangeValue<object>(this.parent, this.attributeName).Length);
					}
					catch (System.Runtime.InteropServices.COMException ex)
					{
						if (ex.ErrorCode != -2147463155)
						{
							throw;
						}
						this.itemsCount = new System.Nullable<int>(0);
					}
				}
				return this.itemsCount.Value;
			}
		}
		public object Filter
		{
			get
			{
				return AdsiConvert.ToObject<string>(this.filter);
			}
			set
			{
				this.filter = AdsiConvert.ToArray<string>(value);
			}
		}
		/// <summary>
		/// Each call builds a new searcher. Its page size comes from the parent's
		/// ADS_OPTION_PAGE_SIZE option, and the parent handles request errors; both calls require
		/// the parent to implement those interfaces.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			DirectorySearcher directorySearcher = new DirectorySearcher(this.parent.ObjectInfo.ClientContext, this.parent.Pipelined);
			directorySearcher.SearchParameters.BaseObjectPath = this.parent.ObjectInfo.Path;
			directorySearcher.SearchParameters.SearchScope = Daldalio.Lorverio.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_BASE;
			directorySearcher.SearchParameters.ReferralChasing = (Daldalio.Lorverio.Interop.Adsi.ADS_CHASE_REFERRALS_ENUM)(Daldalio.Lorverio.Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_EXTERNAL | Daldalio.Lorverio.Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_SUBORDINATE);
			directorySearcher.SearchParameters.AttributeScopeQuery = this.attributeName;
			if (this.filter == null)
			{
				directorySearcher.SearchParameters.Filter = "(objectClass=*)";
			}
			else
			{
				directorySearcher.SearchParameters.Filter = FilterBuilder.CreateOrred("objectClass", AdsiConvert.ToArray<string>(this.filter));
			}
			directorySearcher.SearchParameters.PageSize = (int)((Daldalio.Lorverio.Interop.Adsi.Utils.IADsObjectOptions)this.parent).GetOption(Daldalio.Lorverio.Interop.Adsi.Utils.ADS_OPTION_ENUM.ADS_OPTION_PAGE_SIZE);
			directorySearcher.SearchParameters.ErrorHandler = (IDirectoryRequestErrorHandler)this.parent;
			return new SearchResultEnumerator(directorySearcher, directorySearcher.ClientContext, directorySearcher.Pipelined);
		}
		/// <summary>
		/// Returns the same enumerator cast to the generic type, so the cast throws unless
		/// SearchResultEnumerator implements IEnumerator&lt;IAdmTop&gt;.
		/// </summary>
		System.Collections.Generic.IEnumerator<IAdmTop> System.Collections.Generic.IEnumerable<IAdmTop>.
			GetEnumerator()
		{
			return (System.Collections.Generic.IEnumerator<IAdmTop>)this.GetEnumerator();
		}
	}
}
