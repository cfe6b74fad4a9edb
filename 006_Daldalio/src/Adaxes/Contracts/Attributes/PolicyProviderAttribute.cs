using System;

namespace Daldalio.Adaxes.Contracts.Attributes
{
	/// <summary>
	/// Marks a class as the provider of a named set of default settings (a policy), for example
	/// the defaults of a built-in web interface. Index orders the providers.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class PolicyProviderAttribute : Attribute
	{
		private readonly string name;

		public PolicyProviderAttribute(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The name of the policy that the class provides.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// The position of the provider among the others.
		/// </summary>
		public int Index { get; set; }
	}
}
