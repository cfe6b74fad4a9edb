/*
 * Migrate applies defaults first, then legacy values over them; both Migrate and SetDefaults then
 * resync the shared section-path snapshot.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal abstract class MigratorBase
	{
		protected abstract void MigrateCore(object source);
		protected abstract void SetDefaultsCore();

		public virtual void Migrate(object source)
		{
			SetDefaults();
			MigrateCore(source);
			SectionMark.Reset();
		}

		public virtual void SetDefaults()
		{
			SetDefaultsCore();
			SectionMark.Reset();
		}
	}
}
