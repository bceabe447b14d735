using SqlSugar;

namespace DBLibrary.Model
{
    /// <summary>
    /// A user who signs in to the station.
    /// </summary>
    [SugarTable("492db_t_user")]
    public class t_user
    {
        /// <summary>
        /// User ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int UserId { get; set; }

        /// <summary>
        /// User name
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string UserName { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string Password { get; set; }
    }
}
