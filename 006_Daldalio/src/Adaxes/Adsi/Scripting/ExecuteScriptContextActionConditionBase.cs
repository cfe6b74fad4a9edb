using System;
using System.Net;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Scripting;

/// <summary>
/// Context for scripts run as business rule actions or conditions. It exposes the target object,
/// the action and its arguments, and lets the script edit the pending property changes and
/// password.
/// </summary>
public class ExecuteScriptContextActionConditionBase : ExecuteScriptContextBase
{
    /// <summary>
    /// ADSI error returned by the property list Item call when the property is absent from the
    /// pending changes.
    /// </summary>
    private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

    private IAdmAction action;
    private IAdmTop targetObject;
    private readonly IAdmArguments args;

    public ExecuteScriptContextActionConditionBase(
        IAdmTop targetObject, IAdmAction action, ClientContext clientContext, NetworkCredential runAs)
        : base(clientContext, runAs)
    {
        // The target is required. The action may be null in contexts that have no operation, and
        // the members below treat that case separately.
        this.targetObject = targetObject ?? throw new ArgumentNullException("targetObject");
        this.action = action;
        this.args = GetArgumentsFromAction(action);
    }

    protected override ExecuteScriptCloudServicesBase CreateCloudServices()
    {
        return new ExecuteScriptActionConditionCloudServices(
            this, AzureADAuthClient.Instance, M365TenantManager.Instance);
    }

    /// <summary>
    /// Intentionally does nothing and does not call the base, so this context skips the base
    /// post-execution tasks. ExecuteScriptContext overrides it again.
    /// </summary>
    internal override void PerformPostExecutionTasks() { }

    private const string contextVariableName = "Context";
    internal override string GetContextVariableName() { return contextVariableName; }

    public new ExecuteScriptActionConditionCloudServices CloudServices => (ExecuteScriptActionConditionCloudServices)base.CloudServices;

    /// <summary>
    /// Represents an action that should be executed by the current operation.
    /// </summary>
    /// <exception cref="InvalidOperationException">Thrown if the Action property is not specified due to the inappropriate execution context.</exception>
    public IAdmAction Action
    {
        set { action = value; }
        get
        {
            if (action == null)
            {
                throw new InvalidOperationException(Strings.ErrorActionNotAvailabalContext);
            }
            else
            {
                return action;
            }
        }
    }

    /// <summary>
    /// Represents the object being processed by the current operation.
    /// </summary>
    public IADs TargetObject
    {
        // Any value assigned here must implement IAdmTop, or the cast throws.
        set { targetObject = (IAdmTop)value; }
        get { return targetObject; }
    }

    /// <summary>
    /// Represents the arguments passed into the current operation. Can be null.
    /// </summary>
    public IAdmArguments Arguments
    {
        get { return this.args; }
    }

    /// <summary>
    /// Gets the Office 365 administrative credential for the specified object's Office 365 tenant.
    /// </summary>
    /// <remarks>
    /// This method is deprecated and should not be used.
    /// </remarks>
    [Obsolete("Use methods of CloudServices property instead of this method.")]
    public new object GetOffice365Credential()
    {
        return GetOffice365Credential(this.targetObject);
    }

    #region Methods for manipulating the modified values of the action.

