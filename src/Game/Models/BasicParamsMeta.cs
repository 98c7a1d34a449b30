/*
 * Groups the game's basic parameter sets and two color tables into one serializable container;
 * Newtonsoft.Json reads and writes it through BasicParamsConverter rather than its default field
 * mapping.
 */
using Game.Utils.Json;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Models
{
    [JsonConverter(typeof(BasicParamsConverter))]
    [System.Serializable]
    public class BasicParamsMeta
    {
        public BasicParams.HitParams CrushingHit;
        public BasicParams.HitParams GlancingHit;
        public BasicParams.ArmorClass ArmorClass;
        public BasicParams.WaitingClass WaitingClass;
        public BasicParams.GameConstants GameConstants;
        public BasicParams.HeroSlots HeroSlots;
        public BasicParams.Relation[][] Relations;
        public BasicParams.TutorialData TutorialData;
        public BasicParams.SummonClass SummonClass;
        public BasicParams.RunesInfo RunesInfo;
        public BasicParams.ReferralsInfo ReferralsInfo;
        /// <summary>
        /// Both color tables are preallocated, six entries by element and five by quality, so they
        /// are non-null before any data is assigned.
        /// </summary>
        public Color[] ColorsByElement = new Color[6];
        public Color[] ColorsByQuality = new Color[5];
    }
}
