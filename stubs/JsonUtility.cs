// Stand-in for Microsoft.AspNet.SignalR.Json.JsonUtility of ASP.NET SignalR 2 (package
// Microsoft.AspNet.SignalR.Core), which is not served for net10.0 here. Only the member that the
// session logic calls: the camel casing of the list columns' field names.
namespace Microsoft.AspNet.SignalR.Json
{
    public static class JsonUtility
    {
        /// <summary>
        /// The name with its first letter in lower case, as the browser side names the fields.
        /// </summary>
        public static string CamelCase(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
