// Stand-in for JALNOVO.Common.Data, the maker's shared data library, which is not published.
// Only what this project uses: the signed-in user's information and the
// repository base that stores an entity in the table of its class name by its Id, with Dapper.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Dapper;
using MySqlConnector;

namespace JALNOVO.Common.Data
{
    public class LoginUserInformation
    {
        public string UserId { get; set; }
        public string LoginName { get; set; }
        public string UserName { get; set; }
        public string Token { get; set; }
    }

    public abstract class RepositoryBase<T> where T : class
    {
        protected virtual string ConnectionName => "UnattendedWeighing";
        protected static readonly string Table = typeof(T).Name;
        private static readonly System.Reflection.PropertyInfo Key = typeof(T).GetProperty("Id");
        private static readonly string[] Columns = typeof(T).GetProperties()
            .Where(p => p.CanWrite && p.Name != "Id").Select(p => p.Name).ToArray();

        protected IDbConnection Open()
        {
            return new MySqlConnection(ConfigurationManager.ConnectionStrings[ConnectionName].ConnectionString);
        }

        /// <summary>
        /// Inserts the entity; an int Id is given by the table, an empty string Id becomes a new
        /// GUID. Returns the Id.
        /// </summary>
        public virtual object Insert(T entity)
        {
            var names = Columns.ToList();
            if (Key.PropertyType == typeof(string))
            {
                if (string.IsNullOrEmpty((string)Key.GetValue(entity)))
                    Key.SetValue(entity, Guid.NewGuid().ToString("N"));
                names.Insert(0, "Id");
            }
            using (var db = Open())
            {
                var sql = $"insert into `{Table}` ({string.Join(",", names.Select(n => "`" + n + "`"))}) values ({string.Join(",", names.Select(n => "@" + n))})";
                if (Key.PropertyType != typeof(string))
                {
                    var id = db.ExecuteScalar<long>(sql + "; select last_insert_id();", entity);
                    Key.SetValue(entity, Convert.ChangeType(id, Key.PropertyType));
                }
                else
                    db.Execute(sql, entity);
            }
            return Key.GetValue(entity);
        }

        public virtual void Update(T entity)
        {
            using (var db = Open())
                db.Execute($"update `{Table}` set {string.Join(",", Columns.Select(n => "`" + n + "`=@" + n))} where Id=@Id", entity);
        }

        public virtual int Delete(object id)
        {
            using (var db = Open())
                return db.Execute($"delete from `{Table}` where Id=@id", new { id });
        }

        public virtual T Get(object id)
        {
            using (var db = Open())
                return db.QueryFirstOrDefault<T>($"select * from `{Table}` where Id=@id", new { id });
        }

        /// <summary>
        /// The rows that match a where clause whose values come as parameters.
        /// </summary>
        public virtual List<T> Find(string where = null, object param = null)
        {
            using (var db = Open())
                return db.Query<T>($"select * from `{Table}`" + (where == null ? "" : " where " + where), param).ToList();
        }

        public virtual int Execute(string sql, object param = null)
        {
            using (var db = Open())
                return db.Execute(sql, param);
        }
    }
}
