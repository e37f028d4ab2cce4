/*
 * Persistent singleton yes/no dialog. Callers fill a ModalPanelDetails with a question and actions
 * and pass it to NewChoice, which rebuilds the buttons' listeners so each button runs its action
 * and then closes the panel.
 */
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Wraps the action one dialog button runs when clicked.
/// </summary>
public class EventButtonDetails
{
    public UnityAction action;
}

/// <summary>
/// buttonYesDetails is required; buttonNoDetails may be null.
/// </summary>
public class ModalPanelDetails
{
    public string question;
    public EventButtonDetails buttonYesDetails;
    public EventButtonDetails buttonNoDetails;
}

public class ModalPanel : MonoBehaviour
{
    public TextMeshProUGUI question;
    
    public Button buttonYes;
    public Button buttonNo;

    public GameObject modalPanelObject;

    static ModalPanel modalPanel;

    public static ModalPanel instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Only this component is destroyed for a duplicate; its GameObject remains.
            Destroy(this);
        }

    }

    public void NewChoice(ModalPanelDetails details)
    {
        modalPanelObject.SetActive(true);
        // Both buttons stay hidden while they are reconfigured and are shown again once their
        // listeners are set.
        buttonYes.gameObject.SetActive(false);
        buttonNo.gameObject.SetActive(false);

        // Any language other than Russian gets the English labels.
        if (Settings.instance().currentLanguage == Settings.lang.ru)
        {
            buttonYes.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "ДА";
            buttonNo.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "НЕТ";
        }
        else
        {
            buttonYes.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "YES";
            buttonNo.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "NO";
        }

        question.text = details.question;

        // Removes the listeners added by the previous choice so old actions do not fire again.
        buttonYes.onClick.RemoveAllListeners();
        // buttonYesDetails must not be null here.
        buttonYes.onClick.AddListener(details.buttonYesDetails.action);
        // Listeners run in the order they are added, so the caller's action runs before the panel
        // closes.
        buttonYes.onClick.AddListener(ClosePanel);
        buttonYes.gameObject.SetActive(true);

        buttonNo.onClick.RemoveAllListeners();
        // Without buttonNoDetails, "no" only closes the panel.
        if (details.buttonNoDetails != null)
        {
            buttonNo.onClick.AddListener(details.buttonNoDetails.action);
        }
        buttonNo.onClick.AddListener(ClosePanel);
        buttonNo.gameObject.SetActive(true);
    }

    void ClosePanel()
    {
        modalPanelObject.SetActive(false);
    }
}
