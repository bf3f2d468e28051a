// Stand-in for the game server: the players it keeps, by network type and social id, in memory
// and, when a file is given, in that JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed class PlayerStore
    {
        private readonly string _path;
        private readonly Dictionary<string, PlayerRecord> _players = new Dictionary<string, PlayerRecord>();
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public PlayerStore(string path)
        {
            _path = path;
            if (path != null && File.Exists(path))
            {
                foreach (PlayerRecord player in JsonSerializer.Deserialize<List<PlayerRecord>>(File.ReadAllText(path), Options))
                {
                    _players[Key(player.Type, player.Ppid)] = player;
                }
            }
        }

        private static string Key(string type, string ppid)
        {
            return type + ":" + ppid;
        }

        public PlayerRecord Find(string type, string ppid)
        {
            PlayerRecord player;
            return _players.TryGetValue(Key(type, ppid), out player) ? player : null;
        }

        public PlayerRecord Get(string type, string ppid)
        {
            PlayerRecord player = Find(type, ppid);
            if (player == null)
            {
                player = new PlayerRecord { Type = type, Ppid = ppid };
                _players[Key(type, ppid)] = player;
            }
            return player;
        }

        public void Save()
        {
            if (_path != null)
            {
                File.WriteAllText(_path, JsonSerializer.Serialize(new List<PlayerRecord>(_players.Values), Options));
            }
        }

        public static List<string> Strings(JsonArray array)
        {
            var result = new List<string>();
            if (array != null)
            {
                foreach (JsonNode item in array)
                {
                    result.Add((string)item);
                }
            }
            return result;
        }
    }

    public sealed class PlayerRecord
    {
        public string Type;
        public string Ppid;
        public List<string> Friends = new List<string>();
        public List<SeasonRecord> Seasons = new List<SeasonRecord>();
        public bool AuthRewardGiven;
        public int UnlimitedMinutes;
        /// <summary>A coin balance the client is to take at its next sync (once); -1: none.</summary>
        public int SyncCoins = -1;
        public long ChestStart;

        /// <summary>
        /// Each sent value replaces the stored one only when larger; empty slots (null) add nothing.
        /// </summary>
        public void Merge(JsonArray seasons)
        {
            if (seasons == null)
            {
                return;
            }
            for (int i = 0; i < seasons.Count; i++)
            {
                while (Seasons.Count <= i)
                {
                    Seasons.Add(new SeasonRecord());
                }
                if (seasons[i] == null)
                {
                    continue;
                }
                MergeLevels(Seasons[i].levels, seasons[i]["levels"] as JsonArray);
                MergeLevels(Seasons[i].bonus_levels, seasons[i]["bonus_levels"] as JsonArray);
            }
        }

        private static void MergeLevels(List<LevelRecord> stored, JsonArray sent)
        {
            if (sent == null)
            {
                return;
            }
            for (int j = 0; j < sent.Count; j++)
            {
                while (stored.Count <= j)
                {
                    stored.Add(new LevelRecord());
                }
                if (sent[j] != null)
                {
                    stored[j].Merge(sent[j]);
                }
            }
        }

        public LevelRecord GetLevel(int season, int level)
        {
            if (season < 0 || season >= Seasons.Count || level < 0 || level >= Seasons[season].levels.Count)
            {
                return null;
            }
            return Seasons[season].levels[level];
        }

        /// <summary>
        /// The furthest level with a score, as {season, level, score, stars, isLost, isStuck}.
        /// </summary>
        public JsonObject LastLevel()
        {
            for (int i = Seasons.Count - 1; i >= 0; i--)
            {
                for (int j = Seasons[i].levels.Count - 1; j >= 0; j--)
                {
                    LevelRecord level = Seasons[i].levels[j];
                    if (level.score > 0)
                    {
                        return new JsonObject
                        {
                            ["season"] = i,
                            ["level"] = j,
                            ["score"] = level.score,
                            ["stars"] = level.stars,
                            ["isLost"] = false,
                            ["isStuck"] = false
                        };
                    }
                }
            }
            return null;
        }

        public JsonArray SeasonsJson()
        {
            var seasons = new JsonArray();
            foreach (SeasonRecord season in Seasons)
            {
                var levels = new JsonArray();
                foreach (LevelRecord level in season.levels)
                {
                    levels.Add(level.ToJson());
                }
                var bonusLevels = new JsonArray();
                foreach (LevelRecord level in season.bonus_levels)
                {
                    bonusLevels.Add(level.ToJson());
                }
                seasons.Add(new JsonObject { ["levels"] = levels, ["bonus_levels"] = bonusLevels });
            }
            return seasons;
        }
    }

    public sealed class SeasonRecord
    {
        public List<LevelRecord> levels = new List<LevelRecord>();
        public List<LevelRecord> bonus_levels = new List<LevelRecord>();
    }

    public sealed class LevelRecord
    {
        public int score;
        public int stars = -1;
        public int moves = -1;
        public int time = -1;

        public void Merge(JsonNode sent)
        {
            score = Math.Max(score, Value(sent, "score"));
            stars = Math.Max(stars, Value(sent, "stars"));
            moves = Math.Max(moves, Value(sent, "moves"));
            time = Math.Max(time, Value(sent, "time"));
        }

        private static int Value(JsonNode node, string key)
        {
            return node[key] == null ? -1 : (int)node[key];
        }

        public JsonObject ToJson()
        {
            return new JsonObject { ["score"] = score, ["stars"] = stars, ["moves"] = moves, ["time"] = time };
        }
    }
}
