/*
 * Animates a sprite-sheet material by stepping its main texture offset and scale through a uvX by
 * uvY grid of frames, at fps frames per second of elapsed time.
 */
using UnityEngine;

public class AnimationSpriteSheet : TransformBase
{
    private Material m_Material;

    public int uvX = 4;
    public int uvY = 2;
    public int fps = 24;

    protected override void Awake()
    {
        base.Awake();
        m_Material = GetComponent<Renderer>().material;
    }

    void Update()
    {
        int index = (int)(Time.time * fps);
        index = index % (uvX * uvY);

        Vector2 size = new Vector2(1.0f / uvX, 1.0f / uvY);

        int xv = index % uvX;
        int yv = index / uvX;
        // Rows run top-down: with uvY 2, row 0 sits at y 0.5 and row 1 at y 0.
        Vector2 offset = new Vector2(xv * size.x, 1f - size.y - yv * size.y);

        m_Material.SetTextureOffset("_MainTex", offset);
        m_Material.SetTextureScale("_MainTex", size);
    }

}
