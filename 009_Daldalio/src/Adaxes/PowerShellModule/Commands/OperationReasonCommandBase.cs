/*
 * Adds optional Reason and ReasonLabel parameters and checks their combination before any record
 * is processed. ReasonLabel requires Reason, and Reason requires a non-empty AdaxesService. Either
 * breach throws ArgumentException before the base BeginProcessing runs.
 */
using System;
using System.Globalization;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	public abstract class OperationReasonCommandBase : BaseCommand, IOperationReasonCommand
	{
		private const string reasonParameterName = "Reason";
		private const string reasonLabelParameterName = "ReasonLabel";
		private const string adaxesServiceParameterName = "AdaxesService";

		protected override void BeginProcessing()
		{
			// Example: passing "-ReasonLabel X" without "-Reason" fails here, naming Reason as the
			// required parameter.
			if (ReasonLabel != null && Reason == null)
			{
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorParameterIsRequiredWhenParameterSpecifiedTemplate,
					reasonParameterName, reasonLabelParameterName));
			}

			if (Reason != null && string.IsNullOrEmpty(AdaxesService))
			{
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorParameterIsRequiredWhenParameterSpecifiedTemplate,
					adaxesServiceParameterName, reasonParameterName));
			}

			base.BeginProcessing();
		}

		#region Reason

		[Parameter]
		[ValidateNotNullOrEmpty]
		public string Reason
		{
			get { return GetParameter(reasonParameterName, (string) null); }
			set { SetParameter(reasonParameterName, value); }
		}

		#endregion Reason

		#region ReasonLabel

		/// <summary>
		/// The label must be 1 to 255 characters long; PowerShell rejects other lengths during
		/// binding.
		/// </summary>
		[Parameter]
		[ValidateNotNullOrEmpty]
		[ValidateLength(1, 255)]
		public string ReasonLabel
		{
			get { return GetParameter(reasonLabelParameterName, (string)null); }
			set { SetParameter(reasonLabelParameterName, value); }
		}

		#endregion ReasonLabel
	}
}
