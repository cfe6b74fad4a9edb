/*
 * Base class for pages that act on a set of directory objects at once. It keeps the object list as
 * a read-only view set through SetDirectoryObjects. Subclasses must supply the main control, the
 * cross-page data pinger and the handling of operation results. InitCrossPageDataPinger configures
 * the subclass-provided pinger, and the IControl events are forwarded to the page's own lifecycle
 * events.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Principal;
using ComponentArt.Web.UI;
using Resources = Daldalio.Adaxes.Web.UI.Resources;

using ManipulationLib = Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Utils;
using AdsiClass=Daldalio.Adaxes.Adsi;
using CommonGirdView=Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Pages
{
	public abstract class MultipleDirectoryObjectPage : DirectoryObjectPage, IMultipleDirectoryObjectPage
    {
        /// <summary>
        /// Null until SetDirectoryObjects is called.
        /// </summary>
        private ReadOnlyCollection<DirectoryObjectInfo> directoryObjects;

        #region event handlers

        /// <summary>
        /// Forwards IControl's lifecycle events to the page's own Init, Load and PreRender events,
        /// the same way the ExchangeTasks page does.
        /// </summary>
        event EventHandler IControl.Init
		{
			add { Init += value; }
			remove { Init -= value; }
		}//event Init

		
		event EventHandler IControl.Load
		{
			add { Load += value; }
			remove { Load -= value; }
		}//event Load


		event EventHandler IControl.PreRender
		{
			add { PreRender += value; }
			remove { PreRender -= value; }
		}//event PreRender

		#endregion event handlers

		public void SetDirectoryObjects(IList<DirectoryObjectInfo> directoryObjectsArg)
		{
			if (directoryObjectsArg == null)
			{
				throw new ArgumentNullException("directoryObjectsArg");
			}

			// ReadOnlyCollection wraps the passed list rather than copying it, so later changes to
			// that list show through DirectoryObjects.
			directoryObjects = new ReadOnlyCollection<DirectoryObjectInfo>(directoryObjectsArg);
		}

		public ReadOnlyCollection<DirectoryObjectInfo> DirectoryObjects
		{
			get
			{
				return directoryObjects;
			}
		}
        
        public abstract IMultipleDirectoryObjectControl MainControl { get; }

        /// <summary>
        /// Turns the pinger on and gives it the IDs to keep alive and the interval in milliseconds.
        /// The subclass's CrossPageDataPinger must be non-null when this runs.
        /// </summary>
        public void InitCrossPageDataPinger(Guid[] crossPageDataIds, int pingPeriodMilliseconds)
		{
			CrossPageDataPinger.Visible = true;
			CrossPageDataPinger.DataIds = crossPageDataIds;
			CrossPageDataPinger.PingPeriod = pingPeriodMilliseconds;
		}

        protected abstract CrossPageDataPinger CrossPageDataPinger { get; }

		public abstract void SetOperationResults(IList<OperationInfo> operations);
	}
}
