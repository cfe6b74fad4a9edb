/*
 * Gets and sets named per-user properties as strings, nullable booleans, or XML or JSON serialized
 * values. ReadProperties and WriteProperties are separate calls, and GetAllPropertyNames lists the
 * names.
 */
namespace Daldalio.Adaxes.Web.Core.Directory
{
    public interface IUserOwnProperties
    {
        string GetStringProperty(string propertyName);

        /// <summary>
        /// Returns bool?, so null is possible as well as true and false.
        /// </summary>
        bool? GetBoolProperty(string propertyName);

        T GetXmlSerializedProperty<T>(string propertyName);

        T GetJsonSerializedProperty<T>(string propertyName);

        void SetProperty(string propertyName, string propertyValue);

        void SetProperty(string propertyName, bool? propertyValue);

        void SetXmlSerializedProperty<T>(string propertyName, T propertyValue);

        void SetJsonSerializedProperty<T>(string propertyName, T propertyValue);

        string[] GetAllPropertyNames();

        void ReadProperties();

        void WriteProperties();
    }
}