    /// <summary>
    /// Specifies whether the specified property has been changed or set by the action.
    /// </summary>
    /// <param name="propertyName">The name of the property that must be checked.</param>
    /// <returns>Returns True if the property has been changed by the action; otherwise returns False.</returns>
    public Boolean IsPropertyModified(String propertyName)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
        if (this.action == null)
        {
            return false;
        }
        var setPropertiesAction = this.action as IAdmSetPropertiesAction;
        if (setPropertiesAction == null)
        {
            return false;
        }
        try
        {
            // Any COM failure counts as "not modified", including failures other than a missing
            // property.
            return ((IADsPropertyEntry)((IADsPropertyList)setPropertiesAction.PropertyList).Item(propertyName)).ControlCode !=
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE;
        }
        catch (COMException)
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the first of the list of the modified values for the property.
    /// </summary>
    /// <param name="propertyName">The name of the property for which the modification values are retrieved.</param>
    /// <returns>Returns the first of the list of the modified values for the property.</returns>
    public object GetModifiedPropertyValue(String propertyName)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
        var values = GetModifiedPropertyValues(propertyName);
        if (values == null || values.Length == 0)
        {
            return null;
        }
        return values[0];
    }

    /// <summary>
    /// Returns the list of the modified values for the property.
    /// </summary>
    /// <param name="propertyName">The name of the property for which the modification values are retrieved.</param>
    /// <returns>Returns the list of the modified values for the property.</returns>
    public object[] GetModifiedPropertyValues(String propertyName)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
        if (this.action == null)
        {
            return null;
        }
        var setPropertiesAction = this.action as IAdmSetPropertiesAction;
        if (setPropertiesAction == null)
        {
            return null;
        }

        try
        {
            IADsPropertyEntry modifiedPropertyEntry = (IADsPropertyEntry)((IADsPropertyList)setPropertiesAction.PropertyList).Item(propertyName);
            // Only append, update and delete entries report values. Clear and other control codes
            // report null, the same as an unmodified property.
            if ((modifiedPropertyEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND) &&
                (modifiedPropertyEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE) &&
                (modifiedPropertyEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE))
            {
                return null;
            }

            Object[] values = AdsPropertyEntry.ExtractRawValues<Object>(modifiedPropertyEntry);
            if (values.Length == 0)
            {
                return null;
            }
            return values;
        }
        catch (COMException ce)
        {
            // Only a missing property maps to null. Other COM errors are rethrown, unlike
            // IsPropertyModified.
            if (ce.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
            {
                return null;
            }
            throw;
        }
    }

    /// <summary>
    /// Sets the specified property to be modified to the specified value.
    /// </summary>
    /// <param name="propertyName">The name of the property for which the modification value is to be set.</param>
    /// <param name="propertyValue">The new value for the property.</param>
    public void SetModifiedPropertyValue(String propertyName, Object propertyValue)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
        // A null value is turned into a clear of the property, not into a single null value.
        SetModifiedPropertyValues(propertyName, propertyValue == null ? null : new Object[] { propertyValue });
    }

    /// <summary>
    /// Sets the specified property to be modified to the specified list of values.
    /// </summary>
    /// <param name="propertyName">The name of the property for which the modification values are to be set.</param>
    /// <param name="propertyValues">The new values for the property.</param>
    public void SetModifiedPropertyValues(String propertyName, Object[] propertyValues)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
        if (this.action == null)
        {
            throw new InvalidOperationException(AdsiStrings.ErrorModifyPropertyNoAction);
        }
        var setPropertiesAction = this.action as IAdmSetPropertiesAction;
        if (setPropertiesAction == null)
        {
            throw new InvalidOperationException(AdsiStrings.ErrorModifyPropertyIncorrectAction);
        }

        AdsPropertyEntry newPropertyEntry;
        // A null or empty array records a clear. Otherwise the ADS type is inferred from the first
        // element only, so every element is expected to share that type.
        if ((propertyValues == null) || (propertyValues.Length == 0))
        {
            newPropertyEntry = new AdsPropertyEntry(
                propertyName, ADSTYPEENUM.ADSTYPE_UNKNOWN,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, null);
        }
        else
        {
            var type = AdsType.GetAdsType(propertyValues[0]);
            newPropertyEntry = new AdsPropertyEntry(propertyName, type.Type, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, propertyValues);
        }

        ((IADsPropertyList)setPropertiesAction.PropertyList).PutPropertyItem(newPropertyEntry);
    }

    #endregion Methods for manipulating the modified values of the action.

    /// <summary>
    /// Determines whether the password is changed by the action being executed.
    /// </summary>
    /// <returns>True if the password is being to changed; otherwise false.</returns>
    public Boolean IsPasswordChanged()
    {
        if (this.action == null)
        {
            return false;
        }
        // Any reset-password action counts as a change, even when no password has been supplied
        // yet.
        if (this.action is IAdmResetPasswordAction)
        {
            return true;
        }
        return IsPropertyModified("unicodePwd");
    }

    /// <summary>
    /// Gets the password as it is being set by the action being executed.
    /// </summary>
    /// <returns>Returns the password in plain text; null if the password is not being set.</returns>
    public String GetNewPassword()
    {
        if (this.action == null)
        {
            return null;
        }

        // The concrete class is matched here, not the interface that IsPasswordChanged uses. An
        // explicit password takes precedence over a generated one.
        var resetPasswordAction = this.action as ResetPasswordAction;
        if (resetPasswordAction != null)
        {
            if (!String.IsNullOrEmpty(resetPasswordAction.Password))
            {
                return resetPasswordAction.Password;
            }
            return resetPasswordAction.GetGeneratedPassword(true);
        }
        // Passwords in pending property changes are stored as unicodePwd bytes. A non-byte value
        // yields null.
        var pwdAsObject = GetModifiedPropertyValue("unicodePwd");
        if (pwdAsObject == null)
        {
            return null;
        }
        var pwdAsByteArray = pwdAsObject as Byte[];
        if (pwdAsByteArray == null)
        {
            return null;
        }
        return AdsiConvert.ConvertPasswordFromUnicodePwd(pwdAsByteArray);
    }

    /// <summary>
    /// Sets the password for the target object.
    /// </summary>
    /// <param name="value">The new password for the target object.</param>
    public void SetNewPassword(String value)
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }
        if (this.action == null)
        {
            throw new InvalidOperationException(AdsiStrings.ErrorSetNewPassword);
        }
        var resetPasswordAction = this.action as IAdmResetPasswordAction;
        if (resetPasswordAction != null)
        {
            resetPasswordAction.Password = value;
            return;
        }
        var setPropertiesAction = this.action as IAdmSetPropertiesAction;
        if (setPropertiesAction != null)
        {
            // The plain-text password is encoded to the unicodePwd byte form, which is the same
            // form GetNewPassword decodes.
            SetModifiedPropertyValue("unicodePwd", AdsiConvert.ConvertPasswordToUnicodePwd(value));
            return;
        }
        throw new InvalidOperationException(AdsiStrings.ErrorSetNewPassword);
    }

    /// <summary>
    /// Sends an SMS message with the given text to the specified mobile number.
    /// </summary>
    /// <param name="mobileNumber">The recipient of the SMS message.</param>
    /// <param name="smsText">The text of the SMS message.</param>
    public void SendSms(String mobileNumber, String smsText)
    {
        SendSms(mobileNumber, smsText, this.targetObject);
    }

    /// <summary>
    /// Gets the string representation of the parameter of the action, as it was typed using the Management Console.
    /// </summary>
    /// <param name="paramName">The name of the parameter, as it was specified on the Management Console.</param>
    /// <returns>The string representation of the parameter.</returns>
    public String GetParameterValue(String paramName)
    {
        return GetParameterValue(paramName, false);
    }

    /// <summary>
    /// Gets the string representation of the parameter of the action, as it was typed using the Management Console.
    /// </summary>
    /// <param name="paramName">The name of the parameter, as it was specified on the Management Console.</param>
    /// <returns>The string representation of the parameter as a value to be inserted into the LDAP filter.</returns>
    public String GetParameterValue(String paramName, bool valueForLdapFilter)
    {
        // A context without custom command arguments returns an empty string, not null.
        if (this.args == null)
        {
            return String.Empty;
        }
        return this.args.GetParameterValue(
            paramName, valueForLdapFilter ? ADM_VALUETARGET_ENUM.ADM_VALUETARGET_SEARCHFILTER : ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
    }

    /// <summary>
    /// Only custom command actions carry arguments, so every other action gives null.
    /// </summary>
    private static IAdmArguments GetArgumentsFromAction(IAdmAction action)
    {
        var customAction = action as IAdmCustomCommandAction;
        return customAction == null ? null : customAction.Arguments;
    }
}
