/*
 * Turns a stream of screen-space touch points into a line-renderer trail and classifies the stroke
 * as a straight line or a tick pointing up, down, right or left. AddPoint filters out small moves,
 * converts each kept point into local 3D space and reclassifies the whole stroke, so m_LastGesture
 * always reflects the current points. The stroke color shows the gesture. CalculateCastPoint uses
 * the tick's corner point to derive a target position. A waiting pulse and a collapse animation
 * drive Update, and OnDisable resets all state so the object can be reused.
 */
using UnityEngine;
using System.Collections.Generic;

public class GestureRecognizer : PrefabInfoInitializer {

    private LineRenderer m_Line;
    private List<Vector2> m_Points = new List<Vector2>();
    private List<Vector3> m_Points3D = new List<Vector3>();
    private Transform m_Helper;
    /// <summary>
    /// Static so that every recognizer shares one material: the first one stores its instanced
    /// material, and later ones assign it as their sharedMaterial. Pulsing the scale value
    /// therefore affects all of them.
    /// </summary>
    private static Material m_Material;
    private Vector3[] m_Points3DArr;
	private int vertexCount = 0;
    private int m_CornerPointInd;

    private static Color RedColor = new Color(1, 0.2f, 0.2f, 0.8f);
    private static Color GreenColor = new Color(0.2f, 1, 0.2f, 0.8f);
    private static Color BlueColor = new Color(0.2f, 0.2f, 1, 0.8f);
    private static Color PurpleColor = new Color(1, 0.2f, 1, 0.8f);
    private static Color YellowColor = new Color(1, 1, 0.2f, 0.8f);

    private const float AnimationTime = 0.1f;
    public float GestureAnimationTime;
    private const float DefaultScaleValue = 5;
    private const float MinScaleValue = 3;
    private const float MaxScaleValue = 5;
    private const float DefaultDistanceZ = 1;
    private const float MinDistanceForNewPoint = 0.001f;

    public enum GestureType
    {
        None = 0,
        Line,
        TickUp,
        TickDown,
        TickRight,
        TickLeft
    }

    private void Start()
    {
        m_Line = GetComponentInChildren<LineRenderer>();
        m_Helper = new GameObject().transform;
        m_Helper.parent = transform;
        m_Helper.localPosition = -Vector3.forward * DefaultDistanceZ;
        m_Helper.localRotation = Quaternion.identity;
		if (m_Material == null)
		{
			m_Material = m_Line.material;
		} else
		{
			m_Line.sharedMaterial = m_Material;
		}
    }

