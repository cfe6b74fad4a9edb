using Daldalio.Adaxes.Interop.Adsi.Cache;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an automation object for Exchange custom attributes.
    /// </summary>
    [ComVisible(true),
    Guid("BC6E3502-23BD-4795-A95D-65D4EF687D04"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeCustomAttributes : IAdmExchangeParametersContainer
    {
        /// <summary>
        /// This is the lowest index that GetCustomAttribute, SetCustomAttribute and the
        /// modification-flag methods accept.
        /// </summary>
        int MinIndex
        { get; }

        /// <summary>
        /// This is the highest accepted index. The valid range runs from MinIndex to MaxIndex, both
        /// inclusive.
        /// </summary>
        int MaxIndex
        { get; }

        /// <summary>
        /// This builds the attribute name for indexArg. indexArg must lie between MinIndex and
        /// MaxIndex.
        /// </summary>
        string BuildAttributeName(int indexArg);
        string GetCustomAttribute(int indexArg);
        /// <summary>
        /// Setting a value does not by itself decide whether it is saved. SaveToPropertyList with
        /// saveModificationsOnly honours the per-index modification flag.
        /// </summary>
        void SetCustomAttribute(int indexArg, string valueArg);

        /// <summary>
        /// This is the per-index flag that SaveToPropertyList checks when only modifications are
        /// saved. LoadFromPropertyList ignores it.
        /// </summary>
        bool GetCustomAttributeModificationEnabled(int indexArg);
        void SetCustomAttributeModificationEnabled(int indexArg, bool valueArg);

        /// <summary>
        /// Loads the attribute object from propertyListArg. Ignores value modification flags.
        /// </summary>
        /// <param name="propertyListArg"></param>
        void LoadFromPropertyList(IAdmPropertyList propertyListArg);

        /// <summary>
        /// Saves the attribute object to propertyListArg.
        /// </summary>
        /// <param name="propertyListArg"></param>
        /// <param name="saveModificationsOnly"></param>
        void SaveToPropertyList(IAdmPropertyList propertyListArg, bool saveModificationsOnly);
    }
}
