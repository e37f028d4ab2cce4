/*
 * Pointer enter, click and exit handlers that do nothing; because this object handles those
 * events, the event system stops them here instead of passing them up to parent handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BlockRaycast : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }
}
