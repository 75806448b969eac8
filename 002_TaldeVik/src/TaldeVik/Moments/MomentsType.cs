/*
 * The kind of a moments set (which table-menu tab shows it); matched against the backend's
 * MomentsSet.type.
 */
namespace TaldeVik.Moments
{
    public enum MomentsType
    {
        highlights
    }
}
