/*
 * Abstract base for per-type value processors. Each instance creates its viewer, editor and search
 * adapters lazily through abstract factory methods and then reuses them. A client-script
 * descriptor is built anew on each access from the subclass's type name and parameters. Script
 * references are collected from the required component types, of which there are none by default.
 * A helper reads parameters from the processor's configuration.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi.DataTypes;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public abstract class ValueProcessor
	{
		/// <summary>
		/// A shared empty array, so a processor that does not override the property adds no script
		/// references.
		/// </summary>
		private static readonly Type[] requiredScriptComponentTypes = new Type[0];
		private IValueEditorAdapter editorAdapter;
		private IValueSearchAdapter searchAdapter;
		private IValueViewerAdapter viewerAdapter;

		public ValueProcessorDescriptor ClientScriptDescriptor
		{
			// Builds a new descriptor on every read, calling CreateClientScriptParameters each
			// time.
			get { return CreateClientScriptDescriptor(); }
		}

		public IValueEditorAdapter EditorAdapter
		{
			get
			{
				// Each factory method runs once per processor instance, on first access, and the
				// result is cached in its field.
				if (editorAdapter == null)
				{
					editorAdapter = CreateEditorAdapter();
				}

				return editorAdapter;
			}
		}

		public IValueSearchAdapter SearchAdapter
		{
			get
			{
				if (searchAdapter == null)
				{
					searchAdapter = CreateSearchAdapter();
				}

				return searchAdapter;
			}
		}

		public IValueViewerAdapter ViewerAdapter
		{
			get
			{
				if (viewerAdapter == null)
				{
					viewerAdapter = CreateViewerAdapter();
				}

				return viewerAdapter;
			}
		}

		protected abstract string ClientScriptTypeName { get; }

		protected virtual ICollection<Type> RequiredScriptComponentTypes
		{
			get { return requiredScriptComponentTypes; }
		}

		/// <summary>
		/// For each required component type in order, appends every reference its builder produces
		/// to the caller's list. The list is only added to, never cleared.
		/// </summary>
		public virtual void AddClientScriptReferences(IList<ScriptReference> scriptReferences, Page page)
		{
			if (scriptReferences == null)
			{
				throw new ArgumentNullException("scriptReferences");
			}

			if (page == null)
			{
				throw new ArgumentNullException("page");
			}

			foreach (Type componentType in RequiredScriptComponentTypes)
			{
				ScriptReferenceBuilder scriptReferenceBuilder = new ScriptReferenceBuilder(componentType, page.ClientScript);
				IEnumerable<ScriptReference> scriptReferenceList = scriptReferenceBuilder.BuildScriptReferences();
				foreach (ScriptReference scriptReference in scriptReferenceList)
				{
					scriptReferences.Add(scriptReference);
				}
			}
		}

		protected abstract IDictionary<string,object> CreateClientScriptParameters();

		/// <summary>
		/// Returns the element's value, or null when the key is absent. When throwIfNotFound is
		/// set, an absent key instead throws ConfigurationErrorsException naming the key, this
		/// processor's type and the configuration section.
		/// </summary>
		protected string GetConfigurationElementValue(KeyValueConfigurationCollection collection, string key, bool throwIfNotFound)
		{
			if (collection == null)
			{
				throw new ArgumentNullException("collection");
			}

			KeyValueConfigurationElement element = collection[key];
			if (element == null)
			{
				if (throwIfNotFound)
				{
					string message = Daldalio.Adaxes.Utils.ExceptionHelper.FormatMessage(
						global::Resources.ValueProcessorStrings.MissingRequiredParameterTemplate,
						key, this.GetType(), "daldalio.adaxes/web.ui");
					throw new ConfigurationErrorsException(message);
				}

				return null;
			}

			return element.Value;
		}

		private ValueProcessorDescriptor CreateClientScriptDescriptor()
		{
			ValueProcessorDescriptor descriptor = new ValueProcessorDescriptor(ClientScriptTypeName, 
				CreateClientScriptParameters());
			return descriptor;
		}

		protected abstract IValueEditorAdapter CreateEditorAdapter();

		protected abstract IValueSearchAdapter CreateSearchAdapter();

		protected abstract IValueViewerAdapter CreateViewerAdapter();
	}
}
