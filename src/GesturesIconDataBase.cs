using UnityEngine;
using DorsaLor.Utilities;

public class GesturesIconDataBase : ScriptableObjectSingleton<GesturesIconDataBase>
{
    private const string IconsPath = "Icons/Gestures/";

    public Sprite GetGestureSprite(string gestureName)
    {
        return Resources.Load<Sprite>(IconsPath + gestureName);
    }
}
