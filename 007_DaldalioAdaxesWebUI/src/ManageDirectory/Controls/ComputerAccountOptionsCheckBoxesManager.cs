using System;
using System.ComponentModel;
using System.Web.UI;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// The client-side manager for x:DirectoryObjectFormViewElement-compatible control that defines
	/// Computer Account options.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ComputerAccountOptionsCheckBoxesManager.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ComputerAccountOptionsCheckBoxesManager")]
	public class ComputerAccountOptionsCheckBoxesManager : ScriptComponentBase
	{
		#region Properties

		/// <summary>
		/// Gets or sets the ID of the check box which specifies
		/// the workstationTrustAccount property.
		/// </summary>
		[DefaultValue("")]
		[IDReferenceProperty]
		[ElementReference]
		[RequiredProperty]
		[ClientProperty]
		[ClientPropertyName("workstationTrustAccountCheckBox")]
		public string WorkstationTrustAccountCheckBoxID
		{
			get
			{
				// All three IDs fall back to an empty string when never set, and each is marked as
				// a required property for the client component.
				return ViewStateAccessor.GetValue("WorkstationTrustAccountCheckBoxID", String.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("WorkstationTrustAccountCheckBoxID", value);
			}
		}

		/// <summary>
		/// Gets or sets the ID of the check box which specifies
		/// the serverTrustAccount property.
		/// </summary>
		[DefaultValue("")]
		[IDReferenceProperty]
		[ElementReference]
		[RequiredProperty]
		[ClientProperty]
		[ClientPropertyName("serverTrustAccountCheckBox")]
		public string ServerTrustAccountCheckBoxID
		{
			get
			{
				// Stored in view state, so a value set in markup or code survives postbacks
				// without being set again.
				return ViewStateAccessor.GetValue("ServerTrustAccountCheckBoxID", String.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("ServerTrustAccountCheckBoxID", value);
			}
		}

		/// <summary>
		/// Gets or sets the ID of the check box which specifies
		/// the partialSecretsAccount property.
		/// </summary>
		[DefaultValue("")]
		[IDReferenceProperty]
		[ElementReference]
		[RequiredProperty]
		[ClientProperty]
		[ClientPropertyName("partialSecretAccountCheckBox")]
		public string PartialSecretAccountCheckBoxID
		{
			get
			{
				// The server name ends in "Secret" while the client-side name is
				// "partialSecretAccountCheckBox"; the client script looks for that exact name.
				return ViewStateAccessor.GetValue("PartialSecretAccountCheckBoxID", String.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("PartialSecretAccountCheckBoxID", value);
			}
		}

		#endregion


		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ComputerAccountOptionsCheckBoxesManager class.
		/// </summary>
		public ComputerAccountOptionsCheckBoxesManager()
		{
		}
		#endregion
	}
}
