/*
 * Maps short rune stat labels such as "HP+" or "CritRate%" to RuneCharacteristic values. It also
 * reports which characteristics are treated as percentage ones.
 */
using static Game.Main.Rune;
using System;

namespace Game.Utils {
    public static class RuneCharacteristicHelper {

        /// <summary>
        /// Matching is exact and case-sensitive. Any label not listed, including null, falls
        /// through to the ArgumentException, whose message carries the label.
        /// </summary>
        public static RuneCharacteristic FromShort(string from) {
            switch (from) {
                case "HP+":     return RuneCharacteristic.HPPlus;
                case "HP%":     return RuneCharacteristic.HPPercent;
                case "ATK+":    return RuneCharacteristic.ATKPlus;
                case "ATK%":    return RuneCharacteristic.ATKPercent;
                case "DEF+":    return RuneCharacteristic.DEFPlus;
                case "DEF%":    return RuneCharacteristic.DEFPercent;
                case "SPD+":    return RuneCharacteristic.SPDPlus;
                case "CritRate%": return RuneCharacteristic.CritRatePercent;
                case "CritDmg%": return RuneCharacteristic.CritDmgPercent;
                case "EffectRES%": return RuneCharacteristic.EffectRESPercent;
                case "EffectACC%": return RuneCharacteristic.EffectACCPercent;
            }
            throw new ArgumentException("Wrong rune characteristic: " + from);
        }

        /// <summary>
        /// Only HPPercent, ATKPercent and DEFPercent return true; the crit, effect resistance and
        /// effect accuracy percent values return false.
        /// </summary>
        public static bool IsPercentageCharacteristic(this RuneCharacteristic ch) {
            return ch == RuneCharacteristic.HPPercent
                || ch == RuneCharacteristic.ATKPercent
                || ch == RuneCharacteristic.DEFPercent;
        }

    }

}
