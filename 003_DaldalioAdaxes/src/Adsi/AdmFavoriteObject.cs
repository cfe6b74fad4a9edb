using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// A directory object kept in a favorites folder: its id (as the producer gave it, for example
	/// the bytes of the object GUID), its name and, once fetched, its search result.
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public class AdmFavoriteObject : IAdmFavoriteObject
	{
		private object id;

		private string name;

		private IAdmSearchResult searchResult;

		public object Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Not stored with the favorites; it is filled when the properties of the favorites are fetched.
		/// </summary>
		public IAdmSearchResult SearchResult
		{
			get { return this.searchResult; }
			set { this.searchResult = value; }
		}
	}
}
