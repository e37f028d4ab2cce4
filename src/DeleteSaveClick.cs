/*
 * On click, asks through the shared modal panel for confirmation, then deletes the save file named
 * after this object's parent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DeleteSaveClick : MonoBehaviour, IPointerClickHandler
{

    public void OnPointerClick(PointerEventData evd) {

        // An unnamed object opens no dialog.
        if (this.name==null||this.name==string.Empty) return;

        ModalPanelDetails details = new ModalPanelDetails();

        // Any language other than English gets the Russian question.
        details.question = (Settings.instance().currentLanguage == Settings.lang.en) ? "Delete save file?" : "Удалить файл?";

        EventButtonDetails yes = new EventButtonDetails();

        yes.action = () =>
        {
            // The file key is the parent's name, not this object's name.
            SaveLoadManager.instance.deleteFile(this.transform.parent.name);
        };
        // No buttonNoDetails is set, so "no" only closes the panel.
        details.buttonYesDetails = yes;
        ModalPanel.instance.NewChoice(details);
    }
}
