/*
 * Holds the state of the new-configuration form for WinForms data binding: the chosen
 * configuration type, the site id and the base configuration type, plus the arrays of site and
 * configuration items that supply the choices. Each of the three scalar properties sends its
 * setter through the base class Set, together with a PropertyChangedEventArgs instance built once
 * in the static constructor, so no setter creates event args of its own. The two arrays are plain
 * auto-properties whose setters raise no change notification.
 */
using System;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewConfig
{
	internal class ViewModel : ViewModelBase, IViewModel, IWinModel
	{
		private string configurationType;
		/// <summary>
		/// Shared by every instance and assigned only in the static constructor. This one and the
		/// other two args fields are handed to Set on each assignment of their property.
		/// </summary>
		private static readonly System.ComponentModel.PropertyChangedEventArgs configurationTypeChangedArgs;
		private long siteId;
		private static readonly System.ComponentModel.PropertyChangedEventArgs siteIdChangedArgs;
		private string baseConfigurationType;
		private static readonly System.ComponentModel.PropertyChangedEventArgs baseConfigurationTypeChangedArgs;

		/// <summary>
		///  Gets or sets the ConfigurationType property value.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "WinForms data binding doesn't provide null reference for setter.")]
		public string ConfigurationType
		{
			get { return configurationType; }
			set { Set(ref configurationType, value, configurationTypeChangedArgs); }
		}

		/// <summary>
		///  Gets or sets the SiteId property value.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "WinForms data binding doesn't provide null reference for setter.")]
		public long SiteId
		{
			get { return siteId; }
			set { Set(ref siteId, value, siteIdChangedArgs); }
		}

		/// <summary>
		///  Gets or sets the BaseConfigurationType property value.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "WinForms data binding doesn't provide null reference for setter.")]
		public string BaseConfigurationType
		{
			get { return baseConfigurationType; }
			set { Set(ref baseConfigurationType, value, baseConfigurationTypeChangedArgs); }
		}

		/// <summary>
		///  Gets or sets the collection of SiteInfos.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "For Windows Forms data binding compatibility.")]
		public WebsiteInfoItem[] SiteInfos { get; set; }

		/// <summary>
		///  Gets or sets the collection of ConfigInfos.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "For Windows Forms data binding compatibility.")]
		public ConfigInfoItem[] ConfigInfos { get; set; }

		/// <summary>
		/// Builds each change-args object from an expression tree of the form m =&gt; m.Property
		/// over IViewModel. The getter is resolved by its get_ name through reflection. If a
		/// property in IViewModel is renamed without updating these strings, GetMethod returns
		/// null, Expression.Property throws, and the type cannot be initialized.
		/// </summary>
		static ViewModel ()
		{
			System.Linq.Expressions.ParameterExpression configurationTypePE = System.Linq.Expressions.Expression.Parameter(typeof(IViewModel), "m");
			configurationTypeChangedArgs = CreateArgs<IViewModel>(System.Linq.Expressions.Expression.Lambda<System.Func<IViewModel, object>>(System.Linq.Expressions.Expression.Property(configurationTypePE, typeof(IViewModel).GetMethod("get_ConfigurationType")), configurationTypePE));
			System.Linq.Expressions.ParameterExpression siteIdPE = System.Linq.Expressions.Expression.Parameter(typeof(IViewModel), "m");
			// SiteId is a long, which is a value type, so its property access is wrapped in
			// Expression.Convert to object. Expression.Lambda rejects a body of type long for a
			// Func that returns object. The two string properties need no conversion.
			siteIdChangedArgs = CreateArgs<IViewModel>(System.Linq.Expressions.Expression.Lambda<System.Func<IViewModel, object>>(System.Linq.Expressions.Expression.Convert(System.Linq.Expressions.Expression.Property(siteIdPE, typeof(IViewModel).GetMethod("get_SiteId")), typeof(object)), siteIdPE));
			System.Linq.Expressions.ParameterExpression baseConfigurationTypePE = System.Linq.Expressions.Expression.Parameter(typeof(IViewModel), "m");
			baseConfigurationTypeChangedArgs = CreateArgs<IViewModel>(System.Linq.Expressions.Expression.Lambda<System.Func<IViewModel, object>>(System.Linq.Expressions.Expression.Property(baseConfigurationTypePE, typeof(IViewModel).GetMethod("get_BaseConfigurationType")), baseConfigurationTypePE));
		}
	}
}
