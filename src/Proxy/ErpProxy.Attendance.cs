using System.Collections.Generic;
using Dapper;
using NordeFen.UnattendedWeighing.Entities.FaceRecognitionManagement;

namespace NordeFen.UnattendedWeighing.Proxy
{
    public partial interface IErpProxy
    {
        void InsertAttendanceRecords(IEnumerable<AttendanceRecord> records);
    }

    public partial class ErpProxy
    {
        /// <summary>Writes gate attendance records into the ERP's attendance table.</summary>
        public void InsertAttendanceRecords(IEnumerable<AttendanceRecord> records)
        {
            using (var db = Open())
                db.Execute(@"insert into HrAttendance (Id, EmployeeNo, EmployeeName, AttendanceType, AttendanceTime, SyncTime)
                    values (@Id, @EmployeeNo, @EmployeeName, @AttendanceType, @AttendanceTime, now())", records);
        }
    }
}
