// Shims for packages that are not served here: WebGrease's ForEach over IEnumerable,
// Microsoft.Ajax.Utilities' IsNullOrWhiteSpace, Senparc.CO2NET's IsNullOrEmpty, and the
// HttpFileCollection.GetMultiple that Mono's System.Web lacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebGrease.Css.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }
}

namespace Microsoft.Ajax.Utilities
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}

namespace Senparc.CO2NET.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}

namespace System.Web
{
    public static class HttpFileCollectionExtensions
    {
        public static IList<HttpPostedFile> GetMultiple(this HttpFileCollection files, string name)
        {
            // Keys match case-sensitively here; System.Web's GetMultiple ignores case.
            return Enumerable.Range(0, files.Count).Where(i => files.AllKeys[i] == name).Select(i => files[i]).ToList();
        }
    }
}
