/*
 * Common base for persisted entities with audit fields, plus the paging request and response
 * shapes used by the generic controller.
 */
namespace DORDEBEXWCS_Core.BaseModel
{
    public abstract class BaseEntity
    {
        public string Creater { get; set; }
        /// <summary>
        /// Set to local time when the object is constructed, so a new entity without an explicit
        /// date records its creation moment.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        public string Modifier { get; set; }
        public DateTime? ModifyDate { get; set; }
    }

    public class PageDataOptions
    {
        public int Page { get; set; } = 1;
        /// <summary>
        /// Defaults to page 1 of 30 rows with no filters.
        /// </summary>
        public int Rows { get; set; } = 30;
        public Dictionary<string, string> Wheres { get; set; } = new Dictionary<string, string>();
    }

    public class PageGridData<T>
    {
        public int Total { get; set; }
        public List<T> Rows { get; set; }
    }
}
