/*
 * Provides a dialog-backed text box for choosing a security principal, storing a SID string as its
 * value while showing a readable name. DialogPage, Domain and SearchOnlyInDomainForest are kept in
 * view state and exposed to the client script component. The display name is resolved lazily from
 * Value through GetObjectFullName and cached until Value changes to a different string, compared
 * case-insensitively. A postback value is parsed as a JSON array of bytes and turned back into SID
 * string form by ConvertPostBackValue.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.Utils;
using Res = Resources.ManageDirectoryStrings;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
    /// <summary>
    /// Principal editor control for selecting a security principal.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [ClientScriptComponentType("Daldalio.Adaxes.PrincipalEditorControl")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ManageDirectory/PrincipalEditorControl.js")]
    public class PrincipalEditor : DialogTextBox
    {
        /// <summary>
        /// Cached readable name for the current Value; null or empty means it must be resolved
        /// again.
        /// </summary>
        private string displayValue;

        [ClientProperty]
        [ClientPropertyName("dialogPage")]
        [RequiredProperty]
		[UrlProperty]
		[DefaultValue("")]
		public string DialogPage
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("DialogPage", String.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("DialogPage", value);
			}
		}

		[ClientProperty]
		[ClientPropertyName("domain")]
		[DefaultValue("")]
		public string Domain
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("Domain", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("Domain", value);
            }
        }

		[ClientProperty]
		[ClientPropertyName("searchOnlyInDomainForest")]
		[DefaultValue(false)]
		public bool SearchOnlyInDomainForest
		{
			get
			{
				return ViewStateAccessor.GetValue<bool>("SearchOnlyInDomainForest", false);
			}
			set
			{
				ViewStateAccessor.SetValue<bool>("SearchOnlyInDomainForest", value);
			}
		}

		protected override string DisplayValue
        {
            get
            {
                // An empty cache triggers resolution; when the name cannot be resolved, the SID
                // string itself is cached as the display value.
                if (string.IsNullOrEmpty(displayValue))
                {
                    if (string.IsNullOrEmpty(Value))
                    {
                        return string.Empty;
                    }

                    displayValue = GetObjectFullName(Value, Context);
                }

                return displayValue;
            }
        }

        public override string Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // The old value is read through the getter before assigning, so both sides of the
                // comparison come from the base-stored value.
                string oldValue = Value;
                
                base.Value = value;
                
                // Only a real change clears the cache, so assigning the same SID in different
                // letter case keeps the resolved name.
                if (!StringComparer.OrdinalIgnoreCase.Equals(oldValue, Value))
                {
                    displayValue = null;
                }
            }
        }

        /// <summary>
        /// Resolves in order: input that is not a valid SID is returned unchanged, then World,
        /// Authenticated Users and Self map to localized names, and otherwise the SID is bound
        /// through the Adaxes provider and its full name is read.
        /// </summary>
        public static string GetObjectFullName(string sidSddl, HttpContext context)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sidSddl, "sidSddl");

            if(context == null)
            {
                throw new ArgumentNullException("context");
            }

            Sid sid;
            try
            {
                sid = new Sid(sidSddl);
            }
            catch (ArgumentException)
            {
                // Input that is not a valid SID is shown as is instead of failing the page.
                return sidSddl;
            }

            if (sid.IsWellKnown(System.Security.Principal.WellKnownSidType.WorldSid))
            {
                return Res.Everyone;
            }

            if (sid.IsWellKnown(System.Security.Principal.WellKnownSidType.AuthenticatedUserSid))
            {
                return Res.AuthenticatedUsers;
            }

            if (sid.IsWellKnown(System.Security.Principal.WellKnownSidType.SelfSid))
            {
                return Res.Self;
            }

            ExecutionContext execContext = ExecutionContext.Create(context);

            Interop.Adsi.IAdmTop obj;
            try
            {
                // Binds by SID with no server part, using the current user's credential.
                obj = AdmObjectFactory.GetObject<Interop.Adsi.IAdmTop>(
                    new AdsPath("Adaxes", (string)null, sid),
                    execContext.CurrentUser.Identity.Credential,
                    0);

                return AdsiHelper.GetObjectFullName(new AdsPath(obj.ADsPath));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Any COM error from binding or reading the path falls back to the raw SID string.
                return sidSddl;
            }
        }

        protected override string ConvertPostBackValue(string value)
        {
            // An empty postback clears the selection.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            else
            {
                try
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    System.Collections.Generic.List<byte> deserialized = serializer.Deserialize<System.Collections.Generic.List<byte>>(value);
                    // The byte list is parsed from offset 0 as a binary SID and returned in its
                    // string form.
                    Sid sid = new Sid(deserialized.ToArray(), 0);
                    return sid.ToString();
                }
                catch (ArgumentException)
                {
                    // When parsing raises ArgumentException, the posted text is kept as the value.
                    return value;
                }
            }
        }
    }
}
