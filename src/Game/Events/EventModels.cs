/*
 * Enums that classify game events by kind, complex-event subtype, repeat period and visibility.
 * Each enum's first value is its default zero.
 */
using UnityEngine;
using Game.Utils;
using Game.Utils.Saves;
using Newtonsoft.Json.Linq;
using Game.Main;
using Game.Network.HeroMasters.InApp;

namespace Game.Events
{
    public enum ComplexEventType
    {
        /// <summary>
        /// Being the zero value, None is what an unset complex type reads as.
        /// </summary>
        None,
        DailyBonus,
        BundleEvent,
        ScoresEvent
    }

    public enum GameEventPeriodicity
    {
        Daily,
        Weekly,
        Monthly,
        OneTime
    }

    public enum GameEventType
    {
        Complex,
        OnLoginResources,
        FreeDungeonEnter,
        Multiplier,
        OpenedDungeon,
        PointsRewardedQuestEvent,
        PointsDependedQuestEvent,
        OnLoginItems,
        SpecialOffer
    }

    public enum GameEventVisibility
    {
        Global,
        Local
    }
}
