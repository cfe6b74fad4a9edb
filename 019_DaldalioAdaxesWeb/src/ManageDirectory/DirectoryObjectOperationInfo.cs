using System;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration;


namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// <para>
	/// Contains the information about an operation for an object accessible
	/// through the web interface.
	/// </para>
	/// 
	/// <para>
	/// The web interface provides operations that can be performed with a
	/// directory object (for example, creating a user or modifying a computer).
	/// This class represents such an operation.
	/// </para>
	/// </summary>
	/// 
	/// <seealso cref="DirectoryObjectAdditionalOperationInfo"/>
	/// 
	/// <threadsafety static="true" instance="true" />
	public class DirectoryObjectOperationInfo
	{
		#region Fields

		/// <summary>
		/// All fields are readonly and set once in the constructor; this is what the thread-safety
		/// note depends on.
		/// </summary>
		private readonly string name;
		private readonly bool enabled;
		/// <summary>
		/// May be null when the operation has no parameters in the configuration.
		/// </summary>
		private readonly OperationParametersBaseElement configurationParameters;

		#endregion // Fields

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectOperationInfo"/>
		/// class with the specified <paramref name="name"/>
		/// and a value indicating whether the operation is <paramref name="enabled"/>.
		/// </summary>
		/// 
		/// <param name="name">The operation name.</param>
		/// <param name="enabled">
		/// <see langword="true"/> if the operation is enabled; otherwise,
		/// <see langword="false"/>.
		/// </param>
		/// 
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is a null reference.</exception>
		/// <exception cref="ArgumentException">The <see cref="String.Length"/> property of <paramref name="name"/> is equal to 0.</exception>
		public DirectoryObjectOperationInfo(string name, bool enabled)
			: this(name, enabled, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectOperationInfo"/>
		/// class with the specified <paramref name="name"/>
		/// and a value indicating whether the operation is <paramref name="enabled"/>.
		/// </summary>
		/// 
		/// <param name="name">The operation name.</param>
		/// <param name="enabled">
		/// <see langword="true"/> if the operation is enabled; otherwise,
		/// <see langword="false"/>.
		/// </param>
		/// <param name="configurationParameters">Operation parameters.</param>
		/// 
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is a null reference.</exception>
		/// <exception cref="ArgumentException">The <see cref="String.Length"/> property of <paramref name="name"/> is equal to 0.</exception>
		public DirectoryObjectOperationInfo(
			string name, bool enabled, OperationParametersBaseElement configurationParameters)
		{
			// The hash code below calls name.GetHashCode, so a null name is rejected here.
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			this.name = name;
			this.enabled = enabled;
			this.configurationParameters = configurationParameters;
		}

		#endregion // Construction

		#region Overridden Object Members

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object that is compared to the current object.</param>
		/// <returns><see langword="true"/> if the specified object and the current object are equal of reference; otherwise <see langword="false"/>.</returns>
		public override bool Equals(object obj)
		{
			if (Object.ReferenceEquals(null, obj))
			{
				return false;
			}
			if (Object.ReferenceEquals(this, obj))
			{
				return true;
			}

			// The as cast also lets a derived instance compare equal here; the derived Equals adds
			// its own check for displayInOther.
			var other = obj as DirectoryObjectOperationInfo;
			if (other == null)
			{
				return false;
			}

			// NOTE: "OperationParametersBaseElement.Equals" method of the configurationParameters member is NOT
			// overridden, so its not included in the comparison.

			return
				String.Equals(name, other.name, StringComparison.Ordinal) &&
				enabled == other.enabled;
		}

		/// <summary>
		/// Returns the hash code of the current object.
		/// </summary>
		/// <returns>The hash code of the current object.</returns>
		public override int GetHashCode()
		{
			// Multiplying by 397 before the XOR spreads the name hash, so the enabled flag does
			// not just cancel low bits.
			return name.GetHashCode() * 397 ^ enabled.GetHashCode();
		}

		#endregion // Overridden Object Members

		#region Properties

		/// <summary>
		/// Gets the operation name.
		/// </summary>
		/// <value>The operation name.</value>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets a value indicating whether the operation is enabled.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the operation is enabled; otherwise,
		/// <see langword="false"/>.
		/// </value>
		public bool Enabled
		{
			get { return enabled; }
		}

		/// <summary>
		/// Gets the operation parameters that are defined in the configuration file.
		/// </summary>
		/// <value>Operation parameters that are defined in the configuration file.</value>
		public OperationParametersBaseElement ConfigurationParameters
		{
			get { return configurationParameters; }
		}

		#endregion // Properties
	}
}
