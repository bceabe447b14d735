/*
 * Keeps one DBHelper per model type in static fields that the rest of the program shares.
 * InitializationTable builds all of them. ReSetInitializationTable builds them only when _tUser is
 * null, then calls ResetDB on each helper that is set. Both methods catch any exception, log its
 * message and stack trace at ERROR level, and return false instead of rethrowing.
 */
using DBLibrary.Model;
using Newtonsoft.Json;
using SqlSugar;
using System;
using TraceInfo;

namespace DBLibrary
{
    public static class DBTable
    {
        /// <summary>
        /// These fields stay null until one of the two methods below assigns them, so callers must
        /// run an initializer before using a helper.
        /// </summary>
        public static DBHelper<t_device> _tDevice;
        public static DBHelper<V_authority> _vAuthority;
        public static DBHelper<t_user> _tUser;
        public static DBHelper<t_authority> _tAuthority;
        public static DBHelper<t_staff> _tStaff;
        public static DBHelper<t_picture> _tPicture;
        public static DBHelper<t_deviceRecord> _tDeviceRecord;
        public static DBHelper<t_pc> _tPC;
        public static DBHelper<t_cardConvert> _tcardConvert;
        /// <summary>
        /// Returns true only when every constructor below ran without throwing.
        /// </summary>
        public static bool InitializationTable()
        {

            bool success = true;
            try
            {


                // Helpers are built in this order. If one throws, those before it stay assigned
                // and those after it keep their earlier value, which is null on a first call.
                _tDevice = new DBHelper<t_device>();
                _tUser = new DBHelper<t_user>();
                _tStaff = new DBHelper<t_staff>();
                _tPicture = new DBHelper<t_picture>();
                _tAuthority = new DBHelper<t_authority>();
                _vAuthority = new DBHelper<V_authority>();
                _tDeviceRecord = new DBHelper<t_deviceRecord>();
                _tPC = new DBHelper<t_pc>();
                _tcardConvert= new DBHelper<t_cardConvert>();
            }
            catch(Exception x)
            {
                success = false;

                TraceDebugInfo.TraceOuPut(EN_WARN_LEVEL.ERROR, "错误消息：" + x.Message + "错误堆栈：" + x.StackTrace, true);
            }

            return success;
        }

        /// <summary>
        /// Returns false if a helper constructor or ResetDB throws; the helpers after it are then
        /// left as they were.
        /// </summary>
        public static bool ReSetInitializationTable()
        {

            bool success = true;
            try
            {

                // Only _tUser is tested. If it is already set, no other helper is rebuilt here,
                // and any helper that is still null is skipped by the null checks below.
                if (_tUser == null)
                {
                    _tDevice = new DBHelper<t_device>();
                    _tUser = new DBHelper<t_user>();
                    _tStaff = new DBHelper<t_staff>();
                    _tPicture = new DBHelper<t_picture>();
                    _tAuthority = new DBHelper<t_authority>();
                    _vAuthority = new DBHelper<V_authority>();
                    _tDeviceRecord = new DBHelper<t_deviceRecord>();
                    _tPC = new DBHelper<t_pc>();
                    _tcardConvert = new DBHelper<t_cardConvert>();
                }
                // Each ResetDB runs in this order. The first one that throws stops the rest, and
                // the method returns false.
                if (_tUser != null) _tUser.ResetDB();
                if (_tDevice != null) _tDevice.ResetDB();
                if (_tStaff != null) _tStaff.ResetDB();
                if (_tPicture != null) _tPicture.ResetDB();
                if (_tAuthority != null) _tAuthority.ResetDB();
                if (_vAuthority != null) _vAuthority.ResetDB();
                if (_tDeviceRecord != null) _tDeviceRecord.ResetDB();
                if (_tPC != null) _tPC.ResetDB();
                if (_tcardConvert != null) _tcardConvert.ResetDB();

            }
            catch (Exception x)
            {
                success = false;
                TraceDebugInfo.TraceOuPut(EN_WARN_LEVEL.ERROR, "错误消息：" + x.Message + "错误堆栈：" + x.StackTrace, true);
            }

            return success;
        }

    }
}
