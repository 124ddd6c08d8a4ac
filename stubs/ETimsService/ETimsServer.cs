// Stand-in for the tax-invoicing service, which can't be had here: a small working replacement
// on a loopback port. It signs invoices, keeps items and answers with the JSON fields the
// plugin's models read; every answer comes from what it was sent and what it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ETimsService
{
    public sealed class ETimsServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _authorization;
        private readonly byte[] _signingKey;
        private readonly Dictionary<string, JObject> _invoices = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _items = new Dictionary<string, JObject>();
        private readonly object _lock = new object();
        private int _scuReceiptNo;

        /// <summary>Starts listening on 127.0.0.1; port 0 takes a free one.</summary>
        public ETimsServer(int port, string userName, string password)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Url = $"http://127.0.0.1:{port}";
            ScdcId = $"SCU{port}";
            _authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes($"{userName}:{password}"));
            _signingKey = Encoding.UTF8.GetBytes(password ?? string.Empty);
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string Url { get; }

        /// <summary>The id of this signing unit, printed on every receipt it signs.</summary>
        public string ScdcId { get; }

        /// <summary>Every request body the service was sent, in order.</summary>
        public List<JToken> Received { get; } = new List<JToken>();

        public IReadOnlyCollection<JObject> Items
        {
            get { lock (_lock) return _items.Values.ToList(); }
        }

        public void Dispose() => _listener.Close();

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            JObject answer;
            if (request.Headers["Authorization"] != _authorization)
            {
                status = 401;
                answer = Reply(401, "Unauthorized: wrong or missing credentials");
            }
            else
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                var sent = string.IsNullOrEmpty(body) ? null : JToken.Parse(body);
                lock (_lock)
                {
                    if (sent != null)
                    {
                        Received.Add(sent);
                    }

                    answer = Route(request.HttpMethod, request.Url.AbsolutePath, sent);
                }

                status = (int)answer["status"];
            }

            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Route(string method, string path, JToken sent)
        {
            switch (method + " " + path)
            {
                case "POST /api/v1/invoices":
                    return SignInvoice((JObject)sent);
                case "GET /api/v1/items":
                    var items = Reply(200, $"{_items.Count} items");
                    items["data"] = new JArray(_items.Values);
                    return items;
                case "POST /api/v1/items/bulk":
                    return AddItems((JArray)sent);
                default:
                    return Reply(404, $"No endpoint {method} {path}");
            }
        }

        private JObject SignInvoice(JObject invoice)
        {
            var traderInvoiceNo = (string)invoice["traderInvoiceNo"];
            if (_invoices.ContainsKey(traderInvoiceNo))
            {
                return Reply(400, $"Invoice {traderInvoiceNo} already exists");
            }

            var originalInvoiceNo = (string)invoice["traderOrgInvoiceNo"];
            if ((string)invoice["receiptTypeCode"] == "R" && (originalInvoiceNo == null || !_invoices.ContainsKey(originalInvoiceNo)))
            {
                return Reply(400, $"Original invoice {originalInvoiceNo} was never signed");
            }

            var signed = (JObject)invoice.DeepClone();
            var digest = new HMACSHA256(_signingKey).ComputeHash(Encoding.UTF8.GetBytes(invoice.ToString(Formatting.None)));
            var signature = Convert.ToBase64String(digest, 0, 12);
            signed["invoiceNo"] = int.TryParse(traderInvoiceNo, out var invoiceNo) ? invoiceNo : 0;
            signed["scdcId"] = ScdcId;
            signed["scuReceiptNo"] = ++_scuReceiptNo;
            signed["scuReceiptDate"] = DateTime.Now.ToString("yyyyMMddHHmmss");
            signed["internalData"] = BitConverter.ToString(digest, 12, 10).Replace("-", string.Empty);
            signed["signature"] = signature;
            signed["invoiceVerificationUrl"] = $"{Url}/verify?scdcId={ScdcId}&receipt={_scuReceiptNo}&signature={Uri.EscapeDataString(signature)}";
            _invoices[traderInvoiceNo] = signed;

            var answer = Reply(200, $"Invoice {traderInvoiceNo} signed");
            answer["data"] = signed;
            return answer;
        }

        private JObject AddItems(JArray items)
        {
            var errors = new JArray();
            for (var index = 0; index < items.Count; index++)
            {
                var itemCode = (string)items[index]["itemCode"];
                if (_items.ContainsKey(itemCode))
                {
                    errors.Add(new JObject { ["index"] = index, ["itemCode"] = itemCode, ["message"] = $"Item {itemCode} already exists" });
                }
                else
                {
                    _items[itemCode] = (JObject)items[index];
                }
            }

            var answer = Reply(200, $"{items.Count - errors.Count} of {items.Count} items added");
            answer["errors"] = errors;
            return answer;
        }

        private static JObject Reply(int status, string message) =>
            new JObject { ["status"] = status, ["statusCode"] = status.ToString(), ["message"] = message };
    }
}
