/*
 * Builds and animates a floating number label on a quad mesh that has one textured quad per
 * symbol, with at most five symbols. InitEverything runs from Awake and sets up the mesh, the
 * per-instance vertex and UV buffers and the shared triangle list. A caller then uses SetNumber to
 * lay out the glyph quads and AnimateFromTheScreen to place, tint and start the label. After that,
 * Update fades the label in and out, moves or scales it, and calls ReturnPrefab once the
 * normalized time reaches 1.
 */
using UnityEngine;

public class GeneratedNumber : PrefabInfoInitializer  
{
    private const int MaxSymbols = 5;
    /// <summary>
    /// Static scratch buffer of glyph indexes, shared by all instances and filled anew on each
    /// SetNumber call.
    /// </summary>
    private static int[] m_Indexes = new int[MaxSymbols];
    private Mesh m_Mesh;
    private Vector3[] m_Vertices;
    /// <summary>
    /// Shared by every instance because the triangle layout is the same for each label.
    /// </summary>
    private static int[] m_Indices;
    private Vector2[] m_UVs;
    private Material m_Material;
    private Color m_Color;

    /// <summary>
    /// Both arrays are indexed by team, so team must be 0 or 1. The alpha of 0.5 is also the peak
    /// opacity that Update allows.
    /// </summary>
    private static Color[] RedColor = new Color[] { new Color(200 / 255f, 100 / 255f, 10 / 255f, 0.5f),  new Color(131 / 255f, 51 / 255f, 21 / 255f, 0.5f) };
    private static Color[] GreenColor = new Color[] { new Color(15 / 255f, 116 / 255f, 16 / 255f, 0.5f), new Color(15 / 255f, 116 / 255f, 16 / 255f, 0.5f) };
    /// <summary>
    /// Each entry is a glyph rectangle (xMin, yMin, xMax, yMax) in atlas pixels, measured from the
    /// top and divided by 246 to give normalized UVs. Entry 0 is the symbol added for positive
    /// numbers, and entries 1 to 10 are digits 0 to 9, because SetNumber stores digit + 1.
    /// </summary>
    private static Vector4[] DigitsUVs = new Vector4[] 
    {
        new Vector4(0, 0, 50, 81) / ImageSize,
        new Vector4(50, 0, 105, 81) / ImageSize,
        new Vector4(105, 0, 145, 81) / ImageSize,
        new Vector4(145, 0, 200, 81) / ImageSize,
        new Vector4(0, DigitHeight, 50, DigitHeight * 2) / ImageSize,
        new Vector4(50, DigitHeight, 105, DigitHeight * 2) / ImageSize,
        new Vector4(105, DigitHeight, 160, DigitHeight * 2) / ImageSize,
        new Vector4(160, DigitHeight, 213, DigitHeight * 2) / ImageSize,
        new Vector4(0, DigitHeight * 2, 50, DigitHeight * 3) / ImageSize,
        new Vector4(50, DigitHeight * 2, 105, DigitHeight * 3) / ImageSize,
        new Vector4(105, DigitHeight * 2, 160, DigitHeight * 3) / ImageSize
    };
    private const int DigitHeight = 81;
    private const int ImageSize = 246;
    private const float DefaultZ = 10;

    /// <summary>
    /// Half of the visible height in units at DefaultZ, so screen y from 0 to 1 maps to local y
    /// from -2.5 to 2.5.
    /// </summary>
    private const float MaxY = 2.5f; // Units
    private const float AnimationTime = 1f;
    private const float AnimationScaleX = 1;
    private const float AnimationScaleY = 1;
    private const float AlphaChangeTime = 0.6f;
    private const float AlphaIncTime = 0.4f;
    private const float ZoomTime = 0.3f;
    private const float GoUpTime = 0.5f;
    private const float ScaleAmplitude = 0.2f;
    private float m_Time = 0;
    private float m_DefaultScale;
    private Vector3 m_Direction;
    private Vector3 m_Vertical;
    private Vector3 m_InitPoint;

