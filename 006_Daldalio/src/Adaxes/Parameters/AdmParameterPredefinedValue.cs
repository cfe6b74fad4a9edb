/*
 * Holds one predefined list entry: an ID, a display name, a value and a default flag. Each
 * constructor assigns an ID: a freshly generated one, or, in the copy constructor with copyId set,
 * the source entry's ID. IsValueId recognises strings of the generated shape, so callers can tell
 * an entry ID from a literal value.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Parameters {
	[System.Runtime.InteropServices.ComVisible( true )]
	[System.Runtime.InteropServices.Guid( "7C2B1388-E183-4FFA-B418-8159E3377A49" )]
	public class AdmParameterPredefinedValue : AdmMarshalByRefObject, IAdmParameterPredefinedValue {
		private const string UniqueIDPrefix = "ADAXESVALUEID:";
		private string id;
		private bool isDefault;
		/// <summary>
		/// Starts empty rather than null, though the two-argument constructor can still store null.
		/// </summary>
		private string displayName = string.Empty;
		private string paramValue = string.Empty;

		public AdmParameterPredefinedValue() {
			GenerateID();
		}

		public AdmParameterPredefinedValue( string displayName, string paramValue ) {
			this.displayName = displayName;
			this.paramValue = paramValue;
			GenerateID();
		}
		public AdmParameterPredefinedValue( IAdmParameterPredefinedValue val, bool copyId ) {
			if( val == null ) {
				throw new ArgumentNullException( nameof( val ) );
			}
			displayName = val.RawDisplayName;
			paramValue = val.Value;
			isDefault = val.IsDefault;
			if( copyId ) {
				ID = val.ID;
			} else {
				GenerateID();
			}
		}
		//IAdmParameterPredefinedValue members
		public string ID {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public string DisplayName {
			get {
				// Falls back to Value when no display name is stored; RawDisplayName returns the
				// stored text, which is what gets serialized and copied.
				return string.IsNullOrEmpty( displayName ) ? Value : displayName;
			}
            set
			{
                displayName = value;
            }
        }

		public string RawDisplayName {
			get {
				return displayName;
			}
		}

		public string Value {
			get {
				return paramValue;
			}
			set {
				paramValue = value;
			}
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
            set
			{
                isDefault = value;
			}
		}

		public static bool IsValueId( string id ) {
			if( string.IsNullOrEmpty( id ) ) {
				return false;
			}
			if( !id.StartsWith( UniqueIDPrefix, StringComparison.Ordinal ) ) {
				return false;
			}
			// Checks only the prefix and the total length, which for the braced "B" GUID format is
			// the prefix plus 38 characters; the characters after the prefix are not examined.
			if( UniqueIDPrefix.Length + GenerateIDGuid( Guid.NewGuid() ).Length != id.Length ) {
				return false;
			}
			return true;
		}

		//Privates
		internal static string GenerateID( Guid guid ) {
			// Builds the ID from a supplied GUID, so the same GUID always yields the same ID.
			return UniqueIDPrefix + GenerateIDGuid( guid );
		}

		private void GenerateID() {
			id = GenerateID( Guid.NewGuid() );
		}
		
		private static string GenerateIDGuid( Guid guid ) {
			return guid.ToString( "B" );
		}
	}
}
