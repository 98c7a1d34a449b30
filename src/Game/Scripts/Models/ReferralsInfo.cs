/*
 * Builds per-step referral progress from a JSON token. The step count comes from
 * BasicParams.GetReferralsInfo(), and one StepInfo is made for each step. When the token, the
 * "steps" array or the "players" array is missing, every step gets an all-zero StepInfo instead.
 * Otherwise each step takes its status counts from "steps" and a completed tally from the players'
 * "s" arrays. Steps are looked up by 1-based number.
 */
using System.Linq;
using Game.Utils.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Game.Scripts.Models
{
    public class ReferralsInfo
    {
        /// <summary>
        /// Count is not a status; it sizes the status array.
        /// </summary>
        public enum StepStatus
        {
            None,
            Completed,
            Counted,
            Redeemed,
            Count,
        }

        /// <summary>
        /// Holds a count per StepStatus plus how many referred players finished this step.
        /// </summary>
        public class StepInfo
        {
            private int[] m_Statuses;
            private int m_Completed;

            public StepInfo(int[] statuses, int completed)
            {
                m_Statuses = statuses;
                m_Completed = completed;
            }

            public StepInfo()
            {
                m_Statuses = new int[(int)StepStatus.Count];
                m_Completed = 0;
            }

            /// <summary>
            /// Returns the player tally, which is kept apart from the per-status counts.
            /// </summary>
            public int GetProgress()
            {
                return m_Completed;
            }

            /// <summary>
            /// Moves one count from Completed to Redeemed, e.g. Completed 3 and Redeemed 0 become 2
            /// and 1.
            /// </summary>
            public void OnRedeemed()
            {
                m_Statuses[(int)StepStatus.Completed]--;
                m_Statuses[(int)StepStatus.Redeemed]++;
            }

            public int GetProgress(StepStatus status)
            {
                if (m_Statuses == null)
                {
                    Debug.LogError("Welp, shouldn't happen ^^\"");
                    return 0;
                }
                var id = (int)status;
                // Any id at or past the array length, such as Count, logs and returns 0.
                if (m_Statuses.Length <= id)
                {
                    Debug.LogError("Don't pass Count here, pleeeeease");
                    return 0;
                }
                return m_Statuses[id];
            }
        }

        private StepInfo[] m_Steps;

        public ReferralsInfo(JToken data = null)
        {
            var stepsCnt = BasicParams.GetReferralsInfo().GetStepsCount();
            m_Steps = new StepInfo[stepsCnt];
            if(data == null) { NullInit(); return; }
            var playerInfo = data.Get<JObject>();
            if(playerInfo == null)
            {
                NullInit(); return;
            }
            var steps = playerInfo.Get<JArray>("steps");
            if(steps == null)
            {
                Debug.LogWarning("No steps info, probably 'cause no referrals");
                NullInit(); return;
            }
            var players = playerInfo.Get<JArray>("players");
            if (players == null)
            {
                Debug.LogWarning("No players info, probably 'cause no referrals");
                NullInit(); return;
            }
            // Counts, per step index, the players whose "s" entry is 1, e.g. players s=[1,0] and
            // s=[1,1] give completed [2,1].
            var completed = new int[stepsCnt];
            for (int i = 0; i < players.Count; i++)
            {
                var plys = players[i].Get<JArray>("s");
                for (int j = 0; j < plys.Count; j++)
                {
                    if (plys[j].AsInt() == 1)
                    {
                        completed[j]++;
                    }
                }
            }
            for (int i = 0; i < steps.Count; i++)
            {
                // Each step entry is an array of ints in StepStatus order.
                var st = steps[i].Select(jv => (int)jv).ToArray();
                m_Steps[i] = new StepInfo(st, completed[i]);
            }
        }

        private void NullInit()
        {
            for(int i = 0; i < m_Steps.Length; i++)
            {
                m_Steps[i] = new StepInfo();
            }
        }

        /// <summary>
        /// Steps are numbered from 1, so step 1 reads m_Steps[0].
        /// </summary>
        public StepInfo GetStepInfo(int step)
        {
            return m_Steps[step - 1];
        }
    }
}
