using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The frame drawn around cards (or a pile base) that a hint points at.
/// </summary>
public class FrameHintCard : MonoBehaviour
{
    private const string FRAME_SPRITE_PATH = "Sprites/frame_hint";
    private const float kMargin = 0.1f;

    private SpriteRenderer mSpriteRenderer;

    void Awake()
    {
        mSpriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// A new frame around the objects: centred on their bounds in x and y, at the z of the
    /// front-most one so it is drawn over them, and as large as the bounds plus a margin.
    /// </summary>
    public static GameObject CreateGameObject(List<GameObject> objs)
    {
        Bounds bounds = GetBounds(objs[0]);
        for (int i = 1; i < objs.Count; i++) {
            bounds.Encapsulate(GetBounds(objs[i]));
        }

        GameObject obj = new GameObject("FrameHintCard");
        SpriteRenderer renderer = obj.AddComponent<SpriteRenderer>();
        renderer.sprite = Resources.Load<Sprite>(FRAME_SPRITE_PATH);
        renderer.drawMode = SpriteDrawMode.Sliced;
        renderer.sortingLayerName = "PokerCards";
        renderer.size = new Vector2(bounds.size.x + 2 * kMargin, bounds.size.y + 2 * kMargin);
        obj.transform.position = new Vector3(bounds.center.x, bounds.center.y, bounds.min.z);
        obj.AddComponent<FrameHintCard>();
        return obj;
    }

    private static Bounds GetBounds(GameObject obj)
    {
        SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();
        if (renderer != null) {
            return renderer.bounds;
        }
        Collider2D collider = obj.GetComponent<Collider2D>();
        if (collider != null) {
            return collider.bounds;
        }
        return new Bounds(obj.transform.position, Vector3.zero);
    }

    /// <summary>
    /// Fades the frame in and out the given times, each fade taking dt / 2. The frame starts
    /// hidden.
    /// </summary>
    public ActionRun CreateFadeInOutAction(int times, float dt)
    {
        SpriteRendererAlphaAccessor accessor = new SpriteRendererAlphaAccessor(mSpriteRenderer);
        accessor.alpha = 0;
        ActionRun fadeIn = new ActionRunAlphaChangeTo(this, accessor, 1, dt * 0.5f);
        ActionRun fadeOut = new ActionRunAlphaChangeTo(this, accessor, 0, dt * 0.5f);
        return new ActionRunRepeat(this, new ActionRunSequence(this, fadeIn, fadeOut), times);
    }
}
