namespace Daldalio.Adaxes.Adsi.Search
{
	public partial class SearchParameters
	{
		/// <summary>
		/// Gets or sets the object that the callers name to handle the errors of the directory
		/// requests of this search (the group or container whose members are searched); null when
		/// none is set.
		/// </summary>
		public IDirectoryRequestErrorHandler ErrorHandler { get; set; }
	}
}
