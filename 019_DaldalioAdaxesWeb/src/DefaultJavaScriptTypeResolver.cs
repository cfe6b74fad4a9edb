/*
 * Maps between the three type ids used in script serialization ("TreeViewNodeInfo", "PageRange"
 * and "GridViewSortOptions") and their .NET types, in both directions. A single shared instance is
 * created lazily, and its constructor fills both dictionaries before the instance is used. Lookups
 * never change the maps after that. An unknown id or type yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using System.Threading;

namespace Daldalio.Adaxes.Web
{
	namespace Script
	{
		/// <summary>
		/// Default resolver of JavaScript types used in web-site.
		/// </summary>
		public class DefaultJavaScriptTypeResolver : JavaScriptTypeResolver
		{
			/// <summary>
			/// Forward map from id to type. It is the source from which CreateMaps builds
			/// type2TypeIdMap.
			/// </summary>
			private Dictionary<string, Type> typeId2TypeMap;
			private Dictionary<Type, string> type2TypeIdMap;

			/// <summary>
			/// Shared instance. It is set once through Interlocked.CompareExchange and then only
			/// read.
			/// </summary>
			private static DefaultJavaScriptTypeResolver instance;

			/// <summary>
			/// Intializes a new instance of <see cref="DefaultJavaScriptTypeResolver"/> class.
			/// </summary>
			protected DefaultJavaScriptTypeResolver()
			{
				CreateMaps();
			}

			/// <summary>
			/// Gets the singleton instance of <see cref="DefaultJavaScriptTypeResolver"/>.
			/// </summary>
			public static DefaultJavaScriptTypeResolver Instance
			{
				// Two threads can both see null and each build an instance. CompareExchange stores
				// only the first one, so both threads return the same object and the other
				// instance is dropped.
				get
				{
					if (instance == null)
					{
						DefaultJavaScriptTypeResolver newInst = new DefaultJavaScriptTypeResolver();
						Interlocked.CompareExchange<DefaultJavaScriptTypeResolver>(ref instance, newInst, null);
					}
					return instance;
				}
			}

			public override Type ResolveType(string id)
			{
				Type type;
				// Dictionary.TryGetValue throws ArgumentNullException for a null key, so a null id
				// fails here instead of returning null.
				if (!typeId2TypeMap.TryGetValue(id, out type))
				{
					return null;
				}

				return type;
			}

			public override string ResolveTypeId(Type type)
			{
				string typeId;
				if (!type2TypeIdMap.TryGetValue(type, out typeId))
				{
					return null;
				}

				return typeId;
			}

			private void CreateMaps()
			{
				// Controls
				typeId2TypeMap = new Dictionary<string, Type>();
				typeId2TypeMap.Add("TreeViewNodeInfo", typeof(TreeViewNodeInfo));

				// Grid view
				typeId2TypeMap.Add("PageRange", typeof(PageRange));
				typeId2TypeMap.Add("GridViewSortOptions", typeof(GridViewSortOptions));

				type2TypeIdMap = new Dictionary<Type, string>();
				// The reverse map is built by inverting the forward map, so new ids only need
				// adding above. Registering the same type under two ids would make Add throw here.
				foreach (KeyValuePair<string, Type> kv in typeId2TypeMap)
				{
					type2TypeIdMap.Add(kv.Value, kv.Key);
				}
			}
		}
	}
}
