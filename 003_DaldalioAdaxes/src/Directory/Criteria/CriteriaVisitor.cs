/*
 * Base visitor over criteria items: each Visit overload does nothing, and Continue is true unless
 * overridden.
 */
namespace Daldalio.Adaxes.Directory.Criteria
{
  internal abstract class CriteriaVisitor
  {
    public virtual bool Continue => true;

    public virtual void Visit(SimpleCriteriaItem item)
    {
    }

    public virtual void Visit(AdvancedCriteriaItem item)
    {
    }

    public virtual void Visit(CompoundCriteriaItem item)
    {
    }
  }
}
