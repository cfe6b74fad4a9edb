using System;
using System.Configuration;
using System.Web;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Edit adapter for groupType attribute.
    /// </summary>
    public class GroupTypeEditorAdapter : IValueEditorAdapter
    {

        #region IValueEditorAdapter Members

        /// <summary>
        /// Creates an editor control.
        /// </summary>
        /// <param name="context">Edit context.</param>
        /// <returns>Editor control.</returns>
        public WebControl CreateEditor(ValueEditContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            GroupTypeEditor editor = new GroupTypeEditor();

            // An unbound object means the group is being created.
            editor.IsGroupBeingCreated = !context.IsObjectBound;

            IHttpContext current = HttpContextImpl.GetCurrent(HttpContext.Current);

            ManagedDomainCache cache = new ManagedDomainCache(current);
            // This check is used to flag groups whose domain runs at the Windows 2000 mixed
            // functional level. The domain is looked up through ManagedDomainCache.
            editor.IsGroupDomainInMixedMode =
               cache.GetDomain(context.ObjectDomain).Mode == ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED;
            return editor;
        }

        /// <summary>
        /// Gets value of edit control.
        /// </summary>
        /// <param name="editor">Editor.</param>
        /// <returns>Returns value of editor.</returns>
        public object GetValue(WebControl editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            GroupTypeEditor groupTypeEditor =
                ValueProcessorHelper.EnsureParemeterIsCorrectType<GroupTypeEditor>(editor);

            return (int)groupTypeEditor.Value;
        }

        /// <summary>
        /// Gets flag bitmask of value.
        /// </summary>
        /// <returns>Bitmask value.</returns>
        public int GetValueMaskFlags(WebControl editor)
        {
            // Only the scope and security bits belong to this editor. The mask tells callers which
            // bits of groupType the value may change. The unchecked cast is needed because the
            // security-enabled flag is the sign bit of a 32-bit int.
            return unchecked((int)(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP |
                ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_LOCAL_GROUP |
                ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP |
                ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED));
        }

        /// <summary>
        /// Sets value of edit control.
        /// </summary>
        /// <param name="editor">Editor.</param>
        /// <param name="value">Value.</param>
        public void SetValue(WebControl editor, object value)
        {
            // The value must already be an int. It is cast to the group type enum without range
            // checks.
            GroupTypeEditor gropuTypeEditor =
                 ValueProcessorHelper.EnsureParemeterIsCorrectType<GroupTypeEditor>(editor);

            gropuTypeEditor.Value = (ADS_GROUP_TYPE_ENUM)
                ValueProcessorHelper.EnsureParemeterIsCorrectType<int>(value);
        }

        /// <summary>
        /// Parses the configuration options.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        /// <returns>Options.</returns>
        ValueEditorConfigurationOptions IValueEditorAdapter.ParseConfigurationOptions(KeyValueConfigurationCollection parameters)
        {
            // This editor has no configurable options, so Configure below receives null and does
            // nothing.
            return null;
        }

        /// <summary>
        /// Configures the specified editor.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="options">The options.</param>
        void IValueEditorAdapter.Configure(WebControl editor, ValueEditorConfigurationOptions options)
        {
        }

        #endregion // IValueEditorAdapter Members
    }
}
