using System;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Xml.Serialization;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Configuration;

namespace Daldalio.Adaxes.CommandPipeline
{
	/// <summary>
	/// Represents a configuration section within a configuration file that stores the Command pipeline
	/// configuration.
	/// </summary>
	[XmlRoot(ElementName = SectionName, Namespace = "http://daldalio.com/adaxes/config")]
	[XmlType(TypeName = "CommandPipelineSection", Namespace = "http://daldalio.com/adaxes/config")]
	public sealed class CommandPipelineConfig
	{
		#region Public members and constants

		/// <summary>
		/// The name of the section with a Command pipeline configuration.
		/// </summary>
		public const string SectionName = "commandPipeline";

		/// <summary>
		/// Gets a Command pipeline configuration section information for the current application.
		/// </summary>
		public static CommandPipelineConfig Current
		{
			// Double-checked lazy load: the section is read once under the lock, and later reads
			// skip the lock.
			get
			{
				if (current == null)
				{
					lock (currentSyncRoot)
					{
						if (current == null)
						{
							var config = ConfigurationManager.GetSection(SectionFullName) as CommandPipelineConfig;
							// A missing or wrongly typed section throws each time Current is read,
							// because nothing is cached on failure.
							if (config == null)
							{
								throw new Daldalio.Adaxes.Configuration.ConfigurationSectionMissingException(SectionFullName);
							}
							// The barrier keeps the fully built config from being published to
							// other threads before its fields are written.
							Thread.MemoryBarrier();
							current = config;
						}
					}
				}
				return current;
			}
		}

		/// <summary>
		/// Gets or sets the relative distinguished name of the container that holds
		/// the Command pipeline configuration and contents.
		/// </summary>
		[XmlElement("containerRdn")]
		public string ContainerRdn
		{
			get { return this.containerRdn; }
			set { this.containerRdn = value; }
		}

		/// <summary>
		/// Gets or sets the relative distinguished name of the group that holds the Service Account
		/// Management Service account.
		/// </summary>
		[XmlElement("serviceAccountGroupRdn")]
		public string ServiceAccountGroupRdn
		{
			get { return this.serviceAccountGroupRdn; }
			set { this.serviceAccountGroupRdn = value; }
		}

		/// <summary>
		/// Gets or sets a collection of command processors configuration information.
		/// </summary>
		[XmlArray("processors")]
		[XmlArrayItem("processor")]
		public System.Collections.ObjectModel.Collection<ConfigProcessorInfo> ProcessorInfoList
		{
			get { return processorInfoList; }
			set { processorInfoList = value; }
		}

