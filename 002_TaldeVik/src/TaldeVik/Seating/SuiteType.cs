/*
 * The kind of suite a SuiteFurniture asset furnishes (its serialized suiteType). No code reads a
 * member by name; a POV's suiteTypeID is "Empty" when it has no suite.
 */
namespace TaldeVik.Seating
{
    public enum SuiteType
    {
        Empty
    }
}
