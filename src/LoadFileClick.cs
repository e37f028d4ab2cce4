/*
 * A click loads the save whose key is this object's name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
public class LoadFileClick : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData evd)
    {
        SaveLoadManager.instance.load(gameObject.name);
    }
}
