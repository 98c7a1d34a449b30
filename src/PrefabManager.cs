using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class PrefabManager : MonoBehaviour
{
    #region Shared constants
    public static PrefabManager m_Instance;

    public static WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();
    public static WaitForSeconds Coroutine_WaitForSeconds1 = new WaitForSeconds(1f);
    public static WaitForSeconds Coroutine_WaitForSeconds05 = new WaitForSeconds(0.5f);
    public static WaitForSeconds Coroutine_WaitForSeconds01 = new WaitForSeconds(0.1f);

    public static readonly Vector3 Vector3Zero = Vector3.zero;
    public static readonly Vector3 Vector3One = Vector3.one;
    public static readonly Vector2 Vector2Zero = Vector2.zero;
    public static readonly Vector2 Vector2One = Vector2.one;
    public const int HexCount12 = 12;

    public static readonly int Color_R = Shader.PropertyToID("_ColorR");
    public static readonly int TintColor = Shader.PropertyToID("_TintColor");
    public static readonly int ScaleColor = Shader.PropertyToID("_ScaleColor");

    public static Color m_FriendColor = new Color(0.2f, 0.8f, 0.2f, 1f);
    public static Color m_EnemyColor = new Color(0.9f, 0.2f, 0.2f, 1f);

    public static AssetPathInfo m_DefaultBuffPower = new AssetPathInfo("Effects/BuffPower");
    public static AssetPathInfo m_DefaultBuffSpeed = new AssetPathInfo("Effects/BuffSpeed");
    public static AssetPathInfo m_DefaultBuffShield = new AssetPathInfo("Effects/BuffShield");
    public static AssetPathInfo m_DefaultBuffHP = new AssetPathInfo("Effects/BuffHP");
    public static AssetPathInfo m_DefaultStun = new AssetPathInfo("Effects/Stun");
    #endregion

    #region Asset paths
    private const string PlanetPath = "Planet/Planet";
    private const string PlanetMaterialPath = "Planet/PlanetMaterial";
    private const string AtmosphereMaterialPath = "Planet/AtmosphereMaterial";
    private const string EnvGroupPath = "Environment/EnvGroup";
    private const string CameraControllerPath = "Camera/CameraController";
    private const string SoundManagerPath = "Sounds/SoundManager";
    private const string AchieveSoundPath = "Sounds/AchieveSound";
    private const string GesturePath = "Effects/GestureTrail";
    private const string GeneratedNumberPath = "Effects/GeneratedNumber";
    private const string ShadowPath = "Effects/Shadow";
    private const string BounceScrollPath = "Effects/BounceScroll";
    private const string TeleportEffectPath = "Effects/TeleportEffect";
    private const string AchieveEffectPath = "Effects/AchieveEffect";
    private const string HeroAppearPath = "Effects/HeroAppear";
    private const string DeathEffectPath = "Effects/DeathEffect";
    private const string ResurrectionEffectPath = "Effects/ResurrectionEffect";

    public const int EnvGroupsCount = 20;
    public const int PlanetSkinsCount = 7;

    private static readonly string[] BufferPaths = new string[]
    {
        ShadowPath, GeneratedNumberPath, GesturePath, BounceScrollPath, TeleportEffectPath, AchieveEffectPath,
        HeroAppearPath, DeathEffectPath, ResurrectionEffectPath, AchieveSoundPath, SoundManagerPath
    };
    #endregion

    #region Enums and delegates
    public delegate PrefabInfo PrefabInfoConstructor(Object obj);

    public enum LoadObjType
    {
        Prefab,
        Material
    }

    public enum ReturnBehaviour
    {
        ReturnToBuffer,
        DestroyImmediately
    }

    public enum CharacterName
    {
        Viky,
        Scira
    }
    #endregion

    #region Prefab infos
    public class PrefabInfo
    {
        public object m_Owner;
        public ReturnBehaviour m_ReturnBehaviour = ReturnBehaviour.ReturnToBuffer;
        protected Object m_Object;
        internal PrefabsInBundle.InstantiatedPrefabs m_Source;
        private bool m_Returned;

        public PrefabInfo(Object obj)
        {
            m_Object = obj;
        }

        public void ReturnPrefab(object owner)
        {
            if (m_Returned)
            {
                Debug.LogError("Prefab was already returned: " + m_Object);
                return;
            }
            if (owner != m_Owner)
            {
                Debug.LogError("Prefab " + m_Object + " is returned by " + owner + ", but belongs to " + m_Owner);
                return;
            }
            m_Returned = true;
            if (m_Source == null || m_ReturnBehaviour == ReturnBehaviour.DestroyImmediately)
            {
                Destroy(m_Object);
            }
            else
            {
                m_Source.ReturnToBuffer(m_Object);
            }
        }
    }

    public class PrefabInfoGameObject : PrefabInfo
    {
        public GameObject m_GameObject;
        public Transform m_Transform;

        public PrefabInfoGameObject(Object obj) : base(obj)
        {
            m_GameObject = obj as GameObject;
            m_Transform = m_GameObject.transform;
        }
    }

    public class PrefabInfoWithInitializer : PrefabInfoGameObject
    {
        public PrefabInfoInitializer m_Initializer;

        public PrefabInfoWithInitializer(Object obj) : base(obj)
        {
            m_Initializer = m_GameObject.GetComponent<PrefabInfoInitializer>();
        }
    }

    public class PrefabInfoWithComponent<T> : PrefabInfoGameObject where T : Component
    {
        public T m_Component;

        public PrefabInfoWithComponent(Object obj) : base(obj)
        {
            m_Component = m_GameObject.GetComponent<T>();
        }
    }

    public class PrefabInfoWithComponentAdd<T> : PrefabInfoWithComponent<T> where T : Component
    {
        public PrefabInfoWithComponentAdd(Object obj) : base(obj)
        {
            if (m_Component == null)
                m_Component = m_GameObject.AddComponent<T>();
        }
    }

    public class PrefabInfoMaterial : PrefabInfo
    {
        public Material m_Material;

        public PrefabInfoMaterial(Object obj) : base(obj)
        {
            m_Material = obj as Material;
        }
    }

    public static PrefabInfo GetPrefabInfoWithInitializer(Object obj)
    {
        return new PrefabInfoWithInitializer(obj);
    }

    public static PrefabInfo GetPrefabWithComponent<T>(Object obj) where T : Component
    {
        return new PrefabInfoWithComponent<T>(obj);
    }

    static PrefabInfo GetPrefabInfoMaterial(Object obj)
    {
        return new PrefabInfoMaterial(obj);
    }
    #endregion

    #region Buffers
    public class PrefabsInBundle
    {
        public Dictionary<string, InstantiatedPrefabs> m_Prefabs = new Dictionary<string, InstantiatedPrefabs>();
        public int m_LinksCount;

        public class InstantiatedPrefabs
        {
            public Object m_Prefab;
            private Stack<Object> m_Buffer = new Stack<Object>();

            public InstantiatedPrefabs(Object prefab)
            {
                m_Prefab = prefab;
                m_AllInstantiatedPrefabs.Add(this);
            }

            public PrefabInfo GetInstatiatedPrefab(PrefabInfoConstructor constructor, object owner, Transform parent)
            {
                PrefabInfo info = TakePrefab(constructor, owner, parent);
                StartPrefab(info);
                return info;
            }

            internal PrefabInfo TakePrefab(PrefabInfoConstructor constructor, object owner, Transform parent)
            {
                if (m_Prefab == null)
                    return null;
                Object obj = null;
                while (obj == null && m_Buffer.Count > 0)
                    obj = m_Buffer.Pop();
                if (obj == null)
                    obj = Instantiate(m_Prefab);

                PrefabInfo info = (constructor ?? GetPrefabInfoWithInitializer)(obj);
                info.m_Owner = owner;
                info.m_Source = this;

                GameObject go = obj as GameObject;
                if (go != null)
                {
                    Transform trm = go.transform;
                    Transform prefabTrm = (m_Prefab as GameObject).transform;
                    trm.SetParent(parent, false);
                    trm.localPosition = prefabTrm.localPosition;
                    trm.localRotation = prefabTrm.localRotation;
                    trm.localScale = prefabTrm.localScale;
                    go.SetActive(true);
                    PrefabInfoInitializer initializer = go.GetComponent<PrefabInfoInitializer>();
                    if (initializer != null)
                        initializer.PrepareObject(info);
                }
                return info;
            }

            internal static void StartPrefab(PrefabInfo info)
            {
                PrefabInfoGameObject goInfo = info as PrefabInfoGameObject;
                if (goInfo == null)
                    return;
                PrefabInfoInitializer initializer = goInfo.m_GameObject.GetComponent<PrefabInfoInitializer>();
                if (initializer != null)
                    initializer.CustomStart();
            }

            internal void ReturnToBuffer(Object obj)
            {
                GameObject go = obj as GameObject;
                if (go != null)
                {
                    go.SetActive(false);
                    go.transform.SetParent(m_Instance.m_PrefabBufferTransform, false);
                    PrefabInfoInitializer initializer = go.GetComponent<PrefabInfoInitializer>();
                    if (initializer != null)
                        initializer.PrefabWasReturnedToBuffer();
                }
                m_Buffer.Push(obj);
            }

            internal void Localize()
            {
                foreach (Object obj in m_Buffer)
                {
                    GameObject go = obj as GameObject;
                    if (go == null)
                        continue;
                    FENNOVO.PrefabObjectUI[] objectsUI = go.GetComponentsInChildren<FENNOVO.PrefabObjectUI>(true);
                    for (int i = 0; i < objectsUI.Length; i++)
                        objectsUI[i].Localize();
                }
            }
        }
    }

    public class AssetPathInfo
    {
        [Newtonsoft.Json.JsonProperty("path")]
        public string m_Path;
        [Newtonsoft.Json.JsonProperty("scale")]
        public float m_Scale = 1f;

        public AssetPathInfo()
        {
        }

        public AssetPathInfo(string path)
        {
            m_Path = path;
        }

        public PrefabInfo GetInstantiatedPrefabFromAssetInfo(PrefabInfoConstructor constructor, UnityAction<AssetPathInfo, PrefabInfo> callback,
            object owner, Transform parent = null, LoadObjType objType = LoadObjType.Prefab)
        {
            PrefabsInBundle.InstantiatedPrefabs prefabs = GetPrefabs(m_Path, objType);
            PrefabInfo info = prefabs.TakePrefab(constructor, owner, parent);
            if (info == null)
            {
                Debug.LogError("Asset wasn't found, path = " + m_Path);
                return null;
            }
            PrefabInfoGameObject goInfo = info as PrefabInfoGameObject;
            if (goInfo != null)
                goInfo.m_Transform.localScale *= m_Scale;
            if (callback != null)
                callback(this, info);
            PrefabsInBundle.InstantiatedPrefabs.StartPrefab(info);
            return info;
        }
    }

    public class InstantiatedClasses
    {
        private Stack<ReusableClass> m_Buffer = new Stack<ReusableClass>();

        public T GetClass<T>() where T : ReusableClass, new()
        {
            T newClass = m_Buffer.Count > 0 ? (T)m_Buffer.Pop() : new T();
            newClass.m_MainLink = this;
            newClass.ClassWasActivated();
            return newClass;
        }

        public void ReturnClass(ReusableClass reusableClass)
        {
            if (!reusableClass.IsActivated())
            {
                Debug.LogError("Class was already returned: " + reusableClass);
                return;
            }
            m_Buffer.Push(reusableClass);
        }
    }

    private static Dictionary<System.Type, InstantiatedClasses> m_Classes = new Dictionary<System.Type, InstantiatedClasses>();
    private static List<PrefabsInBundle.InstantiatedPrefabs> m_AllInstantiatedPrefabs = new List<PrefabsInBundle.InstantiatedPrefabs>();
    private static PrefabsInBundle m_Bundle = new PrefabsInBundle();
    private static int m_LoadingCount;

    public static T GetReusableClass<T>() where T : ReusableClass, new()
    {
        InstantiatedClasses classes;
        if (!m_Classes.TryGetValue(typeof(T), out classes))
        {
            classes = new InstantiatedClasses();
            m_Classes.Add(typeof(T), classes);
        }
        return classes.GetClass<T>();
    }

    static PrefabsInBundle.InstantiatedPrefabs GetPrefabs(string path, LoadObjType objType = LoadObjType.Prefab)
    {
        PrefabsInBundle.InstantiatedPrefabs prefabs;
        if (!m_Bundle.m_Prefabs.TryGetValue(path, out prefabs))
        {
            Object prefab = objType == LoadObjType.Material ? Resources.Load<Material>(path) : Resources.Load<Object>(path);
            if (prefab == null)
                Debug.LogError(">>no prefab " + path);
            prefabs = new PrefabsInBundle.InstantiatedPrefabs(prefab);
            m_Bundle.m_Prefabs.Add(path, prefabs);
        }
        return prefabs;
    }

    static PrefabInfo GetInstantiated(string path, PrefabInfoConstructor constructor, object owner, Transform parent, LoadObjType objType = LoadObjType.Prefab)
    {
        PrefabInfo info = GetPrefabs(path, objType).GetInstatiatedPrefab(constructor, owner, parent);
        if (info != null)
            m_Bundle.m_LinksCount++;
        return info;
    }
    #endregion

    #region Life cycle and loading
    protected Transform m_PrefabBufferTransform;
    private int m_PlanetSkin = 1;
    private SoundManager m_SoundManager;

    protected virtual void Awake()
    {
        m_Instance = this;
        // a new start of the game begins with empty buffers
        m_Bundle = new PrefabsInBundle();
        m_AllInstantiatedPrefabs.Clear();
        m_Classes.Clear();
        m_LoadingCount = 0;
        GameObject buffer = new GameObject("PrefabBuffer");
        m_PrefabBufferTransform = buffer.transform;
        m_PrefabBufferTransform.SetParent(transform, false);
        buffer.SetActive(false);
    }

    public static bool IsLoadingAnything()
    {
        return m_LoadingCount > 0;
    }

    public static void PreparePrefabBuffer(UnityAction callback)
    {
        m_Instance.StartCoroutine(LoadPaths(BufferPaths, LoadObjType.Prefab, callback));
    }

    public void InitPrefabManager(UnityAction callback)
    {
        List<string> paths = new List<string>();
        paths.Add(PlanetPath);
        for (int i = 1; i <= EnvGroupsCount; i++)
            paths.Add(EnvGroupPath + i);
        StartCoroutine(LoadPaths(paths.ToArray(), LoadObjType.Prefab, null));
        StartCoroutine(LoadPaths(new string[] { GetPlanetMaterialPath(), AtmosphereMaterialPath }, LoadObjType.Material, null));
        WaitForBufferToLoad(callback);
    }

    public void ChangePlanetSkin(int skin)
    {
        m_PlanetSkin = Mathf.Clamp(skin, 1, PlanetSkinsCount);
        StartCoroutine(LoadPaths(new string[] { GetPlanetMaterialPath() }, LoadObjType.Material, null));
    }

    public static void WaitForBufferToLoad(UnityAction callback)
    {
        m_Instance.StartCoroutine(WaitForBuffer(callback));
    }

    private static IEnumerator WaitForBuffer(UnityAction callback)
    {
        while (IsLoadingAnything())
            yield return null;
        callback();
    }

    private static IEnumerator LoadPaths(string[] paths, LoadObjType objType, UnityAction callback)
    {
        m_LoadingCount++;
        yield return null;
        for (int i = 0; i < paths.Length; i++)
        {
            GetPrefabs(paths[i], objType);
            yield return null;
        }
        m_LoadingCount--;
        if (callback != null)
            callback();
    }

    private string GetPlanetMaterialPath()
    {
        return PlanetMaterialPath + m_PlanetSkin;
    }

    public static void Localize(string langShort)
    {
        Debug.Log("Localize prefabs: " + langShort);
        for (int i = 0; i < m_AllInstantiatedPrefabs.Count; i++)
            m_AllInstantiatedPrefabs[i].Localize();
    }
    #endregion

    #region World and battle assets
    public static PrefabInfoWithComponent<HexGridEditable> GetPlanet(Transform parent, object owner)
    {
        return GetInstantiated(PlanetPath, GetPrefabWithComponent<HexGridEditable>, owner, parent) as PrefabInfoWithComponent<HexGridEditable>;
    }

    public static PrefabInfoMaterial GetPlanetMaterial(object owner)
    {
        return GetInstantiated(m_Instance.GetPlanetMaterialPath(), GetPrefabInfoMaterial, owner, null, LoadObjType.Material) as PrefabInfoMaterial;
    }

    public static PrefabInfoWithComponent<LODObject> GetInstantiatedEnvGroup(int group, Transform parent)
    {
        return GetInstantiated(EnvGroupPath + group, GetPrefabWithComponent<LODObject>, parent, parent) as PrefabInfoWithComponent<LODObject>;
    }

    public static PrefabInfoMaterial GetInstantiatedAtmosphereMat(Transform parent)
    {
        return GetInstantiated(AtmosphereMaterialPath, GetPrefabInfoMaterial, parent, null, LoadObjType.Material) as PrefabInfoMaterial;
    }

    public static RuntimeAnimatorController GetCameraController()
    {
        return Resources.Load<RuntimeAnimatorController>(CameraControllerPath);
    }

    public static SoundManager GetSoundManager()
    {
        if (m_Instance.m_SoundManager == null)
        {
            PrefabInfoWithComponent<SoundManager> info = GetInstantiated(SoundManagerPath, GetPrefabWithComponent<SoundManager>, m_Instance, m_Instance.transform) as PrefabInfoWithComponent<SoundManager>;
            if (info != null)
                m_Instance.m_SoundManager = info.m_Component;
        }
        return m_Instance.m_SoundManager;
    }

    public static PrefabInfoWithInitializer GetGesture()
    {
        return GetInstantiated(GesturePath, GetPrefabInfoWithInitializer, m_Instance, null) as PrefabInfoWithInitializer;
    }

    public static PrefabInfoWithInitializer GetGeneratedNumberInfo()
    {
        return GetInstantiated(GeneratedNumberPath, GetPrefabInfoWithInitializer, m_Instance, null) as PrefabInfoWithInitializer;
    }

    public static PrefabInfoGameObject GetBounceScroll(Transform parent, object owner)
    {
        return GetInstantiated(BounceScrollPath, GetPrefabInfoWithInitializer, owner, parent) as PrefabInfoGameObject;
    }

    public static PrefabInfoGameObject GetShadow(Transform parent)
    {
        return GetInstantiated(ShadowPath, GetPrefabInfoWithInitializer, parent, parent) as PrefabInfoGameObject;
    }

    public static PrefabInfo GetTeleportEffect(Transform parent)
    {
        return GetInstantiated(TeleportEffectPath, GetPrefabInfoWithInitializer, parent, parent);
    }

    public static PrefabInfo GetAchieveEffect(Transform parent, object owner)
    {
        return GetInstantiated(AchieveEffectPath, GetPrefabInfoWithInitializer, owner, parent);
    }

    public static PrefabInfo GetAchieveSound(object owner)
    {
        PrefabInfoWithComponent<AudioSource> info = GetInstantiated(AchieveSoundPath, GetPrefabWithComponent<AudioSource>, owner, m_Instance.transform) as PrefabInfoWithComponent<AudioSource>;
        if (info != null && info.m_Component != null)
            info.m_Component.Play();
        return info;
    }

    public static PrefabInfo GetHeroAppearAnimation(Transform parent, object owner)
    {
        return GetInstantiated(HeroAppearPath, GetPrefabInfoWithInitializer, owner, parent);
    }

    public static PrefabInfo GetDeathEffect(Transform parent, object owner)
    {
        return GetInstantiated(DeathEffectPath, GetPrefabInfoWithInitializer, owner, parent);
    }

    public static PrefabInfo GetResurrectionEffect(Transform parent, object owner)
    {
        return GetInstantiated(ResurrectionEffectPath, GetPrefabInfoWithInitializer, owner, parent);
    }
    #endregion

    #region Helpers
    public static Vector3 GetLookVectorProjection(Vector3 vector, Vector3 normal)
    {
        return vector - normal * (Vector3.Dot(vector, normal) / normal.sqrMagnitude);
    }

    public static void MakePosAndRotIdentity(Transform trm)
    {
        trm.localPosition = Vector3Zero;
        trm.localRotation = Quaternion.identity;
    }

    public static void MakeTransformIdentity(Transform trm)
    {
        MakePosAndRotIdentity(trm);
        trm.localScale = Vector3One;
    }

    public static string GetPathForFile(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }
    #endregion
}
