// Stand-in for the online backend (BrainCloudWrapper, namespace BrainCloud). Accounts, attributes,
// gold and experience live in a file under Application.persistentDataPath; answers are queued and
// delivered by a kept object one frame later, as the real service answers later. A session that
// sends no request for SessionTimeout seconds ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BrainCloud;
using UnityEngine;

public class BrainCloudWrapper : MonoBehaviour
{
    internal static BrainCloudClient client;

    public static void Initialize()
    {
        if (client != null) return;
        var go = new GameObject("BrainCloudWrapper");
        DontDestroyOnLoad(go);
        go.AddComponent<BrainCloudWrapper>();
        client = new BrainCloudClient();
    }

    public static BrainCloudClient GetBC() { return client; }

    void Update() { client.Deliver(); }
}

namespace BrainCloud
{
    public delegate void SuccessCallback(string jsonResponse, object cbObject);
    public delegate void FailureCallback(int status, int reasonCode, string jsonError, object cbObject);

    public class BrainCloudClient
    {
        public const float SessionTimeout = 1200f;
        // the stand-in's level table: titles and the experience each level starts at
        static readonly (string title, int experience)[] levels =
        {
            ("Recruit", 0), ("Private", 300), ("Corporal", 800), ("Sergeant", 1500), ("Lieutenant", 2500),
            ("Captain", 4000), ("Major", 6000), ("Colonel", 8500), ("General", 12000), ("Marshal", 16000)
        };

        readonly List<(int frame, Action answer)> queue = new List<(int, Action)>();
        string sessionId, email, profileId;
        float lastRequest;

        public BrainCloudAuthentication AuthenticationService { get; }
        public BrainCloudPlayerState PlayerStateService { get; }
        public BrainCloudGamification GamificationService { get; }
        public BrainCloudScript ScriptService { get; }
        public BrainCloudPlayerStatistics PlayerStatisticsService { get; }

        internal BrainCloudClient()
        {
            AuthenticationService = new BrainCloudAuthentication(this);
            PlayerStateService = new BrainCloudPlayerState(this);
            GamificationService = new BrainCloudGamification(this);
            ScriptService = new BrainCloudScript(this);
            PlayerStatisticsService = new BrainCloudPlayerStatistics(this);
        }

