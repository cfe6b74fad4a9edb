/*
 * Converts parameter definitions and values between raw objects and DTOs for IParameterConvert by
 * handing each call to ParameterDtoConverter along with a service context. The context comes from
 * the lazily injected service, so the service is first created on the first conversion call, and
 * the context is derived again on every call.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Parameters
{
	[ServiceRegistration(typeof(IParameterConvert))]
	public class ParameterConvert : IParameterConvert
	{
		private readonly Lazy<IAdaxesService> adaxesService;

		public ParameterConvert(Lazy<IAdaxesService> adaxesService)
		{
			// A null Lazy wrapper fails at construction, while the service inside it is not
			// resolved until first use.
			this.adaxesService = adaxesService ?? throw new ArgumentNullException(nameof(adaxesService));
		}

		public ParameterInfoDtoBase FromRawParameter(IAdmParameter rawParameter, bool valueRefsAllowed)
		{
			// Both casts must hold: the service has to implement IRawAdapteeProvider<IAdmService>
			// and its adaptee IAdmServiceContext, otherwise an InvalidCastException is thrown.
			var context = (Interop.Adsi.PersistentObjects.IAdmServiceContext)((IRawAdapteeProvider<Interop.Adsi.PersistentObjects.IAdmService>)adaxesService.Value).Adaptee;
			return ParameterDtoConverter.FromRawParameter(rawParameter, valueRefsAllowed, context);
		}

		public object FromRawParameterValue(object rawValue, IAdmParameter admParameter, bool valueRefsAllowed)
		{
			var context = (Interop.Adsi.PersistentObjects.IAdmServiceContext)((IRawAdapteeProvider<Interop.Adsi.PersistentObjects.IAdmService>)adaxesService.Value).Adaptee;
			return ParameterDtoConverter.FromRawParameterValue(rawValue, admParameter, valueRefsAllowed, context);
		}

		public object ToRawParameterValue(object value, IAdmParameter admParameter, bool valueRefsAllowed)
		{
			var context = (Interop.Adsi.PersistentObjects.IAdmServiceContext)((IRawAdapteeProvider<Interop.Adsi.PersistentObjects.IAdmService>)adaxesService.Value).Adaptee;
			return ParameterDtoConverter.ToRawParameterValue(value, admParameter, valueRefsAllowed, context);
		}
	}
}
