/*
 * Maps browsing filter options between the adm WebUI or REST API client configuration and
 * BrowsingFilterOptionsSettings. The options are an enabled flag, a filter value and a list of
 * per-object-type entries, each with an object type, a container flag and an icon index. Both read
 * overrides and the public single-settings overload go through
 * CreateBrowsingFilterOptionsSettings, which copies the object-type array entry by entry. The
 * write path goes through WriteBrowsingFilterOptionsSettings, which builds a new adm settings
 * object and assigns it whole to the target instead of editing the existing one.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

using BrowsingFilterOptionsSettings = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing.BrowsingFilterOptionsSettings;
using SoftAdmWebUIBrowsingFilterOptionsSettings = Daldalio.Adaxes.Management.WebUI.AdmWebUIBrowsingFilterOptionsSettings;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
	/// <summary>
	/// Converts <see cref="BrowsingFilterOptionsSettings"/> 
	/// </summary>
	[ServiceRegistration(typeof(IConfigurationConverter))]
	[ServiceRegistration(typeof(IRestApiConfigurationConverter))]
	[ServiceRegistration(typeof(IBrowsingFilterOptionsSettingsConverter))]
	public class BrowsingFilterOptionsSettingsConverter : WebUITypeConfigurationConverter, IRestApiConfigurationConverter,
		IBrowsingFilterOptionsSettingsConverter
	{
		#region .ctor

		/// <summary>
		/// Creates new instance of the <see cref="BrowsingFilterOptionsSettingsConverter"/> class.
		/// </summary>
		/// <param name="context">Instance of context for the converter.</param>
		public BrowsingFilterOptionsSettingsConverter(ConfigurationConverterContext context)
			: base(context) { }

		#endregion

		#region IConfigurationConverter Members

		/// <summary>
		/// Converts adm rest api configuration to the <see cref="BrowsingFilterOptionsSettings"/> instance.
		/// </summary>
		/// <param name="source">Adm rest api configuration.</param>
		/// <param name="target">Instance of the <see cref="WebUITypeConfigurationParameters"/> to convert to.</param>
		public void ConvertFromAdmConfiguration(IAdmRestApiClientApplication source, WebUITypeConfigurationParameters target)
		{
			ExceptionHelper.ThrowIfNull(source, nameof(source));
			ExceptionHelper.ThrowIfNull(target, nameof(target));

			// The REST source names its settings FilterOptionsSettings, while the WebUI type
			// configuration names them BrowsingFilterOptionsSettings. Both end up in the same
			// target property.
			target.BrowsingFilterOptionsSettings = CreateBrowsingFilterOptionsSettings(source.FilterOptionsSettings);
		}

		/// <summary>
		/// Serves callers that hold only the adm settings object. It checks for null before handing
		/// off to the shared builder.
		/// </summary>
		public BrowsingFilterOptionsSettings ConvertFromAdmConfiguration(IAdmWebUIBrowsingFilterOptionsSettings admSettings)
		{
			ExceptionHelper.ThrowIfNull(admSettings, nameof(admSettings));
			return CreateBrowsingFilterOptionsSettings(admSettings);
		}

		/// <summary>
		/// Converts adm configuration to the <see cref="BrowsingFilterOptionsSettings"/> instance.
		/// </summary>
		/// <param name="source">Adm configuration.</param>
		/// <param name="target">Instance of the <see cref="WebUITypeConfigurationParameters"/> to convert to.</param>
		protected override void ConvertFromAdmConfiguration(IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target)
		{
			ExceptionHelper.ThrowIfNull(source, nameof(source));
			ExceptionHelper.ThrowIfNull(target, nameof(target));

			target.BrowsingFilterOptionsSettings = CreateBrowsingFilterOptionsSettings(source.BrowsingFilterOptionsSettings);
		}

		/// <summary>
		/// Converts <see cref="BrowsingFilterOptionsSettings"/> to the adm configuration.
		/// </summary>
		/// <param name="source">Instance of the <see cref="WebUITypeConfigurationParameters"/> to convert.</param>
		/// <param name="target">Adm configuration.</param>
		protected override void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target)
		{
			ExceptionHelper.ThrowIfNull(source, nameof(source));
			ExceptionHelper.ThrowIfNull(target, nameof(target));

			WriteBrowsingFilterOptionsSettings(source, target);
		}

		#endregion

		#region impl

		private static BrowsingFilterOptionsSettings CreateBrowsingFilterOptionsSettings(IAdmWebUIBrowsingFilterOptionsSettings admSettings)
		{
			var admObjTypesSettings = admSettings.ObjectTypes;
			// The result array keeps the adm array's length and order. For example, three adm
			// entries fill objTypes[0], objTypes[1] and objTypes[2], each from the entry at the
			// same index.
			var count = admObjTypesSettings.Length;
			var objTypes = new BrowsingObjectTypeSettings[count];

			for(var i = 0; i < count; i++)
			{
				var osettings = admObjTypesSettings[i];
				objTypes[i] = new BrowsingObjectTypeSettings(osettings.ObjectType, osettings.IsContainer,
					osettings.IconIndex);
			}

			// The object types, FilterEnabled and Filter are the three values this builder passes
			// to the settings constructor.
			return new BrowsingFilterOptionsSettings(objTypes, admSettings.FilterEnabled, admSettings.Filter);
		}

		private static void WriteBrowsingFilterOptionsSettings(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target)
		{
			var settings = source.BrowsingFilterOptionsSettings;
			// Null settings leave the target's current browsing filter options as they are rather
			// than clearing them.
			if(settings is null)
			{
				return;
			}

			// Builds one new adm object-type instance per entry, in index order. The array length
			// comes from settings.ObjectTypes, so an empty list produces an empty array.
			var adminSettingsObjTypes = new IAdmWebUIBrowsingObjectTypeSettings[settings.ObjectTypes.Count];
			for(var i = 0; i < settings.ObjectTypes.Count; i++)
			{
				adminSettingsObjTypes[i] = new Management.WebUI.Browsing.AdmWebUIBrowsingObjectTypeSettings(settings.ObjectTypes[i].ObjectType,
					settings.ObjectTypes[i].IsContainer, settings.ObjectTypes[i].IconIndex);
			}

			// The target receives a newly created settings object, so values held by the previous
			// adm object that are not set here are not carried over.
			target.BrowsingFilterOptionsSettings = new SoftAdmWebUIBrowsingFilterOptionsSettings { FilterEnabled = settings.FilterEnabled
				, Filter = settings.Filter, ObjectTypes = adminSettingsObjTypes,
			};
		}

		#endregion
	}
}
