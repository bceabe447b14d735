using SqlSugar;

namespace DBLibrary.Model
{
    /// <summary>
    /// A PC that devices belong to.
    /// </summary>
    [SugarTable("492db_t_pc")]
    public class t_pc
    {
        /// <summary>
        /// PC ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int PCId { get; set; }

        /// <summary>
        /// PC number
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string PCNumber { get; set; }
    }
}