    private GestureType CheckGesture(List<Vector2> points, out float score)
    {
        // The stroke is measured against the chord from its first point to its last point.
        Vector2 axis = points[points.Count - 1] - points[0];
        float diag = axis.magnitude;
        axis.Normalize();

        Vector3 normal = new Vector3(axis.y, -axis.x, 0);
        // Solves for the offset so that the dot product below gives each point's signed distance
        // from the chord line.
        normal.z = -(normal.x * points[0].x + normal.y * points[0].y); // Solved uravnenie 

        float maxDot = 0;
        float minDot = 0;
        float maxV = 0;
        float minV = 0;
        int maxInd = 0;
        int minInd = 0;
        // Only interior points are scanned, so index 0 can never be a peak, and curBestInd == 0
        // later means that no tick was found.
        for (int i = 1; i < points.Count - 1; i++)
        {
            float dot = normal.x * points[i].x + normal.y * points[i].y + normal.z; // Normal must be already normalized
            if (dot >= 0)
            {
                if (dot > maxDot)
                {
                    maxDot = dot;
                    maxInd = i;
                }
                maxV += dot;
            }
            else
            {
                if (dot < minDot)
                {
                    minDot = dot;
                    minInd = i;
                }
                minV += dot;
            }
        }
        float am = Mathf.Abs(maxDot - minDot);
        float perc = am / diag;
        // The stroke counts as straight when its total sideways spread is at most 15% of the
        // chord. The score falls from 1.5 for a perfectly straight stroke to 0 at that limit, and
        // strokes shorter than 3% of the screen height return None.
        if (perc <= 0.15) // if is line
        {
            score = (1 - perc / 0.15f) * 1.5f;
            float relDiag = diag / Screen.height;
            return relDiag >= 0.03f ? GestureType.Line : GestureType.None;
        }

        float percMax = Mathf.Abs(maxDot / diag);
        float percMin = Mathf.Abs(minDot / diag);
        Vector2 center = (points[0] + points[points.Count - 1]) / 2;

        int curBestInd = 0;
        score = 0;
        // A tick needs one side to bulge by at least 20% of the chord while the other side stays
        // within 30%.
        if (percMax >= 0.2f && percMin <= 0.3f)
        {
            score = Mathf.Min(1.5f, percMax * (1 - percMin)); // Если оба 0.5 то буду ждать очень большой пик или большой выгиб
            curBestInd = maxInd;
        }
        else if (percMin >= 0.2f && percMax <= 0.3f)
        {
            score = Mathf.Min(1.5f, percMin * (1 - percMax));
            curBestInd = minInd;
        }

        if (curBestInd != 0)
        {
            // The tick direction is the direction from the chord midpoint to the peak. For
            // example, the points (0,0), (50,100), (100,0) give rel = (0,1), which yields TickUp
            // with score 1.
            Vector2 rel = (points[curBestInd] - center).normalized;
            float dot = Vector2.Dot(rel, Vector2.up);

            m_CornerPointInd = curBestInd;
            // Ticks whose spread is no more than 2% of the screen height are rejected.
            float yUnits = am / Screen.height;
            if (yUnits > 0.02f)
            {
                if (dot >= 0.8f) // Up
                {
                    score *= dot;
                    return GestureType.TickUp;
                }
                else if (dot <= -0.8f)
                {
                    score *= - dot;
                    return GestureType.TickDown;
                }
                dot = Vector2.Dot(rel, Vector2.right);
                if (dot >= 0.8f)
                {
                    score *= dot;
                    return GestureType.TickRight;
                }
                else if (dot <= -0.8f)
                {
                    score *= -dot;
                    return GestureType.TickLeft;
                }
            }
        }
        return GestureType.None;
    }

    private const float WaitingTime = 0.8f;
    private float m_WaitingTime = 0;
    private bool _AnimateWaiting = false;
    /// <summary>
    /// Turning the pulse off restores the default scale value on the shared material.
    /// </summary>
    private bool m_AnimateWaiting
    {
        get {
            return _AnimateWaiting;
        }
        set {
            if (_AnimateWaiting != value)
            {
                _AnimateWaiting = value;
                if (!_AnimateWaiting)
                {
                    m_Material.SetFloat(PrefabManager.ScaleColor, DefaultScaleValue);
                }
            }
        }
    }

    public void AnimateWaiting()
    {
        m_AnimateWaiting = true;
        m_WaitingTime = 0;
    }

    private GestureType m_LastGesture = GestureType.None; 

    public GestureType GetLastGesture()
    {
        return m_LastGesture;
    }

    /// <summary>
    /// Classifies the current points and colors the whole line: blue for a line, green for up, red
    /// for down, purple for right, yellow for left and white for none.
    /// </summary>
    public void UpdateGesture(List<Vector2> points)
    {
        float score;
        GestureType gesture = CheckGesture(points, out score);
        Color color = Color.white;
        switch (gesture)
        {
            case GestureType.Line:
                color = BlueColor;
                break;
            case GestureType.TickUp:
                color = GreenColor;
                break;
            case GestureType.TickDown:
                color = RedColor;
                break;
            case GestureType.TickRight:
                color = PurpleColor;
                break;
            case GestureType.TickLeft:
                color = YellowColor;
                break;
            default:
                break;
        }
        m_Line.startColor = m_Line.endColor = color;

        m_LastGesture = gesture;
    }

    /// <summary>
    /// Stores each point as an offset from midPoint so the animation can scale the offsets toward
    /// it. The snapshot array is reused as the output buffer and must be at least as long as
    /// points.
    /// </summary>
    private void StartGestureAnimation(List<Vector3> points, Vector3 midPoint)
    {
        m_AnimateWaiting = false;

        m_AllPointsInfo = new Vector3[points.Count];
        for (int i = 0; i < points.Count; i++)
        {
            m_AllPointsInfo[i] = points[i] - midPoint;
        }

        m_Animating = true;
        m_MidPointForAnimation = midPoint;
        m_CurrentAnimationTime = 0;

        m_Points3DArr = m_Points3D.ToArray();
    }

