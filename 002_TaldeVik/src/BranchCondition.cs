/// <summary>
/// Condition grades for an item, with OTHER first and NONE last.
/// </summary>
public enum BranchCondition
{
  OTHER,
  NEW,
  GOOD,
  FAIR,
  POOR,
  USED,
  REFURBISHED,
  EXCELLENT,
  NONE,
}
