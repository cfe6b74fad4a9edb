/*
 * COM-visible wrapper that exposes the pattern container interface. It forwards each call to the
 * wrapped AdmPropertyPatternContainer, which does all the querying.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.PropertyPatterns
{
	[ComVisible(true)]
	public class AdmPropertyPatternContainerPipelined : AdmContainerPipelined, IAdmPropertyPatternContainer
	{
		public AdmPropertyPatternContainerPipelined(AdmPropertyPatternContainer nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		#region IAdmPropertyPatternContainer Members

		public object GetEffectivePropertyPatterns(IAdmTop targetObjectArg)
		{
			return ((IAdmPropertyPatternContainer)NonPipelinedObject).GetEffectivePropertyPatterns(targetObjectArg);
		}

		public object GetEffectivePropertyPatternsEx(string[] targetObjectPathsArg)
		{
			return ((IAdmPropertyPatternContainer)NonPipelinedObject).GetEffectivePropertyPatternsEx(targetObjectPathsArg);
		}

		public IAdmPropertyPatternConstraint[] GetPropertyConstraints(IAdmTop admObjectArg, string propertyNameArg)
		{
			// Arguments are checked here as well as in the forwarded method, so bad input fails at
			// the wrapper; the other two methods leave the null check to the container.
			ExceptionHelper.ThrowIfNull(admObjectArg, "admObjectArg");
			ExceptionHelper.ThrowIfNullOrEmpty(propertyNameArg, "propertyNameArg");

			return ((IAdmPropertyPatternContainer)NonPipelinedObject).GetPropertyConstraints(admObjectArg, propertyNameArg);
		}

		#endregion
	}
}
