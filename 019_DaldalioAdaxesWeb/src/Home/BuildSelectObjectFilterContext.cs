using System;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// A context, that is passed as a parameter to <see cref="TargetObjectActionSelectionInfo.BuildSelectObjectFilter"/>.
	/// </summary>
	public sealed class BuildSelectObjectFilterContext
	{
		#region Fields
		private string baseObjectPath;
		private IHttpContext httpContext;

		private AsyncFilterBuilder resultFilterAsyncBuilder;
		private string resultFilter;
		#endregion


		#region Constructor(s)
		/// <summary>
		/// Creates a new instance of the <see cref="BuildSelectObjectFilterContext"/> class.
		/// </summary>
		/// <param name="baseObjectPath">The path to the object that is considered
		/// the "central" in the current context.</param>
		/// <param name="httpContext"><see cref="IHttpContext"/>.</param>
		public BuildSelectObjectFilterContext(string baseObjectPath, IHttpContext httpContext)
		{
			// BaseObjectPath may be null, but an HTTP context is required.
			if (httpContext == null)
				throw new ArgumentNullException("httpContext");

			this.baseObjectPath = baseObjectPath;
			this.httpContext = httpContext;
		}
		#endregion


		#region Public properties
		/// <summary>
		/// Gets the path to the object that is considered the "central" in the current context.
		/// </summary>
		public string BaseObjectPath
		{
			get { return baseObjectPath; }
		}

		/// <summary>
		/// Gets <see cref="IHttpContext"/>.
		/// </summary>
		public IHttpContext HttpContext
		{
			get { return httpContext; }
		}

		/// <summary>
		/// Set when the filter has to be built asynchronously; ResultFilter holds a filter that is
		/// ready at once.
		/// </summary>
		public AsyncFilterBuilder ResultFilterAsyncBuilder
		{
			get { return resultFilterAsyncBuilder; }
			set { resultFilterAsyncBuilder = value; }
		}

		/// <summary>
		/// Gets or sets a filter for the objects search.
		/// </summary>
		/// <remarks>
		/// This filter can be later used in <see cref="TargetObjectActionSelectionInfo.BuildSelectObjectFilter"/>
		/// to initialize the whole filter, that is used to display objects to select.
		/// </remarks>
		public string ResultFilter
		{
			get { return resultFilter; }
			set { resultFilter = value; }
		}
		#endregion
	}
}
