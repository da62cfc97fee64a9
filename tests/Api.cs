/*
 * Helpers that the tests share to call the running service over HTTP and to seed its MySQL
 * database. Send builds each request and hands back the status with the body as JSON, while Ok,
 * Refused and Bytes wrap it and assert the status a test expects. Unless a token is passed, every
 * call carries the admin bearer token, which is fetched by one login on first use and reused for
 * the rest of the run. Sql writes rows directly, opening a new connection for each statement.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NordeFen.UnattendedWeighing.Tests;

/// <summary>
/// Calls the running service (API_URL, else http://127.0.0.1:8080) over HTTP.
/// </summary>
public static class Api
{
    public static readonly string BaseUrl = Environment.GetEnvironmentVariable("API_URL") ?? "http://127.0.0.1:8080";
    private static readonly HttpClient Client = new() { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromMinutes(2) };
    /// <summary>
    /// Lazy defers the admin login until the first call that needs a token, so a failed login
    /// surfaces in that test rather than in the type initializer.
    /// </summary>
    private static readonly Lazy<string> AdminToken = new(() => Login("admin", "Admin@123"));

    public static string Token => AdminToken.Value;

    /// <summary>
    /// Takes the first 8 hex digits of a GUID, so Unique("ID") gives "ID" plus 8 characters,
    /// different on each call and each run.
    /// </summary>
    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    public static string Login(string loginName, string password)
    {
        // An empty token sends no Authorization header, since no token exists yet; a null token
        // would fall back to Token and recurse into this login.
        var (status, body) = Send(HttpMethod.Post, "api/login", new { LoginName = loginName, Password = password }, token: "");
        Assert.Equal(HttpStatusCode.OK, status);
        return (string)body["Token"];
    }

    /// <summary>
    /// Token null means the admin token, "" means no header at all; content, when given (a
    /// multipart upload, for example), wins over body.
    /// </summary>
    public static (HttpStatusCode Status, JsonNode Body) Send(HttpMethod method, string path, object body = null, string token = null, HttpContent content = null)
    {
        var request = new HttpRequestMessage(method, path);
        token ??= Token;
        if (token != "")
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        if (content != null)
            request.Content = content;
        else if (body != null)
            request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
        using var response = Client.Send(request);
        var text = response.Content.ReadAsStringAsync().Result;
        JsonNode node = null;
        // Only a response whose media type contains "json" is parsed; any other non-empty text
        // becomes a JSON string value, and an empty body leaves the node null.
        if (text.Length > 0 && (response.Content.Headers.ContentType?.MediaType ?? "").Contains("json"))
            node = JsonNode.Parse(text);
        else if (text.Length > 0)
            node = JsonValue.Create(text);
        return (response.StatusCode, node);
    }

    /// <summary>
    /// Sends and expects 200, giving the body.
    /// </summary>
    public static JsonNode Ok(HttpMethod method, string path, object body = null, string token = null, HttpContent content = null)
    {
        var (status, node) = Send(method, path, body, token, content);
        // 204 passes as well, and then the returned node is null.
        Assert.True(status == HttpStatusCode.OK || status == HttpStatusCode.NoContent, $"{method} {path}: {(int)status} {node?.ToJsonString()}");
        return node;
    }

    public static JsonNode Get(string path) => Ok(HttpMethod.Get, path);
    /// <summary>
    /// A null body is replaced by an empty object, so a POST always carries a JSON body.
    /// </summary>
    public static JsonNode Post(string path, object body = null) => Ok(HttpMethod.Post, path, body ?? new { });
    public static JsonNode Put(string path, object body) => Ok(HttpMethod.Put, path, body);
    public static JsonNode Delete(string path) => Ok(HttpMethod.Delete, path);

    /// <summary>
    /// Sends and expects 400 with a message, giving the message.
    /// </summary>
    public static string Refused(HttpMethod method, string path, object body = null)
    {
        // Always sent with the admin token and, when no body is given, an empty JSON object.
        var (status, node) = Send(method, path, body ?? new { });
        Assert.Equal(HttpStatusCode.BadRequest, status);
        // The error body must be JSON with a non-empty Message; a plain-text 400 would make node a
        // string value and fail here.
        var message = (string)node["Message"];
        Assert.False(string.IsNullOrEmpty(message));
        return message;
    }

    /// <summary>
    /// Writes rows straight into the service's database (DB_PORT, else 3307), for the fixed ids
    /// that TestController's actions expect.
    /// </summary>
    public static void Sql(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("DB_PORT") ?? "3307";
        using var connection = new MySqlConnector.MySqlConnection($"Server=127.0.0.1;Port={port};Database=unattended_weighing;User ID=weighing;Password=weighing");
        connection.Open();
        using var command = new MySqlConnector.MySqlCommand(sql, connection);
        foreach (var (name, value) in values)
            command.Parameters.AddWithValue(name, value);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Unlike Ok, this accepts only 200 and returns the raw bytes, which the export tests need
    /// because the body is a file, not JSON.
    /// </summary>
    public static byte[] Bytes(HttpMethod method, string path, object body = null)
    {
        var request = new HttpRequestMessage(method, path);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
        if (body != null)
            request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
        using var response = Client.Send(request);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return response.Content.ReadAsByteArrayAsync().Result;
    }
}
