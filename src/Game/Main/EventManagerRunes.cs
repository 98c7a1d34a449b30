/*
 * Provides the rune notifications: taking a rune off or putting it on a monster, and adding,
 * selling and upgrading a rune. Each event is a UnityAction field that starts null, grows with
 * Add, shrinks with Remove and is fired through a null-conditional invoke, so raising with no
 * listeners is a no-op; EventManagerQuests derives from this class and reuses the same pattern.
 */
using UnityEngine.Events;

namespace Game.Main
{
    // ReSharper disable once InconsistentNaming
    public class EventManagerRunes
    {
        /// <summary>
        /// Take-off, put-on and upgrade events pass the monster involved; the add and sell events
        /// below pass only player and rune, so their callbacks use a two-argument signature.
        /// </summary>
        private UnityAction<PlayerInfo, MyMonster, Rune> m_RuneWasTakenOff = null;

        public void OnRuneTakenOff(PlayerInfo info, MyMonster monster, Rune rune)
        {
            // Callbacks run synchronously in subscription order on the caller's thread.
            m_RuneWasTakenOff?.Invoke(info, monster, rune);
        }

        public void AddRuneTakenOffListener(UnityAction<PlayerInfo, MyMonster, Rune> cb)
        {
            // A callback added twice is invoked twice; remove it as many times as it was added.
            m_RuneWasTakenOff += cb;
        }

        public void RemoveRuneTakenOffListener(UnityAction<PlayerInfo, MyMonster, Rune> cb)
        {
            // Removing a callback that was never added leaves the field unchanged.
            m_RuneWasTakenOff -= cb;
        }

        private UnityAction<PlayerInfo, MyMonster, Rune> m_RuneWasPutOn = null;

        public void OnRunePutOn(PlayerInfo info, MyMonster monster, Rune rune)
        {
            m_RuneWasPutOn?.Invoke(info, monster, rune);
        }

        public void AddRunePutOnListener(UnityAction<PlayerInfo, MyMonster, Rune> cb)
        {
            m_RuneWasPutOn += cb;
        }

        public void RemoveRunePutOnListener(UnityAction<PlayerInfo, MyMonster, Rune> cb)
        {
            m_RuneWasPutOn -= cb;
        }

        private UnityAction<PlayerInfo, Rune> m_RuneWasAdded = null;
        public void OnRuneWasAdded(PlayerInfo playerInfo, Rune rune)
        {
            m_RuneWasAdded?.Invoke(playerInfo, rune);
        }
        
        public void AddRuneWasAddedListener(UnityAction<PlayerInfo, Rune> cb)
        {
            m_RuneWasAdded += cb;
        }

        public void RemoveRuneWasAddedListener(UnityAction<PlayerInfo, Rune> cb)
        {
            m_RuneWasAdded -= cb;
        }
        
        private UnityAction<PlayerInfo, Rune> m_RuneWasSold = null;
        public void OnRuneWasSold(PlayerInfo playerInfo, Rune rune)
        {
            m_RuneWasSold?.Invoke(playerInfo, rune);
        }
        
        public void AddRuneWasSoldListener(UnityAction<PlayerInfo, Rune> cb)
        {
            m_RuneWasSold += cb;
        }

        public void RemoveRuneWasSoldListener(UnityAction<PlayerInfo, Rune> cb)
        {
            m_RuneWasSold -= cb;
        }

        private UnityAction<PlayerInfo, MyMonster, Rune> m_RuneWasUpgraded = null;
        public void OnRuneWasUpgraded(PlayerInfo playerInfo, MyMonster monster, Rune rune)
        {
            m_RuneWasUpgraded?.Invoke(playerInfo, monster, rune);
        }
        
        public void AddRuneWasUpgradedListener(UnityAction<PlayerInfo, MyMonster, Rune> cb)
        {
            m_RuneWasUpgraded += cb;
        }

        public void RemoveRuneWasUpgradedListener(UnityAction<PlayerInfo, MyMonster, Rune> cb)
        {
            m_RuneWasUpgraded -= cb;
        }
    }
}
