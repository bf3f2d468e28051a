// Stand-in for the purchase receipt check servers (Google Play GET /mobile/purchases/, App Store POST
// /mobile/ipurchases/) on HTTP 127.0.0.1. It refuses every receipt: Google Play gets an error list,
// the App Store a non-zero status. Arguments (or environment variables):
//   --port N   (RECEIPT_CHECK_PORT, default 10081)   port on 127.0.0.1
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ReceiptCheckStandIn
{
    public static class Program
    {
        private const string GooglePlayRefusal = "{\"errors\":[\"purchase not valid\"]}";
        private const string AppStoreRefusal = "{\"status\":21003}";

        public static int Main(string[] args)
        {
            string port = Setting(args, "--port", "RECEIPT_CHECK_PORT") ?? "10081";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Console.WriteLine("receipt check: listening on http://127.0.0.1:" + port + "/ (refuses every receipt)");
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    if (context.Request.HasEntityBody)
                    {
                        using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        {
                            reader.ReadToEnd();
                        }
                    }
                    // The answer depends only on the path: a path starting with /mobile/ipurchases
                    // gets the App Store refusal, and any other path or HTTP method gets the
                    // Google Play list. The request body read above is never looked at.
                    string body = path.StartsWith("/mobile/ipurchases", StringComparison.Ordinal) ? AppStoreRefusal : GooglePlayRefusal;
                    Console.WriteLine("receipt check: " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> refused");
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = "application/json";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
        }

        private static string Setting(string[] args, string name, string variable)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == name)
                {
                    return args[i + 1];
                }
            }
            return Environment.GetEnvironmentVariable(variable);
        }
    }
}
