/*
 * Implements IView by forwarding its explicit Context and Page members to protected properties,
 * which derived classes can reassign.
 */
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.Common
{
	internal class FakeView : IView 
	{
		private IHttpContext context;

		public FakeView(IHttpContext context)
		{
			this.context = context;
		}

		/// <summary>
		/// Leaves the context null until something sets the protected Context property.
		/// </summary>
		internal FakeView()
		{
		}

		#region IView Members

		IHttpContext IView.Context
		{
			get { return Context; }
		}

		/// <summary>
		/// Returns null until the protected Page setter has assigned a FakePage.
		/// </summary>
		IPage IView.Page
		{
			get { return Page; }
		}

		#endregion

		#region Properties

		protected IHttpContext Context
		{
			get { return context; }
			set { context = value; }
		}

		private FakePage page;
		protected FakePage Page
		{
			get { return page; }
			set { page = value; }
		}

		#endregion

	}
}
