using System.ComponentModel;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
    /// <summary>
    /// Represents an object that can be used for editing password values.
    /// </summary>
    public interface IPasswordEditor : IWebControl
    {
        /// <summary>
        /// Gets or sets a value indicating whether a "Generate random password" link
        /// is visible on the control.
        /// </summary>
        [DefaultValue(false)]
        [Category("Appearance")]
        bool IsGenerateLinkVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a "Zoom In" link
        /// is visible on the control.
        /// </summary>
        [DefaultValue(false)]
        [Category("Appearance")]
        bool IsSpellOutLinkVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a "Show Password Policy" link
        /// is visible on the control.
        /// </summary>
        [DefaultValue(false)]
        [Category("Appearance")]
        bool IsPasswordPolicyLinkVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the control is read-only.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        bool ReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the path of a target object to which a new password should be set.
        /// </summary>
        [DefaultValue("")]
        [Category("Data")]
        string TargetObjectPath { get; set; }

        /// <summary>
        /// Gets or sets a password value in the editor.
        /// </summary>
        [DefaultValue("")]
        [Category("Appearance")]
        string Value { get; set; }
    }
}
