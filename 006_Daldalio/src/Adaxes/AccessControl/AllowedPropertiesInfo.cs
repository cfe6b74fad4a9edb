namespace Daldalio.Adaxes.AccessControl;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
/// <summary>
/// Provides information about properties which are allowed to be modified.
/// </summary>
internal class AllowedPropertiesInfo {
    private readonly IServiceDirectorySchema serviceSchema;
    private bool areAllAllowed;
    /// <summary>
    /// Property and class names are case-insensitive, following directory schema naming, so lookups
    /// must use the same comparer.
    /// </summary>
    private readonly HashSet<string> allowedForAllObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, AllowedPropertiesForObjectTypeInfo> objectTypes = new Dictionary<string, AllowedPropertiesForObjectTypeInfo>(StringComparer.OrdinalIgnoreCase);
    private HashSet<string> implicitlyAllowedProperties;
    public AllowedPropertiesInfo(IServiceDirectorySchema serviceSchema) {
        this.serviceSchema = serviceSchema;
    }
    public void SetAllAreAllowed() {
        this.areAllAllowed = true;
    }
    public void AddAllowedProperty(Guid propertyGuid) {
        var propertyName = this.GetPropertyName(propertyGuid);
        // GUIDs the schema cannot resolve are silently ignored, so an ACE for an unknown property
        // or class grants nothing.
        if (propertyName == null) {
            return;
        }
        this.allowedForAllObjectTypes.Add(propertyName);
    }
    public void AddAllowedPropertyForObjectType(Guid propertyGuid, Guid objectTypeGuid) {
        var propertyName = this.GetPropertyName(propertyGuid);
        if (propertyName == null) {
            return;
        }
        var objectTypeName = this.GetObjectTypeName(objectTypeGuid);
        if (objectTypeName == null) {
            return;
        }
        this.GetObjectTypeInfo(objectTypeName, createIfNotExist: true).AllowedProperties.Add(propertyName);
    }
    public void SetAllAreAllowedForObjectType(Guid objectTypeGuid) {
        var objectTypeName = this.GetObjectTypeName(objectTypeGuid);
        if (objectTypeName == null) {
            return;
        }
        this.GetObjectTypeInfo(objectTypeName, createIfNotExist: true).AreAllAllowed = true;
    }
    public bool IsAnyPropertyAllowed() {
        if (this.areAllAllowed) {
            return true;
        }
        // Any property allowed for all types, or any per-type entry with content, counts; this
        // check does not look at the schema.
        if (this.allowedForAllObjectTypes.Count > 0) {
            return true;
        }
        foreach (var objectTypePair in this.objectTypes) {
            if (objectTypePair.Value.AreAllAllowed ||
                objectTypePair.Value.AllowedProperties.Count > 0) {
                return true;
            }
        }
        return false;
    }
    public bool IsPropertyAllowed(string propertyName) {
        if (this.areAllAllowed) {
            return true;
        }
        if (this.allowedForAllObjectTypes.Contains(propertyName)) {
            return true;
        }
        // A property allowed for any single type counts as allowed here regardless of which type
        // the caller means; use IsPropertyOfObjectTypeAllowed when the type matters.
        foreach (var objectTypePair in this.objectTypes) {
            if (objectTypePair.Value.AllowedProperties.Contains(propertyName)) {
                return true;
            }
        }
        // The union of all properties of the "all allowed" types is built lazily and cached once.
        // Any type added or marked all-allowed after the first call is not reflected, so every
        // Add/Set call must come before the first IsPropertyAllowed call.
        if (this.implicitlyAllowedProperties == null) {
            this.implicitlyAllowedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var objectTypePair in this.objectTypes) {
                if (objectTypePair.Value.AreAllAllowed) {
                    var allProperties = this.GetAllPropertiesOfObjectType(objectTypePair.Key);
                    foreach (var property in allProperties) {
                        this.implicitlyAllowedProperties.Add(property);
                    }
                }
            }
        }
        if (this.implicitlyAllowedProperties.Contains(propertyName)) {
            return true;
        }
        return false;
    }
    public bool IsAnyPropertyOfObjectTypeAllowed(string objectType) {
        if (this.areAllAllowed) {
            return true;
        }
        var typeInfo = this.GetObjectTypeInfo(objectType, createIfNotExist: false);
        if (typeInfo != null &&
            (typeInfo.AreAllAllowed || typeInfo.AllowedProperties.Count > 0)) {
            return true;
        }
        // Globally allowed properties count for this type only if the type's schema actually
        // contains at least one of them; for example, allowing only "mail" does not make a type
        // without "mail" count.
        if (this.allowedForAllObjectTypes.Count > 0) {
            var allProperties = this.GetAllPropertiesOfObjectType(objectType);
            foreach (var property in allProperties) {
                if (this.allowedForAllObjectTypes.Contains(property)) {
                    return true;
                }
            }
        }
        return false;
    }
    public bool IsPropertyOfObjectTypeAllowed(string propertyName, string objectType) {
        if (this.areAllAllowed) {
            return true;
        }
        if (this.allowedForAllObjectTypes.Contains(propertyName)) {
            return true;
        }
        var typeInfo = this.GetObjectTypeInfo(objectType, createIfNotExist: false);
        // Unlike IsAnyPropertyOfObjectTypeAllowed, this does not consult the schema; an "all
        // allowed" type allows any name passed in, even one not defined for that type.
        if (typeInfo != null &&
            (typeInfo.AreAllAllowed || typeInfo.AllowedProperties.Contains(propertyName))) {
            return true;
        }
        return false;
    }
    private ISet<string> GetAllPropertiesOfObjectType(string objectTypeName) {
        var attributes = this.serviceSchema.GetQueries().CollectAttributes(
            objectTypeName,
            QueryAttributeOptions.GetEverything |
            QueryAttributeOptions.GetEverything |
            QueryAttributeOptions.GetEverything |
            QueryAttributeOptions.GetEverything
            );
        return attributes;
    }
    private AllowedPropertiesForObjectTypeInfo GetObjectTypeInfo(string objectType, bool createIfNotExist) {
        // Lookups with createIfNotExist false never add entries, so queries leave the per-type map
        // unchanged.
        if (!this.objectTypes.TryGetValue(objectType, out var typeInfo)) {
            if (!createIfNotExist) {
                return null;
            }
            typeInfo = new AllowedPropertiesForObjectTypeInfo();
            this.objectTypes.Add(objectType, typeInfo);
        }
        return typeInfo;
    }
    private string GetPropertyName(Guid propertyGuid) {
        return this.serviceSchema.TryGetAttributeType(propertyGuid)?.Name;
    }
    private string GetObjectTypeName(Guid objectTypeGuid) {
        return this.serviceSchema.GetObjectClass(objectTypeGuid)?.Name;
    }
    internal class AllowedPropertiesForObjectTypeInfo {
        private readonly HashSet<string> allowedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private bool areAllAllowed;
        public bool AreAllAllowed {
            get {
                return this.areAllAllowed;
            }
            set {
                this.areAllAllowed = value;
            }
        }
        public HashSet<string> AllowedProperties {
            get {
                return this.allowedProperties;
            }
        }
    }
}
/// <summary>
/// Contains base implementation of <see cref="ICommandChecker" /> interface.
/// </summary>
public abstract class BaseCommandChecker : ICommandChecker {
    #region Protected methods
    /// <summary>
    /// Determines whether the command can or shouldn't be checked by the current
    /// instance of <see cref="ICommandChecker" /> object.
    /// </summary>
    /// <param name="command">The command which is to be checked.</param>
    /// <returns>true if the command should be checked; otherwise, false.</returns>
    protected abstract bool CanCheck(ICommand command);
    /// <summary>
    /// Does post-processing after the command has been checked.
    /// </summary>
    /// <param name="command">The checked command.</param>
    protected abstract void Postprocess(ICommand command);
    /// <summary>
    /// Does pre-processing before the command is checked.
    /// </summary>
    /// <param name="command">The command which is to be checked.</param>
    protected abstract void Preprocess(ICommand command);
    #endregion
    #region ICommandChecker Members
    /// <summary>
    /// By default, checkers skip commands that come from the service itself; derived classes
    /// override the protected property to include them.
    /// </summary>
    bool ICommandChecker.ShouldCheckCommandFromService {
        get {
            return this.ShouldCheckCommandFromService;
        }
    }
    bool ICommandChecker.CanCheck(ICommand command) {
        return this.CanCheck(command);
    }
    void ICommandChecker.Postprocess(ICommand command) {
        this.Postprocess(command);
    }
    void ICommandChecker.Preprocess(ICommand command) {
        this.Preprocess(command);
    }
    #endregion
    #region Protected properties
    /// <summary>
    /// Determines whether specifies that the command from service should be checked.
    /// </summary>
    protected virtual bool ShouldCheckCommandFromService {
        get {
            return false;
        }
    }
    #endregion
    #region Protected static helper methods
    /// <summary>
    /// Sets the specified command state to failed and adds the specified exception
    /// to the command's execution log.
    /// </summary>
    /// <param name="command">The command to be failed.</param>
    /// <param name="exception">The exception occurred while processing the command.
    /// It is to be added to the specified command's execution log.</param>
    protected static void FailCommand(
            ICommand command, System.Runtime.InteropServices.ExternalException exception) {
        if (command == null) {
            throw new ArgumentNullException("command");
        }
        if (exception == null) {
            throw new ArgumentNullException("exception");
        }
        // The state is set before the log entry is added, so the command is marked failed even if
        // adding the log entry throws.
        command.State = Interop.OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
        command.ExecutionLog.Add(new AdmExecutionLogEntry(
            exception.ErrorCode,
            MessageType.Error,
            exception.Message,
            AccessControlCommandProcessor.Name));
    }
    /// <summary>
    /// Sets the specified command state to failed and creates and adds an access denied
    /// exception to the command's execution log.
    /// </summary>
    /// <param name="command">The command to be failed.</param>
    protected static void FailCommandWithAccessDenied(ICommand command) {
        Adsi.Exceptions.DirectoryComException accessDeniedComException =
            new Adsi.ComExceptionBuilder(Interop.ComHresult.FromWin32(5), null).CreateException();
        BaseCommandChecker.FailCommand(command, accessDeniedComException);
    }
    /// <summary>
    /// Determines whether the target object is the current user.
    /// </summary>
    /// <param name="command">The command to check.</param>
    /// <returns>true if the target object is the current user; otherwise, false.
    /// </returns>
    protected static bool IsTargetObjectCurrentUser(ICommand command) {
        Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNull(command, "command");
        // This compares the caller's own token identity with the target object; it is meant for
        // self-service rules such as editing one's own account.
        return command.ClientContext.AccessToken.UserInfo.IsSameObject(command.TargetObject);
    }
    #endregion
}
