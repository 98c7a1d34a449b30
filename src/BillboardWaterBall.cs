/*
 * Animates a water-ball sprite. After each enable it grows from zero over AppearTime, wobbles its
 * x and y scale in opposite directions and pulses the tint alpha. Once m_Time passes DestroyTime
 * it switches to a fade, where the scale expands while alpha drops to zero over DestroyingTime.
 * PrepareToDestroy can start that fade early, and PrepareForReuse resets all of this for another
 * run.
 */
using UnityEngine;

public class BillboardWaterBall : Billboard
{
    private Vector3 m_InitialScale;
    [SerializeField]
    private float DestroyingTime = 0.15f;

    public float m_MidAlpha = 0.4f;
    public float m_Amplitude = 0.1f;
    public float m_AmplitudeSize = 0.1f;
    public float AnimationTime = 0.7f;

    public float AppearTime = 0.1f;
    public float DestroyTime = 1f;
    public float DestroyScale = 0.3f;

    private Vector3 m_DestroyScale;
    private bool m_Destroying;
    private float m_Time;
    private float m_InitialAlpha;
    private Material m_Material;
    private Color m_Color;

    private bool init;

    protected override void Awake()
    {
        base.Awake();
        if (!init)
        {
            m_InitialScale = m_Transform.localScale;

            m_Material = GetComponent<Renderer>().material;
            m_Color = m_Material.GetColor(PrefabManager.TintColor);
            ApplyColor();
            m_Material.SetColor(PrefabManager.TintColor, m_Color);
        }
    }

    public void PrepareToDestroy()
    {
        m_Destroying = true;
        m_InitialAlpha = m_Color.a;
        m_DestroyScale = m_Transform.localScale;
        m_Time = DestroyingTime;
    }

    private void OnEnable()
    {
        PrepareForReuse();
    }

    public void PrepareForReuse()
    {
        m_Transform.localScale = PrefabManager.Vector3Zero;
        m_Destroying = false;
        m_Time = 0f;
        m_InitialAlpha = 0f;
    }

    private void ApplyColor()
    {
        // Alpha oscillates around m_MidAlpha by plus or minus m_Amplitude, at twice the rate of
        // the scale wobble.
        m_Color.a = m_MidAlpha + Mathf.Sin(Time.realtimeSinceStartup / AnimationTime * Mathf.PI * 4) * m_Amplitude;
    }

    void Update()
    {
        if (m_Destroying)
        {
            m_Time -= Time.deltaTime;
            if (m_Time <= 0f)
            {
                m_Time = 0f;
            }
            // With DestroyingTime 0.15 and DestroyScale 0.3, at m_Time 0 the alpha reaches 0 and
            // the scale is 1.3 times the one captured in PrepareToDestroy.
            m_Color.a = m_InitialAlpha * m_Time / DestroyingTime;
            m_Material.SetColor(PrefabManager.TintColor, m_Color);
            m_Transform.localScale = (1 + (DestroyingTime - m_Time) / DestroyingTime * DestroyScale) * m_DestroyScale;
        }
        else
        {
            float scale = 1;
            m_Time += Time.deltaTime;
            // With AppearTime 0.1, an m_Time of 0.05 gives half scale.
            if (m_Time <= AppearTime)
            {
                scale = m_Time / AppearTime;
            }
            else if (m_Time > DestroyTime)
            {
                PrepareToDestroy();
            }
            float am = Mathf.Sin(Time.realtimeSinceStartup / AnimationTime * Mathf.PI * 2) * m_AmplitudeSize;
            m_Transform.localScale =
                new Vector3(m_InitialScale.x * (1f + am),
                            m_InitialScale.y * (1f - am), 1) * scale;
            ApplyColor();
            m_Material.SetColor(PrefabManager.TintColor, m_Color);
        }
    }
}
