/*
 * Builds the service connection point that advertises this service instance: its name, keywords,
 * DNS host name, binding URI, class and vendor. An incomplete point carries only the marker and
 * version keywords plus an Incomplete flag. A complete one adds the site, instance and
 * configuration-set identifiers, operating domains, backend server details and self-service client
 * data. The shared Instance is read-only, so its CreateIncomplete stays false; only a separately
 * constructed builder can set it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.ServiceLocation;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.Configuration;

internal class ServiceConnectionPointBuilder
{
	private bool createIncomplete;

	private bool isReadonly;

	/// <summary>
	/// Lazily created shared builder; CompareExchange publishes only the first instance built, and
	/// any builder a racing thread creates is discarded.
	/// </summary>
	private static ServiceConnectionPointBuilder instance;

	public bool CreateIncomplete
	{
		get
		{
			return createIncomplete;
		}
		set
		{
			// Throws on the shared read-only Instance, so this setter only works on separately
			// constructed builders.
			EnsureIsNotReadonly();
			createIncomplete = value;
		}
	}

	public static ServiceConnectionPointBuilder Instance
	{
		get
		{
			if (instance == null)
			{
				ServiceConnectionPointBuilder value = new ServiceConnectionPointBuilder
				{
					isReadonly = true
				};
				Interlocked.CompareExchange(ref instance, value, null);
			}
			return instance;
		}
	}

	public ServiceConnectionPoint Create(ServiceConnectionPointLocation location)
	{
		ServiceConnectionPoint serviceConnectionPoint = new ServiceConnectionPoint
		{
			CommonName = GetScpName(location)
		};
		string currentComputerDnsFullyQualifiedName = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
		// Every point gets the fixed marker key with no value and the executing assembly's
		// version.
		Dictionary<string, string> keywords = new Dictionary<string, string>
		{
			{ "1.3.6.1.4.1.15741.2.3.1", null },
			{
				"Instance.Version",
				Assembly.GetExecutingAssembly().GetName().Version.ToString()
			}
		};
		if (CreateIncomplete)
		{
			keywords.Add("Incomplete", null);
		}
		else
		{
			keywords.Add("Instance.Site", SafeNativeMethods.GetSiteName(null));
			keywords.Add("Instance.Id", ServiceConnectionPoint.ConvertGuidToString(BackendInfo.Instance.ServiceInstanceId));
			keywords.Add("Instance.ConfigurationSet", ServiceConnectionPoint.ConvertGuidToString(BackendInfo.Instance.ConfigurationSetId));
			keywords.Add("Instance.DnsHostName", currentComputerDnsFullyQualifiedName);
			keywords.Add("Instance.ManagedDomains", GetOperatingDomainsList());
			keywords.Add("Backend.ConfigurationSet", ServiceConnectionPoint.ConvertGuidToString(BackendInfo.Instance.AdamConfigurationSetId));
			keywords.Add("Backend.DnsHostName", BackendInfo.Instance.NtdsBasicInfo.DnsHostName);
			keywords.Add("Backend.ServerName", BackendInfo.Instance.NtdsBasicInfo.ServerName);
			keywords.Add("Backend.Port", BackendInfo.Instance.NtdsBasicInfo.PortNumber.ToString(CultureInfo.InvariantCulture));
			keywords.Add("Backend.SslPort", BackendInfo.Instance.NtdsBasicInfo.SslPortNumber.ToString(CultureInfo.InvariantCulture));
			AddKeywordsForSelfServiceClient(keywords);
		}
		// Turns the keyword map into the point's keyword strings.
		KeywordsProcessor.Assemble(keywords, serviceConnectionPoint.Keywords);
		serviceConnectionPoint.DnsName = currentComputerDnsFullyQualifiedName;
		serviceConnectionPoint.DnsNameType = "A";
		string baseUri = RemotingServerKeeper.Server.BaseUri;
		if (!baseUri.EndsWith("/", StringComparison.Ordinal))
		{
			baseUri += "/";
		}
		serviceConnectionPoint.BindingInformation.Add(baseUri);
		serviceConnectionPoint.ClassName = "Adaxes";
		serviceConnectionPoint.Vendor = AdaxesEnvironment.CompanyName;
		return serviceConnectionPoint;
	}

	private void EnsureIsNotReadonly()
	{
		if (isReadonly)
		{
			throw new InvalidOperationException(Resources.Strings.ErrorPropertyReadonly);
		}
	}

	private static string GetScpName(ServiceConnectionPointLocation location)
	{
		// The domain system container location uses the fixed name; any other location is named
		// after this computer's DNS name.
		if (location == ServiceConnectionPointLocation.DomainSystemContainer)
		{
			return "Adaxes";
		}
		return AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
	}

	/// <summary>
	/// The array is sized for all domains, so slots for non-operating domains stay null. Sorting
	/// puts these nulls first, Join turns them into empty strings, and Trim removes the leading
	/// spaces they leave. Example: a.com (operating), b.com (not) and c.com (operating) give [null,
	/// "a.com", "c.com"], then " a.com c.com", then "a.com c.com".
	/// </summary>
	private static string GetOperatingDomainsList()
	{
		ManagedDomain[] allManagedDomains = ManagedDomainServices.AllManagedDomains;
		string[] names = new string[allManagedDomains.Length];
		int count = 0;
		foreach (ManagedDomain managedDomain in allManagedDomains)
		{
			if (managedDomain.Status.IsOperating)
			{
				names[count] = managedDomain.Name;
				count++;
			}
		}
		Array.Sort(names, StringComparer.OrdinalIgnoreCase);
		return string.Join(" ", names).Trim();
	}

	/// <summary>
	/// Any failure is logged as event 1105 and swallowed, so the point is still built. Keywords
	/// added before the failure remain in the map.
	/// </summary>
	private static void AddKeywordsForSelfServiceClient(Dictionary<string, string> keywords)
	{
		try
		{
			IAdmObject admSettings = AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("SelfServiceClientSettings"), null, pipelined: false, null);
			AdmSelfServiceClientSettingsHelper.AddKeywordsForSelfServiceClient(admSettings, keywords);
			using RSACryptoServiceProvider cryptoProvider = ConfigurationSetSecureKeyStorage.GetCryptoProvider();
			// Exports only the public key parameters and stores them as Base64; the using
			// declaration disposes the provider afterward.
			byte[] keyBlob = cryptoProvider.ExportCspBlob(includePrivateParameters: false);
			keywords.Add("ConfigurationSet.Key", Convert.ToBase64String(keyBlob));
		}
		catch (Exception ex)
		{
			Logger.Log(1105, new LogMessageOptions
			{
				Exception = ex
			});
		}
	}
}
