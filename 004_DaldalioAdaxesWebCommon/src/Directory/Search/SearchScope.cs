/*
 * Scope and descriptor types for searches of the basket, business-unit members, deleted objects
 * and directory accounts. Each one reports a fixed enumeration value through an overridden
 * property and otherwise holds settable values.
 */
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	public class BasketSearchScope : DirectorySearchScope
	{
		public override DirectorySearchScopeType ScopeType
		{
			get {return DirectorySearchScopeType.Basket;}
		}
	}
	
	internal class BusinessUnitMemebersSearchScope : DirectorySearchScope
	{
		public override DirectorySearchScopeType ScopeType
		{
			get { return DirectorySearchScopeType.BusinessUnitMembers; }
		}

		private DirectoryObjectKey businessUnit;

		public DirectoryObjectKey BusinessUnit
		{
			get { return businessUnit; }
			set { businessUnit = value; }
		}
	}

	/// <summary>
	/// Inherits the optional IncludeOnly descriptor and adds a default domain string, which is
	/// stored unchecked.
	/// </summary>
	public class DeletedObjectsSearchScope : IncludeOnlyDirectorySearchScope
	{
		public override DirectorySearchScopeType ScopeType
		{
			get { return DirectorySearchScopeType.DeletetedObjects; }
		}

		private string defaultDomain;

		public string DefaultDomain
		{
			get { return defaultDomain; }
			set { defaultDomain = value; }
		}
	}

	public class DirectoryAccountsSearchScopeDescriptor : DirectoryObjectSearchScopeDescriptor
	{
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get { return DirectoryObjectSearchScopeDescriptorType.DirectoryAccounts; }
		}

		private string[] objectTypes;

		public string[] ObjectTypes
		{
			get { return objectTypes; }
			set { objectTypes = value; }
		}
		
		/// <summary>
		/// Nullable, so the enabled state can be unset as well as true or false.
		/// </summary>
		private bool? enabledState;

		public bool? EnabledState
		{
			get { return enabledState; }
			set { enabledState = value; }
		}
	}
}
