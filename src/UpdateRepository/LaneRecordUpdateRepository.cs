/*
 * Gives lane record writes the shared repository operations plus a free SQL query that returns
 * typed rows.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using NordeFen.UnattendedWeighing.Entities.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface.LicensePlateRecognitionManagement;

namespace NordeFen.UnattendedWeighing.UpdateRepository.Interface.LicensePlateRecognitionManagement
{
    public interface ILaneRecordUpdateRepository : IUpdateRepository<LaneRecord>
    {
        List<T> Query<T>(string sql, object param = null);
    }
}

namespace NordeFen.UnattendedWeighing.UpdateRepository
{
    public class LaneRecordUpdateRepository : UpdateRepository<LaneRecord>, ILaneRecordUpdateRepository
    {
        public List<T> Query<T>(string sql, object param = null)
        {
            // Each call opens its own connection. ToList reads all rows before the using block
            // disposes the connection on return.
            using (var db = Open())
                return db.Query<T>(sql, param).ToList();
        }
    }
}
