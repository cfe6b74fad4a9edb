/*
 * Holds one mailbox permission entry: allowed and denied mailbox rights, the inherited counterpart
 * of each, and the trustee they apply to. Instances can be built from raw values, copied from any
 * IAdmExchangeMailboxPermission, or returned unchanged by ConvertToAdmPermission when they are
 * already this type. Equality and hashing cover all five members. The ToString overloads render
 * the trustee plus the explicitly allowed and denied rights as localized text and leave out the
 * inherited rights.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Represents a mailbox rights component of an Exchange mailbox permission entry.
	/// </summary>
	[Serializable]
	[Guid( "98853AF1-869F-4111-9880-96ECED7DE369" )]
	[ComVisible( true )]
	[ProgId( "Adaxes.AdmExchangeMailboxPermission" )]
	public class AdmExchangeMailboxPermission : IAdmExchangeMailboxPermission
	{
		/// <summary>
		/// All four rights fields are treated as bit-flag sets, and zero means no rights.
		/// </summary>
		private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM allowedRights;
		private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedAllowedRights;
		private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM deniedRights;
		private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedDeniedRights;
		/// <summary>
		/// Null only after the parameterless constructor, the prototype constructor with a null
		/// trustee, or a TrusteeInternal assignment. The public setter and the value constructors
		/// reject null.
		/// </summary>
		private AdmObjectReference trustee;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmExchangeMailboxPermission"/> class.
		/// </summary>
		public AdmExchangeMailboxPermission()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmExchangeMailboxPermission"/> class.
		/// </summary>
		/// <param name="prototype">Prototype object.</param>
		public AdmExchangeMailboxPermission( IAdmExchangeMailboxPermission prototype )
		{
			if (prototype == null)
			{
				throw new ArgumentNullException( "prototype" );
			}

			this.allowedRights = prototype.AllowedRights;
			this.inheritedAllowedRights = prototype.InheritedAllowedRights;
			this.deniedRights = prototype.DeniedRights;
			this.inheritedDeniedRights = prototype.InheritedDeniedRights;
			if (prototype.Trustee != null)
			{
				// Builds a new AdmObjectReference from the prototype's trustee instead of storing
				// the prototype's object.
				this.trustee = new AdmObjectReference( prototype.Trustee );
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmExchangeMailboxPermission"/> class.
		/// </summary>
		/// <param name="allowedRights">Allowed rights</param>
		/// <param name="deniedRights">Denied rights</param>
		/// <param name="trustee">Trustee</param>
		public AdmExchangeMailboxPermission( ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM allowedRights,
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM deniedRights, AdmObjectReference trustee )
						: this( allowedRights, 0, deniedRights, 0, trustee )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmExchangeMailboxPermission"/> class.
		/// </summary>
		/// <param name="allowedRights">Allowed rights</param>
		/// <param name="inheritedAllowedRights">Allowed rights, inherited from a parent object</param>
		/// <param name="deniedRights">Denied rights</param>
		/// <param name="inheritedDeniedRights">Denied rights, inherited from a parent object</param>
		/// <param name="trustee">Trustee</param>
		public AdmExchangeMailboxPermission( ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM allowedRights,
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedAllowedRights, ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM deniedRights,
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedDeniedRights, AdmObjectReference trustee )
		{
			// The three-argument constructor also ends here, with 0 for both inherited sets, so it
			// rejects a null trustee too.
			if (trustee == null)
			{
				throw new ArgumentNullException( "trustee" );
			}

			this.trustee = trustee;
			this.allowedRights = allowedRights;
			this.inheritedAllowedRights = inheritedAllowedRights;
			this.deniedRights = deniedRights;
			this.inheritedDeniedRights = inheritedDeniedRights;
		}

		#region IAdmExchangeMailboxPermission implementation

		public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM AllowedRights
		{
			get { return this.allowedRights; }
			set { this.allowedRights = value; }
		}

		public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM InheritedAllowedRights
		{
			get { return this.inheritedAllowedRights; }
			set { this.inheritedAllowedRights = value; }
		}

		public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM DeniedRights
		{
			get { return this.deniedRights; }
			set { this.deniedRights = value; }
		}

		public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM InheritedDeniedRights
		{
			get { return this.inheritedDeniedRights; }
			set { this.inheritedDeniedRights = value; }
		}

		public IAdmObjectReference Trustee
		{
			get { return this.TrusteeInternal; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException( "value" );
				}
				// Any IAdmObjectReference implementation is turned into the concrete
				// AdmObjectReference type that the field stores.
				this.TrusteeInternal = AdmObjectReference.ToAdmObjectReference( value );
			}
		}

		#endregion

		#region Public methods

		public override bool Equals( object obj )
		{
			if (obj == null)
			{
				return false;
			}

			if (Object.ReferenceEquals( this, obj ))
			{
				return true;
			}

			AdmExchangeMailboxPermission other = obj as AdmExchangeMailboxPermission;
			if (other == null)
			{
				return false;
			}

			// Each flag set is compared exactly, so an allowed Full Access does not equal the same
			// trustee with an inherited Full Access. Object.Equals handles a null trustee on
			// either side, and the as-cast lets a derived instance compare equal.
			return other.allowedRights == this.allowedRights
				&& other.inheritedAllowedRights == this.inheritedAllowedRights
				&& other.deniedRights == this.deniedRights
				&& other.inheritedDeniedRights == this.inheritedDeniedRights
				&& Object.Equals( other.trustee, this.trustee );
		}

		/// <summary>
		/// Folds the five hash codes by multiplying by 397 and XOR-ing in the next one, with a null
		/// trustee counting as 0. Every member is settable, so the hash changes if an instance is
		/// changed while it sits in a hashed collection.
		/// </summary>
		public override int GetHashCode()
		{
			return (((this.allowedRights.GetHashCode() * 397 ^ this.inheritedAllowedRights.GetHashCode()) * 397 ^
					this.deniedRights.GetHashCode()) * 397 ^ this.inheritedDeniedRights.GetHashCode()) * 397 ^
					(this.trustee == null ? 0 : this.trustee.GetHashCode());
		}

		/// <summary>
		/// Returns a string representing this object.
		/// </summary>
		/// <returns>A string representing this object.</returns>
		public override string ToString()
		{
			// Passes no service context and no auto-mapping choice, so the auto-mapping note is
			// never added.
			return this.ToString( null, null );
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Unlike Trustee, this accepts null and skips the conversion.
		/// </summary>
		internal AdmObjectReference TrusteeInternal
		{
			get { return trustee; }
			set { this.trustee = value; }
		}

		/// <summary>
		/// Produces the trustee text and then, only when the allowed or denied rights are non-zero,
		/// a bracketed part: AllowTemplate, then DenyTemplate, joined by a comma. For example,
		/// allowed FullAccess, denied DeleteItem and autoMapping false give the trustee, then
		/// AllowTemplate filled with the full-access text, the auto-mapping note, and DenyTemplate
		/// filled with the delete-item text. Inherited rights never appear.
		/// </summary>
		public string ToString( IAdmServiceContext context, bool? autoMapping )
		{
			StringBuilder buf = new StringBuilder();

			buf.Append( FormatTrustee( context, this.trustee ) );

			if ((this.allowedRights != 0) || (this.deniedRights != 0))
			{
				buf.Append( " [" );

				bool addedSeparator = false;

				if (this.allowedRights != 0)
				{
					buf.AppendFormat(
							CultureInfo.CurrentCulture,
							Daldalio.Adaxes.Adsi.Resources.AdsiStrings.AllowTemplate,
							FormatRights( this.allowedRights ) );

					// The note is added only when autoMapping is explicitly false and some right
					// is allowed. A null or true value adds nothing.
					if (autoMapping.HasValue && !autoMapping.Value)
					{
						buf.Append( ", " );
						buf.Append( Daldalio.Adaxes.Adsi.Resources.AdsiStrings.DisableMailboxAutoMapping );
					}

					addedSeparator = true;
				}

				if (this.deniedRights != 0)
				{
					// Puts a comma between the two parts only when an allow part was written.
					if (addedSeparator)
					{
						buf.Append( ", " );
					}

					buf.AppendFormat(
							CultureInfo.CurrentCulture,
							Daldalio.Adaxes.Adsi.Resources.AdsiStrings.DenyTemplate,
							FormatRights( this.deniedRights ) );
				}

				buf.Append( "]" );
			}

			return buf.ToString();
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Returns the same instance when it is already this type, so changes to the result also
		/// affect the caller's object. Other implementations are copied through the prototype
		/// constructor.
		/// </summary>
		public static AdmExchangeMailboxPermission ConvertToAdmPermission( IAdmExchangeMailboxPermission permission )
		{
			if (permission == null)
			{
				throw new ArgumentNullException( "permission" );
			}

			AdmExchangeMailboxPermission result = permission as AdmExchangeMailboxPermission;
			if (result == null)
			{
				result = new AdmExchangeMailboxPermission( permission );
			}

			return result;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Appends the text of each known flag, followed by a separator, in a fixed order and then
		/// trims the last separator. For example, FullAccess | ReadPermission gives the full-access
		/// text, ", ", then the read-permissions text. Bits outside these six are ignored, so a
		/// value made only of such bits gives an empty string.
		/// </summary>
		static private string FormatRights( ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM rights )
		{
			StringBuilder buf = new StringBuilder();

			if ((rights & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS) != 0)
			{
				buf.Append( Daldalio.Adaxes.Adsi.Resources.AdsiStrings.FullMailboxAccess );
				buf.Append( ", " );
			}

			if ((rights & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_EXTERNAL_ACCOUNT) != 0)
			{
				buf.Append( Daldalio.Adaxes.Adsi.Resources.AdsiStrings.AssociatedExternalAccount );
				buf.Append( ", " );
			}

			if ((rights & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_DELETE_ITEM) != 0)
			{
				buf.Append( Daldalio.Adaxes.Adsi.Resources.AdsiStrings.DeleteItem );
				buf.Append( ", " );
			}

			if ((rights & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_READ_PERMISSION) != 0)
			{
				buf.Append( Daldalio.Adaxes.Adsi.Resources.AdsiStrings.ReadPermissions );
				buf.Append( ", " );
			}

			if ((rights & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_CHANGE_PERMISSION) != 0)
			{
				buf.Append( Daldalio.Adaxes.Adsi.Resources.AdsiStrings.ChangePermissions );
				buf.Append( ", " );
			}

			if ((rights & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_CHANGE_OWNER) != 0)
			{
				buf.Append( Daldalio.Adaxes.Adsi.Resources.AdsiStrings.TakeOwnership );
				buf.Append( ", " );
			}

			// Guards the trim below, which would otherwise be given a negative length.
			if (buf.Length == 0)
			{
				return String.Empty;
			}

			return buf.ToString( 0, buf.Length - ", ".Length );
		}

		/// <summary>
		/// A null trustee is shown as the not-available text instead of causing a failure.
		/// </summary>
		private static string FormatTrustee( IAdmServiceContext context, AdmObjectReference trustee )
		{
			if (trustee == null)
			{
				return Daldalio.Adaxes.Adsi.Resources.Strings.NotAvailable;
			}
			return trustee.ToString( context );
		}

		#endregion
	}
}
