// Stand-in for the game's scores server (not that server): listens on loopback, takes the game's
// requests through http_proxy and answers {"data": ...} from scores.json (other games, known
// scores), keeping the scores saved to it; image addresses get a blank PNG.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace ScoresStandIn
{
    public class ScoresServer
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private JsonNode _data;

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public ScoresServer()
        {
            Reset();
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Back to scores.json, forgetting the scores saved since.</summary>
        public void Reset()
        {
            _data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "scores.json")));
        }

        private void Serve()
        {
            while (true)
            {
                using (var client = _listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var target = (reader.ReadLine() ?? string.Empty).Split(' ').Skip(1).FirstOrDefault() ?? "/";
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    var uri = new Uri(new Uri("http://scores.example"), target);
                    var type = uri.AbsolutePath.EndsWith(".png") ? "image/png" : "application/json";
                    var body = type == "image/png" ? UnityEngine.WWW.BlankPng : Encoding.UTF8.GetBytes(Answer(uri));
                    var head = "HTTP/1.1 200 OK\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    stream.Write(Encoding.ASCII.GetBytes(head));
                    stream.Write(body);
                }
            }
        }

        private string Answer(Uri uri)
        {
            var query = HttpUtility.ParseQueryString(uri.Query);
            var scores = (JsonArray)_data["scores"];
            JsonNode data;
            lock (_data)
            {
                switch (query["w"])
                {
                    case "other":
                        data = new JsonObject { ["games"] = _data["games"].DeepClone() };
                        break;
                    case "top3":
                    case "top100":
                        var best = scores.OrderByDescending(s => (int)s["score"]).Take(query["w"] == "top3" ? 3 : 100);
                        data = new JsonObject { [query["w"]] = new JsonArray(best.Select(s => s.DeepClone()).ToArray()) };
                        break;
                    case "save":
                        var entry = scores.FirstOrDefault(s => (string)s["vid"] == query["vid"]);
                        if (entry == null) scores.Add(entry = new JsonObject { ["vid"] = query["vid"], ["score"] = 0 });
                        entry["score"] = Math.Max((int)entry["score"], int.Parse(query["s"]));
                        data = new JsonObject { ["saved"] = true };
                        break;
                    default:
                        data = null;
                        break;
                }
            }
            return new JsonObject { ["data"] = data }.ToJsonString();
        }
    }
}
