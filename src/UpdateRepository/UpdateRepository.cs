/*
 * Declares the generic write contract and its class, which takes every operation from
 * RepositoryBase.
 */
using System.Collections.Generic;
using JALNOVO.Common.Data;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.UpdateRepository.Interface
{
    /// <summary>
    /// Writes of one entity to the table of its class name.
    /// </summary>
    public interface IUpdateRepository<T> where T : class
    {
        /// <summary>
        /// For a string Id, RepositoryBase fills an empty one with a new GUID. Otherwise the id the
        /// table generates is written back to the entity.
        /// </summary>
        object Insert(T entity);
        void Update(T entity);
        int Delete(object id);
        T Get(object id);
        List<T> Find(string where = null, object param = null);
        int Execute(string sql, object param = null);
    }
}

namespace NordeFen.UnattendedWeighing.UpdateRepository
{
    public class UpdateRepository<T> : RepositoryBase<T>, IUpdateRepository<T> where T : class
    {
    }
}
