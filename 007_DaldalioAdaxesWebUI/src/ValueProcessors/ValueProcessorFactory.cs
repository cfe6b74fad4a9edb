/*
 * Decides, for each directory property name, which value processor edits and shows its values, and
 * can also run as a client-side script component. Lookups go through a per-instance cache. The
 * cache checks a static table of well-known property names first, then maps the property's schema
 * syntax (read from the nearest service) to a processor. Anything unresolved falls back to a
 * shared single-line string processor. One instance registers itself in Page.Items during OnInit,
 * and GetCurrent finds it there. When client side is enabled, only properties resolved before
 * scripts are emitted reach the client descriptor and script references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	/// <summary>
	/// Factory class for <see cref="ValueProcessor">ValueProcessor</see> components.
	/// Also acts as a client-side control.
	/// </summary>
	[Common.ClientScriptReference(ScriptFilePath = "~/ClientSide/ValueProcessors/ValueProcessorFactoryComponent.js")]
	[Common.ClientScriptComponentType("Daldalio.Adaxes.ValueProcessorFactoryComponent")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class ValueProcessorFactory : Common.Controls.ScriptComponentBase
	{
		#region Static Properties And Methods

		/// <summary>
		/// Gets the requested <see cref="ValueProcessorFactory"/> instance.
		/// If the instance doesn't exist on the page and the <code>throwIfNotExist</code> is true,
		/// throws an exception, otherwise returns <code>null</code> if the instance is not found.
		/// If more than one instance of the <see cref="ValueProcessorFactory"/> is added to the page,
		/// returns the last instance.
		/// </summary>
		/// <param name="page">The page, whose settings should be processed.</param>
		/// <param name="throwIfNotExist">Denotes whether need to throw exception if the requested instance
		/// is not found or <code>null</code> should be returned.</param>
		public static ValueProcessorFactory GetCurrent(Page page, bool throwIfNotExist)
		{
			if (page == null)
			{
				throw new ArgumentNullException("page");
			}

			// The instance is keyed by its Type in Page.Items, which OnInit fills. A lookup made
			// before the factory's OnInit has run finds nothing, so it returns null or throws
			// depending on throwIfNotExist.
			if (!page.Items.Contains(typeof(ValueProcessorFactory)))
			{
				if (throwIfNotExist)
				{
					throw new InvalidOperationException(ValueProcessorStrings.ValueProcessorFactoryRequired);
				}

				return null;
			}

			return (ValueProcessorFactory)page.Items[typeof(ValueProcessorFactory)];
		}

		#endregion Static Properties And Methods

		#region Public Properties And Methods

		public ValueProcessorFactory()
		{
			// Each factory has its own cache, so resolved results last only as long as this
			// control instance. The well-known and syntax tables inside the cache are static and
			// shared by every factory.
			this.cache = new ValueProcessorCache(this);
		}

		/// <summary>
		/// Gets the value processor for the specified property. If no specific
		/// value processor is found, returns the default one.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		public ValueProcessor GetValueProcessor(string propertyName)
		{
			// The cache resolves the name on demand. It returns null when neither a well-known
			// entry nor a syntax mapping matched, or when the schema lookup failed.
			ValueProcessor vp = this.cache.GetValueProcessor(propertyName);
			if (vp != null)
			{
				return vp;
			}

			// Example: a property whose schema syntax is not one of DN, INTEGER, Boolean,
			// GeneralizedTime or UTCTime gets null from the cache and ends up here.
			return defaultValueProcessor;
		}

		/// <summary>
		/// Resolves value processors for all the specified properties.
		/// </summary>
		/// <param name="properties">Names of the properties.</param>
		public void EnsureAllPropertiesResolved(IList<string> properties)
		{
			if (properties == null)
			{
				throw new ArgumentNullException("properties");
			}

			// Resolving ahead of time matters for client side, because only resolved entries are
			// sent to the client. Names already resolved are skipped. A null name makes the
			// underlying Dictionary throw ArgumentNullException.
			foreach (string propertyName in properties)
			{
				this.cache.EnsurePropertyIsResolved(propertyName);
			}
		}

		public override IEnumerable<ScriptDescriptor> GetScriptDescriptors()
		{
			// Returning an empty sequence means no client component is described for this factory.
			if (this.EnableClientSide)
			{
				return base.GetScriptDescriptors();
			}
			else
			{
				return new ScriptDescriptor[] { };
			}
		}

		public override IEnumerable<ScriptReference> GetScriptReferences()
		{
			if (this.EnableClientSide)
			{
				List<ScriptReference> retlist = new List<ScriptReference>();
				retlist.AddRange(base.GetScriptReferences());

				// The default processor's scripts are added unconditionally, because any property
				// may fall back to it on the client.
				defaultValueProcessor.AddClientScriptReferences(retlist, this.Page);

				// Several names share one processor instance (description, street and info, for
				// example). This dictionary serves only as a set, and its bool values are ignored,
				// so each processor adds its references once. Null entries are skipped because
				// those properties use the default processor, whose scripts are already in the
				// list.
				Dictionary<ValueProcessor, bool> alreadyAdded = new Dictionary<ValueProcessor, bool>();
				foreach (KeyValuePair<string, ValueProcessor> entry in cache.ResolvedValueProcessors)
				{
					if (entry.Value != null && !alreadyAdded.ContainsKey(entry.Value))
					{
						entry.Value.AddClientScriptReferences(retlist, this.Page);
						alreadyAdded.Add(entry.Value, false);
					}
				}

				return retlist;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Client side is off unless set, so by default the factory emits no scripts and no client
		/// component.
		/// </summary>
		[DefaultValue(false)]
		public bool EnableClientSide
		{
			get
			{
				return ViewStateAccessor.GetValue("EnableClientSide", false);
			}

			set
			{
				ViewStateAccessor.SetValue("EnableClientSide", value);
			}
		}

		/// <summary>
		/// Builds the properties of the client component to send to client.
		/// </summary>
		/// <param name="descriptor">The script descriptor to build properties for.</param>
		protected override void BuildScriptDescriptor(ScriptComponentDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// The default processor is sent on its own, so the client can use it for any property
			// that is absent from every list in valueProcessors.
			descriptor.AddProperty("defaultValueProcessor", defaultValueProcessor.ClientScriptDescriptor);

			// This inverts the name-to-processor map into processor-to-names, so each shared
			// processor's descriptor is serialized once. Example: description and street map to
			// the same StringValueProcessor, which yields one ValueProcessorInfo with the list
			// [description, street]. Null entries are left out, and the client uses the default
			// for those names.
			Dictionary<ValueProcessor, List<string>> processors = new Dictionary<ValueProcessor, List<string>>();
			List<string> propList;
			foreach (KeyValuePair<string, ValueProcessor> entry in this.cache.ResolvedValueProcessors)
			{
				if (entry.Value != null)
				{
					if (!processors.TryGetValue(entry.Value, out propList))
					{
						propList = new List<string>();
						processors.Add(entry.Value, propList);
					}

					propList.Add(entry.Key);
				}
			}
			// The capacity equals the number of distinct processors. The list order follows the
			// dictionary's enumeration order.
			List<ValueProcessorInfo> vpList = new List<ValueProcessorInfo>(processors.Count);
			foreach (KeyValuePair<ValueProcessor, List<string>> entry in processors)
			{
				vpList.Add(new ValueProcessorInfo(entry.Key.ClientScriptDescriptor, entry.Value));
			}

			descriptor.AddProperty("valueProcessors", vpList);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			if (!this.DesignMode)
			{
				// A second factory on the same page throws here, because the first one has already
				// stored itself. In design mode neither the check nor the registration runs, so
				// GetCurrent finds nothing there.
				if (ValueProcessorFactory.GetCurrent(this.Page, false) != null)
				{
					string msg = ExceptionHelper.FormatMessage(
						ValueProcessorStrings.OneInstancePageTemplate,
						typeof(ValueProcessorFactory).FullName);
					throw new InvalidOperationException(msg);
				}

				// Set current instance of the ValueProcessorFactory
				Page.Items[typeof(ValueProcessorFactory)] = this;
			}
		}

		#endregion Public Properties And Methods

		#region Private Properties And Methods

		private ValueProcessorCache cache;

		/// <summary>
		/// This field is static, so one instance is shared by all factories and requests, and it is
		/// returned directly from GetValueProcessor.
		/// </summary>
		private static ValueProcessor defaultValueProcessor =
			new StringValueProcessor("textBox", TextBoxMode.SingleLine, 0);

		/// <summary>
		/// Memoizes the processor for each property name for one factory, storing null for names
		/// with no specific processor. Resolution uses the two lazily built static tables plus a
		/// schema query.
		/// </summary>
		private sealed class ValueProcessorCache
		{
			#region Public Properties And Methods

			public ValueProcessorCache(ValueProcessorFactory parentFactory)
			{
				this.parentFactory = parentFactory;

				// The OrdinalIgnoreCase comparer makes differently cased names, such as Mail and
				// mail, share one entry, the same way the static tables compare keys.
				this.resolvedValueProcessors =
					new Dictionary<string, ValueProcessor>(StringComparer.OrdinalIgnoreCase);
			}

			public IDictionary<string, ValueProcessor> ResolvedValueProcessors
			{
				get
				{
					return this.resolvedValueProcessors;
				}
			}

			public ValueProcessor GetValueProcessor(string propertyName)
			{
				// Resolving first guarantees the key exists, so TryGetValue fails only if
				// resolution did not store the name.
				EnsurePropertyIsResolved(propertyName);

				ValueProcessor vp;
				if (!this.resolvedValueProcessors.TryGetValue(propertyName, out vp))
				{
					return null;
				}

				return vp;
			}

			public void EnsurePropertyIsResolved(string propertyName)
			{
				// The early return keeps the Add at the end from throwing on a repeated name. Null
				// entries count as resolved, so a failed or unmatched schema lookup is not
				// retried.
				if (this.resolvedValueProcessors.ContainsKey(propertyName))
				{
					return;
				}

				ValueProcessor vp;
				// Well-known names take precedence and need no schema query. For example, manager
				// gets its own DNValueProcessor with a manager-selection title instead of any
				// syntax-based processor.
				if (!WellKnownValueProcessors.TryGetValue(propertyName, out vp))
				{
					// The service is located from the current HTTP context, and each property not
					// in the well-known table costs one schema lookup the first time it is
					// resolved.
					IHttpContext webContext = HttpContextImpl.GetCurrent(this.parentFactory.Context);
					IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(webContext);
					string syntax;
					// Only COMException is caught. It is treated as an unknown property: the
					// syntax becomes null, then the processor becomes null, then the default is
					// used. Other exceptions propagate to the caller.
					try
					{
						IAdmProperty prop = AdsiSchemaHelper.GetPropertyByName(service.Schema, propertyName);
						syntax = ((IADsProperty)prop).Syntax;
					}
					catch (System.Runtime.InteropServices.COMException)
					{
						syntax = null;
					}

					if (syntax != null)
					{
						// TryGetValue sets vp to null when the syntax has no mapping, so the
						// result is the same as the branch below.
						Syntax2ValueProcessorMap.TryGetValue(syntax, out vp);
					}
					else
					{
						vp = null;
					}
				}

				// The name is recorded even when vp is null, and this is what lets the cache treat
				// the name as resolved on later calls.
				this.resolvedValueProcessors.Add(propertyName, vp);
			}

			#endregion Public Properties And Methods

			#region Private Properties And Methods

			private ValueProcessorFactory parentFactory;
			private Dictionary<string, ValueProcessor> resolvedValueProcessors;

			private static Dictionary<string, ValueProcessor> wellKnownValueProcessors;
			private static Dictionary<string, ValueProcessor> syntax2ValueProcessorMap;

			/// <summary>
			/// The table is built lazily without a lock. Two threads may both build one, but
			/// CompareExchange publishes only the first, the other copy is discarded, and every
			/// caller reads the same published table.
			/// </summary>
			private static Dictionary<string, ValueProcessor> WellKnownValueProcessors
			{
				get
				{
					if (wellKnownValueProcessors == null)
					{
						Dictionary<string, ValueProcessor> wkvps = CreateWellKnownValueProcessors();
						Interlocked.CompareExchange(ref wellKnownValueProcessors, wkvps, null);
					}

					return wellKnownValueProcessors;
				}
			}

			private static Dictionary<string, ValueProcessor> Syntax2ValueProcessorMap
			{
				get
				{
					if (syntax2ValueProcessorMap == null)
					{
						Dictionary<string, ValueProcessor> map = CreateSyntax2ValueProcessorMap();
						Interlocked.CompareExchange(ref syntax2ValueProcessorMap, map, null);
					}

					return syntax2ValueProcessorMap;
				}
			}

			/// <summary>
			/// Keys are case-insensitive, and several names share one processor instance. Because
			/// Add throws on a duplicate key, listing a name twice would make the first access to
			/// WellKnownValueProcessors throw.
			/// </summary>
			private static Dictionary<string, ValueProcessor> CreateWellKnownValueProcessors()
			{
				Dictionary<string, ValueProcessor> map = new Dictionary<string, ValueProcessor>(StringComparer.OrdinalIgnoreCase);

				StringValueProcessor description = new StringValueProcessor("textBox", TextBoxMode.MultiLine, 2);
				map.Add("description", description);
				map.Add("streetAddress", description);
				map.Add("businessCategory", description);
				map.Add("street", description);
				map.Add("info", description);

				MailValueProcessor mailAddress = new MailValueProcessor("textBox");
				map.Add("mail", mailAddress);

				UrlValueProcessor url = new UrlValueProcessor("textBox");
				map.Add("wWWHomePage", url);
				map.Add("Url", url);

				DNValueProcessor assistant = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					ValueProcessorStrings.SelectAssistant,
					"user", "contact", "inetOrgPerson");
				map.Add("assistant", assistant);

				DNValueProcessor manager = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					ValueProcessorStrings.SelectManager,
					"user", "contact", "inetOrgPerson");
				map.Add("manager", manager);

				DNValueProcessor secretary = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					ValueProcessorStrings.SelectSecretary,
					"user", "contact", "inetOrgPerson");
				map.Add("secretary", secretary);

				DNValueProcessor managedBy = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					null,
					"user", "inetOrgPerson", "group");
				map.Add("managedBy", managedBy);

				DNValueProcessor directReports = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					null,
					"user", "contact", "inetOrgPerson");
				map.Add("directReports", directReports);

				DNValueProcessor seeAlso = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					null,
					"user", "group", "organizationalUnit", "computer", "contact");
				map.Add("seeAlso", seeAlso);
				map.Add("managedObjects", seeAlso);

				DNValueProcessor physicalLocationObject = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					null, new string[] { "physicalLocation" }, true);
				map.Add("physicalLocationObject", physicalLocationObject);

				DNValueProcessor homeMDB = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					null, new string[] { "msExchPrivateMDB" }, true);
				map.Add("homeMDB", homeMDB);

				DNValueProcessor domainID = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					null, new string[] { "domain" }, true);
				map.Add("domainID", domainID);

				DNValueProcessor addressBookRoots = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					null, new string[] { "container", "organizationalUnit" }, true);
				map.Add("addressBookRoots", addressBookRoots);

				// defaultGroup and memberOf share a single picker that is limited to the group
				// class.
				DNValueProcessor defaultGroup = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					ValueProcessorStrings.SelectGroup, "group");
				map.Add("defaultGroup", defaultGroup);
				map.Add("memberOf", defaultGroup);

				DNValueProcessor member = new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx",
					ValueProcessorStrings.SelectMember, "group", "user", "contact", "inetOrgPerson", "computer");
				map.Add("member", member);

				UpnValueProcessor upn = new UpnValueProcessor("readonlyTextBox", "textBox", "textBox");
				map.Add("userPrincipalName", upn);

				SamAccountNameValueProcessor samAccountName = new SamAccountNameValueProcessor("textBox");
				map.Add("sAMAccountName", samAccountName);

				LogonHoursValueProcessor logonHours = new LogonHoursValueProcessor("allowedLogonHours", "deniedLogonHours");
				map.Add("logonHours", logonHours);

				GuidValueProcessor guidVP = new GuidValueProcessor("textBox");
				map.Add("objectGuid", guidVP);

				GroupTypeValueProcessor groupType =
					new GroupTypeValueProcessor("dialogTextBox flagEditor");
				map.Add("groupType", groupType);

				UserAccountControlValueProcessor userAccountControl =
					new UserAccountControlValueProcessor(
						"dialogTextBox flagEditor",
						"ValueProcessorStrings,AccountOptions",
						"ValueProcessorStrings,AccountOptionsDlgDescription");
				map.Add("userAccountControl", userAccountControl);

				UnicodePwdValueProcessor unicodePwd = new UnicodePwdValueProcessor();
				map.Add("unicodePwd", unicodePwd);

				PrincipalValueProcessor userOrGroupToDomainJoin = new PrincipalValueProcessor(
					"dialogTextBox",
					"~/SelectObject.aspx",
					ValueProcessorStrings.SelectUserGroup);
				map.Add("adm-UserOrGroupThatCanJoinComputerToDomain", userOrGroupToDomainJoin);

				// The two timestamp processors differ only in the extra trailing argument. The
				// attributes below are split between them by name.
				PastTimeStampValueProcessor pastTimeStamp =
					new PastTimeStampValueProcessor(7, 30, 60, 90, 120, 180);

				PastTimeStampValueProcessor pastTimeStampWithNever =
					new PastTimeStampValueProcessor(7, 30, 60, 90, 120, 180, -1);

				map.Add("creationTime", pastTimeStamp);
				map.Add("lastLogoff", pastTimeStamp);
				map.Add("lastSetTime", pastTimeStamp);
				map.Add("priorSetTime", pastTimeStamp);
				map.Add("pwdLastSet", pastTimeStamp);

				map.Add("badPasswordTime", pastTimeStampWithNever);
				map.Add("lastLogon", pastTimeStampWithNever);
				map.Add("lastLogonTimestamp", pastTimeStampWithNever);
				map.Add("lockoutTime", pastTimeStampWithNever);
				map.Add("msDS-LastFailedInteractiveLogonTime", pastTimeStamp);
				map.Add("msDS-LastSuccessfulInteractiveLogonTime", pastTimeStamp);

				AccountExpiresValueProcessor accountExpiration = new AccountExpiresValueProcessor();
				map.Add("accountExpires", accountExpiration);

				TimeStampValueProcessor timeStamp = new TimeStampValueProcessor();
				// The generic timestamp processor fills in only timestamp attributes not mapped
				// above, so the past-time and accountExpires processors keep their names. The
				// check also keeps Add from throwing on an existing key.
				foreach (string tsAttr in Ldap.AttributeNames.TimestampAttributes)
				{
					if (!map.ContainsKey(tsAttr))
					{
						map.Add(tsAttr, timeStamp);
					}
				}

				UserParametersValueProcessor userParameters = new UserParametersValueProcessor(
					"textBox");
				map.Add("userParameters", userParameters);

				ProtectFromDeletionValueProcessor protectFromDeletion =
					new ProtectFromDeletionValueProcessor("boolValueEditor");
				map.Add("adm-ProtectedFromDeletion", protectFromDeletion);

				return map;
			}

			/// <summary>
			/// Each call builds fresh processor instances, but the lazy property stores only one
			/// table. The generic DN processor has no title and no class filter, unlike the
			/// well-known DN entries.
			/// </summary>
			private static Dictionary<string, ValueProcessor> CreateSyntax2ValueProcessorMap()
			{
				return new Dictionary<string, ValueProcessor>(StringComparer.OrdinalIgnoreCase)
				{
					{ "DN", new DNValueProcessor("dialogTextBox", "~/SelectObject.aspx", null) },
					{ "INTEGER", new IntegerValueProcessor("textBox") },
					{ "Boolean", new BooleanValueProcessor("boolValueEditor") },
					{ "GeneralizedTime", new DateTimeValueProcessor() },
					{ "UTCTime", new DateTimeValueProcessor() }
				};
			}

			#endregion Private Properties And Methods
		}

		/// <summary>
		/// An immutable pair of a processor's client descriptor and the property names that use it,
		/// serialized as one item of valueProcessors.
		/// </summary>
		private class ValueProcessorInfo
		{
			public ValueProcessorInfo(
				ValueProcessorDescriptor descriptor,
				List<string> properties)
			{
				this.descriptor = descriptor;
				this.properties = properties;
			}

			#region Public Properties And Methods

			public ValueProcessorDescriptor Descriptor
			{
				get
				{
					return this.descriptor;
				}
			}

			public List<string> Properties
			{
				get
				{
					return this.properties;
				}
			}

			#endregion Public Properties And Methods

			#region Private Properties And Methods

			private readonly ValueProcessorDescriptor descriptor;
			private readonly List<string> properties;

			#endregion Private Properties And Methods
		}

		#endregion Private Properties And Methods
	}

	#region Helpers

	/// <summary>
	/// Casts an untyped parameter to T and turns an InvalidCastException into an ArgumentException
	/// that names T. A null parameter casts to null for reference types. For a non-nullable value
	/// type, unboxing null throws NullReferenceException, which this catch does not handle.
	/// </summary>
	internal static class ValueProcessorHelper
	{
		public static T EnsureParemeterIsCorrectType<T>(this object parameter)
		{
			try
			{
				return (T)parameter;
			}
			catch (InvalidCastException)
			{
				string msg = ExceptionHelper.FormatMessage(
					global::Resources.Strings.ErrorParameterMustBeTypeTemplate,
					typeof(T));
				throw new ArgumentException(msg);
			}
		}
	}

	#endregion Helpers
}
