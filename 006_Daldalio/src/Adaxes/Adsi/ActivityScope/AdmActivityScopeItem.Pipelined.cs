namespace Daldalio.Adaxes.Adsi.ActivityScope
{
	#region Using directives

	using System;
	using System.Runtime.InteropServices;

	using Daldalio.Adaxes.Adsi.Utils;

	using Interop = Daldalio.Adaxes.Interop;
	using IAdmTop = Daldalio.Adaxes.Interop.Adsi.IAdmTop;

	#endregion
	
	/// <summary>
	/// Provides the interface to an item of connection point, used for management
	/// of policies during command execution in a pipeline.
	/// </summary>
	/// <remarks>
	/// This interface provides the functionality to:
	/// <see cref="AdmActivityScopeItem.BaseObject"/>,
	/// <see cref="AdmActivityScopeItem.Exclude"/>,
	/// <see cref="AdmActivityScopeItem.Inheritance"/>, and
	/// <see cref="AdmActivityScopeItem.Type"/>.
	/// </remarks>
    [ComVisible(true)]
	public class AdmActivityScopeItemPipelined : AdmContainerPipelined, Interop.Adsi.IAdmActivityScopeItem2
	{
        #region Constructors

        /// <summary>
        /// Wraps a non-pipelined scope item; the base class holds it, and every property here reads
        /// and writes through Get and Put on this wrapper.
        /// </summary>
        public AdmActivityScopeItemPipelined(AdmActivityScopeItem nonPipelinedObject) : base(nonPipelinedObject)
        { }

        #endregion
        #region IAdmActivityScopeItem properties

		/// <summary>
		/// Gets or sets a base object, which is used to link the policy with the scope
		/// of the activity item. The policy will be applied only to the objects in
		/// the scope defined for that activity item.
		/// </summary>
		/// <remarks>
		/// If the <c>baseObject</c> is <c>null</c> (<c>Nothing</c>, <c>nullptr</c>),
		/// property <see cref="AdmActivityScopeItem.Type"/> must be assigned
		/// any value but
		/// <see cref="Interop.Adsi.ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPE_DOMAIN"/>.
		/// It means that the policy is not linked with a domain object and thus
		/// cannot be applied to the object in the domain.
		/// </remarks>
		/// <include file='DocumentationSdk.xml' path='SDK/Members[@name="Base_Object_Remarks"]/*' />
		/// <value>An <see cref="ADM_ScpBaseObjAttr.BaseObject"/> object to be used
		/// to link the policy with a scope of a policy item.</value>
		/// <example>This example demonstrates <c>BaseObject</c> property
		/// in <anchor>C# Example</anchor>
		/// C#, <anchor>VB.NET Example</anchor> VB.NET and
		/// <anchor>Jscript Example</anchor> Jscript.
		/// <code>
		/// <script language="C#" src="../../Policies/Management/Activities/LdapCred_Activity_GetScopeParams.exm"></script>
		/// <script language="VB" src="../../Policies/Management/Activities/LdapCred_Activity_GetScopeParams_VB.exm"></script>
		/// <script language="JScript.NET" src="../../Policies/Management/Activities/LdapCred_Activity_GetScopeParams_Jscript.exm"></script>
		/// </code>
		/// <b>Example Output:</b><br></br>
		/// <code>
		/// <result>
		/// BaseObject Display Name: ldap://SERVER/adsdatacontainer/contoso/HomeFolders/DepartmentServices/SalesMarketing
		/// BaseObject Type: ADM_SCOPE_OU_TREE
		/// BaseObject Exclude: False
		/// </result>
		/// </code>
		/// </example>
		public Interop.Adsi.IAdmTop BaseObject
		{
			get
			{
				// The base object is not stored as a reference but as a GUID plus a domain, so it
				// is resolved again on every read.
				return AdsiHelper.GetObjectByGuidAndDomainAttributes(
					this, "adm-ScopeBaseObjectGuid", "adm-ScopeBaseObjectDomain");
			}
			set
			{
				// The GUID and the domain are written as a pair; the two attribute names must
				// match those used by the getter or the link cannot be resolved.
				AdsiHelper.SetObjectGuidAndDomainAttributes(
					this, value, "adm-ScopeBaseObjectGuid", "adm-ScopeBaseObjectDomain");
			}
		}

		/// <summary>
		/// Gets or sets a flag, which defines whether container for object or
		/// a tree of containers for this object should be applied to a object in
		/// backend directory.
		/// </summary>
		/// <include file='DocumentationSdk.xml' path='SDK/Members[@name="Exclude_Remarks"]/*' />
		/// <value><c>true</c> if container or tree of containers of the policy item
		/// are to be excluded from the set defined for this policy; otherwise <c>false</c>.</value>
		/// <example>This example demonstrates <c>Exclude</c> property
		/// in <anchor>C# Example</anchor>
		/// C#, <anchor>VB.NET Example</anchor> VB.NET and
		/// <anchor>Jscript Example</anchor> Jscript.
		/// <code>
		/// <script language="C#" src="../../Policies/Management/Activities/LdapCred_Activity_GetScopeParams.exm"></script>
		/// <script language="VB" src="../../Policies/Management/Activities/LdapCred_Activity_GetScopeParams_VB.exm"></script>
		/// <script language="JScript.NET" src="../../Policies/Management/Activities/LdapCred_Activity_GetScopeParams_Jscript.exm"></script>
		/// </code>
		/// <b>Example Output:</b><br></br>
		/// <code>
		/// <result>
		/// BaseObject Display Name: ldap://SERVER/adsdatacontainer/contoso/HomeFolders/DepartmentServices/SalesMarketing
		/// BaseObject Type: ADM_SCOPE_OU_TREE
		/// BaseObject Exclude: False
		/// </result>
		/// </code>
		/// </example>
		/// <seealso cref="AdmActivityScopeItemExclude_SimpleExample">Usage example</seealso>
		/// <seealso href="174de75c-57d5-449d-9631-16529ba14a62.htm">Using Exclude in Policies</seealso>
		public bool Exclude
		{
			// The stored value is cast straight to bool, so an item whose attribute was never set
			// or holds another type throws here instead of returning false.
			get { return (bool) Get("adm-ScopeExclude"); }
			set { Put("adm-ScopeExclude", value); }
		}

		/// <summary>
		/// Gets or sets scope of visibility and execution of policies.
		/// </summary>
		/// <value>An <see cref="Interop.Adsi.ADS_SCOPEENUM"/> value representing scope of
		/// visibility and execution of policies.</value>
		/// <example>This example demonstrates <c>Inheritance</c> property
		/// in <anchor>C# Example</anchor>
		/// C#, <anchor>VB.NET Example</anchor> VB.NET and
		/// <anchor>Jscript Example</anchor> Jscript.
		/// <code>
		/// <script language="C#">
		/// <include file='DocumentationSdk.xml'
		/// path='SDK/Classes/Class[@name="AdmActivityScopeItem"]/Method[@name="IsEffectiveFor(IAdmTop,String)"]/ExampleCSharp' />
		/// </script>
		/// <script language="VB">
		/// <include file='DocumentationSdk.xml'
		/// path='SDK/Classes/Class[@name="AdmActivityScopeItem"]/Method[@name="IsEffectiveFor(IAdmTop,String)"]/ExampleVB' />
		/// </script>
		/// <script language="JScript.NET">
		/// <include file='DocumentationSdk.xml'
		/// path='SDK/Classes/Class[@name="AdmActivityScopeItem"]/Method[@name="IsEffectiveFor(IAdmTop,String)"]/ExampleJScript' />
		/// </script>
		/// </code>
		/// </example>
		public Interop.Adsi.ADS_SCOPEENUM Inheritance
		{
			get { return (Interop.Adsi.ADS_SCOPEENUM) Get("adm-ScopeInheritance"); }
			// The enum is stored as its integer value; the getter casts it back, so both sides
			// must keep the same underlying numbering.
			set { Put("adm-ScopeInheritance", (int) value); }
		}

		/// <summary>
		/// Gets or sets a scope parameter for an item of a policy. It specifies
		/// how the connection point of the item should be associated with the object
		/// in the backend directory, i.e. how the item should be applied.
		/// </summary>
		/// <value>An <see cref="Interop.Adsi.ADM_SCOPEBASEOBJECTTYPE_ENUM"/> value specifying a scope type of
		/// an item of a policy.</value>
		/// <include file='DocumentationSdk.xml' path='SDK/Members[@name="Scope_Base_Object_Type_Remarks"]/*' />
		/// <example>This example demonstrates <c>Type</c> property
		/// in <anchor>C# Example</anchor>
		/// C#, <anchor>VB.NET Example</anchor> VB.NET and
		/// <anchor>Jscript Example</anchor> Jscript.
		/// <code>
		/// <script language="C#" src="../../Policies/Management/Activities/LdapCred_Activity_GetScopeParams.exm"></script>
		/// <script language="VB" src="../../Policies/Management/Activities/LdapCred_Activity_GetScopeParams_VB.exm"></script>
		/// <script language="JScript.NET" src="../../Policies/Management/Activities/LdapCred_Activity_GetScopeParams_Jscript.exm"></script>
		/// </code>
		/// <b>Example Output:</b><br></br>
		/// <code>
		/// <result>
		/// BaseObject Display Name: ldap://SERVER/adsdatacontainer/contoso/HomeFolders/DepartmentServices/SalesMarketing
		/// BaseObject Type: ADM_SCOPE_OU_TREE
		/// BaseObject Exclude: False
		/// </result>
		/// </code>
		/// </example>
		/// <seealso cref="AdmActivityScopeItemType_SimpleExample">Usage example</seealso>
		public Interop.Adsi.ADM_SCOPEBASEOBJECTTYPE_ENUM Type
		{
			get { return (Interop.Adsi.ADM_SCOPEBASEOBJECTTYPE_ENUM) Get("adm-ScopeType"); }
			// Stored as an integer like Inheritance; an integer with no matching member is still
			// cast back into the enum without complaint.
			set { Put("adm-ScopeType", (int) value); }
		}

        #endregion
        #region IAdmActivityScopeItem methods

		/// <summary>
		/// Checks whether this policy is effective for the specified object.
		/// </summary>
		/// <include file='DocumentationSdk.xml' path='SDK/Members[@name="Is_Effectife_For_Remarks"]/*' />
		/// <param name="targetObjectArg">An instance of an object (<see cref="DirectoryObject"/>),
		/// which is checked for effectiveness of the policy.</param>
		/// <returns><c>true</c> if the policy is effective for the object, otherwise <c>false</c>.</returns>
		/// <example>This example demonstrates the <c>IsEffectiveFor</c> method
		/// in <anchor>C# Example</anchor>
		/// C#, <anchor>VB.NET Example</anchor> VB.NET and
		/// <anchor>Jscript Example</anchor> Jscript.
		/// <code>
		/// <script language="C#">
		/// <include file='DocumentationSdk.xml'
		/// path='SDK/Classes/Class[@name="AdmActivityScopeItem"]/Method[@name="IsEffectiveFor(IAdmTop,String)"]/ExampleCSharp' />
		/// </script>
		/// <script language="VB">
		/// <include file='DocumentationSdk.xml'
		/// path='SDK/Classes/Class[@name="AdmActivityScopeItem"]/Method[@name="IsEffectiveFor(IAdmTop,String)"]/ExampleVB' />
		/// </script>
		/// <script language="JScript.NET">
		/// <include file='DocumentationSdk.xml'
		/// path='SDK/Classes/Class[@name="AdmActivityScopeItem"]/Method[@name="IsEffectiveFor(IAdmTop,String)"]/ExampleJScript' />
		/// </script>
		/// </code>
		/// </example>
		public bool IsEffectiveFor(Interop.Adsi.IAdmTop targetObjectArg)
		{
			// A null holder type is passed, so the check runs without limiting it to a particular
			// policy holder class.
			return AdmActivityScopeItemHelper.IsEffectiveFor(this, targetObjectArg, null);
		}

		/// <summary>
		/// Checks whether this policy is effective for the specified object.
		/// </summary>
		/// <include file='DocumentationSdk.xml' path='SDK/Members[@name="Is_Effectife_Ex_Remarks"]/*' />
		/// <param name="targetObjectArg">An instance of an object (<see cref="DirectoryObject"/>),
		/// which is checked for effectiveness of the policy.</param>
		/// <param name="holderObjectTypeArg">Name of the object class - policy holder
		/// to which the policy belongs. Must not be <c>null</c>.</param>
		/// <returns><c>true</c> if the policy is effective for the object, otherwise <c>false</c>.</returns>
		/// <example>This example demonstrates the <c>IsEffectiveForEx</c> method
		/// in <anchor>C# Example</anchor>
		/// C#, <anchor>VB.NET Example</anchor> VB.NET and
		/// <anchor>Jscript Example</anchor> Jscript.
		/// <code>
		/// <script language="C#">
		/// <include file='DocumentationSdk.xml'
		/// path='SDK/Classes/Class[@name="AdmActivityScopeItem"]/Method[@name="IsEffectiveForEx(IAdmTop,String)"]/ExampleCSharp' />
		/// </script>
		/// <script language="VB">
		/// <include file='DocumentationSdk.xml'
		/// path='SDK/Classes/Class[@name="AdmActivityScopeItem"]/Method[@name="IsEffectiveForEx(IAdmTop,String)"]/ExampleVB' />
		/// </script>
		/// <script language="JScript.NET">
		/// <include file='DocumentationSdk.xml'
		/// path='SDK/Classes/Class[@name="AdmActivityScopeItem"]/Method[@name="IsEffectiveForEx(IAdmTop,String)"]/ExampleJScript' />
		/// </script>
		/// </code>
		/// </example>
		/// <seealso cref="ADM_PolicyHolder"/>
		public bool IsEffectiveForEx(Interop.Adsi.IAdmTop targetObjectArg, string holderObjectTypeArg )
		{
			// Same check as IsEffectiveFor, but the caller names the holder object class.
			return AdmActivityScopeItemHelper.IsEffectiveFor(this, targetObjectArg, holderObjectTypeArg);
		}

        #endregion

        #region IAdmActivityScopeItem2 methods

        /// <summary>
        /// Has no body; it exists only so that the class implements IAdmActivityScopeItem2.
        /// </summary>
        public void PingIAdmActivityScopeItem2() {}

        #endregion
	}
}
