/*
 * Builds and drives one static atmosphere halo. Init destroys any earlier halo and creates a
 * billboarded holder under the given parent with a child ring mesh. It also stores the material,
 * which ChangeColorScale and SetActive use later. Those two methods rely on Init having run first,
 * since both use the stored fields.
 */
using UnityEngine;
using System;

public class Atmosphere
{
    private const int PointsCount = 16;

    private static GameObject m_Atmosphere;
    private static Material m_Material;

    public static void ChangeColorScale(float value)
    {
        m_Material.SetFloat(PrefabManager.ScaleColor, value);
    }

    public static void SetActive(bool active)
    {
        m_Atmosphere.SetActive(active);
    }

    public static void Init(Color mediumColor, Color outerColor,
        float mediumRadius, float outerRadius,
        Transform parent)
    {
        if (m_Atmosphere != null)
        {
            UnityEngine.Object.Destroy(m_Atmosphere);
        }
        GameObject holder = new GameObject("Atmosphere");
        holder.transform.parent = parent;
        GameObject atmObject = new GameObject("Atmo");
        Transform atm = atmObject.transform;
        atm.parent = holder.transform;
        atm.localPosition = new Vector3(0, 0, -22);
        atm.localScale = Vector3.one * 0.9f;
        m_Atmosphere = holder;

        Billboard bill = holder.AddComponent<Billboard>();

        MeshRenderer mr = atmObject.AddComponent<MeshRenderer>();
        PrefabManager.PrefabInfoMaterial da = PrefabManager.GetInstantiatedAtmosphereMat(parent);
        mr.material = da.m_Material;
        mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        mr.receiveShadows = false;
        m_Material = mr.sharedMaterial;
        ChangeColorScale(1f);
        MeshFilter mf = atmObject.AddComponent<MeshFilter>();
        Mesh mesh = new Mesh();
        // Vertices 0 to 15 form the outer circle and 16 to 31 the medium circle at the same
        // angles, each tinted with its circle's color so the ring blends between them.
        Vector3[] vertices = new Vector3[2 * PointsCount];
        Color[] colors = new Color[2 * PointsCount];
        float angle = Mathf.PI * 2f / PointsCount;
        float t = 0f;
        for (int a = 0; a < PointsCount; a++)
        {
            // Sin for x and Cos for y start the circle at the top (0, 1) and step 22.5 degrees per
            // point.
            Vector3 v = new Vector3(Mathf.Sin(t), Mathf.Cos(t), 0);
            vertices[a] = v * outerRadius;
            vertices[PointsCount + a] = v * mediumRadius;
            colors[a] = outerColor;
            colors[PointsCount + a] = mediumColor;

            t += angle;
        }
        int[] triangles = new int[2 * 3 * PointsCount];
        int ind = 0;
        // Each segment between neighbouring angles is a quad of two triangles, joining outer
        // points a and a+1 with inner points a+PointsCount and a+1+PointsCount.
        for (int a = 0; a < PointsCount - 1; a++)
        {
            triangles[ind++] = a;
            triangles[ind++] = a + 1;
            triangles[ind++] = a + PointsCount;

            triangles[ind++] = a + 1;
            triangles[ind++] = a + 1 + PointsCount;
            triangles[ind++] = a + PointsCount;
        }
        // The last quad closes the ring by joining outer point 15 back to 0 and inner 31 back to
        // 16, filling the last of the 6 * PointsCount indices.
        triangles[ind++] = PointsCount - 1;
        triangles[ind++] = 0;
        triangles[ind++] = 2 * PointsCount - 1;

        triangles[ind++] = 0;
        triangles[ind++] = PointsCount;
        triangles[ind++] = 2 * PointsCount - 1;
        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.triangles = triangles;
        mf.mesh = mesh;

        SetActive(true);
    }
}
