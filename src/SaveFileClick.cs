/*
 * A click saves under a key equal to this object's name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
public class SaveFileClick : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData evd)
    {
        SaveLoadManager.instance.save(gameObject.name);
    }
}