    private bool m_Animating = false;
    private float m_CurrentAnimationTime = 0;
    private Vector3[] m_AllPointsInfo;
    private Vector3 m_MidPointForAnimation;

    private void PlayGestureAnimation()
    {
        m_CurrentAnimationTime += Time.deltaTime;
        float rem = 0;
        if (m_CurrentAnimationTime < GestureAnimationTime)
        {
            // rem falls from 1 to 0. On the last frame it stays 0, which collapses every point
            // onto the midpoint before ReturnPrefab.
            rem = 1 - m_CurrentAnimationTime / GestureAnimationTime;
        } else
        {
            m_Animating = false;
        }

        for (int i = 0; i < m_AllPointsInfo.Length; i++)
        {
            m_Points3DArr[i] = m_MidPointForAnimation + m_AllPointsInfo[i] * rem;
        }

        m_Line.SetPositions(m_Points3DArr);

        if (!m_Animating)
        {
            ReturnPrefab();
        }
    }

    /// <summary>
    /// Clears the stroke, the animation flags and the detected gesture so that a pooled instance
    /// starts empty.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        m_AnimateWaiting = false;
        m_Animating = false;
		vertexCount = 0;
        m_Points.Clear();
        m_Points3D.Clear();
		m_Line.positionCount = 0;
        m_LastGesture = GestureType.None;
    }

    /// <summary>
    /// Valid only after a tick has set m_CornerPointInd for the current points.
    /// </summary>
    public Vector2 GetCornerPoint()
    {
        return m_Points[m_CornerPointInd];
    }

    private Vector2 GetCenterPoint(Vector2 axis)
    {
        // Projects the offset from the corner to the first point onto the axis and moves half of
        // it. For example, corner (50,100), first (0,0) and up give (50,50).
        float dist = Vector2.Dot(m_Points[0] - GetCornerPoint(), axis);
        return GetCornerPoint() + axis * dist / 2;
    }

    public Vector2 CalculateCastPoint()
    {
        switch (m_LastGesture)
        {
            case GestureType.TickUp:
            case GestureType.TickDown:
                return GetCenterPoint(Vector2.up);
            case GestureType.TickRight:
            case GestureType.TickLeft:
                return GetCenterPoint(Vector2.right);
            default:
                return PrefabManager.Vector2Zero;
        }
    }

    public Vector3 RemoveGesture()
    {
        // Delays the return by the animation time. The returned vector is always zero.
        ReturnPrefab(GestureAnimationTime);
        return PrefabManager.Vector3Zero;
    }

    private Vector3 Get3DFrom2D(Vector2 v)
    {
        // Projects the screen point to depth 10 in world space, then reads it back relative to
        // this object through the child helper.
        m_Helper.position = CameraTracker.m_Camera.ScreenToWorldPoint(new Vector3(v.x, v.y, DefaultDistanceZ + 9));
        return m_Helper.localPosition;
    }

    public void AddPoint(Vector2 newPoint)
    {
        // The first point is always accepted.
        float dist = 100f;
        if (m_Points.Count != 0)
        {
            Vector2 dif = m_Points[m_Points.Count - 1] - newPoint;
            // Distance is the sum of the x and y moves as fractions of the screen. At 1920x1080, a
            // 2-pixel move (about 0.00104) passes the 0.001 threshold, and a 1-pixel move does
            // not.
            dist = Mathf.Abs(dif.x / Screen.width) + Mathf.Abs(dif.y / Screen.height);
        }

        if (dist >= MinDistanceForNewPoint)
        {
            m_Points.Add(newPoint);
            Vector3 vec = Get3DFrom2D(newPoint);
            m_Points3D.Add(vec);
			m_Line.positionCount = ++vertexCount;
			m_Line.SetPosition(vertexCount - 1, vec);
            UpdateGesture(m_Points);
        }
    }

    void Update()
    {
        if (m_Animating)
        {
            PlayGestureAnimation();
        } else if (m_AnimateWaiting)
        {
            m_WaitingTime += Time.deltaTime;
            // Oscillates between 3 and 5 as 4 + cos(t / 0.1), starting at 5.
            m_Material.SetFloat(PrefabManager.ScaleColor, (MaxScaleValue + MinScaleValue + (MaxScaleValue - MinScaleValue)* Mathf.Cos(m_WaitingTime / AnimationTime)) / 2);
        }
    }
}
