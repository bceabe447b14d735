using SqlSugar;

namespace DBLibrary.Model
{
    /// <summary>
    /// The face picture of one staff member.
    /// </summary>
    [SugarTable("492db_t_picture")]
    public class t_picture
    {
        /// <summary>
        /// Staff ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public int StaffId { get; set; }

        /// <summary>
        /// Face picture: the whole image file, stored as a longblob
        /// </summary>
        [SugarColumn(IsNullable = true, ColumnDataType = "longblob")]
        public byte[] FacePicture { get; set; }
    }
}
