/*
 * Switches a button label between its hover font and its default font as the pointer enters and
 * leaves, and resets it to the default font each time the button is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class MenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TextMeshProUGUI textBox;
    public TMP_FontAsset defaultFont;
    public TMP_FontAsset howerFont;

    void Start()
    {
    }

    void OnEnable()
    {
        // The handler ignores its argument, so null is acceptable; this clears a hover font left
        // over if the button was hidden while hovered.
        OnPointerExit(null);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        textBox.font = howerFont;
        // Refreshes the text so the newly assigned font is used.
        textBox.UpdateFontAsset();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        textBox.font = defaultFont;
        textBox.UpdateFontAsset();
    }
}
