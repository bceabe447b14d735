/*
 * Holds one row read from the view named in SugarTable, flattening a staff member, a device and
 * the authority between them into one object with no nested types. Its fields repeat the names
 * used on t_staff, t_device and t_authority, so one query returns everything Program prints about
 * who may pass which device.
 */
using SqlSugar;
using System;

namespace DBLibrary.Model
{
    /// <summary>
    /// A row of the view 492db_v_authority: an authority with its device and staff member.
    /// </summary>
    [SugarTable("492db_v_authority")]
    public class V_authority
    {
        public int StaffId { get; set; }
        public int Weights { get; set; }
        public DateTime UpdateTime { get; set; }
        public string DeviceName { get; set; }
        public string Site { get; set; }
        public string StaffName { get; set; }
        public string Class { get; set; }
        public int Age { get; set; }
        public int Sex { get; set; }
        public string DepartmentName { get; set; }
        public string RoleName { get; set; }
        public string IdentityNumber { get; set; }
        public int Enable { get; set; }
        public string StaffCardNumber { get; set; }
        public string StaffNumber { get; set; }
        /// <summary>
        /// DeviceId is the field Program filters the view on, to list the staff linked to the
        /// device it has just added.
        /// </summary>
        public int DeviceId { get; set; }
        public int IdentityDetectionFunction { get; set; }
        public int DeviceMode { get; set; }
        public string PCNumber { get; set; }
        public string DeviceNumber { get; set; }
    }
}