		/// <summary>
		/// Gets a read-only collection of registered commands processors.
		/// </summary>
		[XmlIgnore]
		public System.Collections.ObjectModel.ReadOnlyCollection<ICommandProcessor>
			Processors
		{
			// The list is built on first access and cached, so processor types are instantiated
			// once per config instance; the build is synchronized and published only when complete.
			get
			{
				if (ProcessorInfoList == null)
				{
					// The processors element must be present; without it no list can be built.
					throw new InvalidOperationException();
				}
				if (processors == null)
				{
					lock (currentSyncRoot)
					{
						if (processors == null)
						{
							var list = new System.Collections.Generic.List<ICommandProcessor>();
							foreach (ConfigProcessorInfo info in this.ProcessorInfoList)
							{
								// Disabled entries are skipped before the type is loaded, so their type
								// names are never resolved.
								if (info.Disabled) continue;
								// Passing true makes a type name that cannot be resolved throw instead of
								// returning null.
								Type processorType = Type.GetType(info.TypeName, true);
								ICommandProcessor processor = (ICommandProcessor)Activator.CreateInstance(processorType);
								// Ids must be unique among enabled processors. A duplicate throws, and
								// nothing is cached, so a later read throws the same error.
								foreach (ICommandProcessor existedProcessor in list)
								{
									if (processor.Id == existedProcessor.Id)
									{
										throw new InitializationException(
											string.Format(CultureInfo.CurrentCulture,
												Daldalio.Adaxes.Resources.Strings.ErrorEqualProcessorsIdDetected,
												processor.Name, existedProcessor.Name, processor.Id)
											);
									}
								}
								list.Add(processor);
							}
							Thread.MemoryBarrier();
							processors = list;
						}
					}
				}
				// Callers get a read-only wrapper over the cached list.
				return processors.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets or sets the configuration object which stores information about a queue of
		/// task assignment log entries and its location.
		/// </summary>
		/// <value>A configuration object, which stores information about a queue of
		/// task assignment log entries and its location.</value>
		[XmlElement("commandQueue")]
		public ConfigCommandQueueInfo CommandQueueInfo
		{
			get { return this.commandQueueInfo; }
			set { this.commandQueueInfo = value; }
		}

		/// <summary>
		/// Gets or sets the configuration object which stores information about the execution log manager.
		/// </summary>
		[XmlElement("executionLogManager")]
		public ConfigExecutionLogManagerInfo ExecutionLogManagerInfo
		{
			get { return this.executionLogManagerInfo; }
			set { this.executionLogManagerInfo = value; }
		}

		/// <summary>
		/// Builds a path to the container that holds the Command pipeline configuration and contents.
		/// </summary>
		/// <returns>A path to the container that holds the Command pipeline
		/// configuration and contents.</returns>
		public Adaxes.Adsi.AdsPath BuildCommandPipelineContainerPath()
		{
			// The container path lies under the local backend partition root, so BackendInfo must
			// already be available.
			var backendPartitionPath = BackendInfo.Current.LocalPartition.RootContainerPath;
			return backendPartitionPath.CreateChildPath(this.ContainerRdn);
		}

		/// <summary>
		/// Builds a path to the command queue container.
		/// </summary>
		/// <returns>A path to the command queue container.</returns>
		public Adaxes.Adsi.AdsPath BuildCommandQueuePath()
		{
			var parentPath = BuildCommandPipelineContainerPath();
			// The queue container is a child of the pipeline container, and CommandQueueInfo must
			// be set or this throws NullReferenceException.
			return parentPath.CreateChildPath(this.CommandQueueInfo.ContainerRdn);
		}

		#endregion

		#region Private fields

		/// <summary>
		/// The configuration section path used for lookup; SectionName is only the XML root element
		/// name.
		/// </summary>
		private const string SectionFullName = "daldalio.adaxes/commandPipeline";
		private System.Collections.ObjectModel.Collection<ConfigProcessorInfo> processorInfoList;
		private System.Collections.Generic.List<ICommandProcessor> processors;
		private ConfigCommandQueueInfo commandQueueInfo;
		private ConfigExecutionLogManagerInfo executionLogManagerInfo;
		private string containerRdn;
		private string serviceAccountGroupRdn;

		#endregion

		#region Private static

		private static readonly object currentSyncRoot = new object();
		private static CommandPipelineConfig current;

		#endregion
	}

	/// <summary>
	/// Represents configuration information about the command processor.
	/// </summary>
	public class ConfigProcessorInfo
	{
		/// <summary>
		/// Gets or sets the type name of the command processor.
		/// </summary>
		[XmlElement("typeName")]
		public string TypeName
		{
			get { return this.typeName; }
			set { this.typeName = value; }
		}

		/// <summary>
		/// Gets or sets whether the command processor is disabled.
		/// </summary>
		[XmlAttribute("disabled")]
		public bool Disabled
		{
			get { return this.disabled; }
			set { this.disabled = value; }
		}

		private string typeName;
		private bool disabled;
	}

	/// <summary>
	/// Represents configuration information about the Command queue.
	/// </summary>
	public class ConfigCommandQueueInfo
	{
		/// <summary>
		/// Gets or sets the name of the Command queue container.
		/// </summary>
		/// <value>The name of the Command queue container.</value>
		[XmlElement("containerRdn")]
		public string ContainerRdn
		{
			get { return this.containerRdn; }
			set { this.containerRdn = value; }
		}

		private string containerRdn;
	}

	/// <summary>
	/// Represents a configuration information about an execution log manager.
	/// </summary>
	public class ConfigExecutionLogManagerInfo
	{
		/// <summary>
		/// Gets or sets the name of the execution log element.
		/// </summary>
		[XmlElement("elementRdn")]
		public string ElementRdn
		{
			get { return this.elementRdn; }
			set { this.elementRdn = value; }
		}

		private string elementRdn;
	}
}
