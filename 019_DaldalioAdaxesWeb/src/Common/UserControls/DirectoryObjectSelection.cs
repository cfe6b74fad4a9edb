using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Script;

using Stringint = System.Collections.Generic.IDictionary<string, int>;
using ScriptSerializer = System.Web.Script.Serialization.JavaScriptSerializer;

namespace Daldalio.Adaxes.Web.Common.UserControls
{
   /// <summary>
   /// A class to work with a collection of controls selected directory objects.
   /// </summary>
   public sealed class DirectoryObjectSelection
   {
      /// <summary>
      /// Each selected item's Key holds the object path; GetSelectedObjectPaths relies on this.
      /// </summary>
      private IHttpContext context;
      private List<GridViewRowDataItem> selectedItems = new List<GridViewRowDataItem>();

      internal DirectoryObjectSelection(IHttpContext context)
      {
         this.context = context;
      }

      /// <summary>
      /// Gets a value indicating whether the collection is empty.
      /// </summary>
      public bool IsEmpty
      {
         get { return selectedItems.Count == 0; }
      }

      /// <summary>
      /// Clears the selection.
      /// </summary>
      public void Clear()
      {
         selectedItems.Clear();
      }

      /// <summary>
      /// Gets the selected object paths.
      /// </summary>
      /// 
      /// <returns>
      /// An array of selected object paths.
      /// </returns>
      public string[] GetSelectedObjectPaths()
      {
         string[] paths = new string[selectedItems.Count];

         for (int i = 0; i < selectedItems.Count; i++)
         {
            paths[i] = selectedItems[i].Key;
         }

         return paths;
      }

      /// <summary>
      /// Sets the objects to select.
      /// </summary>
      /// <remarks>
      /// Clears the collection prior to the operation.
      /// </remarks>
      /// <param name="directoryObjects">The directory object informations.</param>
      public void SetSelectedObjects(ICollection<DirectoryObjectInfo> directoryObjects)
      {
         if (directoryObjects == null)
         {
            throw new ArgumentNullException("directoryObjects");
         }

         Clear();

         foreach (DirectoryObjectInfo directoryObject in directoryObjects)
         {
            DirectoryGridViewRowDataItem item = new DirectoryGridViewRowDataItem(directoryObject);
            selectedItems.Add(item);
         }
      }

      /// <summary>
      /// Sets the objects to select.
      /// </summary>
      /// <remarks>
      /// Clears the collection prior to the operation.
      /// </remarks>
      /// <param name="directoryObjectPaths">The directory object paths.</param>
      /// <param name="extraPropertiesToFetch">Any additional property names to fetch.</param>
      public void SetSelectedObjects(ICollection<string> directoryObjectPaths, params string[] extraPropertiesToFetch)
      {
         // Null extra properties are allowed; the required property names are always fetched,
         // compared case-insensitively, so "Name" and "name" are fetched once.
         if (directoryObjectPaths == null)
         {
            throw new ArgumentNullException("directoryObjectPaths");
         }

         // Prepare the list of properties to fetch
         HashSet<string> propertiesToFetch = new HashSet<string>(
            DirectoryObjectInfo.RequiredPropertyNames,
            StringComparer.OrdinalIgnoreCase
            );

         if (extraPropertiesToFetch != null)
         {
            propertiesToFetch.UnionWith(extraPropertiesToFetch);
         }

         // Search
         var directoryObjects = DirectoryObjectSearcher.SearchObjects(
            directoryObjectPaths,
            propertiesToFetch,
            null,
            context
            );

         // Treat them as selected
         SetSelectedObjects(directoryObjects);
      }

      /// <summary>
      /// Serializes the selection to a JSON string.
      /// </summary>
      /// <param name="propertiesToSerialize">
      /// The names of the properties to serialize.
      /// </param>
      /// <returns>
      /// A JSON encoded string containing the selected paths and properties.
      /// </returns>
      public string SerializeToJson(ICollection<string> propertiesToSerialize)
      {
         // Only the given property names are written, so the same set must be passed to
         // DeserializeFromJson to read the data back.
         ScriptSerializer serializer = CreateJsonSerializer(propertiesToSerialize);
         return serializer.Serialize(selectedItems);
      }

      /// <summary>
      /// Deserializes the selection from a JSON string.
      /// </summary>
      /// <param name="json">The JSON string.</param>
      /// <param name="propertiesToSerialize">
      /// The names of the properties to expect.
      /// </param>
      public void DeserializeFromJson(string json, ICollection<string> propertiesToSerialize)
      {
         ScriptSerializer serializer = CreateJsonSerializer(propertiesToSerialize);
         var itemsToSerialize = serializer.Deserialize<GridViewRowDataItem[]>(json);
         // Appends to the current selection without clearing it, unlike SetSelectedObjects, so
         // calling this twice duplicates items.
         selectedItems.AddRange(itemsToSerialize);
      }

      private static ScriptSerializer CreateJsonSerializer(ICollection<string> propertiesToSerialize)
      {
         ScriptSerializer serializer = new ScriptSerializer();

         // The converter limits serialization to the named properties.
         var converter = new GridViewRowDataItemScriptConverter(propertiesToSerialize);
         serializer.RegisterConverters(new[] { converter });

         return serializer;
      }
   }
}
