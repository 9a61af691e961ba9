/*
 * Test helpers for a suite whose tests share live MariaDB databases and one fixed local port,
 * which is why the assembly attribute turns off parallel test runs. Tests reset tables through
 * Server or Crm, build small PNG payloads with Png, and serve them from a LocalServer. Within
 * bounds every awaited event or result to ten seconds, so a test fails rather than hangs.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Manager.Tests
{
    /// <summary>
    /// Rows that a test puts straight into the MariaDB databases of the program
    /// </summary>
    internal static class Db
    {
        /// <summary>
        /// Each name is a connection-string key read from the test configuration.
        /// </summary>
        public static void Server(string sql, params object[] values) => Execute("QuaratraServer", sql, values);

        public static void Crm(string sql, params object[] values) => Execute("QuaratraCrm", sql, values);

        private static void Execute(string database, string sql, object[] values)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings[database].ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                for (var i = 0; i < values.Length; i++)
                {
                    // For example, Server("DELETE FROM places WHERE id = @p0", 5) binds @p0 to 5.
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }

                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The bitmap is never drawn on, so only its width and height carry meaning, which is what
        /// tests check after decoding.
        /// </summary>
        public static byte[] Png(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        public static async Task<T> Within<T>(Task<T> task)
        {
            // WhenAny returns whichever task ends first. If the delay wins, Assert.Same fails.
            // Awaiting the task again then yields its result or rethrows its exception.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
            return await task;
        }
    }

    /// <summary>
    /// An HTTP server on 127.0.0.1:18080 (the port the test settings name) answering path and query with a body, 404 for null
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// The listener starts before the constructor returns, so a request made right after
        /// construction is already served. answer receives path plus query, for example
        /// "/track?serial=912".
        /// </summary>
        public LocalServer(Func<string, byte[]> answer)
        {
            _listener.Prefixes.Add("http://127.0.0.1:18080/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    var body = answer(context.Request.Url.PathAndQuery);
                    // The status is set before the body is written, since the headers go out with
                    // the first write.
                    context.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null)
                    {
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }

                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Closing the listener makes the pending wait for a request fail, which ends the
        /// background loop.
        /// </summary>
        public void Dispose()
        {
            _listener.Close();
        }
    }
}
