using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// ADM pipelined ScopeItem object.
    /// </summary>
	[ComVisible(true)]
	public class AdmActivityScopeItemPipelined : AdmContainerPipelined, IAdmActivityScopeItem2
    {
        /// <summary>
        /// Creates new AdmActivityScopeItemPipelined.
        /// </summary>
        /// <param name="nonPipelinedObject">Non pipelined scope item.</param>
        public AdmActivityScopeItemPipelined(AdmActivityScopeItem nonPipelinedObject): base(nonPipelinedObject)
        {
        }

        /// <summary>
        /// Gets or sets the base object of the scope item.
        /// </summary>
        public IAdmTop BaseObject
        {
            // The base object is stored as a GUID plus a domain attribute and is resolved from
            // them on each read.
            get
            {
                return AdsiHelper.GetObjectByGuidAndDomainAttributes(this,
                    "adm-ScopeBaseObjectGuid", "adm-ScopeBaseObjectDomain");
            }
            set
            {
                AdsiHelper.SetObjectGuidAndDomainAttributes(this, value,
                    "adm-ScopeBaseObjectGuid", "adm-ScopeBaseObjectDomain");
            }
        }

        /// <summary>
        /// Gets or sets the value that specifies whether the scope item is excluded.
        /// </summary>
        public bool Exclude
        {
            get
            {
                // Throws if the attribute is missing or is not a boolean.
                return (bool)Get("adm-ScopeExclude");
            }
            set
            {
                Put("adm-ScopeExclude", value);
            }
        }

        /// <summary>
        /// Gets or sets the value that specifies scope inheritance mode for scope item.
        /// </summary>
        public ADS_SCOPEENUM Inheritance
        {
            get
            {
                return (ADS_SCOPEENUM) Get("adm-ScopeInheritance");
            }
            set
            {
                // Stored as an integer; the getter casts it back to the enum.
                Put("adm-ScopeInheritance", (int)value);
            }
        }

        /// <summary>
        /// Gets or sets the value that specifies the type of scope item.
        /// </summary>
        public ADM_SCOPEBASEOBJECTTYPE_ENUM Type
        {
            get
            {
                return (ADM_SCOPEBASEOBJECTTYPE_ENUM)Get("adm-ScopeType");
            }
            set
            {
                Put("adm-ScopeType", (int)value);
            }
        }

        /// <summary>
        /// Gets a value that specifies whether this scope item is effective for the provided target object.
        /// </summary>
        /// <param name="targetObjectArg">Target object to check for.</param>
        public bool IsEffectiveFor(IAdmTop targetObjectArg)
        {
            return AdmActivityScopeItemHelper.IsEffectiveFor(this, targetObjectArg, null);
        }

        /// <summary>
        /// Gets a value that specifies whether this scope item is effective for the provided target object.
        /// </summary>
        /// <param name="holderObjectTypeArg">Object type of the object scope is assigned to.</param>
        /// <param name="targetObjectArg">Target object to check for.</param>
        public bool IsEffectiveForEx(IAdmTop targetObjectArg, string holderObjectTypeArg)
        {
            return AdmActivityScopeItemHelper.IsEffectiveFor(this, targetObjectArg, holderObjectTypeArg);
        }

        #region IAdmActivityScopeItem2 Members

        /// <summary>
        /// Empty member required by IAdmActivityScopeItem2.
        /// </summary>
        public void PingIAdmActivityScopeItem2()
        {
        }

        #endregion
    }
}
