using UnityEngine;
using DorsaLor.Utilities;

public class ResourceIconDataBase : ScriptableObjectSingleton<ResourceIconDataBase>
{
    private const string IconsPath = "Icons/Resources/";

    public Sprite GetResourceIcon(PlayerInfo.ResourceType type)
    {
        return GetIcon(type.ToString());
    }

    public Sprite GetIcon(string iconName)
    {
        return Resources.Load<Sprite>(IconsPath + iconName);
    }
}
