using System.Collections.Generic;
using UnityEngine;
using Game.Models;

//! a monster placed in a slot of the world: its data and its loaded model
public class ActiveMonster : ReusableClass
{
    public MyMonster m_MyMonster;
    public HeroAnimation m_Animation;
    public PrefabManager.PrefabInfoWithComponentAdd<HeroAnimation> m_PrefabInfo;

    private Transform m_Parent;
    private string m_ModelPath;

    private static Dictionary<string, PrefabManager.PrefabsInBundle.InstantiatedPrefabs> m_Models = new Dictionary<string, PrefabManager.PrefabsInBundle.InstantiatedPrefabs>();

    public bool HasVisualAssets()                       { return m_PrefabInfo != null; }
    public Transform GetParent()                        { return m_Parent; }
    public Vector3 GetInitialPosition()                 { return m_Parent.position; }

    public void Init(MyMonster monster, Transform parent)
    {
        m_Parent = parent;
        ChangeMonster(monster);
    }

    public virtual void ChangeMonster(MyMonster monster)
    {
        m_MyMonster = monster;
        if (monster == null)
        {
            ReturnModel();
            return;
        }

        MonsterParams pms = monster.m_Monster.m_Params.Params;
        string path = pms.AssetFolder + "/" + pms.AssetName;
        if (path != m_ModelPath || m_PrefabInfo == null)
        {
            m_ModelPath = path;
            if (AnimationsManager.m_Instance != null)
                AnimationsManager.CallMethodAfterOneFrame(() => LoadModel(monster, path));
            else
                LoadModel(monster, path);
        }
    }

    private void LoadModel(MyMonster monster, string path)
    {
        // the monster was changed or the class returned while waiting
        if (!IsActivated() || m_MyMonster != monster || m_ModelPath != path)
            return;

        PrefabManager.PrefabsInBundle.InstantiatedPrefabs prefabs;
        // a prefab kept from an earlier start of the game is gone with that start: load it again
        if (!m_Models.TryGetValue(path, out prefabs) || (prefabs != null && prefabs.m_Prefab == null))
        {
            Object prefab = Resources.Load<Object>(path);
            prefabs = prefab == null ? null : new PrefabManager.PrefabsInBundle.InstantiatedPrefabs(prefab);
            m_Models[path] = prefabs;
            if (prefab == null)
                Debug.LogWarning("No model for the monster " + path);
        }
        if (prefabs == null)
            return;

        PrefabManager.PrefabInfoWithComponentAdd<HeroAnimation> info = prefabs.GetInstatiatedPrefab(GetModelInfo, this, m_Parent) as PrefabManager.PrefabInfoWithComponentAdd<HeroAnimation>;
        if (info != null)
            ModelWasLoaded(info);
    }

    private static PrefabManager.PrefabInfo GetModelInfo(Object obj)
    {
        return new PrefabManager.PrefabInfoWithComponentAdd<HeroAnimation>(obj);
    }

    public virtual void ModelWasLoaded(PrefabManager.PrefabInfoWithComponentAdd<HeroAnimation> prefabInfo)
    {
        ReturnModel();

        m_PrefabInfo = prefabInfo;
        m_Animation = prefabInfo.m_Component;
        m_PrefabInfo.m_Transform.SetParent(m_Parent);
        PrefabManager.MakePosAndRotIdentity(m_PrefabInfo.m_Transform);
        m_Animation.Init(m_MyMonster.m_Monster);
    }

    private void ReturnModel()
    {
        if (m_PrefabInfo != null)
        {
            m_PrefabInfo.ReturnPrefab(this);
            m_PrefabInfo = null;
            m_Animation = null;
        }
    }

    public override void ClassWasDeactivated()
    {
        ReturnModel();
        m_ModelPath = null;
        m_MyMonster = null;
        m_Parent = null;
        base.ClassWasDeactivated();
    }
}
