/*
 * Mutable settings that BuildApp seeds with defaults, hands to the configure callback, and then
 * reads while wiring services and middleware. The collection properties are get-only, but their
 * lists can be changed. JsonSerializer is a public field set to a new instance.
 */
using Autofac;
using Autofac.Core;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json.Serialization.Metadata;

namespace Daldalio.Adaxes.Web.Core.Http
{
	public class BuildAppOptions
	{
		public Action<ContainerBuilder> ConfigureContainer
		{
			get;
			set;
		}

		public Assembly AppAssembly
		{
			get;
			set;
		}

		/// <summary>
		/// Required in practice: BuildApp uses it with no null check.
		/// </summary>
		public Type InitAdaxesServiceMiddlewareType
		{
			get;
			set;
		}

		public Type InitActiveConfigurationMiddlewareType
		{
			get;
			set;
		}

		public Type IndexMiddlewareType
		{
			get;
			set;
		}

		public bool UseDefaultFiles
		{
			get;
			set;
		}

		public CultureInfo[] SupportedCultures
		{
			get;
			set;
		}

		public IList<IModule> AutofacModules { get; } = new List<IModule>();

		public IList<Assembly> AppPartAssemblies { get; } = new List<Assembly>();

		public BuildJsonSerializerOptions JsonSerializer = new();
	}
}
