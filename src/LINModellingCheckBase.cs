/*
 * Base for modelling checks, which LINCheckBuilder discovers by reflection and tags with
 * checkType.modelling.
 */
namespace Vector.FileEditors.LINConsistencyChecker
{
  internal abstract class LINModellingCheckBase : LINCheckBase
  {
    protected LINModellingCheckBase(uint id)
      : base(id, checkType.modelling)
    {
    }
  }
}
