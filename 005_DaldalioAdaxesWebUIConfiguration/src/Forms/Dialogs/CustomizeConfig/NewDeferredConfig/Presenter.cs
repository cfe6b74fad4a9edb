/*
 * Validates the name typed for a new deferred configuration. The constructor derives the
 * ConfigurationType scope name, loads the IIS site list and registers a single rule under that
 * scope; the view reaches it through GetError. The rule runs its checks in a fixed order and
 * returns the first failure, or null when the name passes all of them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;


///<summary>
///New configuration manager
///</summary>
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig
{
    internal class Presenter : PresenterBase<ViewModel>
    {
        /// <summary>
        /// Case-insensitive, so "Admin" and "admin" count as the same configuration name.
        /// </summary>
        private readonly static StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Matches the first character that is not a word character, hyphen, underscore,
        /// parenthesis or space; e.g. "My.Config" matches at index 2.
        /// </summary>
        private readonly static Regex rx = new Regex(@"[^\w\-_\(\)\ ]", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
        private readonly static CultureInfo ic = CultureInfo.InvariantCulture;
        private string configurationTypeScope;
        private WebsiteInfoItem[] sites;

        public Presenter(ViewModel model) : base(model)
        {
            // Builds vm => vm.ConfigurationType by hand, giving the same scope key the view uses
            // in its control map.
            ParameterExpression vm = Expression.Parameter(typeof(ViewModel), "vm");
            configurationTypeScope = ViewModelBase.GetPropertyName(Expression.Lambda<Func<ViewModel, object>>(Expression.Property(vm, typeof(ViewModel).GetMethod("get_ConfigurationType")), vm));
            sites = new WebsiteInfoItem[0];

            sites = AuthSettingIISHelper.GetSiteInfos();

            // The only registered rule, so every error comes from the ConfigurationType scope.
            Rules.Add(configurationTypeScope, ValidateConfigurationType);

            base.Model.PropertyChanged += UpdateModel;
        }

        private IErrorInfo ValidateConfigurationType(string scope)
        {
            if (Model == null)
            {
                return null;
            }
            // Null is treated as empty, and lookups use the trimmed text.
            var configTypeTrim = (Model.ConfigurationType ?? "").Trim();
            if (string.IsNullOrEmpty(configTypeTrim.Trim()))
            {
                return ErrorInfo.CreateError(scope, Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources.Strings.UnspecifiedParameterWarningCaptionText, Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources.Strings.UnspecifiedParameterWarningText);
            }

            var deferredConfigs = Model.DeferredConfigs;
            var configs = Model.ConfigInfos;
            // Names listed as deferred skip the already-exists check; if DeferredConfigs holds
            // "Helpdesk", typing "helpdesk" passes on to the character check.
            if (deferredConfigs == null || !deferredConfigs.Contains(configTypeTrim, cmp))
            {
                // Errors only when the name matches a known configuration that the manager returns
                // and whose site id is one of the loaded IIS sites.
                ConfigInfoItem configInfo = configs.FirstOrDefault(c => cmp.Equals(c.Type, configTypeTrim));
                if (configInfo != null)
                {
                    WebInterfaceConfiguration exists = WebInterfaceConfigurationManager.Instance.GetConfiguration(configInfo.Type);
                    if (exists != null)
                    {
                        long id = exists.GetSiteId();
                        if (sites.Any(s => s.Id == id))
                        {
                            return ErrorInfo.CreateError(scope, Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources.Strings.AlreadyExistsWarningCaptionText, Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources.Strings.AlreadyExistsWarningText);
                        }
                    }
                }
            }

            // Checked on the untrimmed text, and match.Index is passed on so the error can point
            // at the offending character.
            Match match = rx.Match(Model.ConfigurationType ?? "");
            if (match.Success)
            {
                return TextboxErrorInfo.CreateError(scope, Configuration.Resources.Strings.InvalidWebUINameWarningCaptionText, Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources.Strings.InvalidNameWarningText, match.Index);
            }

            // A non-empty path means an existing file blocks this name; the message shows both the
            // name and the path.
            string preventingFilePath = Helper.GetPreventingFilePath(configTypeTrim);
            if (!string.IsNullOrEmpty(preventingFilePath))
            {
                return ErrorInfo.CreateError(scope, Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources.Strings.AlreadyExistsWarningCaptionText, string.Format(ic, Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources.Strings.FileAlreadyExistsWarningText, configTypeTrim, preventingFilePath));
            }

            // Last, the general file-name rules; their error is returned unchanged.
            IErrorInfo fileError = FileNameValidator.GetError(scope, configTypeTrim);
            if (fileError != null)
            {
                return fileError;
            }

            return null;
        }

        private void UpdateModel(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
