using System;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// <para>
	/// Contains the information about an additional operation for an object
	/// accessible through the web interface.
	/// </para>
	/// 
	/// <para>
	/// The web interface provides operations that can be performed
	/// with a directory object. These operations include creating a user,
	/// modifying a computer, etc. Such operations are considered as main
	/// operations. Other operations, like viewing an object or moving it to
	/// another container, are considered as additional operations.
	/// </para>
	/// 
	/// <para>
	/// JavaScript includes a set of functions that work with the information
	/// presented as instances of this class. For example, the <c>GoTo</c> function
	/// uses the <see cref="DirectoryObjectOperationInfo.Name"/> and
	/// <see cref="DirectoryObjectOperationInfo.Enabled"/> properties to get
	/// information about the specified operation.
	/// </para>
	/// </summary>
	/// 
	/// <seealso cref="DirectoryObjectOperationInfo"/>
	/// <seealso cref="GoToOperationsCollection"/>
	/// 
	/// <threadsafety static="true" instance="true" />
	public class DirectoryObjectAdditionalOperationInfo : DirectoryObjectOperationInfo
	{
		#region Fields

		private readonly bool displayInOther;

		#endregion // Fields

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectAdditionalOperationInfo"/>
		/// class with the specified <paramref name="name"/>,
		/// a value indicating whether the operation is <paramref name="enabled"/>, and
		/// a value indicating whether the operation is <paramref name="displayInOther"/>.
		/// </summary>
		/// 
		/// <param name="name">The operation name.</param>
		/// <param name="enabled">
		/// <see langword="true"/> if the operation is enabled; otherwise,
		/// <see langword="false"/>.
		/// </param>
		/// <param name="displayInOther">
		/// <see langword="true"/> if the operation can be displayed
		/// in the <c>Others</c> tab of the element property page; otherwise,
		/// <see langword="false"/>.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is a null reference.</exception>
		/// <exception cref="ArgumentException">The <see cref="String.Length"/> property of <paramref name="name"/> is equal to 0.</exception>
		public DirectoryObjectAdditionalOperationInfo(
			string name, bool enabled, bool displayInOther)
			: this(name, enabled, displayInOther, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectAdditionalOperationInfo"/>
		/// class with the specified <paramref name="name"/>,
		/// a value indicating whether the operation is <paramref name="enabled"/>, and
		/// a value indicating whether the operation is <paramref name="displayInOther"/>.
		/// </summary>
		/// 
		/// <param name="name">The operation name.</param>
		/// <param name="enabled">
		/// <see langword="true"/> if the operation is enabled; otherwise,
		/// <see langword="false"/>.
		/// </param>
		/// <param name="displayInOther">
		/// <see langword="true"/> if the operation can be displayed
		/// in the <c>Others</c> tab of the element property page; otherwise,
		/// <see langword="false"/>.
		/// </param>
		/// <param name="configurationParameters">Operation parameters.</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is a null reference.</exception>
		/// <exception cref="ArgumentException">The <see cref="String.Length"/> property of <paramref name="name"/> is equal to 0.</exception>
		public DirectoryObjectAdditionalOperationInfo(
			string name, bool enabled, bool displayInOther, Configuration.OperationParametersBaseElement configurationParameters) :
			base(name, enabled, configurationParameters)
		{
			// Readonly like the base fields, so instances stay immutable after construction.
			this.displayInOther = displayInOther;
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
			// The base check compares name and enabled first, so only displayInOther is left to
			// compare here.
			if (!base.Equals(obj))
			{
				return false;
			}

			// A plain base instance with the same name and enabled is rejected here, although the
			// base Equals may accept this object. Equality between the two types is therefore not
			// symmetric.
			var other = obj as DirectoryObjectAdditionalOperationInfo;
			if (other == null)
			{
				return false;
			}

			return displayInOther == other.displayInOther;
		}

		/// <summary>
		/// Returns the hash code of the current object.
		/// </summary>
		/// <returns>The hash code of the current object.</returns>
		public override int GetHashCode()
		{
			// Uses the same 397 mixing as the base class, so equal instances hash equally across
			// both classes.
			return base.GetHashCode() * 397 ^ displayInOther.GetHashCode();
		}

		#endregion // Overridden Object Members

		#region Properties

		/// <summary>
		/// Gets a value indicating whether the operation can be displayed
		/// in the <c>Others</c> tab of the element property page.
		/// </summary>
		/// 
		/// <value>
		/// <see langword="true"/>, if the operation can be displayed
		/// in the <c>Others</c> tab of the element property page; otherwise,
		/// <see langword="false"/>.
		/// </value>
		public bool DisplayInOther
		{
			get { return displayInOther; }
		}

		#endregion // Properties
	}
}
