/*
 * Carries a page index and page size behind the specification interface. Create, Next and Previous
 * each return a new instance and never change an existing one.
 */
using System;

namespace TaldeVik.Data.Repositories
{
    public class PaginationSpec<T> : ISpecification<T>
    {
        public int PageIndex { get; private set; }
        public int PageCount { get; private set; }
        /// <summary>
        /// Private, so instances come only from the static factories.
        /// </summary>
        private PaginationSpec() { }

        public static PaginationSpec<T> Create(int pageIndex, int count)
        {
            var spec = new PaginationSpec<T>();
            spec.PageIndex = pageIndex;
            spec.PageCount = count;

            return spec;
        }

        public static PaginationSpec<T> Create(int count)
        {
            return PaginationSpec<T>.Create(0, count);
        }

        public static PaginationSpec<T> Next(PaginationSpec<T> spec)
        {
            var pageCount = spec.PageCount;
            var pageIndex = spec.PageIndex + 1;
            return new PaginationSpec<T> { PageIndex = pageIndex, PageCount = pageCount };
        }

        public static PaginationSpec<T> Previous(PaginationSpec<T> spec)
        {
            var pageCount = spec.PageCount;
            var pageIndex = spec.PageIndex - 1;
            // No lower bound: Previous of page 0 gives PageIndex -1.
            return new PaginationSpec<T> { PageIndex = pageIndex, PageCount = pageCount };
        }

        public Func<T, bool> IsSatisfiedBy()
        {
            // Cannot serve as a filter; consumers must read PageIndex and PageCount instead.
            throw new NotSupportedException();
        }
    }
}