        public string GetSessionId() { return sessionId; }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "backend.json"); } }

        static JsonObject Load() { return File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)).AsObject() : new JsonObject(); }

        internal void Deliver()
        {
            if (sessionId != null && Time.time - lastRequest > SessionTimeout) { sessionId = null; Debug.Log("Backend: session timed out"); }
            foreach (var item in queue.Where(q => q.frame < Time.frameCount).ToList()) { queue.Remove(item); item.answer(); }
        }

        internal static int LevelOf(int experience) { return levels.Count(l => l.experience <= experience); }

        // runs a request against the signed-in account, saves it and queues the answer
        internal void Request(Func<JsonObject, JsonNode> work, SuccessCallback success, FailureCallback failure, object cbObject)
        {
            JsonObject all = Load();
            if (sessionId == null || all[email] == null) { Fail(failure, 403, 40304, "No session", cbObject); return; }
            lastRequest = Time.time;
            JsonNode data;
            try { data = work(all[email].AsObject()); }
            catch (BackendError e) { Fail(failure, 400, e.reason, e.Message, cbObject); return; }
            File.WriteAllText(FilePath, all.ToJsonString());
            Succeed(success, data, cbObject);
        }

        void Succeed(SuccessCallback success, JsonNode data, object cbObject)
        {
            string json = new JsonObject { ["status"] = 200, ["data"] = data }.ToJsonString();
            if (success != null) queue.Add((Time.frameCount, () => success(json, cbObject)));
        }

        void Fail(FailureCallback failure, int status, int reason, string message, object cbObject)
        {
            string json = new JsonObject { ["status"] = status, ["reason_code"] = reason, ["status_message"] = message }.ToJsonString();
            if (failure != null) queue.Add((Time.frameCount, () => failure(status, reason, json, cbObject)));
        }

        internal static JsonObject Profile(JsonObject account)
        {
            int xp = (int)account["experiencePoints"];
            return new JsonObject
            {
                ["profileId"] = (string)account["profileId"],
                ["playerName"] = (string)account["playerName"],
                ["experienceLevel"] = LevelOf(xp),
                ["experiencePoints"] = xp,
                ["currency"] = new JsonObject { ["gold"] = new JsonObject { ["balance"] = (int)account["gold"] } }
            };
        }

        internal void Authenticate(string mail, string password, bool forceCreate, SuccessCallback success, FailureCallback failure)
        {
            JsonObject all = Load();
            if (all[mail] == null && !forceCreate) { Fail(failure, 202, 40208, "Account does not exist", null); return; }
            if (all[mail] == null)
                all[mail] = new JsonObject
                {
                    ["password"] = password, ["profileId"] = Guid.NewGuid().ToString(), ["playerName"] = "",
                    ["experiencePoints"] = 0, ["gold"] = 100, ["attributes"] = new JsonObject()
                };
            else if ((string)all[mail]["password"] != password) { Fail(failure, 403, 40307, "Wrong password", null); return; }
            File.WriteAllText(FilePath, all.ToJsonString());
            sessionId = Guid.NewGuid().ToString();
            email = mail;
            profileId = (string)all[mail]["profileId"];
            Request(Profile, success, failure, null);
        }

        internal void EndSession()
        {
            sessionId = null;
        }

        internal void ForgetProfile() { profileId = null; }

        internal static JsonArray Levels()
        {
            return new JsonArray(levels.Select((l, i) => (JsonNode)new JsonObject { ["level"] = i + 1, ["statusTitle"] = l.title, ["experience"] = l.experience }).ToArray());
        }
    }

    class BackendError : Exception
    {
        public int reason;
        public BackendError(int reason, string message) : base(message) { this.reason = reason; }
    }

    public class BrainCloudAuthentication
    {
        readonly BrainCloudClient bc;
        internal BrainCloudAuthentication(BrainCloudClient bc) { this.bc = bc; }

        // an unknown e-mail is created only with forceCreate
        public void AuthenticateEmailPassword(string email, string password, bool forceCreate, SuccessCallback success = null, FailureCallback failure = null)
        {
            bc.Authenticate(email, password, forceCreate, success, failure);
        }

        public void ClearSavedProfileID() { bc.ForgetProfile(); }
    }

    public class BrainCloudPlayerState
    {
        readonly BrainCloudClient bc;
        internal BrainCloudPlayerState(BrainCloudClient bc) { this.bc = bc; }

        public void UpdateAttributes(string jsonAttributes, bool wipeExisting, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            bc.Request(a =>
            {
                if (wipeExisting) a["attributes"] = new JsonObject();
                foreach (var pair in JsonNode.Parse(jsonAttributes).AsObject()) a["attributes"][pair.Key] = pair.Value?.DeepClone();
                return new JsonObject { ["attributes"] = a["attributes"].DeepClone() };
            }, success, failure, cbObject);
        }

        public void GetAttributes(SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            bc.Request(a => new JsonObject { ["attributes"] = a["attributes"].DeepClone() }, success, failure, cbObject);
        }

        public void UpdatePlayerName(string name, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            bc.Request(a => { a["playerName"] = name; return new JsonObject { ["playerName"] = name }; }, success, failure, cbObject);
        }

        public void Logout(SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            bc.Request(a => new JsonObject(), success, failure, cbObject);
            bc.EndSession();
        }
    }

    public class BrainCloudGamification
    {
        readonly BrainCloudClient bc;
        internal BrainCloudGamification(BrainCloudClient bc) { this.bc = bc; }

        public void ReadXpLevelsMetaData(SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            // The levels come from the fixed table in this stub, while the real service returns
            // the levels configured for the app.
            bc.Request(a => new JsonObject { ["xp_levels"] = BrainCloudClient.Levels() }, success, failure, cbObject);
        }
    }

    public class BrainCloudScript
    {
        readonly BrainCloudClient bc;
        internal BrainCloudScript(BrainCloudClient bc) { this.bc = bc; }

        // the cloud scripts AddGold and ConsumeGold add and take "amount"; taking more gold than
        // the balance fails the script
        public void RunScript(string scriptName, string jsonScriptData, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            // Only AddGold and ConsumeGold exist in this stub, and any other name fails with
            // reason 40312; the real service runs whichever cloud scripts the app has defined.
            bc.Request(a =>
            {
                int amount = (int)JsonNode.Parse(jsonScriptData)["amount"];
                int gold = (int)a["gold"];
                if (scriptName == "ConsumeGold") amount = -amount;
                else if (scriptName != "AddGold") throw new BackendError(40312, "No script " + scriptName);
                bool done = gold + amount >= 0;
                if (done) a["gold"] = gold + amount;
                return new JsonObject
                {
                    ["success"] = done,
                    ["response"] = new JsonObject { ["data"] = new JsonObject { ["currencyMap"] = new JsonObject { ["gold"] = new JsonObject { ["balance"] = (int)a["gold"] } } } }
                };
            }, success, failure, cbObject);
        }
    }

    public class BrainCloudPlayerStatistics
    {
        readonly BrainCloudClient bc;
        internal BrainCloudPlayerStatistics(BrainCloudClient bc) { this.bc = bc; }

        public void IncrementExperiencePoints(int xpValue, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            bc.Request(a =>
            {
                a["experiencePoints"] = (int)a["experiencePoints"] + xpValue;
                return BrainCloudClient.Profile(a);
            }, success, failure, cbObject);
        }
    }
}
