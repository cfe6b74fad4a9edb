namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Web.Http;
	using AccessControl.Http;
	using Configuration;
	using Configuration.Restrictors;
	using Daldalio.Adaxes.Utils.ValueReferences;
	using Daldalio.Adaxes.Web.Common.Directory.ValueReferences;

	/// <summary>
	/// Represents a controller to evaluate value references.
	/// </summary>
	[AdmAuthorize]
 	[ConfigurationTypeRestrictFilter(new[] {
 		WebUIConfigurationType.WebUIType,
 		WebUIConfigurationType.Configurator })]
	public class ValueReferencesController : DirectoryController
	{
		private readonly IValueReferenceUtils valueReferenceUtils;

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueReferencesController"/> class.
		/// </summary>
		/// <param name="admObjectProvider">The AdmObject provider to be used.</param>
		/// <param name="configurationRestrictor">The configuration restrictor.</param>
		/// <param name="valueReferenceUtils">The value reference utils.</param>
		public ValueReferencesController(IAdmObjectProvider admObjectProvider, IConfigurationRestrictor configurationRestrictor,
			IValueReferenceUtils valueReferenceUtils)
			: base(admObjectProvider, configurationRestrictor)
		{
			if (valueReferenceUtils == null)
			{
				throw new ArgumentNullException("valueReferenceUtils");
			}

			this.valueReferenceUtils = valueReferenceUtils;
		}

		/// <summary>
		/// Resolves the specified value reference templates using the provided directory object.
		/// </summary>
		/// <param name="key">Directory object key.</param>
		/// <param name="data">Resolve model data.</param>
		/// <returns>
		/// The resolved value reference templates.
		/// </returns>
		[HttpPost]
		public async Task<string[]> Resolve(DirectoryObjectKey key, [FromBody]ResolveValueReferenceModel data)
		{
			// Null inputs give a 400 response rather than an unhandled exception.
			EnsureThatNotNull(key, "key");
			EnsureThatNotNull(data, "data");
			EnsureThatNotNull(data.Templates, "data.Templates");

			IList<string> results = new List<string>();

			// The object is loaded once and reused for every template; a missing or unreadable
			// object gives a 404.
			var admObject = await GetAdmTopWrapperAsync(key);

			foreach (string template in data.Templates)
			{
				// Null or empty templates yield an empty string so results stay aligned one-to-one
				// with the input.
				if (string.IsNullOrEmpty(template))
				{
					results.Add(string.Empty);
				}
				else
				{
					results.Add(
						this.valueReferenceUtils.Resolve(template, admObject, data.Options));
				}
			}

			return results.ToArray();
		}

		/// <summary>
		/// Determines whether the specified template is valid.
		/// </summary>
		/// <param name="expression">The expression to be validated.</param>
		/// <returns>
		/// Array of invalid references.
		/// </returns>
		[HttpPost]
		public string[] Validate([FromBody]string expression)
		{
			// Null or empty expressions count as valid and return null, the same as a template
			// with no bad references.
			if (string.IsNullOrEmpty(expression))
			{
				return null;
			}

			var reference = new ValueReferenceExpression(expression);
			if (reference.InvalidReferences.Count > 0)
			{
				return reference.InvalidReferences.ToArray();
			}

			return null;
		}
	}
}