    public enum AnimationType
    {
        Round = 0,
        Fast = 1
    }
    private AnimationType m_AnimationType;
    

    protected override void Awake()
    {
        base.Awake();
        InitEverything();
    }

    public void InitEverything()
    {
        m_Mesh = GetComponent<MeshFilter>().mesh;
        m_Vertices = new Vector3[MaxSymbols * 4];
        m_UVs = new Vector2[MaxSymbols * 4];

        if (m_Indices == null)
        {
            // Each quad uses vertices n (left top), n+1 (left bottom), n+2 (right top) and n+3
            // (right bottom), and is split into the triangles (n, n+1, n+2) and (n+2, n+1, n+3).
            m_Indices = new int[MaxSymbols * 6];
            for (int i = 0; i < MaxSymbols; ++i)
            {
                int n = i * 4;
                int b = i * 6;
                m_Indices[b] = n;
                m_Indices[b + 1] = n + 1;
                m_Indices[b + 2] = n + 2;
                m_Indices[b + 3] = n + 2;
                m_Indices[b + 4] = n + 1;
                m_Indices[b + 5] = n + 3;
            }
            for (int i = 0; i < MaxSymbols * 4; ++i)
            {
                m_Vertices[i].z = 0;
            }
        }

        m_Mesh.vertices = m_Vertices;
        m_Mesh.uv = m_UVs;
        m_Mesh.triangles = m_Indices;

        m_Material = GetComponent<MeshRenderer>().material;
    }

