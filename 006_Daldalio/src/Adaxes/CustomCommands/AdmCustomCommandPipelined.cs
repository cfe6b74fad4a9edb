using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.CustomCommands
{
	/// <summary>
	/// The pipelined representation of the <see cref="ADM_OBJECTTYPE_ENUM.ADM_OBJECTTYPE_CUSTOMCOMMAND">Custom Command</see> Adaxes object.
	/// </summary>
	[ComVisible(true)]
	public class AdmCustomCommandPipelined : AdmBusinessRulePipelined
		, IAdmCustomCommand
	{
		/// <summary>
		/// Creates a new instance of the object.
		/// </summary>
		/// <param name="nonPipelinedObject">The non-pipelined prototype of the object.</param>
		public AdmCustomCommandPipelined(AdmCustomCommand nonPipelinedObject) : base(nonPipelinedObject)
		{
		}

		/// <summary>
		/// Gets the "command name" property.
		/// </summary>
		public string CommandName => ((IAdmCustomCommand)NonPipelinedObject).CommandName;

		/// <summary>
		/// Gets the "command ID" property.
		/// </summary>
		public string CommandID
		{
			// Read directly from the attribute; a missing or malformed ID throws here.
			get
			{
				var id = new Guid((byte[])Get("adm-CustomCommandID"));
				// The "B" format gives the braced form, for example
				// {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
				return id.ToString("B");
			}
		}

		/// <summary>
		/// Gets or sets the "command confirmation" property.
		/// </summary>
		public string Confirmation
		{
			// Returns null rather than throwing if the value is not a string.
			get { return Get("adm-CustomCommandConfirmation") as string; }
			set { Put("adm-CustomCommandConfirmation", value); }
		}

		/// <summary>
		/// Gets or sets the "command icon" property.
		/// </summary>
		public object CommandIcon
		{
			// Yields either an int icon index or a byte array, as decided by GetIcon.
			get { return AdmCustomCommandHelper.GetIcon(this); }
			set { AdmCustomCommandHelper.SetIcon(this, value); }
		}

		/// <summary>
		/// Gets or sets the "parameters" property.
		/// </summary>
		public IAdmParameter[] Parameters
		{
			// Parameters are parsed from the serialized attribute on every read, so changes to the
			// returned array are not saved until assigned back.
			get { return AdmCustomCommandHelper.GetParameters(this); }
			set { AdmCustomCommandHelper.SetParameters(this, value); }
		}

		/// <summary>
		/// Creates a parameter object.
		/// </summary>
		/// <param name="typeArg">The type of the parameter.</param>
		/// <returns>The parameter object.</returns>
		public IAdmParameter CreateParameter(ADM_PARAMETERTYPE_ENUM typeArg)
		{
			return Adaxes.CustomCommands.Parameters.CustomCommandParameters.Create(typeArg);
		}

		/// <summary>
		/// Creates &amp; fills an arguments object.
		/// </summary>
		/// <returns>The arguments object.</returns>
		public IAdmCustomCommandArguments CreateArguments()
		{
			// Argument creation is delegated to the non-pipelined object.
			return ((IAdmCustomCommand)AsNonPipelined()).CreateArguments();
		}

		/// <summary>
		/// Resolves places in the input text, marked with value references.
		/// </summary>
		/// <param name="targetObjectArg">The object of method (permission) execution.</param>
		/// <param name="argumentsArg">Arguments for the custom command execution.</param>
		/// <param name="textArg">The text to resolve value references.</param>
		/// <param name="warningsArg">Value reference resolution warnings.</param>
		/// <returns>The text with all value references resolved.</returns>
		public string ResolveValueReferences(IAdmTop targetObjectArg, IAdmCustomCommandArguments argumentsArg, string textArg, out string[] warningsArg)
		{
			return AdmCustomCommandHelper.ResolveValueReferences(targetObjectArg, argumentsArg, textArg, out warningsArg);
		}
	}
}
