/*
 * Loads the pages of a paginated list and hands each loaded page to the observers of AsObservable
 * (GenericPaginatedDataController).
 */
using System;

namespace TaldeVik.Core
{
    public interface IPaginatedDataController<T> where T : IPaginatedData
    {
        void LoadPage(string url);
        void LoadNextPage();
        IObservable<T> AsObservable();
    }
}
