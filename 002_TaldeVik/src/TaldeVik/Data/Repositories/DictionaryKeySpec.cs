/*
 * Specification matching a dictionary entry whose key is contentId and contentVideoId joined
 * together; for example "abc" and "12" match the key "abc12", and a null part concatenates as
 * empty.
 */
using System;
using System.Collections.Generic;

namespace TaldeVik.Data.Repositories
{
    public class DictionaryKeySpec : ISpecification<KeyValuePair<string, string[]>>
    {
        private readonly string contentId;
        private readonly string contentVideoId;
        public DictionaryKeySpec(string contentId, string contentVideoId)
        {
            this.contentId = contentId;
            this.contentVideoId = contentVideoId;
        }

        public Func<KeyValuePair<string, string[]>, bool> IsSatisfiedBy()
        {
            return x => x.Key == contentId + contentVideoId;
        }
    }
}
