/*
 * Forwards a click on this object to TestCanvas, jumping to line index minus one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LineScript : MonoBehaviour, IPointerClickHandler
{
    public int index;

    public void OnPointerClick(PointerEventData eventData)
    {
        TestCanvas.instance.jumpToLine(index - 1);
    }
}
