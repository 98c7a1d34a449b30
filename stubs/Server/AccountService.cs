// Stand-in for the game's account service (accounts.example) that HMServicesManager talks to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandIn
{
    /// <summary>
    /// Keeps the game accounts (id, key, saved profile, context version, inviter, bound networks,
    /// redeemed codes and referral rewards) and the table of redeemable codes. Commands of a
    /// registered account carry its login as data.id and are signed with its key.
    /// The version is the account's context: it grows when the account is loaded onto another
    /// device, so a device holding an older one is told server_acc_higher_version.
    /// </summary>
    public class AccountService
    {
        public class Account
        {
            public string Id;
            public string Key;
            public JsonObject Profile;
            public long Version;
            public string Inviter;
            public Dictionary<string, string> Networks = new Dictionary<string, string>();
            public HashSet<string> RedeemedCodes = new HashSet<string>();
            public Dictionary<int, int> ReferralRewards = new Dictionary<int, int>();
        }

        public class Code
        {
            public JsonArray Products;
            public DateTime? Expires;
        }

        private class ReferralStep
        {
            public int Step;
            public int Level;
            public int Count;
            public int Times;
        }

        private readonly TeldetorService m_Teldetor;
        private readonly ListsService m_Lists;
        private readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
        // "network:networkId" -> account id
        private readonly Dictionary<string, string> m_Bindings = new Dictionary<string, string>();
        private readonly Dictionary<string, Code> m_Codes = new Dictionary<string, Code>(StringComparer.OrdinalIgnoreCase);
        private int m_NextId = 1;

        public AccountService(TeldetorService teldetor, ListsService lists)
        {
            m_Teldetor = teldetor;
            m_Lists = lists;
        }

        public Account Find(string id)
        {
            return id != null && m_Accounts.TryGetValue(id, out var acc) ? acc : null;
        }

        /// <summary>
        /// Adds a redeemable code; products are OneResource objects ({resourceType,
        /// resourceAmount}) or drop items ({dropType, ...}).
        /// </summary>
        public void AddCode(string code, JsonArray products, DateTime? expires = null)
        {
            m_Codes[code] = new Code { Products = products, Expires = expires };
        }

        /// <summary>
        /// Seeds codes from {"CODE": {"products": [...], "expires": "2030-01-01T00:00:00Z"?}}.
        /// </summary>
        public void AddCodes(JsonObject table)
        {
            foreach (var pair in table)
            {
                var expires = (string)pair.Value?["expires"];
                AddCode(pair.Key, (JsonArray)pair.Value["products"].DeepClone(),
                    expires == null ? (DateTime?)null : DateTime.Parse(expires).ToUniversalTime());
            }
        }

        public CommandReply Handle(CommandRequest req)
        {
            switch (req.Command)
            {
                case "registration":
                    return Registration(req);
                case "loadAcc":
                    return LoadAcc(req);
            }

            var acc = Find(req.Str("id"));
            if (acc == null)
            {
                return CommandReply.Fail("wrong_account");
            }
            if (!req.IsSignedWith(acc.Key))
            {
                return CommandReply.Fail("wrong_credentials");
            }

            switch (req.Command)
            {
                case "sync":
                    return Sync(acc, req);
                case "syncDelta":
                    return SyncDelta(acc, req);
                case "checkAcc":
                    return CheckAcc(acc, req);
                case "redeemCode":
                    return RedeemCode(acc, req);
                case "bindNetwork":
                    return BindNetwork(acc, req);
                case "unbindNetwork":
                    return UnbindNetwork(acc, req);
                case "resolveNetwork":
                    return ResolveNetwork(acc, req);
                case "reloadAcc":
                    return ReloadAcc(acc);
                case "getReferralsInfo":
                    return CommandReply.Ok(ReferralsInfo(acc));
                case "redeemReferralReward":
                    return RedeemReferralReward(acc, req);
                default:
                    return CommandReply.Fail("unknown_command");
            }
        }

        #region account

        private CommandReply Registration(CommandRequest req)
        {
            var acc = new Account
            {
                Id = "hm" + m_NextId++,
                Key = StandInServer.NewSecret(),
                Inviter = Find(req.Str("inviter"))?.Id
            };
            m_Accounts[acc.Id] = acc;
            return CommandReply.Ok(new JsonObject { ["id"] = acc.Id, ["key"] = acc.Key });
        }

        private CommandReply Sync(Account acc, CommandRequest req)
        {
            if (req.Str("saveId") != acc.Id)
            {
                return CommandReply.Fail("wrong_account");
            }
            var profile = req.Data["profile"] as JsonObject;
            if (profile == null)
            {
                return CommandReply.Fail("invalid_argument");
            }
            if (IsBehind(acc, profile["playerInfoData"]?["general"]?["context"]))
            {
                return CommandReply.Fail("server_acc_higher_version", new JsonObject { ["version"] = acc.Version });
            }
            acc.Profile = (JsonObject)profile.DeepClone();
            return CommandReply.Ok(new JsonObject { ["version"] = acc.Version });
        }

        /// <summary>
        /// Applies the delta to the kept profile (isOld true); with no profile kept yet it asks for
        /// the whole one (isOld false).
        /// </summary>
        private CommandReply SyncDelta(Account acc, CommandRequest req)
        {
            if (req.Str("saveId") != acc.Id)
            {
                return CommandReply.Fail("wrong_account");
            }
            var blocks = req.Data["delta"]?["data"] as JsonObject;
            if (IsBehind(acc, blocks?["playerInfoGeneral"]?["data"]?["upsert"]?["context"]))
            {
                return CommandReply.Fail("server_acc_higher_version", new JsonObject { ["version"] = acc.Version });
            }
            if (acc.Profile == null)
            {
                return CommandReply.Ok(new JsonObject { ["isOld"] = false, ["version"] = acc.Version });
            }
            if (blocks != null)
            {
                ApplyDelta(acc.Profile, blocks);
            }
            return CommandReply.Ok(new JsonObject { ["isOld"] = true, ["version"] = acc.Version });
        }

        /// <summary>
        /// True when a context is sent and it is older than the account's.
        /// </summary>
        private static bool IsBehind(Account acc, JsonNode context)
        {
            var value = context as JsonValue;
            return value != null && value.TryGetValue(out long ctx) && ctx < acc.Version;
        }

        private CommandReply CheckAcc(Account acc, CommandRequest req)
        {
            long local = req.Long("context");
            var value = new JsonObject { ["local"] = local, ["server"] = acc.Version };
            return acc.Version > local ? CommandReply.Fail("server_acc_higher_version", value) : CommandReply.Ok(value);
        }

        private CommandReply ReloadAcc(Account acc)
        {
            if (acc.Profile == null)
            {
                return CommandReply.Fail("wrong_account");
            }
            return CommandReply.Ok(new JsonObject { ["hmInfo"] = HMInfo(acc) });
        }

        /// <summary>
        /// Loads the account bound to the network onto a new device: the network key is the proof,
        /// and the account's context grows.
        /// </summary>
        private CommandReply LoadAcc(CommandRequest req)
        {
            string network = req.Str("network");
            string networkId = req.Str("networkId");
            if (!CheckNetworkKey(network, networkId, req.Str("key")))
            {
                return CommandReply.Fail("wrong_credentials");
            }
            var acc = Find(req.Str("login"));
            if (acc == null || !m_Bindings.TryGetValue(Binding(network, networkId), out string bound) || bound != acc.Id
                || acc.Profile == null)
            {
                return CommandReply.Fail("wrong_account");
            }
            acc.Version++;
            return CommandReply.Ok(new JsonObject
            {
                ["hmInfo"] = HMInfo(acc),
                ["teldetorInfo"] = TeldetorInfo(acc.Networks.TryGetValue("email", out string email) ? email : null)
            });
        }

        /// <summary>
        /// {login, key, profile}, the profile stamped with the account's context.
        /// </summary>
        private static JsonObject HMInfo(Account acc)
        {
            var profile = (JsonObject)acc.Profile.DeepClone();
            if (profile["playerInfoData"]?["general"] is JsonObject general)
            {
                general["context"] = acc.Version;
            }
            return new JsonObject { ["login"] = acc.Id, ["key"] = acc.Key, ["profile"] = profile };
        }

        #endregion

        #region delta

        private static void ApplyDelta(JsonObject profile, JsonObject blocks)
        {
            foreach (var block in blocks)
            {
                var ops = block.Value?["data"] as JsonObject;
                if (ops == null)
                {
                    continue;
                }
                JsonNode upsert = ops["upsert"]?.DeepClone();
                var delete = ops["delete"] as JsonArray;
                switch (block.Key)
                {
                    case "stat":
                        Merge(Child(profile, "statistics"), upsert as JsonObject);
                        break;
                    case "playerInfoGeneral":
                        Merge(Child(Child(profile, "playerInfoData"), "general"), upsert as JsonObject);
                        break;
                    case "playerInfoRunes":
                        Replace(Child(profile, "playerInfoData"), "runes", upsert);
                        break;
                    case "playerInfoEvents":
                        Replace(Child(profile, "playerInfoData"), "events", upsert);
                        break;
                    case "playerInfoQuests":
                        Replace(Child(profile, "playerInfoData"), "quests", upsert);
                        break;
                    case "monsters":
                        ApplyMonsters(Child(profile, "monstersData"), upsert as JsonObject, delete);
                        break;
                }
            }
        }

        private static void ApplyMonsters(JsonObject monstersData, JsonObject upsert, JsonArray delete)
        {
            if (!(monstersData["monsters"] is JsonArray monsters))
            {
                monstersData["monsters"] = monsters = new JsonArray();
            }
            if (delete != null)
            {
                var ids = new HashSet<string>(delete.Select(id => id?.ToJsonString()));
                foreach (var m in monsters.Where(m => ids.Contains(m?["instanceId"]?.ToJsonString())).ToList())
                {
                    monsters.Remove(m);
                }
            }
            if (upsert != null)
            {
                foreach (var pair in upsert)
                {
                    var existing = monsters.FirstOrDefault(m => m?["instanceId"]?.ToJsonString() == pair.Key);
                    int index = existing == null ? -1 : monsters.IndexOf(existing);
                    var monster = pair.Value.DeepClone();
                    if (index < 0)
                    {
                        monsters.Add(monster);
                    }
                    else
                    {
                        monsters[index] = monster;
                    }
                }
            }
        }

        private static JsonObject Child(JsonObject parent, string key)
        {
            if (!(parent[key] is JsonObject child))
            {
                parent[key] = child = new JsonObject();
            }
            return child;
        }

        /// <summary>
        /// Sets each key of from on to; objects are merged key by key.
        /// </summary>
        private static void Merge(JsonObject to, JsonObject from)
        {
            if (from == null)
            {
                return;
            }
            foreach (var pair in from.ToList())
            {
                if (pair.Value is JsonObject obj && to[pair.Key] is JsonObject existing)
                {
                    Merge(existing, obj);
                }
                else
                {
                    to[pair.Key] = pair.Value?.DeepClone();
                }
            }
        }

        private static void Replace(JsonObject parent, string key, JsonNode value)
        {
            if (value != null)
            {
                parent[key] = value;
            }
        }

        #endregion

        #region networks

        private static string Binding(string network, string networkId)
        {
            return network + ":" + networkId;
        }

        /// <summary>
        /// An e-mail network is proven by the Teldetor token of that e-mail account; another network
        /// (gpg) by its auth code, which can't be checked here beyond being given.
        /// </summary>
        private bool CheckNetworkKey(string network, string networkId, string key)
        {
            if (string.IsNullOrEmpty(network) || string.IsNullOrEmpty(networkId) || string.IsNullOrEmpty(key))
            {
                return false;
            }
            return network != "email" || m_Teldetor.CheckToken(networkId, key);
        }

        private JsonObject TeldetorInfo(string teldetorId)
        {
            var acc = m_Teldetor.FindById(teldetorId);
            return acc == null ? null : m_Teldetor.Info(acc);
        }

        private CommandReply BindNetwork(Account acc, CommandRequest req)
        {
            string network = req.Str("network");
            string networkId = req.Str("networkId");
            var value = new JsonObject { ["network"] = network, ["networkId"] = networkId };
            if (!CheckNetworkKey(network, networkId, req.Str("key")))
            {
                return CommandReply.Fail("wrong_credentials", value);
            }
            if (m_Bindings.TryGetValue(Binding(network, networkId), out string bound))
            {
                if (bound == acc.Id)
                {
                    return CommandReply.Ok(value);
                }
                var other = Find(bound);
                value["login"] = other.Id;
                value["profile"] = other.Profile?.DeepClone();
                return CommandReply.Fail("bound_to_another_acc", value);
            }
            if (acc.Networks.ContainsKey(network))
            {
                return CommandReply.Fail("already_bound", value);
            }
            acc.Networks[network] = networkId;
            m_Bindings[Binding(network, networkId)] = acc.Id;
            return CommandReply.Ok(value);
        }

        private CommandReply UnbindNetwork(Account acc, CommandRequest req)
        {
            string network = req.Str("network");
            string networkId = req.Str("networkId");
            if (m_Bindings.TryGetValue(Binding(network, networkId), out string bound))
            {
                if (bound != acc.Id)
                {
                    return CommandReply.Fail("bound_to_another_acc");
                }
                m_Bindings.Remove(Binding(network, networkId));
                acc.Networks.Remove(network);
            }
            return CommandReply.Ok(new JsonObject { ["network"] = network, ["networkId"] = networkId });
        }

        /// <summary>
        /// Moves the network onto this account, away from the account it was bound to.
        /// </summary>
        private CommandReply ResolveNetwork(Account acc, CommandRequest req)
        {
            string network = req.Str("network");
            string networkId = req.Str("networkId");
            if (!CheckNetworkKey(network, networkId, req.Str("key")))
            {
                return CommandReply.Fail("wrong_credentials");
            }
            if (m_Bindings.TryGetValue(Binding(network, networkId), out string bound))
            {
                Find(bound)?.Networks.Remove(network);
            }
            if (acc.Networks.TryGetValue(network, out string oldId))
            {
                m_Bindings.Remove(Binding(network, oldId));
            }
            acc.Networks[network] = networkId;
            m_Bindings[Binding(network, networkId)] = acc.Id;
            return CommandReply.Ok(new JsonObject
            {
                ["teldetorInfo"] = network == "email" ? TeldetorInfo(networkId) : null
            });
        }

        #endregion

        #region codes

        private CommandReply RedeemCode(Account acc, CommandRequest req)
        {
            string code = req.Str("code")?.Trim();
            if (string.IsNullOrEmpty(code) || !m_Codes.TryGetValue(code, out Code entry))
            {
                return CommandReply.Fail("invalid_code");
            }
            if (entry.Expires != null && entry.Expires < DateTime.UtcNow)
            {
                return CommandReply.Fail("code_expired");
            }
            if (!acc.RedeemedCodes.Add(code.ToUpperInvariant()))
            {
                return CommandReply.Fail("already_redeemed");
            }
            return CommandReply.Ok(new JsonObject { ["code"] = code, ["products"] = entry.Products.DeepClone() });
        }

        #endregion

        #region referrals

        /// <summary>
        /// The steps of the shipped BasicList ("referrals": {"childs": {"N": {"params": {level,
        /// count, times}}}}): step N is completed once per count invited players who reached level,
        /// at most times times.
        /// </summary>
        private List<ReferralStep> ReferralSteps()
        {
            var steps = new List<ReferralStep>();
            string basic = m_Lists.Read("BasicList");
            var childs = basic == null ? null : JsonNode.Parse(basic)?["referrals"]?["childs"] as JsonObject;
            if (childs == null)
            {
                return steps;
            }
            foreach (var pair in childs)
            {
                var p = pair.Value?["params"];
                steps.Add(new ReferralStep
                {
                    Step = int.Parse(pair.Key),
                    Level = IntOf(p?["level"]),
                    Count = IntOf(p?["count"]),
                    Times = IntOf(p?["times"])
                });
            }
            return steps.OrderBy(s => s.Step).ToList();
        }

        private static int Level(Account acc)
        {
            return IntOf(acc.Profile?["playerInfoData"]?["general"]?["level"]);
        }

        /// <summary>
        /// A number, or a string of one, as int; 0 otherwise.
        /// </summary>
        private static int IntOf(JsonNode node)
        {
            var value = node as JsonValue;
            if (value == null)
            {
                return 0;
            }
            if (value.TryGetValue(out int i))
            {
                return i;
            }
            if (value.TryGetValue(out double d))
            {
                return (int)d;
            }
            return value.TryGetValue(out string s) && int.TryParse(s, out i) ? i : 0;
        }

        private static int Achieved(ReferralStep step, int reached)
        {
            int achieved = step.Count > 0 ? reached / step.Count : 0;
            return step.Times > 0 ? Math.Min(achieved, step.Times) : achieved;
        }

        /// <summary>
        /// {"steps": [[none, completed, counted, redeemed] per step], "players": [{"s": [0|1 per
        /// step]} per invited player]}: none = players not at the step's level, completed =
        /// completions not redeemed yet, counted = players used by the completions.
        /// </summary>
        private JsonObject ReferralsInfo(Account acc)
        {
            var steps = ReferralSteps();
            var invited = m_Accounts.Values.Where(a => a.Inviter == acc.Id).ToList();

            var players = new JsonArray();
            foreach (var player in invited)
            {
                var s = new JsonArray();
                foreach (var step in steps)
                {
                    s.Add(Level(player) >= step.Level ? 1 : 0);
                }
                players.Add(new JsonObject { ["s"] = s });
            }

            var stepsJson = new JsonArray();
            foreach (var step in steps)
            {
                int reached = invited.Count(p => Level(p) >= step.Level);
                int achieved = Achieved(step, reached);
                acc.ReferralRewards.TryGetValue(step.Step, out int redeemed);
                stepsJson.Add(new JsonArray(invited.Count - reached, achieved - redeemed, achieved * step.Count, redeemed));
            }
            return new JsonObject { ["steps"] = stepsJson, ["players"] = players };
        }

        private CommandReply RedeemReferralReward(Account acc, CommandRequest req)
        {
            int number = (int)req.Long("step");
            var step = ReferralSteps().FirstOrDefault(s => s.Step == number);
            if (step == null)
            {
                return CommandReply.Fail("invalid_argument");
            }
            int reached = m_Accounts.Values.Count(a => a.Inviter == acc.Id && Level(a) >= step.Level);
            acc.ReferralRewards.TryGetValue(number, out int redeemed);
            if (Achieved(step, reached) <= redeemed)
            {
                return CommandReply.Fail("already_redeemed");
            }
            acc.ReferralRewards[number] = redeemed + 1;
            return CommandReply.Ok(new JsonObject { ["step"] = number });
        }

        #endregion
    }
}
