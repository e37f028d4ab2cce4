/*
 * Limits UI raycast hits on this element to the shape of its 2D colliders. A screen point is
 * projected onto the RectTransform's plane, and it counts only if an attached Collider2D overlaps
 * it, so clicks follow a non-rectangular outline.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(Collider2D))]
public class ButtonShapedScript : MonoBehaviour, ICanvasRaycastFilter
{
    Collider2D[] colliders;
    RectTransform rectTransform;

    void Awake()
    {
        colliders = GetComponents<Collider2D>();
        rectTransform = GetComponent<RectTransform>();
    }

    public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {
        Vector3 worldPos;
        bool valid = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPos, eventCamera, out worldPos);
        if (valid)
        {
            foreach (Collider2D col in colliders)
            {
                // A hit on any one attached collider is enough, so the loop stops at the first
                // overlap.
                valid = col.OverlapPoint(worldPos);
                if (valid)
                {
                    break;
                }                    
            }
        }
        return valid;
    }
}
