using SqlSugar;
using System;

namespace DBLibrary.Model
{
    /// <summary>
    /// Grants one staff member one device; the pair is the key.
    /// </summary>
    [SugarTable("492db_t_authority")]
    public class t_authority
    {
        /// <summary>
        /// Staff ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public int StaffId { get; set; }

        /// <summary>
        /// Device ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public int DeviceId { get; set; }

        /// <summary>
        /// Weights
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int Weights { get; set; }

        /// <summary>
        /// Update time
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Identity detection function
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int IdentityDetectionFunction { get; set; }
    }
}
