/*
 * Wraps Migrate so any exception is rethrown as a WriteParameterException carrying the
 * section-path snapshot, for example "'C' (A/B)".
 */
using System;
using Daldalio.Adaxes.Web.Migration.Exceptions;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal abstract class TopMigratorBase : MigratorBase
	{
		public override void Migrate(object source)
		{
			try
			{
				base.Migrate(source);
			}
			catch (Exception ex)
			{
				string path = SectionContext.Instance.BuildElementPath();
				throw new WriteParameterException(path, ex)
				{
					ElementPath = path
				};
			}
		}
	}
}
