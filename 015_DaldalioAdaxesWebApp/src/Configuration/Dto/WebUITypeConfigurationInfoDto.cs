/*
 * Carries the identity of a web interface configuration: id, name, display name and priority. It
 * has value equality over all four fields. It can be built from explicit values, which are
 * validated, or copied from a WebInterfaceConfiguration. Id, Name and DisplayName stay settable
 * after construction, while Priority is fixed.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.App.Configuration.Dto
{
	public class WebUITypeConfigurationInfoDto
	{
		private System.Guid id;

		private string name;

		private string displayName;

		/// <summary>
		/// Set only by the constructors, since Priority has no setter.
		/// </summary>
		private readonly int priority;

		public System.Guid Id
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
			set
			{
				this.displayName = value;
			}
		}

		public int Priority
		{
			get
			{
				return this.priority;
			}
		}

		public WebUITypeConfigurationInfoDto(System.Guid id, string name, string displayName, int priority)
		{
			// Rejects a null or empty name or display name before any field is assigned.
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			ExceptionHelper.ThrowIfNullOrEmpty(displayName, "displayName");
			this.id = id;
			this.name = name;
			this.displayName = displayName;
			this.priority = priority;
		}

		/// <summary>
		/// Copies the prototype's values without the non-empty checks that the other constructor
		/// applies.
		/// </summary>
		public WebUITypeConfigurationInfoDto(WebInterfaceConfiguration prototype)
		{
			if (prototype == null)
			{
				throw new System.ArgumentNullException("prototype");
			}
			this.id = prototype.Id;
			this.name = prototype.Name;
			this.displayName = prototype.DisplayName;
			this.priority = prototype.Priority;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			if (!(obj is WebUITypeConfigurationInfoDto webUITypeConfigurationInfoDto))
			{
				return false;
			}
			// String == compares ordinally, which matches the ordinal hashing in GetHashCode, so
			// equal objects hash alike.
			return this.id == webUITypeConfigurationInfoDto.id && this.name == webUITypeConfigurationInfoDto.name && this.displayName == webUITypeConfigurationInfoDto.displayName && this.priority == webUITypeConfigurationInfoDto.priority;
		}

		public override int GetHashCode()
		{
			int hashCode = this.id.GetHashCode();
			// Each step multiplies by 397 and XORs in the next field, so the same values in
			// different fields give different hashes.
			hashCode = hashCode * 397 ^ this.name.GetHashCode(System.StringComparison.Ordinal);
			hashCode = hashCode * 397 ^ this.displayName.GetHashCode(System.StringComparison.Ordinal);
			return (hashCode * 397) ^ this.priority.GetHashCode();
		}
	}
}
