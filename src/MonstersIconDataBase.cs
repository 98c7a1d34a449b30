using UnityEngine;
using DorsaLor.Utilities;

public class MonstersIconDataBase : ScriptableObjectSingleton<MonstersIconDataBase>
{
    private const string IconsPath = "Icons/Monsters/";

    public Sprite GetMonsterSprite(string assetName)
    {
        return Resources.Load<Sprite>(IconsPath + assetName);
    }
}
