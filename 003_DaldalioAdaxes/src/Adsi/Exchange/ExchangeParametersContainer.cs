/*
 * Base for objects that group named Exchange parameters, tracking a container-level modification
 * flag and a case-sensitive dictionary of ExchangeParameter objects. Loading and saving go through
 * a PropertyListSerializationContext whose property list holds one additional-data object at a
 * time. The container puts each parameter's slice into that slot before the parameter loads or
 * saves. At the end it leaves its own ExchangeParameterContainerAdditionalData there. Derived
 * classes can declare parameters as deferred; these are created on first request by
 * GetParameterSafe, or all at once before a load. The explicit interface members forward to the
 * internal virtual implementations.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;


[Serializable]
public abstract class ExchangeParametersContainer :
    IExchangeParametersContainer, IAdmExchangeParametersContainer
{
    private bool isModificationEnabled;
    private Dictionary<string, ExchangeParameter> parameters =
        new Dictionary<string, ExchangeParameter>(StringComparer.Ordinal);

    protected ExchangeParametersContainer()
    {
        // A virtual property is read from the base constructor, so a derived override runs before
        // the derived constructor body and cannot rely on derived fields being set.
        isModificationEnabled = IsModificationEnabledDefaultValue;
    }


    /// <summary>
    /// Returns false whenever modification is disabled, even if a parameter carries a pending
    /// control code; otherwise it defers to ContainsModificationsCore.
    /// </summary>
    public bool ContainsModifications
    {
        get
        {
            if (!IsModificationEnabled)
                return false;

            return ContainsModificationsCore;
        }
    }

    public virtual bool IsModificationEnabled
    {
        get
        {
            return isModificationEnabled;
        }
        set
        {
            isModificationEnabled = value;
        }
    }


    /// <summary>
    /// Restores the default flag and resets each parameter currently in the dictionary; deferred
    /// parameters not yet created are unaffected.
    /// </summary>
    public virtual void Reset()
    {
        isModificationEnabled = IsModificationEnabledDefaultValue;

        foreach (var kvp in parameters)
        {
            kvp.Value.Reset();
        }
    }

    /// <summary>
    /// Setting every control code to ADS_PROPERTY_NONE makes ContainsModificationsCore false until
    /// a parameter records a new operation.
    /// </summary>
    public virtual void MarkAllParametersAsUnmodified()
    {
        foreach (var kvp in parameters)
        {
            kvp.Value.ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE;
        }
    }

    void IExchangeParametersContainer.AcceptExchangeParametersLoader(IExchangeParametersLoader loader)
    {
        AcceptExchangeParametersLoader(loader);
    }

    void IExchangeParametersContainer.LoadFromPropertyList(PropertyListSerializationContext context)
    {
        LoadFromPropertyList(context);
    }

    void IExchangeParametersContainer.SaveToPropertyList(
        PropertyListSerializationContext context, bool saveModificationsOnly)
    {
        SaveToPropertyList(context, saveModificationsOnly);
    }

    void IExchangeParametersContainer.ResetPropertiesWithoutModifications()
    {
        ResetPropertiesWithoutModifications();
    }

    void IExchangeParametersContainer.ResolveValueReferences(
        ResolveValueReferenceContext context, string targetObjectType, List<string> warnings)
    {
        ResolveValueReferences(context, targetObjectType, warnings);
    }


    internal IDictionary<string, ExchangeParameter> Parameters
    {
        get { return parameters; }
    }

    protected virtual bool IsModificationEnabledDefaultValue
    {
        get { return false; }
    }

    protected virtual bool ContainsModificationsCore
    {
        get
        {
            foreach (var kvp in parameters)
            {
                // Returns true at the first parameter with any pending operation; an empty
                // dictionary yields false.
                if (kvp.Value.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
                    return true;
            }

            return false;
        }
    }

    internal abstract void ResolveValueReferences(
        ResolveValueReferenceContext context, string targetObjectType, List<string> warnings);

    /// <summary>
    /// Copies the flag and replaces values only for keys this container already holds; source keys
    /// missing here are ignored, and keys missing from the source keep their current parameter.
    /// </summary>
    protected virtual void CopyFrom(ExchangeParametersContainer source)
    {
        if (source == null)
            throw new ArgumentNullException("source");

        this.isModificationEnabled = source.IsModificationEnabled;

        foreach (var kvp in source.Parameters)
        {
            if (Parameters.ContainsKey(kvp.Key))
                Parameters[kvp.Key] = kvp.Value;
        }
    }


    internal virtual void AcceptExchangeParametersLoader(IExchangeParametersLoader loader)
    {
    }

    internal void LoadFromPropertyList(PropertyListSerializationContext context)
    {
        // The slot must hold container additional data or null; any other type makes the cast
        // throw InvalidCastException.
        var additionalData = (ExchangeParameterContainerAdditionalData)(
            context.PropertyList.GetAdditionalData());

        try
        {
            LoadFromPropertyList(context, additionalData);
        }
        finally
        {
            // The per-parameter loop overwrites the slot, so the container data is put back even
            // when a parameter load throws, and callers find the same object there afterward.
            context.PropertyList.SetAdditionalData(additionalData);
        }
    }

    internal virtual void LoadFromPropertyList(
        PropertyListSerializationContext context, ExchangeParameterContainerAdditionalData additionalData)
    {
        // Without additional data, the flag keeps its current value.
        if (additionalData != null)
            isModificationEnabled = additionalData.ModificationEnabled;

        // Deferred parameters are created first so that they also receive their saved data in the
        // loop below.
        EnsureAllParametersCreated();

        foreach (var kvp in parameters)
        {
            ExchangeParameterAdditionalData parameterAdditionalData = null;

            // A parameter with no saved entry gets null in the slot, so it never sees data left by
            // the previous parameter.
            if (additionalData != null &&
                additionalData.ChildParameterDataItems.ContainsKey(kvp.Key))
            {
                parameterAdditionalData = additionalData.ChildParameterDataItems[kvp.Key];
            }

            context.PropertyList.SetAdditionalData(parameterAdditionalData);
            kvp.Value.LoadFromPropertyList(context);
        }
    }

    internal void SaveToPropertyList(PropertyListSerializationContext context, bool saveModificationsOnly)
    {
        // Starts from fresh data made by the virtual factory, so a derived container can supply a
        // derived type; the filled object is left in the slot for the caller.
        var additionalData = CreateEmptyAdditionalData();

        SaveToPropertyList(context, saveModificationsOnly, additionalData);

        context.PropertyList.SetAdditionalData(additionalData);
    }

    internal virtual void SaveToPropertyList(
        PropertyListSerializationContext context,
        bool saveModificationsOnly,
        ExchangeParameterContainerAdditionalData additionalData)
    {
        additionalData.ModificationEnabled = IsModificationEnabled;

        // With modification disabled and saveModificationsOnly true, no parameter is written and
        // only the false flag is recorded; with both false, every parameter passes on to
        // ShouldParameterBeSerialized.
        if (IsModificationEnabled || !saveModificationsOnly)
        {
            foreach (var kvp in parameters)
            {
                if (ShouldParameterBeSerialized(kvp.Key, saveModificationsOnly))
                {
                    // The slot is cleared so that what is read back below is only what this
                    // parameter stored; a parameter that stores nothing adds no entry.
                    context.PropertyList.SetAdditionalData(null);
                    kvp.Value.SaveToPropertyList(context, saveModificationsOnly);
                    var parameterAdditionalData = (ExchangeParameterAdditionalData)(
                        context.PropertyList.GetAdditionalData());

                    if (parameterAdditionalData != null)
                    {
                        // The key is stamped as Name because ReadChildElement rebuilds dictionary
                        // keys from that name after an XML round trip.
                        parameterAdditionalData.Name = kvp.Key;
                        additionalData.ChildParameterDataItems.Add(kvp.Key, parameterAdditionalData);
                    }
                }
            }
        }
    }

    internal virtual void ResetPropertiesWithoutModifications()
    {
        foreach (var kvp in Parameters)
        {
            // With container modification disabled, every parameter is reset; when enabled, only
            // parameters whose own ModificationEnabled is false are reset.
            if (!IsModificationEnabled || !kvp.Value.ModificationEnabled)
                kvp.Value.Reset();
        }
    }

    protected virtual bool ShouldParameterBeSerialized(string parameterName, bool saveModificationsOnly)
    {
        return true;
    }

    internal virtual ExchangeParameterContainerAdditionalData CreateEmptyAdditionalData()
    {
        return new ExchangeParameterContainerAdditionalData();
    }

    /// <summary>
    /// Returns the cached parameter, or creates a deferred one and caches it. A name that is
    /// neither present nor deferred, or is deferred but created as null, throws
    /// DirectoryComException. A null name makes TryGetValue throw ArgumentNullException.
    /// </summary>
    internal ExchangeParameter GetParameterSafe(string parameterName)
    {
        ExchangeParameter parameter;

        if (!Parameters.TryGetValue(parameterName, out parameter))
        {
            if (IsParameterDeferred(parameterName))
                parameter = CreateDeferredParameter(parameterName);

            if (parameter == null)
                throw new DirectoryComException(Strings.AdaxesServiceNotSupportFeature, -2147463162);

            Parameters[parameterName] = parameter;
        }

        return parameter;
    }

    internal virtual ExchangeParameter CreateDeferredParameter(string parameterName)
    {
        return null;
    }

    internal virtual void AddParameterNamesForDeferredCreation(IList<string> container)
    {
        // By default, no deferred parameter creation
    }

    internal virtual bool IsParameterDeferred(string parameterName)
    {
        return false;
    }

    /// <summary>
    /// Asks the derived class for deferred names and creates only the missing ones; a null creation
    /// is skipped here rather than thrown as in GetParameterSafe.
    /// </summary>
    private void EnsureAllParametersCreated()
    {
        var list = new List<string>();
        AddParameterNamesForDeferredCreation(list);

        foreach (var name in list)
        {
            if (!this.parameters.ContainsKey(name))
            {
                var parameter = CreateDeferredParameter(name);

                if (parameter != null)
                    this.parameters[name] = parameter;
            }
        }
    }
}
}
