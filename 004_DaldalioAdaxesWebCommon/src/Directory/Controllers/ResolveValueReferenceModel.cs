namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using Daldalio.Adaxes.Web.Common.Directory.ValueReferences;

	/// <summary>
	/// Class that represents the model of resolving value reference.
	/// </summary>
	public class ResolveValueReferenceModel
	{
		/// <summary>
		/// Immutable request body; both values arrive only through the constructor.
		/// </summary>
		private readonly string[] templates;
		private readonly ResolveValueReferenceOptions options;

		/// <summary>
		/// Initializes a new instance of the <see cref="ResolveValueReferenceModel" /> class.
		/// </summary>
		/// <param name="templates">The templates.</param>
		/// <param name="options">The options.</param>
		public ResolveValueReferenceModel(string[] templates, ResolveValueReferenceOptions options)
		{
			// Templates may be null here; the resolving endpoint rejects that with a bad request.
			this.templates = templates;
			this.options = options;
		}

		/// <summary>
		/// Gets the templates.
		/// </summary>
		/// <value>
		/// The templates.
		/// </value>
		public string[] Templates
		{
			get { return this.templates; }
		}

		/// <summary>
		/// Gets the options.
		/// </summary>
		/// <value>
		/// The options.
		/// </value>
		public ResolveValueReferenceOptions Options
		{
			get { return this.options; }
		}
	}
}
