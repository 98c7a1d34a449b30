// Stand-in for the Teldetor e-mail account API (api.messaging.example) and its auth (auth.messaging.example).
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace StandIn
{
    /// <summary>
    /// Keeps the e-mail accounts (id, token, password, chat password) and the scores and
    /// achievements reported for them. A new account's password would be mailed: here it is
    /// written to the console.
    /// </summary>
    public class TeldetorService
    {
        public class EmailAccount
        {
            public string Id;
            public string Email;
            public string Token;
            public string Password;
            public string ChatPassword;
        }

        private readonly Dictionary<string, EmailAccount> m_ByEmail = new Dictionary<string, EmailAccount>();
        private readonly Dictionary<string, EmailAccount> m_ById = new Dictionary<string, EmailAccount>();
        private int m_NextId = 1;

        // leaderboard -> account id -> best score
        public Dictionary<string, Dictionary<string, long>> Leaderboards { get; } = new Dictionary<string, Dictionary<string, long>>();
        // account id -> achievement -> value
        public Dictionary<string, Dictionary<string, long>> Achievements { get; } = new Dictionary<string, Dictionary<string, long>>();

        public EmailAccount Find(string email)
        {
            return email != null && m_ByEmail.TryGetValue(email.ToLowerInvariant(), out var acc) ? acc : null;
        }

        public EmailAccount FindById(string id)
        {
            return id != null && m_ById.TryGetValue(id, out var acc) ? acc : null;
        }

        /// <summary>
        /// True when token is the token of the account id.
        /// </summary>
        public bool CheckToken(string id, string token)
        {
            var acc = FindById(id);
            return acc != null && !string.IsNullOrEmpty(token) && acc.Token == token;
        }

        public JsonObject Info(EmailAccount acc)
        {
            return new JsonObject
            {
                ["token"] = acc.Token,
                ["teldetorId"] = acc.Id,
                ["email"] = acc.Email,
                ["chatPassword"] = acc.ChatPassword
            };
        }

        public CommandReply Handle(bool auth, CommandRequest req)
        {
            if (auth)
            {
                return req.Command == "auth" ? Auth(req) : CommandReply.Fail("unknown_command");
            }
            switch (req.Command)
            {
                case "registration":
                    return Registration(req);
                case "getChatPassword":
                    return GetChatPassword(req);
                case "reportLeaderboard":
                    return ReportLeaderboard(req);
                case "reportAchievement":
                    return ReportAchievement(req);
                default:
                    return CommandReply.Fail("unknown_command");
            }
        }

        private CommandReply Registration(CommandRequest req)
        {
            string email = req.Str("email")?.ToLowerInvariant();
            if (string.IsNullOrEmpty(email) || !email.Contains('@'))
            {
                return CommandReply.Fail("invalid_email");
            }
            var existing = Find(email);
            if (existing != null)
            {
                return CommandReply.Fail("duplicate_record", new JsonObject { ["id"] = existing.Id });
            }

            var acc = new EmailAccount
            {
                Id = "t" + m_NextId++,
                Email = email,
                Token = StandInServer.NewSecret(),
                Password = StandInServer.NewSecret().Substring(0, 8),
                ChatPassword = StandInServer.NewSecret().Substring(0, 12)
            };
            m_ByEmail[email] = acc;
            m_ById[acc.Id] = acc;
            StandInServer.Log($"mail to {email}: your password is {acc.Password}");

            return CommandReply.Ok(new JsonObject
            {
                ["id"] = acc.Id,
                ["token"] = acc.Token,
                ["chatPassword"] = acc.ChatPassword,
                ["email"] = acc.Email
            });
        }

        private CommandReply Auth(CommandRequest req)
        {
            var acc = Find(req.Str("id"));
            if (acc == null || acc.Password != req.Str("key"))
            {
                return CommandReply.Fail("wrong_credentials");
            }
            return CommandReply.Ok(new JsonObject
            {
                ["token"] = acc.Token,
                ["teldetorId"] = acc.Id,
                ["chatPassword"] = acc.ChatPassword
            });
        }

        /// <summary>
        /// The caller proves the account by its token: in the data, or as the key of the body's
        /// signature.
        /// </summary>
        private EmailAccount Authorized(CommandRequest req)
        {
            var acc = FindById(req.Str("id"));
            if (acc == null)
            {
                return null;
            }
            return acc.Token == req.Str("token") || req.IsSignedWith(acc.Token) ? acc : null;
        }

        private CommandReply GetChatPassword(CommandRequest req)
        {
            var acc = Authorized(req);
            if (acc == null)
            {
                return CommandReply.Fail("wrong_credentials");
            }
            return CommandReply.Ok(new JsonObject { ["key"] = acc.ChatPassword });
        }

        private CommandReply ReportLeaderboard(CommandRequest req)
        {
            var acc = Authorized(req);
            string leaderboard = req.Str("leaderboard");
            if (acc == null)
            {
                return CommandReply.Fail("wrong_credentials");
            }
            if (string.IsNullOrEmpty(leaderboard))
            {
                return CommandReply.Fail("invalid_argument");
            }
            if (!Leaderboards.TryGetValue(leaderboard, out var scores))
            {
                Leaderboards[leaderboard] = scores = new Dictionary<string, long>();
            }
            long score = req.Long("score");
            if (!scores.TryGetValue(acc.Id, out long best) || score > best)
            {
                scores[acc.Id] = best = score;
            }
            return CommandReply.Ok(new JsonObject { ["leaderboard"] = leaderboard, ["score"] = best });
        }

        private CommandReply ReportAchievement(CommandRequest req)
        {
            var acc = Authorized(req);
            string achievement = req.Str("achievement");
            if (acc == null)
            {
                return CommandReply.Fail("wrong_credentials");
            }
            if (string.IsNullOrEmpty(achievement))
            {
                return CommandReply.Fail("invalid_argument");
            }
            if (!Achievements.TryGetValue(acc.Id, out var values))
            {
                Achievements[acc.Id] = values = new Dictionary<string, long>();
            }
            values[achievement] = req.Long("value");
            return CommandReply.Ok(new JsonObject { ["achievement"] = achievement, ["value"] = values[achievement] });
        }
    }
}
