using System;

namespace Daldalio.Adaxes.Web.UI.Core
{
	/// <summary>
	/// Specifies that control class provides script blocks which needs to be registered with
	/// <see cref="System.Web.UI.ClientScriptManager"/> before preparing
	/// <see cref="System.Web.UI.ScriptDescriptor"/>s in the
	/// <see cref="System.Web.UI.IScriptControl.GetScriptDescriptors"/> method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
    public sealed class ScriptBlockProviderAttribute : Attribute
	{
		/// <summary>
		/// This names a public static method with exactly one ClientScriptManager parameter. It is
		/// called with no instance, and if no matching method is found, ScriptReferenceBuilder
		/// skips it without an error.
		/// </summary>
		private readonly string methodName;

		/// <summary>
		/// Initializes a new instance of ScriptBlockProviderAttribute class.
		/// </summary>
		/// <param name="methodName">Defines the name of static method that registers
		/// script blocks. The method should have one parameter of type
		/// <see cref="System.Web.UI.ClientScriptManager"/>.</param>
		public ScriptBlockProviderAttribute(string methodName)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty("methodName", methodName);
			this.methodName = methodName;
		}

		/// <summary>
		/// Gets a method name.
		/// </summary>
		/// <value>Script block provider method name.</value>
		public string MethodName
		{
			get
			{
				return methodName;
			}
		}
	}
}
