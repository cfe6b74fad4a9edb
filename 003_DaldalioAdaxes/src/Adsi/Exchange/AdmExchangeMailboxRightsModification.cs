namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Utils;
    using Resources;
    using System.Globalization;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;

    /// <summary>
    /// <para>Represents a single Exchange data access permission modification.</para>
    /// </summary>
    [ComVisible( true )]
    [Guid("A9F6181A-8AF5-493F-9D95-33A760232138")]
    [ProgId( "Adaxes.AdmExchangeMailboxRightsModification")]
    [Serializable]
    public class AdmExchangeMailboxRightsModification : IAdmExchangeMailboxRightsModification
    {
        private AdmExchangeMailboxPermission permission;
        /// <summary>
        /// Defaults to append, so an instance built with the parameterless constructor is a valid
        /// add until Operation is set.
        /// </summary>
        private ADS_PROPERTY_OPERATION_ENUM operation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND;

        #region Constructors

        /// <summary>
        /// <para>Initializes a new instance of the AdmExchangeMailboxRightsModification class.</para>
        /// </summary>
        public AdmExchangeMailboxRightsModification()
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the AdmExchangeMailboxRightsModification class.</para>
        /// </summary>
        /// <param name="operation">One of the ADS_PROPERTY_OPERATION_ENUM values, only ADS_PROPERTY_APPEND and ADS_PROPERTY_DELETE allowed.</param>
        /// <param name="permission">An instance of the AdmExchangeMailboxPermission class or its descendants.</param>
        public AdmExchangeMailboxRightsModification(ADS_PROPERTY_OPERATION_ENUM operation, AdmExchangeMailboxPermission permission)
        {
            // Null is rejected here, although the Permission setter accepts null; only this
            // constructor requires a permission.
            if( permission == null )
                throw new ArgumentNullException( "permission" );

            // Goes through the property setter so an unsupported operation is rejected with the
            // same COM error as a direct assignment.
            this.Operation = operation;
            this.permission = permission;
        }

        /// <summary>
        /// <para>Initializes a new instance of the AdmExchangeMailboxRightsModification class.</para>
        /// </summary>
        /// <param name="prototype">Another instance of the IAdmExchangeMailboxRightsModification interface.</param>
        public AdmExchangeMailboxRightsModification( IAdmExchangeMailboxRightsModification prototype )
        {
            if( prototype == null )
                throw new ArgumentNullException( "prototype" );

            // Copies the operation through the validating setter; the permission is deep-copied so
            // later changes to the prototype do not reach this instance.
            this.Operation = prototype.Operation;
            // A prototype without a permission yields a copy whose permission stays null.
            if( prototype.Permission != null )
                this.PermissionInternal = new AdmExchangeMailboxPermission( prototype.Permission );
        }

        #endregion

        #region IAdmExchangeMailboxRightsModification Members

        /// <summary>
        /// <para>Specifies the type of change to perform on a permission entry.</para>
        /// <para>Possible values: one of the ADS_PROPERTY_OPERATION_ENUM.</para>
        /// </summary>
        /// <value>
        /// The operation applied to the permission. Only ADS_PROPERTY_APPEND and ADS_PROPERTY_DELETE
        /// are supported by Exchange.
        /// </value>
        public ADS_PROPERTY_OPERATION_ENUM Operation { 
            get { return operation; }
            set
            {
                // Only append and delete are accepted; anything else raises a COM exception with
                // HRESULT 0x80005008 and leaves the current operation unchanged.
                if( value != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND && 
                    value != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE )
                    throw new ComExceptionBuilder( unchecked( (int)0x80005008 ), null ).CreateException();

                operation = value;
            }
        }

        /// <summary>
        /// <para>Specifies a permission entry.</para>
        /// </summary>
        /// <value>
        /// The permission that will be added to or removed from the object.
        /// </value>
        public IAdmExchangeMailboxPermission Permission { 
            get { return this.PermissionInternal; }
            set 
            {
                // Null clears the permission instead of being passed on for conversion.
                if( value == null )
                {
                    this.PermissionInternal = null;
                    return;
                }

                // Foreign implementations of the interface are converted to the concrete
                // permission type so the internal field always holds an
                // AdmExchangeMailboxPermission.
                this.PermissionInternal = AdmExchangeMailboxPermission.ConvertToAdmPermission( value );
            }
        }

        #endregion

        /// <summary>
        /// <para>Determines whether this AdmExchangeMailboxRightsModification and a specified AdmExchangeMailboxRightsModification have the same value.</para>
        /// </summary>
        /// <param name="obj">The AdmExchangeMailboxRightsModification to compare to this instance (can be null).</param>
        /// <returns>
        /// <para>true in case the AdmExchangeMailboxRightsModification instances are equal; otherwise false.</para>
        /// </returns>
        public override bool Equals( object obj )
        {
            if( obj == null )
                return false;

            if( ReferenceEquals( this, obj ) )
                return true;

            AdmExchangeMailboxRightsModification x = obj as AdmExchangeMailboxRightsModification;
            if( x == null )
                return false;

            // Equality covers only the operation and the permission's own Equals; two
            // modifications without a permission are equal when their operations match.
            return ( x.operation == this.operation && object.Equals( x.permission, this.permission ) );
        }

        /// <summary>
        /// <para>Returns the hash code for this AdmExchangeMailboxRightsModification.</para>
        /// </summary>
        /// <returns>
        /// <para>A 32-bit signed integer hash code.</para>
        /// </returns>
        public override int GetHashCode()
        {
            // Multiplying by 397 before the XOR keeps append and delete of the same permission
            // from hashing alike; a null permission adds 0. Matches the fields used by Equals.
            return operation.GetHashCode() * 397 ^ ( permission != null ? permission.GetHashCode() : 0 );
        }

        public override string ToString()
        {
            string format;
            switch (this.Operation)
            {
                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                    format = AdsiStrings.AddPermissionTemplate;
                    break;

                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
                    format = AdsiStrings.RemovePermissionTemplate;
                    break;

                // Operation can only be append or delete through the setter, so this branch is
                // reached only if the field is set some other way.
                default:
                    return base.ToString();
            }

            // The permission goes into the template through its own ToString, and a null
            // permission formats as an empty string.
            return string.Format(CultureInfo.CurrentCulture, format, this.permission);
        }

        internal AdmExchangeMailboxPermission PermissionInternal
        {
            get { return this.permission; }
            set { this.permission = value; }
        }

        /// <summary>
        /// Returns the same instance when it is already the concrete type; otherwise a copy is made
        /// through the prototype constructor, so changes to the result only reach the caller's
        /// object in the first case.
        /// </summary>
        public static AdmExchangeMailboxRightsModification ConvertToAdmModification(IAdmExchangeMailboxRightsModification modification)
        {
            if (modification == null)
                throw new ArgumentNullException("modification");

            AdmExchangeMailboxRightsModification rightsMod = modification as AdmExchangeMailboxRightsModification;
            if (rightsMod == null)
                rightsMod = new AdmExchangeMailboxRightsModification(modification);

            return rightsMod;
        }
    }
}
