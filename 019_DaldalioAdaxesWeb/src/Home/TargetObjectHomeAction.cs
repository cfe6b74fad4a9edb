using System;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Home;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// A home page action that operates on some object(-s).
	/// </summary>
	public abstract class TargetObjectHomeAction : HomeAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TargetObjectHomeAction"/> class.
		/// </summary>
		/// <param name="id">The unique identifier of the new home page action instance.</param>
		/// <param name="name">The visual name of the new home page action instance.</param>
		/// <param name="targetObjectSelectionInfo">The target object selection information.</param>
		protected TargetObjectHomeAction(Guid id, string name, TargetObjectSelectionInfo targetObjectSelectionInfo)
			: base(id, name)
		{
			if (targetObjectSelectionInfo == null)
			{
				throw new ArgumentNullException("targetObjectSelectionInfo");
			}

			this.targetObjectSelectionInfo = targetObjectSelectionInfo;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TargetObjectHomeAction"/> class.
		/// </summary>
		/// <param name="actionElement">The configuration element that defines the new home page action instance.</param>
		/// <param name="context">Values of specific HTTP-context variables for the current request.</param>
		protected TargetObjectHomeAction(TargetObjectHomeActionElement actionElement, IHttpContext context)
			: base(actionElement)
		{
			if (actionElement == null)
			{
				throw new ArgumentNullException("actionElement");
			}

			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			this.targetObjectSelectionInfo = new TargetObjectSelectionInfo(actionElement.TargetObjectSelectionInfo, context);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets a value indicating whether object selection allows multiple objects selected or not.
		/// </summary>
		public virtual bool AllowMultipleSelection
		{
			get
			{
				// With no selection info, multiple selection is allowed by default.
				if (targetObjectSelectionInfo == null)
				{
					return true;
				}
				else
				{
					return targetObjectSelectionInfo.AllowMultipleSelection;
				}
			}
		}

		/// <summary>
		/// Gets or sets target object selection information.
		/// </summary>
		/// <value>
		/// Default is <b>null</b>.
		/// </value>
		/// <exception cref="ArgumentNullException">
		/// The <b>value</b> is <b>null</b> when setting.
		/// </exception>
		public TargetObjectSelectionInfo TargetObjectSelectionInfo
		{
			get
			{
				return targetObjectSelectionInfo;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				targetObjectSelectionInfo = value;
			}
		}

		/// <summary>
		/// Gets the title of the Web user control that allows target object selection.
		/// </summary>
		public abstract string SelectTargetObjectControlTitle
		{
			get;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Builds search filter that allows to display to a user objects that
		/// are allowed by this home page action.
		/// </summary>
		/// <param name="context">Contextual information that is used to build a filter.</param>
		/// <exception cref="ArgumentNullException">
		/// The <b>context</b> is <b>null</b>.
		/// </exception>
		public void BuildTargetObjectSearchFilter(BuildSelectObjectFilterContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			AsyncFilterBuilder asyncSearchObjectFilterBuilder = GetActionSpecificAsyncSearchObjectFilterBuilder(context);
			// The selector filter is always part of the result; the action filter is joined to it
			// with AND.
			string selectorBasedFilter = targetObjectSelectionInfo.BuildSearchFilter();

			// An asynchronous builder, when provided, takes precedence and the synchronous action
			// filter is not requested.
			if (asyncSearchObjectFilterBuilder != null)
			{
				context.ResultFilterAsyncBuilder = new AndCompositeAsyncFilterBuilder(asyncSearchObjectFilterBuilder, selectorBasedFilter);
			}
			else
			{
				string searchObjectFilter = GetActionSpecificSearchObjectFilter();
				// The result is combined with CreateAnded; the base action filter is null.
				context.ResultFilter = FilterBuilder.CombineWithAnd(searchObjectFilter, selectorBasedFilter);
			}
		}

		/// <summary>
		/// Performs action specific validation of selected objects.
		/// </summary>
		/// <param name="targetObjectPaths">A list of paths to selected objects.</param>
		/// <param name="context">Contextual host execution information.</param>
		public virtual void ValidateTargetObjects(System.Collections.Generic.IList<string> targetObjectPaths, IHttpContext context)
		{
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Creates action specific search object filter which allows to display only objects 
		/// that are allowed by this home page action.
		/// </summary>
		protected virtual string GetActionSpecificSearchObjectFilter()
		{
			return null;
		}

		/// <summary>
		/// Creates action specific search object filter builder which allows to display only objects 
		/// that are allowed by this home page action.
		/// </summary>
		/// <param name="context">Contextual information that is used to build a filter.</param>
		protected virtual AsyncFilterBuilder GetActionSpecificAsyncSearchObjectFilterBuilder(BuildSelectObjectFilterContext context)
		{
			return null;
		}

		#endregion
		
		#region Private fields
		
		private TargetObjectSelectionInfo targetObjectSelectionInfo;

		#endregion
	}
}
