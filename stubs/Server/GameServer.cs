// Stand-in for the game's own servers (config, progress sync, stats), one small HttpListener program that a
// test can also start in-process on a free loopback port. Requests arrive as /<host>/<path> (the WWW
// stand-in puts the game's host first):
// - config.example: any path ending in config.json gets the config (Assets/Server/config.json, the
//   defaults of the game's ServerConfig written out); other names get the files in Files.
// - progress-sync.example: the body is decrypted with Blowfish keyed by the hex SHA-1 of the syncid
//   parameter, as the game encrypts it; "upload" merges the sent syncProgressDO into the user's record,
//   "download_full" and "download_hints" send the record back (a new user's counters are -888, the
//   game's "no value"), encrypted the same way.
// - stats.example: first launches and purchases are recorded; purchase validation always refuses.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BlowFishCS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public class GameServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string storePath;
        readonly ConcurrentDictionary<string, JObject> progress = new ConcurrentDictionary<string, JObject>();

        public string Address { get; }
        /// <summary>The config JSON served.</summary>
        public string Config { get; set; }
        /// <summary>Other files served next to the config, by name.</summary>
        public ConcurrentDictionary<string, byte[]> Files { get; } = new ConcurrentDictionary<string, byte[]>();
        public ConcurrentQueue<string> Launches { get; } = new ConcurrentQueue<string>();
        public ConcurrentQueue<string> Purchases { get; } = new ConcurrentQueue<string>();
        public ConcurrentQueue<string> Validations { get; } = new ConcurrentQueue<string>();
        public Action<string> Log = line => { };

        /// <param name="port">0 takes a free port.</param>
        /// <param name="storePath">A file that keeps the users' progress across runs, or null to keep it in memory.</param>
        public GameServer(int port = 0, string storePath = null)
        {
            var content = Path.Combine(AppContext.BaseDirectory, "Assets", "Server");
            Config = File.ReadAllText(Path.Combine(content, "config.json"));
            foreach (var file in Directory.GetFiles(content).Where(f => !f.EndsWith("config.json")))
                Files[Path.GetFileName(file)] = File.ReadAllBytes(file);
            this.storePath = storePath;
            if (storePath != null && File.Exists(storePath))
                foreach (var p in JObject.Parse(File.ReadAllText(storePath)).Properties()) progress[p.Name] = (JObject)p.Value;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            byte[] body;
            using (var ms = new MemoryStream()) { request.InputStream.CopyTo(ms); body = ms.ToArray(); }
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            string host = parts[0], name = parts.Last();
            int status = 200;
            byte[] answer;
            try
            {
                if (host == "config.example")
                {
                    if (name.EndsWith("config.json")) answer = Encoding.UTF8.GetBytes(Config);
                    else if (!Files.TryGetValue(name, out answer)) { status = 404; answer = new byte[0]; }
                }
                else if (host == "progress-sync.example") answer = Sync(request.QueryString["syncid"], body);
                else if (host == "stats.example") answer = Encoding.UTF8.GetBytes(Stats(name, request.Url.Query, Encoding.UTF8.GetString(body)));
                else { status = 404; answer = new byte[0]; }
            }
            catch (Exception e)
            {
                status = 400;
                answer = Encoding.UTF8.GetBytes(e.Message);
            }
            Log(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + status);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        string Stats(string name, string query, string form)
        {
            switch (name)
            {
                case "reg_start.php": Launches.Enqueue(query); return "1";
                case "reg_pay2.php": Purchases.Enqueue(query + " " + form); return "1";
                case "validate_pay.php": Validations.Enqueue(query + " " + form); return "0";
                case "time.php": return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                default: throw new InvalidOperationException("unknown stats call " + name);
            }
        }

        byte[] Sync(string userId, byte[] body)
        {
            var cipher = new BlowFish(Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(userId))).ToLowerInvariant());
            var request = JObject.Parse(Encoding.UTF8.GetString(cipher.Decrypt_ECB(body)));
            var method = (string)request["method"];
            var record = progress.GetOrAdd(userId, _ => NewRecord());
            var reply = new JObject { ["method"] = method, ["resultCode"] = 0 };
            lock (record)
            {
                if (method == "upload")
                {
                    if (request["syncProgressDO"] is JObject sent)
                        record.Merge(sent, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace, MergeNullValueHandling = MergeNullValueHandling.Ignore });
                    Save();
                }
                else if (method == "download_full" || method == "download_hints") reply["syncProgressDO"] = record.DeepClone();
                else reply["resultCode"] = 1;
            }
            return cipher.Encrypt_ECB(Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
        }

        static JObject NewRecord()
        {
            var record = new JObject();
            foreach (var counter in new[] { "coins", "spins", "reverse", "magnet", "hammer", "shuffle", "crystals" }) record[counter] = -888;
            foreach (var list in new[] { "tutorialState", "threeStarsChestState", "chestState", "questState" }) record[list] = new JArray();
            record["selectedEpisode"] = -1;
            return record;
        }

        void Save()
        {
            if (storePath == null) return;
            lock (progress) File.WriteAllText(storePath, JsonConvert.SerializeObject(progress, Formatting.Indented));
        }

        public void Dispose() => listener.Close();
    }
}
