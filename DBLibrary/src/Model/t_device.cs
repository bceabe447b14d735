using SqlSugar;

namespace DBLibrary.Model
{
    /// <summary>
    /// DeviceId is an identity column, so the database assigns it on insert.
    /// </summary>
    [SugarTable("492db_t_device")]
    public class t_device
    {
        /// <summary>
        /// Device ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int DeviceId { get; set; }

        /// <summary>
        /// Device name
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string DeviceName { get; set; }

        /// <summary>
        /// Site
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string Site { get; set; }

        /// <summary>
        /// Device mode
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int DeviceMode { get; set; }

        /// <summary>
        /// Number of the PC the device belongs to
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string PCNumber { get; set; }

        /// <summary>
        /// Device number
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string DeviceNumber { get; set; }
    }
}
