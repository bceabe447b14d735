using SqlSugar;
using System;

namespace DBLibrary.Model
{
    /// <summary>
    /// One pass of one staff member at one device.
    /// </summary>
    [SugarTable("492db_t_deviceRecord")]
    public class t_deviceRecord
    {
        /// <summary>
        /// Record ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int RecordId { get; set; }

        /// <summary>
        /// Device ID
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int DeviceId { get; set; }

        /// <summary>
        /// Staff ID
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int StaffId { get; set; }

        /// <summary>
        /// Record time
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime RecordTime { get; set; }
    }
}
