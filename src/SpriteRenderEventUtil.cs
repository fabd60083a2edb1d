/*
 * Sets the alpha of this object's SpriteRenderer, with its colour kept, from public methods that
 * another component or event can call; nothing happens without a renderer.
 */
using UnityEngine;

public class SpriteRenderEventUtil : MonoBehaviour
{
    public void SetAlpha(float alpha)
    {
        // The renderer is looked up on every call instead of being cached, so a SpriteRenderer
        // added later is still found.
        var sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            // Color is a struct, so it has to be copied, changed and assigned back; changing
            // sr.color.a directly would not compile.
            var c = sr.color;
            c.a = alpha;
            sr.color = c;
        }
    }

    public void SetAlphaActive(bool active)
    {
        var sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            var c = sr.color;
            c.a = active ? 1f : 0f;
            sr.color = c;
        }
    }
}
