/*
 * Declares the dual COM interface for a user account, imported by GUID. It repeats the general
 * object members and then adds read-only logon statistics and read/write identity, contact and
 * account policy properties. Groups lists the user's groups as an IADsMembers collection.
 * SetPassword needs only the new password, while ChangePassword also takes the current one.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[CLSCompliant(false), ComImport]
	[Guid("3E37E320-17E2-11CF-ABC4-02608C9E7553")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IADsUser : IADs
	{
		#region Public Properties

		/// <summary>
		/// These general members sit first because declaration order fixes each member's COM slot.
		/// Inserting or moving any member shifts every later slot.
		/// </summary>
		string Name { get; }

		string Class { get; } 

		string GUID { get; }

		string ADsPath {get;}

		string Parent { get; }

		string Schema { get; }

		void GetInfo();

		void SetInfo();

		/// <summary>
		/// MarshalAs Struct makes values cross the COM boundary as VARIANTs, so callers receive
		/// object and must cast.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		object Get([In] string nameArg);

		void Put([In] string nameArg, [In, MarshalAs(UnmanagedType.Struct)] object propertyArg);
	
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetEx([In] string nameArg);

		void PutEx ([In] ADS_PROPERTY_OPERATION_ENUM controlCodeArg, [In] string nameArg, [In, MarshalAs(UnmanagedType.Struct)] object propertyArg);

		void GetInfoEx([In, MarshalAs(UnmanagedType.Struct)] object propsArg, [In] int reservedArg);

		string BadLoginAddress { get;}

		int BadLoginCount { get;}

		/// <summary>
		/// DateTime members map to the COM DATE type, and interop converts them in both directions.
		/// </summary>
		DateTime LastLogin { get;}

		DateTime LastLogoff { get;}

		DateTime LastFailedLogin { get;}

		DateTime PasswordLastChanged { get;}

		string Description { get; set; }

		string Division { get; set; }

		string Department { get; set;}

		string EmployeeID { get; set;}

		string FullName { get; set;}

		string FirstName { get; set;}

		string LastName { get; set;}

		string OtherName { get; set;}

		string NamePrefix { get; set;}

		string NameSuffix { get; set; }

		string Title { get; set;}

		string Manager { get; set;}

		/// <summary>
		/// Phone, address, location and similar properties are VARIANT-typed objects. Callers
		/// should test the runtime type before casting.
		/// </summary>
		object TelephoneHome { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		object TelephoneMobile { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		object TelephoneNumber { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		object TelephonePager { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		object FaxNumber { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		object OfficeLocations { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		object PostalAddresses { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		object PostalCodes { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		object SeeAlso { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		bool AccountDisabled { get; set;}

		DateTime AccountExpirationDate { get; set;}

		int GraceLoginsAllowed { get; set;}

		int GraceLoginsRemaining { get; set;}

		bool IsAccountLocked { get; set;}

		object LoginHours { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		object LoginWorkstations { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		int MaxLogins { get; set;}

		int MaxStorage { get; set;}

		DateTime PasswordExpirationDate { get; set;}

		int PasswordMinimumLength { get; set;}

		bool PasswordRequired { get; set;}

		bool RequireUniquePassword { get; set;}

		string EmailAddress { get; set;}

		string HomeDirectory { get; set;}

		object Languages { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}
		
		string Profile { get; set;}

		string LoginScript { get; set;}

		object Picture { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set;}

		string HomePage { get; set;}
		
		/// <summary>
		/// Groups returns the same collection type as a group's Members, so both are counted,
		/// filtered and enumerated alike.
		/// </summary>
		IADsMembers Groups();

		/// <summary>
		/// Both password strings are marshalled as BSTR, the default for strings on COM interfaces.
		/// </summary>
		void SetPassword([In] string newPassword);

		void ChangePassword ([In] string oldPassword, [In] string newPassword);
	
		#endregion
	}
}
