// Stand-in for the licensing API server, which can't be had here. It listens on the URL prefix
// given on its command line (default http://localhost:8765/) and refuses every request: it
// answers 403 with an ApiError body that names the refused path and product, and a fresh N-Nonce
// header as the real server sends. It never answers with an activation.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solvera.Licensing.Client.Api;

namespace LicensingServer
{
    internal static class Program
    {
        internal const string RefusedErrorCode = "request.refused";

        private static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://localhost:8765/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine($"Licensing server stand-in listening on {prefix}; every request is refused.");

            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Refuse(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Failed to answer {context.Request.Url}: {ex.Message}");
                }
            }
        }

        private static void Refuse(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            var productId = ReadProductId(body);
            var tenant = request.Headers["N-TenantId"];
            var error = new ApiError
            {
                ErrorCode = RefusedErrorCode,
                Message = $"Refused {request.HttpMethod} {request.Url.AbsolutePath}" +
                          (productId != null ? $" for product '{productId}'" : string.Empty) +
                          $" of tenant '{tenant}': this licensing server stand-in grants nothing"
            };
            Console.WriteLine(error.Message);

            var payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(error));
            var response = context.Response;
            response.StatusCode = 403;
            response.ContentType = "application/json";
            response.Headers["N-Nonce"] = Guid.NewGuid().ToString("N");
            response.ContentLength64 = payload.Length;
            response.OutputStream.Write(payload, 0, payload.Length);
            response.OutputStream.Close();
        }

        private static string ReadProductId(string body)
        {
            try
            {
                return string.IsNullOrWhiteSpace(body) ? null : (string)JObject.Parse(body)["productId"];
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
