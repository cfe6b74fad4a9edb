using System;
using System.Web;
using System.Web.UI;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Web.UI.Core
{
	/// <summary>
	/// UserControlBase type represents the base class for user control. It's not supposed that
	/// all user controls should inherit from this class but simplifies issue development by
	/// providing some default implementation of the functionality that is often required.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class UserControlBase : UserControl, IViewBase
	{
		#region IViewBase members

        /// <summary>
        /// The explicit members forward to the protected virtual methods, so overrides also apply
        /// to calls made through IViewBase.
        /// </summary>
        bool IViewBase.IsPostBack
		{
			get
			{
				return this.IsPostBack;
			}
		}

		ExecutionContext IViewBase.ExecutionContext
		{
			get
			{
				return ExecutionContext;
			}
        }

        void IViewBase.DisplayResult(BatchOperationResult result)
        {
            DisplayResult(result);
        }

        void IViewBase.DisplayResult(OperationResult result)
        {
            DisplayResult(result);
        }

		#endregion

        #region Properties

		/// <summary>
		/// Gets user execution context (usefull in DesignMode
		/// where context (HttpContext.Current) is unavaleable).
		/// </summary>
		/// <value>The user execution context.</value>
		public ExecutionContext ExecutionContext
		{
			get
			{
                // Throws NotSupportedException when the hosting page does not implement IViewBase.
                return PageAsViewBase.ExecutionContext;
			}
		}

		/// <summary>
		/// Gets a ViewStateAccessor that holds reference to the ViewState
		/// of the current item.
		/// </summary>
		/// <value>Current item's ViewStateAccessor.</value>
		protected ViewStateAccessor ViewStateAccessor
		{
			get
			{
				// Created on first use around this control's ViewState and reused after that.
				if(viewStateAccessor == null)
				{
					viewStateAccessor = new ViewStateAccessor(ViewState);
				}
				return viewStateAccessor;
			}
        }

        /// <summary>
        /// Every IViewBase call is delegated to the page. A page that does not implement IViewBase
        /// raises NotSupportedException.
        /// </summary>
        private IViewBase PageAsViewBase
        {
            get
            {
                IViewBase viewBase = Page as IViewBase;
                
                if (viewBase == null)
                {
                    throw new NotSupportedException();
                }

                return viewBase;
            }
        }

		#endregion

        #region Methods

        /// <summary>
        /// Displays the batch operation result.
        /// </summary>
        /// <param name="result">The result of asynchronous operation.</param>
        protected virtual void DisplayResult(BatchOperationResult result)
        {
            PageAsViewBase.DisplayResult(result);
        }

		/// <summary>
		/// Displays the result.
		/// </summary>
		/// <param name="result">The result of asynchronous operation.</param>
		protected virtual void DisplayResult(OperationResult result)
		{
            PageAsViewBase.DisplayResult(result);
		}

		/// <summary>
		/// Override this method to initialize localization resources of the user control.
		/// This method is called by the <see cref="OnLoad"/> method.
		/// </summary>
		protected virtual void InitLocalizationResources()
		{}


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs after base.OnLoad has raised Load, so Load handlers run before localization is
            // initialised.
            InitLocalizationResources();
        }

        #endregion

        #region Fields

		private ViewStateAccessor viewStateAccessor;

        #endregion
	}
}
