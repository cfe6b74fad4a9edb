using System;

namespace Daldalio.Adaxes
{
	/// <summary>
	/// Marks a serializable class or member with the Adaxes version that brought it in and, where set,
	/// the last version that still has it. The versions are given by the names of the
	/// <see cref="AdaxesVersions"/> members (attribute arguments must be constants).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field,
		AllowMultiple = false, Inherited = false)]
	public sealed class AdaxesVersionAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdaxesVersionAttribute"/> class.
		/// </summary>
		/// <param name="sinceVersion">The name of the <see cref="AdaxesVersions"/> member of the first version.</param>
		public AdaxesVersionAttribute(string sinceVersion)
		{
			this.SinceVersion = sinceVersion;
		}

		/// <summary>
		/// Gets the name of the <see cref="AdaxesVersions"/> member of the first version.
		/// </summary>
		public string SinceVersion { get; }

		/// <summary>
		/// Gets or sets the name of the <see cref="AdaxesVersions"/> member of the last version.
		/// </summary>
		public string UntilVersion { get; set; }
	}
}
