/*
 * Converts TreeViewNodeInfo to and from the dictionary form used by JavaScriptSerializer, one node
 * at a time. Serialize writes all seven keys and leaves the child Nodes collection to the
 * serializer. Deserialize requires Text, reads the other keys when present and asks the serializer
 * to convert the child nodes. With this converter registered, nesting is handled by the serializer
 * calling back into it for each level. The key names in the constants must match in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;

using Daldalio.Adaxes.Web.ManageDirectory;

using StringsResources = Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Controls
{
    /// <summary>
    /// Serializes <see cref="TreeViewNodeInfo"/> to JSON object and deserializes it back.
    /// Note, that number of nested nodes is limited by <see cref="JavaScriptSerializer"/>'s recursion limit.
    /// </summary>
    public class TreeViewNodeInfoConverter : JavaScriptConverter
    {
        /// <summary>
        /// Only TreeViewNodeInfo is claimed here, and both methods throw InvalidOperationException
        /// for any other type.
        /// </summary>
        private static readonly Type[] supportedTypes = new Type[] { typeof(TreeViewNodeInfo) };

        /// <summary>
        /// JSON key names; changing one changes the format in both directions.
        /// </summary>
        private const string fieldExpanded = "Expanded";
        private const string fieldExtraInfo = "ExtraInfo";
        private const string fieldIcon = "Icon";
        private const string fieldIconBusy = "IconBusy";
        private const string fieldNodes = "Nodes";
        private const string fieldText = "Text";
        private const string fieldToolTip = "ToolTip";

        public override IEnumerable<Type> SupportedTypes
        {
            get { return supportedTypes; }
        }

        /// <summary>
        /// Deserializes an object from its JavaScript dictionary representation.
        /// </summary>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type,
            JavaScriptSerializer serializer)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // This is an exact type match, so a subclass of TreeViewNodeInfo is rejected here.
            if (type != typeof(TreeViewNodeInfo))
            {
                string message = string.Format(CultureInfo.CurrentCulture,
                    StringsResources.ErrorTypeNotSupportedTemplate, type.FullName);

                throw new InvalidOperationException(message);
            }

            string text = null;
            string icon = null;
            string iconBusy = null;
            bool expanded = false;
            string toolTip = null;
            object extraInfo = null;

            // Text is the only required key; a missing Text throws, while every other key falls
            // back to the defaults set above.
            if (!dictionary.ContainsKey(fieldText))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    StringsResources.ErrorObjectNotDeserializedRequiredTemplate, fieldText));
            }
            // These are direct casts: a value of the wrong JSON type throws, while a null string
            // value passes through as null.
            text = (string)dictionary[fieldText];

            if (dictionary.ContainsKey(fieldIcon))
            {
                icon = (string)dictionary[fieldIcon];
            }

            if (dictionary.ContainsKey(fieldIconBusy))
            {
                iconBusy = (string)dictionary[fieldIconBusy];
            }

            if (dictionary.ContainsKey(fieldExpanded))
            {
                // Unboxing means a null or non-boolean Expanded value throws rather than falling
                // back to false.
                expanded = (bool)dictionary[fieldExpanded];
            }

            if (dictionary.ContainsKey(fieldToolTip))
            {
                toolTip = (string)dictionary[fieldToolTip];
            }
            
            if (dictionary.ContainsKey(fieldExtraInfo))
            {
                // ExtraInfo is converted as an untyped object, so its shape is whatever the JSON
                // held, such as a dictionary or an array.
                extraInfo = serializer.ConvertToType<object>(dictionary[fieldExtraInfo]);
            }

            TreeViewNodeInfo serializedObject = new TreeViewNodeInfo(text,
                icon, iconBusy, expanded, toolTip, extraInfo);

            // nested nodes
            if (dictionary.ContainsKey(fieldNodes))
            {
                // Children are converted as an array, which sends each element back through the
                // serializer; every nesting level adds to its recursion depth.
                TreeViewNodeInfo[] nodes = serializer.ConvertToType<TreeViewNodeInfo[]>(dictionary[fieldNodes]);

                for (int i = 0; i < nodes.Length; i++)
                {
                    serializedObject.Nodes.Add(nodes[i]);
                }
            }

            return serializedObject;
        }

        /// <summary>
        /// Serializes an object to its JavaScript dictionary representation.
        /// </summary>
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // Using "as" accepts subclasses here, unlike the exact type check in Deserialize.
            TreeViewNodeInfo item = obj as TreeViewNodeInfo;
            if (item == null)
            {
                string message = string.Format(CultureInfo.CurrentCulture,
                    StringsResources.ErrorTypeNotSupportedTemplate, obj.GetType().FullName);

                throw new InvalidOperationException(message);
            }

            Dictionary<string, object> result = new Dictionary<string, object>();

            // Every key is always written, nulls included; for example, a node with Text "A" and
            // no icon gives "Icon": null, and Deserialize turns that back into a null Icon.
            result.Add(fieldText, item.Text);
            result.Add(fieldIcon, item.Icon);
            result.Add(fieldIconBusy, item.IconBusy);
            result.Add(fieldExpanded, item.Expanded);
            result.Add(fieldToolTip, item.ToolTip);
            result.Add(fieldExtraInfo, item.ExtraInfo);

            // The Nodes collection object itself is added, and the serializer serializes its
            // elements as child nodes.
            result.Add(fieldNodes, item.Nodes);

            return result;
        }
    }
}
