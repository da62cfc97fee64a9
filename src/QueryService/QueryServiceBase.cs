using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Dapper;
using JALNOVO.Common.Web;
using MySqlConnector;
using NordeFen.UnattendedWeighing.QueryService.DTO;

namespace NordeFen.UnattendedWeighing.QueryService.DTO
{
    /// <summary>
    /// What every paging query takes: the page (from 1), its size and the view model property to
    /// order by.
    /// </summary>
    public class PageDtoBase
    {
        public int PageNumber { get; set; }
        public int PerPageResults { get; set; }
        public string OrderProperty { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.QueryService
{
    public abstract class QueryServiceBase
    {
        protected static IDbConnection Open(string name = "UnattendedWeighing")
        {
            return new MySqlConnection(ConfigurationManager.ConnectionStrings[name].ConnectionString);
        }

        protected static List<T> Query<T>(string sql, object param = null)
        {
            using (var db = Open())
                return db.Query<T>(sql, param).ToList();
        }

        protected static T QueryFirst<T>(string sql, object param = null)
        {
            using (var db = Open())
                return db.QueryFirstOrDefault<T>(sql, param);
        }

        /// <summary>
        /// One page of a select whose values come as parameters. The DTO's OrderProperty orders the
        /// page only when it names a property of the view model that is a column of the select, or a
        /// name shown in place of a code (StatusName for Status) whose code is; else defaultOrder.
        /// A page under 1 is page 1, and a size under 1 is 10.
        /// </summary>
        protected static TPage Page<TPage, TItem>(string sql, object param, PageDtoBase dto, string defaultOrder = "Id desc")
            where TPage : PagedCollection<TItem>, new()
        {
            dto = dto ?? new PageDtoBase();
            var name = typeof(TItem).GetProperties()
                .FirstOrDefault(p => string.Equals(p.Name, dto.OrderProperty, StringComparison.OrdinalIgnoreCase))?.Name ?? "";
            var page = new TPage
            {
                PageNumber = dto.PageNumber < 1 ? 1 : dto.PageNumber,
                PerPageResults = dto.PerPageResults < 1 ? 10 : dto.PerPageResults
            };
            var parameters = new DynamicParameters(param);
            parameters.Add("Skip", (page.PageNumber - 1) * page.PerPageResults);
            parameters.Add("Take", page.PerPageResults);
            using (var db = Open())
            {
                var columns = new List<string>();
                using (var reader = db.ExecuteReader($"select * from ({sql}) t limit 0", parameters))
                    for (var i = 0; i < reader.FieldCount; i++)
                        columns.Add(reader.GetName(i));
                var column = new[] { name, name.EndsWith("Name") ? name.Substring(0, name.Length - 4) : null }
                    .FirstOrDefault(n => columns.Contains(n, StringComparer.OrdinalIgnoreCase));
                var order = column == null ? defaultOrder : "`" + column + "`";
                page.TotalCount = db.ExecuteScalar<int>($"select count(*) from ({sql}) t", parameters);
                page.Results = db.Query<TItem>($"select * from ({sql}) t order by {order} limit @Skip, @Take", parameters).ToList();
            }
            return page;
        }
    }
}
