/*
 * Loads UI prefabs from the Resources folder "UI/Prefabs/" by the name of a GUIPrefabs member, and
 * caches each loaded asset in one static bundle under that name. Awake must run first. It creates
 * the bundle and instantiates one battle label per ActionFlags value from 0 to 12, parks them
 * under the buffer transform and keys them by the flag's name. LocalizeBattleLabels later reads
 * those keys to apply text. The nested info classes wrap an object and expose its RectTransform
 * and a typed component.
 */
using UnityEngine;

public class PrefabManagerUI : PrefabManager
{
    /// <summary>
    /// GetInstantiatedPrefab invokes this synchronously after a successful instantiation, passing
    /// the requested member and the resulting info.
    /// </summary>
    public delegate void GUIPrefabWasLoaded(GUIPrefabs guiPrefab, PrefabManager.PrefabInfo prefabInfo);
    
    /// <summary>
    /// Each member name must match an asset file name under UI/Prefabs, because the name, not the
    /// numeric value, is the lookup key. Count is last, so its value equals the number of entries
    /// before it.
    /// </summary>
    public enum GUIPrefabs
    {
        MonsterButton,
        MonsterButton2,
        HPBarPrefab,
        PrefabManager,
        ArrowBtn,
        ScrollInfo,
        PriceBtn,
        PriceHint,
        EvolveButton,
        DungeonButton,
        DungeonLevelBar,
        QuestBar,
        EventRewardBar,
        QuestReward,
        BlackBackground,
        TutorialExperience,
        LevelUp,
        StoreProductButton,
        MainMonsterSelection,
        MaterialMonsterSelection,
        LastDailyBonus,
        BtnBoss,
        TapHelper,
        OneBuff,
        BattleLabel,
        Absorb,
        Critical,
        Crushing,
        Glancing,
        Resist,
        IncreaseAttackBar,
        DecreaseAttackBar,
        Immune,
        Invulnerable,
        Reflect,
        Unkillable,
        Unhealable,
        Missed,
        ExpLabel,
        PurchaseButton,
        LanguageBar,
        RuneIcon,
        RuneGroup,
        DungeonBarSelection,
        WeekDayBorder,
        EventButton,
        FlyingResources,
        BtnNotif,
        BtnEventNotif,
        DungeonDifficultyBar,
        MonsterButtonAdd,
        ChatMsg,
        ReferralBar,
        Count
    };

    /// <summary>
    /// Static, so every instance and static method shares it. A later Awake replaces it and drops
    /// the cached entries.
    /// </summary>
    private static PrefabManager.PrefabsInBundle m_UIBundle;

    protected override void Awake()
    {
        base.Awake();
        m_UIBundle = new PrefabManager.PrefabsInBundle();
        PrepareBattleLabels();
    }
    
    /// <summary>
    /// Enum ToString returns the member name, so GUIPrefabs.ArrowBtn becomes "ArrowBtn" and loads
    /// "UI/Prefabs/ArrowBtn".
    /// </summary>
    static string GetStringFromEnum(GUIPrefabs pref)
    {
        var stringPref = pref.ToString();
        return stringPref;
    }
    
    void PrepareBattleLabels()
    {
        var prefab = Resources.Load<Object>("UI/Prefabs/" + GetStringFromEnum(GUIPrefabs.BattleLabel));
        // Casting 0 to 12 to ActionFlags gives the keys. Dictionary.Add throws on a key already
        // present, so this relies on the fresh bundle just created in Awake.
        for (var i = 0; i < 13; i++)
        {
            var actionAlg = (ActionFlags) i;
            var go = Instantiate(prefab) as GameObject;
            var bunlde = new PrefabManager.PrefabsInBundle.InstantiatedPrefabs(go);
            m_UIBundle.m_Prefabs.Add(actionAlg.ToString(), bunlde);
            go.transform.SetParent(m_PrefabBufferTransform);
        }
    }
    
    public static void LocalizeBattleLabels()
    {
        // Uses the same key loop as PrepareBattleLabels, so it must run after Awake, when
        // m_UIBundle exists and holds every one of these keys.
        for (var i = 0; i < 13; i++)
        {
            var actionAlg = (ActionFlags) i;
            var bundle = m_UIBundle.m_Prefabs[actionAlg.ToString()];
            var battleLabel = (bundle.m_Prefab as GameObject).GetComponent<FENNOVO.GUIBattleLabel>();
            battleLabel.ApplyText(actionAlg);
        }
    }
    
    public static PrefabManager.PrefabInfo GetInstantiatedPrefab(GUIPrefabs guiPrefab, PrefabManager.PrefabInfoConstructor constructor = null,
        GUIPrefabWasLoaded callback = null, System.Object owner = null, Transform parent = null, LoadObjType objType = LoadObjType.Prefab)
    {
        if (m_UIBundle == null)
        {
            Debug.LogError("m_UIBundle wasn't initialized");
            return null;
        }

        PrefabManager.PrefabsInBundle.InstantiatedPrefabs inst_prefab = null;

        var stringPref = GetStringFromEnum(guiPrefab);
        // On a miss the asset is loaded and cached. A failed load is not cached, so later calls
        // retry Resources.Load and log again.
        if (!m_UIBundle.m_Prefabs.TryGetValue(stringPref, out inst_prefab))
        {
            var prefab = Resources.Load<Object>("UI/Prefabs/" + stringPref);
            if (prefab != null)
            {
                inst_prefab = new PrefabManager.PrefabsInBundle.InstantiatedPrefabs(prefab);
                m_UIBundle.m_Prefabs.Add(stringPref, inst_prefab);
            }
            else
            {
                Debug.LogError(">>no IP " + stringPref);
            }
        }

        if (inst_prefab != null)
        {
            var guiPrefabInfo = inst_prefab.GetInstatiatedPrefab(constructor, owner, parent);
            if (guiPrefabInfo == null)
            {
                Debug.LogError("UI Asset wasn't found, name = " + stringPref);
                return null;
            }

            // Counted only once an instance is actually produced; a null result returns before
            // this and leaves the count unchanged.
            m_UIBundle.m_LinksCount++;
            
            if (callback != null) callback(guiPrefab, guiPrefabInfo);
            
            return guiPrefabInfo;
        }
        else
        {
            Debug.LogError("Inst Prefabs not found, name = " + stringPref);
            return null;
        }
    }

    public class PrefabInfoUI : PrefabManager.PrefabInfoWithInitializer
    {
        public RectTransform m_RectTransform;
        public PrefabInfoUI(Object obj) : base(obj)
        {
            // The as-cast leaves this null when the object's transform is a plain Transform.
            m_RectTransform = m_Transform as RectTransform;
        }
    }

    public class PrefabInfoUIWithComponent<T> : PrefabInfoUI where T : Component
    {
        public T m_Component;
        public PrefabInfoUIWithComponent(Object obj) : base(obj)
        {
            // Null when the initializer is missing or is not a T.
            m_Component = m_Initializer as T;
        }
    }

    public static PrefabInfoUI GetPrefabInfoUI(Object obj)
    {
        return new PrefabInfoUI(obj);
    }

    public static PrefabInfoUIWithComponent<T> GetPrefabInfoUIWithComponent<T>(Object obj) where T : Component
    {
        return new PrefabInfoUIWithComponent<T>(obj);
    }
    
}
