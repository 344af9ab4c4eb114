// Stand-in for the game's API server: answers NetHandle's actions over HTTP on loopback, state in memory.
//
// Protocol: POST to the ApiUrl with a JSON body {"Action": "<name>", "UserId": "<id>", ...values};
// every answer is HTTP 200 with {"Result": int, "Message": string, "ModelObject": object or null}.
// Result 0 is success; Result 1 is a bad request (bad JSON, unknown action, a missing value, an
// unknown GameLogId).
//
// Rules of this stand-in:
// - A user unknown so far is a new user: NickName "", HeadId 1, Star 0.
// - AwardStar: an endless run (mode 2) awards one star per 10 points of score, at most 3
//   (0-9 -> 0, 10-19 -> 1, 20-29 -> 2, 30 and more -> 3). A level run (mode 1) awards 0.
// - Boards: only endless runs enter them. Board 2 (all time) keeps each user's best score.
//   Board 1 (current period) keeps each user's best score within the current period, which is
//   the current UTC day (00:00:00 to 24:00:00 UTC); LeftSeconds is the whole seconds left until
//   the next UTC midnight, rounded up. Ranks 1..n by score descending; on equal scores the one
//   reached earlier ranks first. MyRank is {Rank 0, Score 0} when the user is not on the board.
// - Ads (GetAdParams), by AdName:
//     banner1 -> ylh, AdCode "7020000001", 640 x 100
//     reward1 -> ylh, AdCode "7020000002", 1080 x 1920
//     banner2 -> csj, AdCode "945000001",  600 x 90
//     reward2 -> csj, AdCode "945000002",  1080 x 1920
//   Any other name: Result 0 with an empty AdList. AdPlayId is a new number for every request.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace FenriNex.ApiServer
{
    public sealed class Server : IDisposable
    {
        sealed class User
        {
            public string NickName = "";
            public int HeadId = 1;
            public int Star;
        }

        sealed class GameLog
        {
            public string UserId;
            public int Mode;
            public string Level;
            public int? Result;
        }

        /// <summary>A user's best score on a board; Seq orders equal scores (lower = earlier).</summary>
        sealed class BoardEntry
        {
            public int Score;
            public long Seq;
        }

        sealed class AdInfo
        {
            public string Code;
            public string Boss;
            public int Width;
            public int Height;
        }

        sealed class BadRequest : Exception
        {
            public BadRequest(string message) : base(message) { }
        }

        static readonly Dictionary<string, AdInfo> AdTable = new Dictionary<string, AdInfo>
        {
            ["banner1"] = new AdInfo { Code = "7020000001", Boss = "ylh", Width = 640, Height = 100 },
            ["reward1"] = new AdInfo { Code = "7020000002", Boss = "ylh", Width = 1080, Height = 1920 },
            ["banner2"] = new AdInfo { Code = "945000001", Boss = "csj", Width = 600, Height = 90 },
            ["reward2"] = new AdInfo { Code = "945000002", Boss = "csj", Width = 1080, Height = 1920 },
        };

        static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        readonly object m_Lock = new object();
        readonly Dictionary<string, User> m_Users = new Dictionary<string, User>();
        readonly Dictionary<int, GameLog> m_GameLogs = new Dictionary<int, GameLog>();
        readonly Dictionary<string, BoardEntry> m_AllTime = new Dictionary<string, BoardEntry>();
        readonly Dictionary<string, BoardEntry> m_Period = new Dictionary<string, BoardEntry>();
        DateTime m_PeriodStart = DateTime.MinValue;
        int m_NextGameLogId = 1;
        int m_NextAdPlayId = 1;
        long m_NextSeq = 1;

        readonly HttpListener m_Listener;
        readonly Task m_Loop;

        /// <summary>The URL (the ApiUrl prefix) this server listens on.</summary>
        public string Url { get; }

        Server(string url)
        {
            Url = url;
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            m_Loop = Task.Run(AcceptLoop);
        }

        /// <summary>Starts listening at url, e.g. "http://127.0.0.1:18765/api/".</summary>
        public static Server Start(string url)
        {
            return new Server(url);
        }

        /// <summary>Stops listening; requests in progress are dropped.</summary>
        public void Dispose()
        {
            try { m_Listener.Close(); } catch (Exception) { }
            try { m_Loop.Wait(TimeSpan.FromSeconds(5)); } catch (Exception) { }
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return; // the listener was stopped
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string answer = Handle(body);
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = 200;
                // One request per connection, so that no client reuses a connection of a server
                // that tests have stopped and started again on the same port.
                context.Response.KeepAlive = false;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }

        /// <summary>Answers one request body (JSON) with the answer's JSON text.</summary>
        public string Handle(string body)
        {
            JsonObject request;
            try
            {
                request = JsonNode.Parse(body) as JsonObject;
            }
            catch (JsonException)
            {
                return Answer(1, "bad JSON", null);
            }
            if (request == null) return Answer(1, "the body is not a JSON object", null);

            try
            {
                string action = GetString(request, "Action");
                if (string.IsNullOrEmpty(action)) throw new BadRequest("Action is missing");
                string userId = GetString(request, "UserId");
                if (string.IsNullOrEmpty(userId)) throw new BadRequest("UserId is missing");

                lock (m_Lock)
                {
                    JsonObject model;
                    switch (action)
                    {
                        case "GetUseInfo": model = GetUseInfo(userId); break;
                        case "ChangeUseInfo": model = ChangeUseInfo(userId, request); break;
                        case "StartGame": model = StartGame(userId, request); break;
                        case "SaveGameResult": model = SaveGameResult(userId, request); break;
                        case "GetRank": model = GetRank(userId, request); break;
                        case "GetAdParams": model = GetAdParams(request); break;
                        default: throw new BadRequest("unknown action: " + action);
                    }
                    return Answer(0, "", model);
                }
            }
            catch (BadRequest e)
            {
                return Answer(1, e.Message, null);
            }
        }

        // ---- actions ----

        JsonObject GetUseInfo(string userId)
        {
            return UserInfo(GetUser(userId));
        }

        JsonObject ChangeUseInfo(string userId, JsonObject request)
        {
            int? star = GetInt(request, "Star");
            string nickName = GetString(request, "NickName");
            int? headId = GetInt(request, "HeadId");

            User user = GetUser(userId);
            if (star.HasValue) user.Star = star.Value;
            if (nickName != null) user.NickName = nickName;
            if (headId.HasValue) user.HeadId = headId.Value;
            return UserInfo(user);
        }

        JsonObject StartGame(string userId, JsonObject request)
        {
            int mode = RequireInt(request, "Mode");
            string level = GetString(request, "Level");

            GetUser(userId);
            int id = m_NextGameLogId++;
            m_GameLogs[id] = new GameLog { UserId = userId, Mode = mode, Level = level };
            return new JsonObject { ["GameLogId"] = id };
        }

        JsonObject SaveGameResult(string userId, JsonObject request)
        {
            int id = RequireInt(request, "GameLogId");
            int result = RequireInt(request, "Result");
            if (!m_GameLogs.TryGetValue(id, out GameLog log) || log.UserId != userId)
                throw new BadRequest("unknown GameLogId: " + id);

            log.Result = result;
            int awardStar = 0;
            if (log.Mode == 2)
            {
                long seq = m_NextSeq++;
                EnterBoard(m_AllTime, userId, result, seq);
                EnterBoard(CurrentPeriodBoard(DateTime.UtcNow), userId, result, seq);
                awardStar = Math.Min(3, result / 10);
            }
            return new JsonObject { ["AwardStar"] = awardStar };
        }

        JsonObject GetRank(string userId, JsonObject request)
        {
            int type = RequireInt(request, "Type");
            int skip = RequireInt(request, "Skip");
            int take = RequireInt(request, "Take");

            GetUser(userId);
            DateTime now = DateTime.UtcNow;
            Dictionary<string, BoardEntry> period = CurrentPeriodBoard(now);
            Dictionary<string, BoardEntry> board = type == 1 ? period : m_AllTime;
            List<KeyValuePair<string, BoardEntry>> ordered = board
                .OrderByDescending(p => p.Value.Score)
                .ThenBy(p => p.Value.Seq)
                .ToList();

            var list = new JsonArray();
            for (int i = skip; i < ordered.Count && i - skip < take; i++)
            {
                User user = GetUser(ordered[i].Key);
                list.Add(new JsonObject
                {
                    ["Rank"] = i + 1,
                    ["NickName"] = user.NickName,
                    ["Score"] = ordered[i].Value.Score,
                    ["HeadId"] = user.HeadId,
                });
            }

            int myIndex = ordered.FindIndex(p => p.Key == userId);
            var myRank = new JsonObject
            {
                ["Rank"] = myIndex + 1, // 0 when not on the board
                ["Score"] = myIndex < 0 ? 0 : ordered[myIndex].Value.Score,
            };

            DateTime periodEnd = m_PeriodStart.AddDays(1);
            int leftSeconds = (int)Math.Ceiling((periodEnd - now).TotalSeconds);
            return new JsonObject
            {
                ["RankList"] = list,
                ["MyRank"] = myRank,
                ["LeftSeconds"] = leftSeconds,
            };
        }

        JsonObject GetAdParams(JsonObject request)
        {
            string adName = GetString(request, "AdName");
            if (adName == null) throw new BadRequest("AdName is missing");

            var list = new JsonArray();
            if (AdTable.TryGetValue(adName, out AdInfo ad))
            {
                list.Add(new JsonObject
                {
                    ["AdCode"] = ad.Code,
                    ["AdBoss"] = ad.Boss,
                    ["AdWidth"] = ad.Width,
                    ["AdHeight"] = ad.Height,
                });
            }
            return new JsonObject { ["AdPlayId"] = m_NextAdPlayId++, ["AdList"] = list };
        }

        // ---- state helpers (called under m_Lock) ----

        User GetUser(string userId)
        {
            if (!m_Users.TryGetValue(userId, out User user))
            {
                user = new User();
                m_Users[userId] = user;
            }
            return user;
        }

        static JsonObject UserInfo(User user)
        {
            return new JsonObject
            {
                ["NickName"] = user.NickName,
                ["HeadId"] = user.HeadId,
                ["Star"] = user.Star,
            };
        }

        /// <summary>The board of the current UTC day; a new day starts it empty.</summary>
        Dictionary<string, BoardEntry> CurrentPeriodBoard(DateTime now)
        {
            DateTime today = now.Date;
            if (today != m_PeriodStart)
            {
                m_PeriodStart = today;
                m_Period.Clear();
            }
            return m_Period;
        }

        static void EnterBoard(Dictionary<string, BoardEntry> board, string userId, int score, long seq)
        {
            if (!board.TryGetValue(userId, out BoardEntry entry) || score > entry.Score)
                board[userId] = new BoardEntry { Score = score, Seq = seq };
        }

        // ---- JSON helpers ----

        static string Answer(int result, string message, JsonObject model)
        {
            var answer = new JsonObject
            {
                ["Result"] = result,
                ["Message"] = message,
                ["ModelObject"] = model,
            };
            return answer.ToJsonString(WriteOptions);
        }

        /// <summary>A string value; null when absent or null.</summary>
        static string GetString(JsonObject o, string name)
        {
            return o[name]?.GetValue<string>();
        }

        /// <summary>An integer value; null when absent or null.</summary>
        static int? GetInt(JsonObject o, string name)
        {
            return o[name]?.GetValue<int>();
        }

        static int RequireInt(JsonObject o, string name)
        {
            return GetInt(o, name) ?? throw new BadRequest(name + " is missing");
        }
    }
}
