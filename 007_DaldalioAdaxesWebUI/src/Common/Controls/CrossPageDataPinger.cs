/*
 * Script component that passes a ping period and a list of data identifiers to its client-side
 * counterpart, with the handler key fixed as CrossPageDataHandler. Both values live in view state,
 * and BuildScriptDescriptor copies the handler key and identifiers onto the client descriptor.
 */
using System;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Script;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/CrossPageDataPinger.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.CrossPageDataPinger")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class CrossPageDataPinger : ScriptComponentBase
	{
		protected override void BuildScriptDescriptor(ScriptComponentDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);

			descriptor.AddProperty("callbackRequestHandlerKey", "CrossPageDataHandler");

			// DataIds has no default, so a component whose ids were never set fails here with
			// InvalidOperationException; an empty array is accepted and sends an empty list.
			Guid[] dataIds = DataIds;
			if (dataIds == null)
				throw new InvalidOperationException(String.Format(
					CultureInfo.CurrentCulture, global::Resources.Strings.RequiredPropertyIsNotSpecifiedTemplate, "DataIds", this.GetType().FullName));

			string[] dataIdsStr = new string[dataIds.Length];
			for (int i = 0; i < dataIds.Length; i++)
				dataIdsStr[i] = dataIds[i].ToString(String.Empty, CultureInfo.InvariantCulture);
			descriptor.AddProperty("dataIds", dataIdsStr);
		}


		#region Public properties

		[ClientProperty]
		[RequiredProperty]
		[System.ComponentModel.DefaultValue(0)]
		[ClientPropertyName("pingPeriod")]
		public int PingPeriod
		{
			// Defaults to 0 when never set; it is not added in BuildScriptDescriptor, which
			// handles only the handler key and dataIds.
			get { return ViewStateAccessor.GetValue("PingPeriod", 0); }
			set { ViewStateAccessor.SetValue("PingPeriod", value); }
		}

		public Guid[] DataIds
		{
			get { return ViewStateAccessor.GetValue<Guid[]>("DataIds", null); }
			set { ViewStateAccessor.SetValue("DataIds", value); }
		}

		#endregion Public properties
	}
}
