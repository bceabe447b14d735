/*
 * Exercises DBLibrary's table objects in an order where each step uses what earlier steps
 * returned. The staff ids from Add feed the authority, the update and the deletes. The device id
 * feeds the authority, the view query and its own delete.
 */
using DBLibrary;
using DBLibrary.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DBExample
{
    /// <summary>
    /// Walks DBLibrary through one round against the MariaDB that appsettings.json names:
    /// tables, staff, a device and an authority, a page of staff, the authority view, an update
    /// and the deletes that leave the tables as they were.
    /// </summary>
    internal static class Program
    {
        private static async Task<int> Main()
        {
            // The result is only printed, and the steps below run whatever it reports.
            Console.WriteLine("InitializationTable: " + DBTable.InitializationTable());
            Console.WriteLine("Tables: " + string.Join(", ", DBTable._tStaff.GetTableInfoList().OrderBy(n => n)));

            var staff = Enumerable.Range(1, 3).Select(i => new t_staff
            {
                StaffName = "Example staff " + i, StaffNumber = "EX-" + i, StaffCardNumber = "990000000" + i,
                DepartmentName = "Examples", Age = 30 + i, Enable = 1, UpdateTime = DateTime.Now
            }).ToList();
            foreach (var s in staff)
                s.StaffId = await DBTable._tStaff.Add(s);
            Console.WriteLine("Added staff ids: " + string.Join(", ", staff.Select(s => s.StaffId)));

            var device = new t_device { DeviceName = "Gate 1", Site = "North door", DeviceMode = 1, PCNumber = "PC-01", DeviceNumber = "D-001" };
            device.DeviceId = await DBTable._tDevice.Add(device);
            Console.WriteLine("Added device id: " + device.DeviceId);
            var authority = new t_authority { StaffId = staff[0].StaffId, DeviceId = device.DeviceId, Weights = 5, UpdateTime = DateTime.Now, IdentityDetectionFunction = 1 };
            Console.WriteLine("Added authorities: " + await DBTable._tAuthority.Add(new List<t_authority> { authority }));

            // With the three Examples rows and no others, page 1 of size 2 ordered by StaffId
            // lists Example staff 1 and Example staff 2, and dataCount is 3.
            var page = await DBTable._tStaff.QueryTabsPage(s => s, s => s.DepartmentName == "Examples", intPageIndex: 1, intPageSize: 2, strOrderByFileds: "StaffId");
            Console.WriteLine($"Staff page {page.page}/{page.pageCount} of {page.dataCount} rows: " + string.Join(", ", page.data.Select(s => s.StaffName)));

            foreach (var v in await DBTable._vAuthority.Query(v => v, v => v.DeviceId == device.DeviceId))
                Console.WriteLine($"V_authority: {v.StaffName} ({v.StaffCardNumber}) may pass {v.DeviceName} at {v.Site}, weight {v.Weights}");

            // The member-init expression names only StaffName, and the next line reads that value
            // back. Single there throws unless exactly one row matches.
            Console.WriteLine("Renamed staff: " + await DBTable._tStaff.Update(s => s.StaffId == staff[0].StaffId, s => new t_staff { StaffName = "Renamed staff" }));
            Console.WriteLine("Name now: " + (await DBTable._tStaff.Query(s => s.StaffName, s => s.StaffId == staff[0].StaffId)).Single());

            // Deletes run in reverse order of creation, so the authority row that refers to the
            // device and the first staff member is gone before they are.
            Console.WriteLine("Deleted authority: " + await DBTable._tAuthority.Delete(authority));
            Console.WriteLine("Deleted device: " + await DBTable._tDevice.DeleteById(device.DeviceId));
            // DeleteByIds takes long ids, so each int StaffId is cast to long.
            Console.WriteLine("Deleted staff: " + await DBTable._tStaff.DeleteByIds(staff.Select(s => (long)s.StaffId).ToArray()));
            Console.WriteLine("Example staff left: " + await DBTable._tStaff.Count(s => s.DepartmentName == "Examples"));
            return 0;
        }
    }
}
