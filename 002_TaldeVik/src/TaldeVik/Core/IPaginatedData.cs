/*
 * One page of a paginated list from the backend: the address of the page after it, or null or
 * empty on the last page.
 */
namespace TaldeVik.Core
{
    public interface IPaginatedData
    {
        string NextURL { get; }
    }
}
