using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A gallery CG over the whole screen; a click closes it.
/// </summary>
public class FullscreenCG : MonoBehaviour, IPointerClickHandler
{
    public void showCG(Sprite sprite)
    {
        GetComponent<Image>().sprite = sprite;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        gameObject.SetActive(false);
    }
}
