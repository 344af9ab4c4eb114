/*
 * Builds JSON request bodies for the game's server API, queues them as web requests, and parses
 * the replies. Every body starts from NewBody, which sets Action and the current Globe.UserId.
 * Each public method adds its own fields and hands the body to Send, which encodes it as UTF-8 and
 * posts it to GameEntry.BuildInfo.ApiUrl. No request can be sent before the launch procedure has
 * assigned BuildInfo. Reply bytes go through parseApiData to get the result code and JSON.
 */
using System;
using System.Text;
using LitJson;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 游戏接口请求。每个请求把 Action、UserId 和参数以 JSON POST 到 BuildInfo.ApiUrl，
    /// 传入的 tag/userData 作为事件的 UserData 返回。
    /// </summary>
    public static class NetHandle
    {
        /// <summary>
        /// 获取广告参数，返回请求的 SerialId。
        /// </summary>
        public static int GetAdParams(object userData, string adName)
        {
            JsonData body = NewBody("GetAdParams");
            body["AdName"] = adName;
            return Send(body, userData);
        }

        /// <summary>
        /// 获取用户信息。
        /// </summary>
        public static void GetUseInfo(object userData)
        {
            Send(NewBody("GetUseInfo"), userData);
        }

        /// <summary>
        /// 修改用户信息，只发送给出的值。
        /// </summary>
        public static void ChangeUseInfo(object userData = null, int? star = null, string nickName = null, int? headId = null)
        {
            JsonData body = NewBody("ChangeUseInfo");
            // Null optional values are left out of the body. For example, ChangeUseInfo(null,
            // nickName: "A") sends only Action, UserId and NickName.
            if (star.HasValue) body["Star"] = star.Value;
            if (nickName != null) body["NickName"] = nickName;
            if (headId.HasValue) body["HeadId"] = headId.Value;
            Send(body, userData);
        }

        /// <summary>
        /// 获取排行榜。type：1 本期榜，2 总榜。
        /// </summary>
        public static void GetRank(string tag, int type, int skip, int take)
        {
            JsonData body = NewBody("GetRank");
            body["Type"] = type;
            body["Skip"] = skip;
            body["Take"] = take;
            Send(body, tag);
        }

        /// <summary>
        /// 开始一局。mode：1 关卡，2 无尽。
        /// </summary>
        public static void StartGame(string tag, int mode, string level)
        {
            JsonData body = NewBody("StartGame");
            body["Mode"] = mode;
            body["Level"] = level;
            Send(body, tag);
        }

        /// <summary>
        /// 保存对局结果。result：关卡为星数，无尽为得分。
        /// </summary>
        public static void SaveGameResult(string tag, int gameLogId, int result)
        {
            JsonData body = NewBody("SaveGameResult");
            body["GameLogId"] = gameLogId;
            body["Result"] = result;
            Send(body, tag);
        }

        /// <summary>
        /// 解析接口返回 {Result, Message, ModelObject}，返回 Result（0 为成功）。
        /// 无法读取时返回 -1，json 为 null。
        /// </summary>
        public static int parseApiData(byte[] bytes, out JsonData json)
        {
            json = null;
            string text = Encoding.UTF8.GetString(bytes);
            try
            {
                JsonData data = JsonMapper.ToObject(text);
                // A reply counts as readable only if it is a JSON object with a non-null Result;
                // valid JSON of any other shape falls through to the warning and -1 below.
                if (data != null && data.IsObject && data.ContainsKey("Result") && data["Result"] != null)
                {
                    // json is set for every readable reply, including non-zero results, so callers
                    // can still read Message or ModelObject after a failure.
                    int result = data["Result"].ToInt();
                    json = data;
                    if (result != 0)
                    {
                        Log.Warning("api result {0}: {1}", result, data.ContainsKey("Message") ? data["Message"] : null);
                    }
                    return result;
                }
            }
            catch (Exception e)
            {
                // Any exception while parsing ends here with -1, and json stays null.
                Log.Warning("api answer unreadable: {0}", e.Message);
                return -1;
            }
            Log.Warning("api answer unreadable: '{0}'", text);
            return -1;
        }

        static JsonData NewBody(string action)
        {
            JsonData body = new JsonData();
            body["Action"] = action;
            body["UserId"] = Globe.UserId;
            return body;
        }

        static int Send(JsonData body, object userData)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonMapper.ToJson(body));
            return GameEntry.WebRequest.AddWebRequest(GameEntry.BuildInfo.ApiUrl, bytes, userData);
        }
    }
}
