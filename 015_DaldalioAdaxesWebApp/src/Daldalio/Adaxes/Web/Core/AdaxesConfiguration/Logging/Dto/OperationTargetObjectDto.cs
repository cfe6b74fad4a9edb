using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto {
	/// <summary>
	/// Represents an operation target object data.
	/// </summary>
	public class OperationTargetObjectDto {
		/// <summary>
		/// Fields are set once in the constructor; the object has no setters, so an instance can be
		/// shared across responses.
		/// </summary>
		private readonly DirectoryObjectKey key;
		private readonly string displayName;
		private readonly string type;
		private readonly bool isNavigating;

		/// <summary>
		/// Creates a new instance of the <see cref="OperationTargetObjectDto"/> class.
		/// </summary>
		/// <param name="key">The target object key.</param>
		/// <param name="displayName">The target object display name.</param>
		/// <param name="type">The target object type name.</param>
		/// <param name="isNavigating">The value indicating whether navigating to the target object is available.</param>
		public OperationTargetObjectDto(
			DirectoryObjectKey key,
			string displayName,
			string type,
			bool isNavigating
		) {
			this.key = key;
			this.displayName = displayName;
			this.type = type;
			this.isNavigating = isNavigating;
		}

		/// <summary>
		/// The target object key.
		/// </summary>
		public DirectoryObjectKey Key {
			get { return this.key; }
		}

		/// <summary>
		/// The target object display name.
		/// </summary>
		public string DisplayName {
			get { return this.displayName; }
		}

		/// <summary>
		/// The target object type name.
		/// </summary>
		public string Type {
			get { return this.type; }
		}

		/// <summary>
		/// Gets the value indicating whether navigating to the target object is available.
		/// </summary>
		public bool IsNavigating {
			// Comes straight from the constructor; this type does no check of its own on whether
			// the target can be opened.
			get { return this.isNavigating; }
		}
	}
}
