/*
 * Manages the save and load windows, their six slot labels and the slot files. Each label's object
 * name picks its file. refreshSlots reads every file again to show who was speaking and the line,
 * or "---" if the slot is empty. save copies the dialogue state and the language into a
 * saveInfoHolder and writes it with BinaryFormatter. load reverses this. It sets the language,
 * parses that language's script again, clears the characters on screen and restores the saved
 * state, rebuilds the characters in order of their position, and finally closes the window and
 * shows the saved line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;

/// <summary>
/// The save and load windows. Each slot object is named by its slot and shows what its file holds;
/// a slot's file lives under the persistent data path.
/// </summary>
public class SaveLoadManager : MonoBehaviour
{
    public static SaveLoadManager instance = null;

    public GameObject saveWindow;
    public GameObject loadWindow;
    public List<TextMeshProUGUI> slots = new List<TextMeshProUGUI>();

    private void Awake()
    {
        instance = this;
    }

    string path(string slot)
    {
        // For example, the slot "Slot1" maps to "<persistentDataPath>/Slot1.save".
        return Path.Combine(Application.persistentDataPath, slot + ".save");
    }

    /// <summary>
    /// Returns null when the slot has no file, and every caller treats that as an empty slot.
    /// </summary>
    saveInfoHolder read(string slot)
    {
        if (!File.Exists(path(slot)))
        {
            return null;
        }
        using (FileStream file = File.OpenRead(path(slot)))
        {
            return (saveInfoHolder)new BinaryFormatter().Deserialize(file);
        }
    }

    void refreshSlots()
    {
        foreach (TextMeshProUGUI slot in slots)
        {
            saveInfoHolder save = read(slot.name);
            // Trimming removes the separator when there is no speaker: an empty outputChar gives
            // ": text", which is shown as "text".
            slot.text = save == null ? "---" : (save.outputChar + ": " + save.currentTextLine).TrimStart(':', ' ');
        }
    }

    public void showSaveWindow()
    {
        refreshSlots();
        saveWindow.SetActive(true);
    }

    public void showLoadWindow()
    {
        refreshSlots();
        loadWindow.SetActive(true);
    }

    public void closeWindow()
    {
        saveWindow.SetActive(false);
        loadWindow.SetActive(false);
        // Actions are allowed again only once a game has started, so closing a window over the
        // main menu leaves the dialogue locked.
        if (DialogueManager.instance.isGameStarted)
        {
            DialogueManager.instance.isActionAllowed = true;
        }
    }

    public void save(string slot)
    {
        DialogueManager dm = DialogueManager.instance;
        saveInfoHolder save = new saveInfoHolder();
        save.outputText = dm.outputText;
        save.outputChar = dm.outputChar;
        // The characters dictionary is saved together with each Character's serializable fields.
        // Queued playOnCreate actions are not kept.
        save.characters = dm.characters;
        save.currentBGM = dm.currentBGM;
        save.currentBG = dm.currentBG;
        save.currentCG = dm.currentCG;
        save.nextLine = dm.nextLine;
        save.currentTextLine = dm.currentTextLine;
        save.currentScreenShot = dm.currentScreenShot;
        save.language = Settings.instance().currentLanguage.ToString();
        Directory.CreateDirectory(Application.persistentDataPath);
        using (FileStream file = File.Create(path(slot)))
        {
            new BinaryFormatter().Serialize(file, save);
        }
        // The slots are refreshed so the one just written shows its new line.
        refreshSlots();
    }

    public void load(string slot)
    {
        saveInfoHolder save = read(slot);
        if (save == null)
        {
            return;
        }
        DialogueManager dm = DialogueManager.instance;
        // Any stored language other than "en" loads as Russian.
        Settings.instance().currentLanguage = save.language == Settings.lang.en.ToString() ? Settings.lang.en : Settings.lang.ru;
        Commands.initializeRus();
        dm.parseFile(Settings.instance().currentLanguage == Settings.lang.en ? "Text/Text2" : "Text/Text1");
        // The keys are copied first, because hideCharacter removes the character from
        // charactersOnScene, and changing a dictionary while enumerating it throws.
        foreach (Character character in dm.charactersOnScene.Keys.ToList())
        {
            character.hideCharacter();
        }
        dm.characters = save.characters;
        dm.nextLine = save.nextLine;
        dm.changeBackground(save.currentBG);
        // A null CG becomes an empty name passed with false.
        dm.changeCG(save.currentCG ?? string.Empty, !string.IsNullOrEmpty(save.currentCG));
        SoundManager.instance.playBGM(save.currentBGM);
        // Characters are rebuilt in ascending position: saved positions 2, 0 and 1 are created in
        // the order 0, 1, 2. Each onScene flag is cleared first, because the characters on screen
        // were hidden just above.
        foreach (Character character in dm.characters.Values.OrderBy(c => c.positionOnScene))
        {
            if (character.onScene)
            {
                character.onScene = false;
                dm.createCharacterOnScene(character.name, character.sprite, character.positionOnScene);
            }
        }
        dm.mainMenuPanel.SetActive(false);
        dm.setButtonsText();
        dm.isGameStarted = true;
        dm.isActionAllowed = true;
        // closeWindow runs after isGameStarted is set, so it also turns actions back on.
        closeWindow();
        dm.loadLine();
    }

    public void deleteFile(string slot)
    {
        // Deleting a slot that has no file does not throw, and the slots are refreshed either way.
        File.Delete(path(slot));
        refreshSlots();
    }
}