    void Update()
    {
        // Normalized progress: with AnimationTime = 1 it counts seconds until it reaches 1.
        m_Time += GameManager.m_LastDeltaTime / AnimationTime;
        if (m_Time >= 1)
        {
            ReturnPrefab();
        }
        else
        {
            // Alpha envelope: it ramps up over the first 0.4 and reaches the 0.5 cap by t = 0.2,
            // holds until 0.6, then falls as (1 - t) / 0.4. For example, t = 0.9 gives 0.25.
            if (m_Time > AlphaChangeTime)
            {
                m_Color.a = Mathf.Clamp((1 - m_Time) / (1 - AlphaChangeTime), 0, RedColor[0].a);
            } else if (m_Time < AlphaIncTime)
            {
                m_Color.a = Mathf.Clamp(m_Time / AlphaIncTime, 0, RedColor[0].a);
            } else
            {
                m_Color.a = RedColor[0].a;
            }
            m_Material.SetColor(PrefabManager.TintColor, m_Color);

            switch (m_AnimationType)
            {
                case AnimationType.Round:
                    float yScale = SunnyFunctions.GetSinScaleFromTime(m_Time);
                    m_Transform.localPosition = m_InitPoint + m_Direction * (m_Time * AnimationScaleX) +
                        m_Vertical * (yScale * AnimationScaleY);
                    break;
                case AnimationType.Fast:
                    if (m_Time <= ZoomTime)
                    {
                        // Fast labels pop in over the first 0.3 of the animation, scaled by the
                        // random per-label factor.
                        m_Transform.localScale = SunnyFunctions.GetSinScaleFromTime(m_Time / ZoomTime) *
                            m_DefaultScale * PrefabManager.Vector3One;
                    }
                    if (m_Time >= GoUpTime)
                    {
                        // From t = 0.5 the label rises straight up, reaching 0.5 units above its
                        // start at t = 1.
                        m_Transform.localPosition = m_InitPoint + (m_Time - GoUpTime) * AnimationScaleX * Vector3.up;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// screenPos is a normalized screen position from 0 to 1. Heal labels have no sideways drift,
    /// and team picks the color pair.
    /// </summary>
    public void AnimateFromTheScreen(Vector2 screenPos, bool heal, AnimationType type, int team)
    {
        if (heal)
        {
            m_Direction = PrefabManager.Vector3Zero;
        }
        else
        { 
            // A label near the right edge drifts left, and a label near the top drops instead of
            // rising, so it stays on screen.
            if (screenPos.x > 0.9f)
            {
                m_Direction = -Vector3.right;
            }
            else
            {
                m_Direction = Vector3.right;
            }
        }
        if (screenPos.y > 0.9f)
        {
            m_Vertical = -Vector3.up;
        }
        else
        {
            m_Vertical = Vector3.up;
        }
        m_Time = 0;
        m_Transform.parent = CameraTrackerUI.m_CameraTrm;
        // The half-width follows the aspect ratio. At 1920x1080, horSize is about 4.44, so
        // screenPos.x = 0.75 maps to x of about 2.22.
        float horSize = Screen.width * MaxY / Screen.height;
        m_Transform.localPosition = m_InitPoint = new Vector3((screenPos.x - 0.5f) * horSize * 2,
            (screenPos.y - 0.5f) * MaxY * 2, DefaultZ);

        m_Transform.localRotation = Quaternion.identity;
        m_Transform.localScale = PrefabManager.Vector3One;
        m_Color = heal ? GreenColor[team] : RedColor[team];
        // Starts fully transparent, so nothing shows until Update fades it in.
        m_Color.a = 0;
        m_Material.SetColor(PrefabManager.TintColor, m_Color);

        m_AnimationType = type;
        switch (m_AnimationType)
        {
            case AnimationType.Round:
                break;
            case AnimationType.Fast:
                // Gives a random scale between 0.8 and 1.2.
                m_DefaultScale = 1 + (Random.value - 0.5f) * 2 * ScaleAmplitude;
                break;
            default:
                break;
        }
    }

    public void SetNumber(int number, bool positive)
    {
        int symbolsCount = 0;
        // Digits are stored least significant first. For example, 42 gives indexes [3, 5]. Only
        // the lowest five digits fit, and zero or negative numbers produce no digits.
        while (number > 0 && symbolsCount < MaxSymbols)
        {
            int value = number % 10;
            m_Indexes[symbolsCount++] = value + 1;
            number /= 10;
        }
        // The positive symbol goes after the digits and is dropped when all five slots are taken.
        if (positive && symbolsCount < MaxSymbols)
        {
            m_Indexes[symbolsCount++] = 0;
        }

        float length = 0;
        // Walking from the highest slot down places the sign first, then the most significant
        // digit, so 42 with positive renders as the sign followed by 4 and 2 from left to right.
        for (int digitInd = symbolsCount - 1; digitInd >= 0; --digitInd)
        {
            int mn = digitInd * 4;
            Vector4 a = DigitsUVs[m_Indexes[digitInd]];

            m_UVs[mn] = new Vector2(a.x, 1 - a.y);
            m_UVs[mn + 1] = new Vector2(a.x, 1 - a.w);
            m_UVs[mn + 2] = new Vector2(a.z, 1 - a.y);
            m_UVs[mn + 3] = new Vector2(a.z, 1 - a.w);

            for (int i = 0; i < 4; ++i)
            {
                // This gives x = length on the left vertices and length + glyph width on the right
                // ones. It gives y = 0 on the top vertices and -glyph height on the bottom ones.
                m_Vertices[mn].x = m_UVs[mn].x + length - a.x;
                m_Vertices[mn].y = m_UVs[mn].y + a.y - 1;
                mn++;
            }
            length += a.z - a.x;
        }

        // Shifting by half the total width and half a glyph height centers the text on the object
        // origin.
        Vector2 center = new Vector2(length / 2, (DigitsUVs[1].w - DigitsUVs[1].y) / 2);
        for (int i = 0; i < symbolsCount * 4; ++i)
        {
            m_Vertices[i].x -= center.x;
            m_Vertices[i].y += center.y;
        }

        // Unused slots are collapsed to zero width, so their quads draw nothing.
        for (int i = symbolsCount; i < MaxSymbols; ++i)
        {
            int mn = i * 4;
            m_Vertices[mn++].x = 0;
            m_Vertices[mn++].x = 0;
            m_Vertices[mn++].x = 0;
            m_Vertices[mn++].x = 0;
        }

        m_Mesh.vertices = m_Vertices;
        m_Mesh.uv = m_UVs;
    }
}
