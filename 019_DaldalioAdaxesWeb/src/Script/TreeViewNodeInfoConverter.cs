using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>
    /// Represents object which converts objects of <see cref="TreeViewNodeInfo"/> type to JSON dictionaries and dictionaries to <see cref="TreeViewNodeInfo"/> objects.
    /// </summary>
    /// <remarks>
    /// Supports tree serialization, because nodes removed from collections are <see cref="TreeViewNodeInfo.Parent"/> == null and <see cref="TreeViewNodeInfo.TreeView"/> == null,
    /// and nodes added to other tree cannot have reference on this tree.
    /// </remarks>
    public class TreeViewNodeInfoConverter : BaseScriptConverter
    {
        private static readonly Type[] supportedTypes = new Type[] { typeof(TreeViewNodeInfo) };
        private const string fieldExpanded = "Expanded";
        private const string fieldExtraInfo = "ExtraInfo";
        private const string fieldIcon = "Icon";
        private const string fieldIconBusy = "IconBusy";
        private const string fieldNodes = "Nodes";
        private const string fieldText = "Text";
        private const string fieldToolTip = "ToolTip";
        private const string fieldAddFakeNode = "AddFakeNode";
        private const string fieldFlags = "Flags";

        /// <summary>
        /// Gets an enumerable collection of <see cref="Type"/> objects that represent the types supported by 
        /// the <see cref="TreeViewNodeInfoConverter.Deserialize"/> method and for serialization.
        /// </summary>
        /// <remarks>
        /// For <see cref="TreeViewNodeInfoConverter"/> this will be array with one <see cref="TreeViewNodeInfo"/> type.
        /// </remarks>
        /// <value>Readonly. An object that implements the <see cref="IEnumerable"/> interface.
        /// </value>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return supportedTypes; }
        }

        /// <summary>
        /// Deserializes the specified dictionary to an object of specified type.
        /// </summary>
        /// <param name="dictionary">The dictionary to deserialize.</param>
        /// <param name="type">The <see cref="TreeViewNodeInfo"/> type.</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instance which is used for deserialization.</param>
        /// <returns>The deserialized object of type <see cref="TreeViewNodeInfo"/>.</returns>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // Only Text is required. Boolean and flag fields that are missing become false or
            // zero.
            string text = DeserializeItem<string>(dictionary, fieldText, true, serializer);
            string icon = DeserializeItem<string>(dictionary, fieldIcon, false, serializer);

            TreeViewNodeInfo node = new TreeViewNodeInfo(text, icon);
            node.IconBusy = DeserializeItem<string>(dictionary, fieldIconBusy, false, serializer);
            node.Expanded = DeserializeItem<bool>(dictionary, fieldExpanded, false, serializer);
            node.ToolTip = DeserializeItem<string>(dictionary, fieldToolTip, false, serializer);
            node.ExtraInfo = DeserializeItem<string>(dictionary, fieldExtraInfo, false, serializer);
            node.AddFakeNode = DeserializeItem<bool>(dictionary, fieldAddFakeNode, false, serializer);
            // Flags travel as an int and are cast back to the enum; the cast accepts any integer,
            // including bit combinations that have no name.
            node.Flags = (TreeViewNodeFlags)DeserializeItem<int>(dictionary, fieldFlags, false, serializer);

            // Child nodes are deserialized by this same converter, so a whole subtree is rebuilt
            // from the nested JSON, depth first.
            TreeViewNodeInfo[] childNodes = DeserializeItem<TreeViewNodeInfo[]>(dictionary, fieldNodes, false, serializer);
            if (childNodes != null)
            {
                for (int i = 0; i < childNodes.Length; i++)
                {
                    // Children are attached through the Nodes collection, which sets their parent
                    // to the new node; the nodes come back from JSON without a parent.
                    node.Nodes.Add(childNodes[i]);
                }
            }

            return node;
        }

        /// <summary>
        /// Serializes the specified object of <see cref="TreeViewNodeInfo"/> type to dictionary.
        /// </summary>
        /// <param name="obj">The object to serialize</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instace which represents the data scripting serialiser.</param>
        /// <returns>The dictionary with serialized object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="serializer"/> is null.</exception>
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

            TreeViewNodeInfo node = ConvertObjectToSerialize<TreeViewNodeInfo>(obj);

            // Every field is written even when null, unlike the other converters. Nodes is passed
            // as a collection, so the serializer calls this converter again for each child, and
            // the whole subtree is written.
            return new Dictionary<string, object>() { 
				{ fieldText, node.Text }, 
				{ fieldIcon, node.Icon },
				{ fieldIconBusy, node.IconBusy }, 
				{ fieldExpanded, node.Expanded }, 
				{ fieldToolTip, node.ToolTip }, 
				{ fieldExtraInfo, node.ExtraInfo }, 
                { fieldNodes, node.Nodes }, 
                { fieldAddFakeNode, node.AddFakeNode }, 
                { fieldFlags, node.Flags }
            };
        }
    }
}
