/*
 * Holds grade settings read from JSON in three sections. The general section is mapped by default
 * rules, and the coefficient and level sections each use their own converter. Private setters mean
 * the values come only from deserialization.
 */
#define ENABLE_LOG
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Game.Utils;
using Game.Utils.Json;
using Game.Utils.Json.Converters;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Game.Models
{
    [Serializable]
    public class GradesMeta
    {
        public GradesMeta() { }
        
        [JsonProperty("general")]
        public GradesGeneralInfo GeneralInfo { get; private set; }

        [JsonProperty("koeffs")]
        [JsonConverter(typeof(GradesKoeffsConverter))]
        public GradesKoeffsInfo KoeffsInfo { get; private set; }

        [JsonProperty("levels")]
        [JsonConverter(typeof(GradesLevelsConverter))]
        public GradesLevelsInfo LevelsInfo { get; private set; }

       
        /// <summary>
        /// Print calls each section in turn, so it throws if any section was missing from the JSON
        /// and left null.
        /// </summary>
        public void Print()
        {
            GeneralInfo.Print();
            KoeffsInfo.Print();
            LevelsInfo.Print();
        }
    }
}
