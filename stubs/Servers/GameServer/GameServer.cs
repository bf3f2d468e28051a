// Stand-in for the game server: HTTP on 127.0.0.1. Every request is a POST of
// {"message":"<request JSON>","code":<Crc32 of message+secret>}; the request JSON holds "method" and
// "params". Replies are plain JSON {"success","requestId","serverTimer","data"}.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public sealed class GameServer : IDisposable
    {
        public const string SYNC_METHOD = "authentication/mobileSyncHTTP";
        public const string FRIENDS_SCORE_METHOD = "player/friendsScore";
        public const string UNLIMITED_LIVES_METHOD = "player/unlimitedLives";

        private readonly string _secret;
        private readonly PlayerStore _store;
        private readonly JsonObject _chests;
        private HttpListener _listener;
        private int _requestId;

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/mobile/"; }
        }

        /// <summary>
        /// Port 0 takes a free port. dataPath null keeps the players in memory only.
        /// </summary>
        public GameServer(int port, string secret, string dataPath, string chestsPath)
        {
            Port = port == 0 ? FreePort() : port;
            _secret = secret;
            _store = new PlayerStore(dataPath);
            _chests = JsonNode.Parse(File.ReadAllText(chestsPath)).AsObject();
        }

        public PlayerStore Store
        {
            get { return _store; }
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Listen()
        {
            HttpListener listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                byte[] reply = Encoding.UTF8.GetBytes(Handle(body));
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Checks the signature, then answers the request by its method.
        /// </summary>
        public string Handle(string body)
        {
            JsonNode request;
            try
            {
                JsonNode envelope = JsonNode.Parse(body);
                string message = (string)envelope["message"];
                uint code = (uint)envelope["code"];
                if (Sign(message) != code)
                {
                    return Fail("bad signature");
                }
                request = JsonNode.Parse(message);
            }
            catch (Exception)
            {
                return Fail("bad request");
            }

            JsonObject parameters = request["params"] as JsonObject ?? new JsonObject();
            lock (_store)
            {
                switch ((string)request["method"])
                {
                    case SYNC_METHOD:
                        return Reply(Sync(parameters));
                    case FRIENDS_SCORE_METHOD:
                        return Reply(FriendsScore(parameters));
                    case UNLIMITED_LIVES_METHOD:
                        return Reply(UnlimitedLives(parameters));
                    default:
                        return Fail("unknown method");
                }
            }
        }

        public uint Sign(string message)
        {
            return System.IO.Hashing.Crc32.HashToUInt32(Encoding.UTF8.GetBytes(message + _secret));
        }

        private string Reply(JsonNode data)
        {
            var reply = new JsonObject
            {
                ["success"] = true,
                ["requestId"] = Interlocked.Increment(ref _requestId),
                ["serverTimer"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["data"] = data
            };
            return reply.ToJsonString();
        }

        private static string Fail(string error)
        {
            return new JsonObject { ["success"] = false, ["requestId"] = -1, ["error"] = error }.ToJsonString();
        }

        /// <summary>
        /// Merges the sent progress into the stored one, keeps the friend list, and answers the
        /// merged progress, the coin balance kept for the player (once), the friends' last levels,
        /// the first sign-in reward state (false only on the player's first sync) and the player's
        /// chest period.
        /// </summary>
        private JsonNode Sync(JsonObject parameters)
        {
            PlayerRecord player = _store.Get((string)parameters["type"], (string)parameters["ppid"]);
            player.Merge(parameters["seasons"] as JsonArray);
            player.Friends = PlayerStore.Strings(parameters["friends"] as JsonArray);

            bool alreadyGotAuthReward = player.AuthRewardGiven;
            player.AuthRewardGiven = true;
            int syncCoins = player.SyncCoins;
            player.SyncCoins = -1;

            if (player.ChestStart == 0)
            {
                player.ChestStart = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
            long left = Math.Max(0, player.ChestStart + (long)_chests["period_seconds"] - DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            var friendsLastLevels = new JsonArray();
            foreach (string uid in player.Friends)
            {
                PlayerRecord friend = _store.Find(player.Type, uid);
                JsonObject last = friend == null ? null : friend.LastLevel();
                if (last != null)
                {
                    last["ppid"] = uid;
                    friendsLastLevels.Add(last);
                }
            }
            _store.Save();

            return new JsonObject
            {
                ["sync_success"] = true,
                ["player"] = new JsonObject
                {
                    ["seasons"] = player.SeasonsJson(),
                    ["syncCoins"] = syncCoins,
                    ["isAlreadyGotAuthReward"] = alreadyGotAuthReward,
                    ["level_boost"] = new JsonObject { ["checkpoints"] = _chests["checkpoints"].DeepClone() }
                },
                ["friends_last_levels"] = friendsLastLevels,
                ["level_boost"] = new JsonObject { ["get_chest"] = left > 0, ["left"] = left }
            };
        }

        /// <summary>
        /// The results on one level of the player's friends (as sent at the last sync) who have one.
        /// </summary>
        private JsonNode FriendsScore(JsonObject parameters)
        {
            var result = new JsonArray();
            PlayerRecord player = _store.Find((string)parameters["type"], (string)parameters["ppid"]);
            if (player == null)
            {
                return result;
            }
            int season = (int)parameters["season"];
            int level = (int)parameters["level"];
            foreach (string uid in player.Friends)
            {
                PlayerRecord friend = _store.Find(player.Type, uid);
                LevelRecord score = friend == null ? null : friend.GetLevel(season, level);
                if (score != null && score.score > 0)
                {
                    result.Add(new JsonObject { ["ppid"] = uid, ["data"] = score.ToJson() });
                }
            }
            return result;
        }

        /// <summary>
        /// Unlimited lives kept for the player are handed out once.
        /// </summary>
        private JsonNode UnlimitedLives(JsonObject parameters)
        {
            PlayerRecord player = _store.Find((string)parameters["type"], (string)parameters["ppid"]);
            int minutes = 0;
            if (player != null)
            {
                minutes = player.UnlimitedMinutes;
                player.UnlimitedMinutes = 0;
                _store.Save();
            }
            return new JsonObject { ["success"] = true, ["unlimitedMinutes"] = minutes };
        }
    }
}
