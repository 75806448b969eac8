/*
 * Loads the pages of a paginated list: LoadPage starts at an address, LoadNextPage follows the
 * NextURL of the page loaded last (GenericPaginatedDataSource).
 */
using System;

namespace TaldeVik.Core
{
    public interface IPaginatedDataSource<T> where T : IPaginatedData
    {
        IObservable<T> LoadPage(string url);
        IObservable<T> LoadNextPage();
    }
}
