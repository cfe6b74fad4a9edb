/*
 * Exposes the library's configuration section, loaded once and cached for the process. It is read
 * from the application configuration, or from a file set through SetCustomConfigFilePath before
 * first access. When the section is absent, a default-initialized instance is returned instead, so
 * ReadOnlyInstance never yields null. The section holds provider settings (marshaller, dispatcher,
 * executors), an adapter flag and DSML profile options, and both boolean properties default to
 * true.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Daldalio.Spml2Library.Configuration
{
	public class SpmlSettingsSection : ConfigurationSection
	{
		#region Constants

		public const string SectionName = "daldalio/spml2Library";

		#endregion Constants

		#region Static Fields

		private static readonly object readOnlyInstanceSyncRoot = new object();
		private static SpmlSettingsSection readOnlyInstance;
		/// <summary>
		/// Used only if set before ReadOnlyInstance is first read; after that,
		/// SetCustomConfigFilePath throws.
		/// </summary>
		private static string customConfigFilePath;

		#endregion Static Fields

		#region Static Properties

		public static SpmlSettingsSection ReadOnlyInstance
		{
			[DebuggerStepThrough]
			get
			{
				// Double-check locking pattern:
				//   + http://en.wikipedia.org/wiki/Double-checked_locking
				//   + http://msdn.microsoft.com/msdnmag/issues/04/10/CLRInEverySKU/default.aspx#S5

				if (readOnlyInstance == null)
				{
					lock (readOnlyInstanceSyncRoot)
					{
						if (readOnlyInstance == null)
						{
							SpmlSettingsSection newInstance = GetReadOnlyInstance();
							// The barrier stops the section's construction writes from being
							// reordered after the reference is published, so readers that skip the
							// lock never see a half-built instance.
							Thread.MemoryBarrier();
							readOnlyInstance = newInstance;
						}
					}
				}
				return readOnlyInstance;
			}
		}

		#endregion Static Properties

		#region Properties

		[ConfigurationProperty( "provider" )]
		public ProviderElement Provider
		{
			[DebuggerStepThrough]
			get
			{
				return (ProviderElement)this[ "provider" ];
			}

			[DebuggerStepThrough]
			set
			{
				this[ "provider" ] = value;
			}
		}

		[ConfigurationProperty( "enableOceToXmlStringsAdapter", DefaultValue = true )]
		public bool EnableOceToXmlStringsAdapter
		{
			[DebuggerStepThrough]
			get
			{
				// A null value is read as true, matching the declared DefaultValue.
				object value = this[ "enableOceToXmlStringsAdapter" ];
				if (value == null)
				{
					return true;
				}
				else
				{
					return (bool)value;
				}
			}

			[DebuggerStepThrough]
			set
			{
				this[ "enableOceToXmlStringsAdapter" ] = value;
			}
		}

		[ConfigurationProperty( "dsmlProfile" )]
		public DsmlProfileElement DsmlProfile
		{
			[DebuggerStepThrough]
			get
			{
				return (DsmlProfileElement)this[ "dsmlProfile" ];
			}

			[DebuggerStepThrough]
			set
			{
				this[ "dsmlProfile" ] = value;
			}
		}

		#endregion

		#region Methods

		[DebuggerStepThrough]
		public static void SetCustomConfigFilePath( string value )
		{
			// Uses the same lock as the lazy getter, so the path cannot change while the section
			// is loading.
			lock (readOnlyInstanceSyncRoot)
			{
				if (readOnlyInstance != null)
				{
					// A loaded section would ignore a new path, so changing the path after loading
					// is refused.
					throw new InvalidOperationException();
				}
				customConfigFilePath = value;
			}
		}

		[DebuggerStepThrough]
		private static SpmlSettingsSection GetReadOnlyInstance()
		{
			// A null or empty path means the standard application config; otherwise the file is
			// opened as a mapped exe configuration.
			if (string.IsNullOrEmpty( customConfigFilePath ))
			{
				var section = (SpmlSettingsSection)ConfigurationManager.GetSection( SectionName );
				if (section != null)
				{
					return section;
				}
			}
			else
			{
				var spmlSettingsSectionFileMap = new ExeConfigurationFileMap();
				spmlSettingsSectionFileMap.ExeConfigFilename = customConfigFilePath;
				System.Configuration.Configuration mappedExeConfiguration = ConfigurationManager.OpenMappedExeConfiguration( spmlSettingsSectionFileMap, ConfigurationUserLevel.None );
				var section = (SpmlSettingsSection)mappedExeConfiguration.GetSection( SectionName );
				if (section != null)
				{
					return section;
				}
			}

			// handle the case when the section is missed from the configuration file
			var result = new SpmlSettingsSection();
			// Init and InitializeDefault prepare the standalone section so its properties return
			// their declared defaults, for example EnableOceToXmlStringsAdapter reads true.
			result.Init();
			result.InitializeDefault();
			return result;
		}

		#endregion
	}

	/// <summary>
	/// Provider settings: marshaller and dispatcher objects and a collection of executors, each
	/// described by an InitObjectElement.
	/// </summary>
	public class ProviderElement : ConfigurationElement
	{
		[DebuggerStepThrough]
		public ProviderElement()
			: base()
		{ }

		[ConfigurationProperty( "marshaller" )]
		public InitObjectElement Marshaller
		{
			[DebuggerStepThrough]
			get
			{
				return (InitObjectElement)this[ "marshaller" ];
			}

			[DebuggerStepThrough]
			set
			{
				this[ "marshaller" ] = value;
			}
		}

		[ConfigurationProperty( "dispatcher" )]
		public InitObjectElement Dispatcher
		{
			[DebuggerStepThrough]
			get
			{
				return (InitObjectElement)this[ "dispatcher" ];
			}

			[DebuggerStepThrough]
			set
			{
				this[ "dispatcher" ] = value;
			}
		}

		[ConfigurationProperty( "executors" )]
		[ConfigurationCollection( typeof( InitObjectElementCollection ) )]
		public InitObjectElementCollection Executors
		{
			[DebuggerStepThrough]
			get
			{
				return (InitObjectElementCollection)this[ "executors" ];
			}
		}
	}

	public class DsmlProfileElement : ConfigurationElement
	{
		[DebuggerStepThrough]
		public DsmlProfileElement()
			: base()
		{ }

		[ConfigurationProperty( "validateAttributeNames", DefaultValue = true )]
		public bool ValidateAttributeNames
		{
			[DebuggerStepThrough]
			get
			{
				// A null value is read as true, the same fallback as EnableOceToXmlStringsAdapter.
				object value = this[ "validateAttributeNames" ];
				if (value == null)
				{
					return true;
				}
				else
				{
					return (bool)value;
				}
			}

			[DebuggerStepThrough]
			set
			{
				this[ "validateAttributeNames" ] = value;
			}
		}
	}
}
