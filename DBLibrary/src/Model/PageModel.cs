using System.Collections.Generic;

namespace DBLibrary.Model
{
    /// <summary>
    /// One page of a paged query, with the total row count and the number of pages.
    /// </summary>
    public class PageModel<T>
    {
        public int dataCount { get; set; }
        public int pageCount { get; set; }
        public int page { get; set; }
        public int PageSize { get; set; }
        public List<T> data { get; set; }
    }
}
