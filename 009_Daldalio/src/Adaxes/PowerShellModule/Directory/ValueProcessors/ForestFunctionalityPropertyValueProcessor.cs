/*
 * Reads forestFunctionality as an ADForestMode: a missing value gives Windows2000Forest, a value
 * above 7 gives UnknownForest, and any other number is cast directly to the enum.
 */
namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
	internal class ForestFunctionalityPropertyValueProcessor : FunctionalityBasePropertyValueProcessor
	{
		public ForestFunctionalityPropertyValueProcessor() : base("forestFunctionality") { }

		protected override object ConvertToPropertyValue(int? intPropertyValue)
		{
			if (!intPropertyValue.HasValue)
				return ADForestMode.Windows2000Forest;

			if (intPropertyValue.Value > 7)
				return ADForestMode.UnknownForest;

			return (ADForestMode) intPropertyValue.Value;
		}
	}
}
