/*
 * Builds the two scenes in code and registers each under its name. "Boot" holds only a StartGame
 * object, while GameScene holds the managers and one canvas per screen. Small helpers create
 * objects, full-screen panels, labels and buttons. The section builders add components, fill their
 * public fields, bind button and slider listeners to methods of those components, and fill a few
 * non-public fields by reflection. Canvas sorting orders put the layers in this order, from bottom
 * to top: dialogue 0, options and gallery 20, save/load 30, credits 40, test jumps 50 and the
 * modal question 100.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What the scene files hold: the boot scene and GameScene, built in code and registered with the
/// engine stand-in. Objects, components, serialized fields and button wiring only; no behaviour.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each name is a resource file name under CG. Every background becomes a prefab for the
    /// dialogue, and every gallery CG becomes a clickable thumbnail.
    /// </summary>
    public static readonly string[] backgrounds = { "Room", "Street" };
    public static readonly string[] galleryCGs = { "Chibi_Bolshaya_Medveditsa_1", "Room", "Street" };

    public static void Register()
    {
        // The lambda defers building, so the StartGame object is created only when "Boot" is
        // loaded, not at registration.
        Engine.RegisterScene("Boot", () => make("StartGame").AddComponent<StartGame>());
        Engine.RegisterScene("GameScene", buildGameScene);
    }

    static GameObject make(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Passing false to SetParent keeps the child's local values instead of keeping its world
        // position.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A full-screen image; it takes the pointer unless told otherwise.</summary>
    static Image panel(string name, GameObject parent, Color color, bool active = true, bool raycastTarget = true)
    {
        GameObject go = make(name, parent, active);
        // The cast relies on the new object's transform being a RectTransform. Anchors from 0 to 1
        // stretch the panel over its parent, and (960, 540) is the centre of the default 1920x1080
        // screen.
        RectTransform rect = (RectTransform)go.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.position = new Vector3(960, 540, 0);
        Image image = go.AddComponent<Image>();
        image.color = color;
        // With raycastTarget false, the pointer passes through the panel to whatever lies behind
        // it.
        image.raycastTarget = raycastTarget;
        return image;
    }

    static TextMeshProUGUI label(string name, GameObject parent, string text = "")
    {
        return labelOn(make(name, parent), text);
    }

    static TextMeshProUGUI button(string name, GameObject parent, UnityAction onClick, string text = "")
    {
        // The Button sits on the same object as the label, so looking up the button's name and
        // clicking it reaches this listener.
        TextMeshProUGUI label = labelOn(make(name, parent), text);
        label.gameObject.AddComponent<Button>().onClick.AddListener(onClick);
        return label;
    }

    static TextMeshProUGUI labelOn(GameObject go, string text)
    {
        TextMeshProUGUI label = go.AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static Canvas canvas(GameObject go, int sortingOrder)
    {
        Canvas canvas = go.AddComponent<Canvas>();
        canvas.sortingOrder = sortingOrder;
        return canvas;
    }

    /// <summary>A root canvas that fits itself to the screen's shape.</summary>
    static GameObject fittedCanvas(string name, int sortingOrder)
    {
        GameObject root = make(name);
        canvas(root, sortingOrder);
        // The fitter and scaler are added with their default settings only.
        root.AddComponent<AspectRatioFitter>();
        root.AddComponent<CanvasScaler>();
        return root;
    }

    static void set(object target, string field, object value)
    {
        // GetField searches only the runtime type. A private field declared on a base class is not
        // found, and any name that is not found makes GetField return null, which then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// An alpha of 0 makes a panel invisible, but it still takes the pointer unless raycastTarget
    /// is turned off.
    /// </summary>
    static Color black(float alpha) { return new Color(0f, 0f, 0f, alpha); }
    static Color white(float alpha) { return new Color(1f, 1f, 1f, alpha); }

    static void buildGameScene()
    {
        GameObject global = make("GlobalManager");
        // GlobalManager and ResizeCheck must share one object, because GlobalManager.Start fetches
        // ResizeCheck with GetComponent.
        global.AddComponent<GlobalManager>();
        global.AddComponent<ResizeCheck>();

        GameObject sound = make("SoundManager");
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        // Music and effects each get their own AudioSource on a child object.
        soundManager.musicSource = make("Music", sound).AddComponent<AudioSource>();
        soundManager.sfxSource = make("SFX", sound).AddComponent<AudioSource>();
        // If a sound file is missing, Load gives null and the field stays empty.
        soundManager.mouseOver = (AudioClip)Resources.Load("Sound/MouseOver", typeof(AudioClip));
        soundManager.mouseClick = (AudioClip)Resources.Load("Sound/MouseClick", typeof(AudioClip));

        GameObject modal = make("ModalPanel");
        canvas(modal, 100);
        ModalPanel modalPanel = modal.AddComponent<ModalPanel>();
        // The modal window starts inactive. Its question text and its Yes and No buttons, each
        // with a "Label" child, are built under it so they show and hide with it.
        modalPanel.modalPanelObject = panel("ModalWindow", modal, black(0.6f), false).gameObject;
        modalPanel.question = label("Question", modalPanel.modalPanelObject);
        modalPanel.buttonYes = make("Yes", modalPanel.modalPanelObject).AddComponent<Button>();
        label("Label", modalPanel.buttonYes.gameObject);
        modalPanel.buttonNo = make("No", modalPanel.modalPanelObject).AddComponent<Button>();
        label("Label", modalPanel.buttonNo.gameObject);

        // Each builder makes its own root canvas, so the order of these calls only sets the order
        // of objects among the roots.
        buildOptions();
        buildDialogue();
        buildSaveLoad();
        buildGallery();
        buildCredits();

        GameObject test = make("TestCanvas");
        canvas(test, 50);
        test.AddComponent<TestCanvas>();
        int[] jumps = { 10, 20 };
        for (int i = 0; i < jumps.Length; i++)
        {
            // The loop makes one object per jump. For i = 0 it makes "Jump1" with text "#10" and a
            // LineScript index of 10; for i = 1 it makes "Jump2" with "#20" and 20.
            labelOn(make("Jump" + (i + 1), test), "#" + jumps[i]).gameObject.AddComponent<LineScript>().index = jumps[i];
        }
    }

    static void buildOptions()
    {
        // This is a fitted canvas at order 20, the same order as the gallery.
        GameObject root = fittedCanvas("OptionsCanvas", 20);
        OptionsManager options = root.AddComponent<OptionsManager>();
        panel("OptionsBackground", root, black(0.9f));
        options.screenText = label("ScreenText", root);
        options.fullScreenButton = button("ScreenButton", root, options.changeScreen).gameObject;
        options.musicText = label("MusicText", root);
        options.musicScroll = make("MusicSlider", root).AddComponent<Slider>();
        // Each slider is bound to its OptionsManager handler, so any change to its value,
        // including the "drag" command, reaches the options code.
        options.musicScroll.onValueChanged.AddListener(options.musicChange);
        options.sfxText = label("SfxText", root);
        options.sfxScroll = make("SfxSlider", root).AddComponent<Slider>();
        options.sfxScroll.onValueChanged.AddListener(options.sfxChange);
        options.textText = label("TextText", root);
        options.textScroll = make("TextSlider", root).AddComponent<Slider>();
        options.textScroll.onValueChanged.AddListener(options.textSpeedChange);
        options.langText = label("LangText", root);
        options.ruButton = button("RU", root, options.setRu, "RU").gameObject;
        options.enButton = button("EN", root, options.setEn, "EN").gameObject;
        // The options manager keeps these buttons' labels, so it can change their text.
        options.returnToMenuText = button("MainMenuButton", root, options.returnToMenuButtonClick);
        options.saveButton = button("OptionsSave", root, options.saveButtonClick);
        options.loadButton = button("OptionsLoad", root, options.loadButtonClick);
        // The credits and exit buttons keep no field; only their listeners connect them to the
        // options manager.
        button("OptionsCredits", root, options.creditsButtonClick, "АВТОРЫ / CREDITS");
        button("OptionsExit", root, options.exitButtonClick, "ВЫХОД / EXIT");
        options.backText = button("OptionsBack", root, options.closeButtonClick);
    }

    static void buildDialogue()
    {
        // Order 0 puts the dialogue canvas under every other canvas in the scene.
        GameObject root = fittedCanvas("DialogueCanvas", 0);
        DialogueManager dialogue = root.AddComponent<DialogueManager>();
        dialogue.dialogueCanvas = root;
        dialogue.bgHolder = make("Background", root).transform;
        // The background, CG and black panels start fully transparent and ignore the pointer, so
        // clicks fall through them to ClickArea.
        dialogue.CGGreyPanel = panel("CGGreyPanel", root, black(0f), true, false).gameObject;
        dialogue.CGPanelA = panel("CGPanelA", root, white(0f), true, false).gameObject;
        dialogue.CGPanelB = panel("CGPanelB", root, white(0f), true, false).gameObject;
        dialogue.characterPanel = make("Characters", root);
        CharacterManager characterManager = dialogue.characterPanel.AddComponent<CharacterManager>();
        characterManager.tempPanel = make("TempPanel", root);
        dialogue.backgroundPanelB = panel("BlackPanel", root, black(0f), true, false).gameObject;
        // ClickArea is a transparent full-screen catcher that advances the dialogue with
        // processClick(true). It is created after the panels above and before the output panel and
        // the main menu. In Unity's sibling order, that places it over the panels above and under
        // the output panel's buttons and the menu.
        panel("ClickArea", root, white(0f)).gameObject.AddComponent<Button>().onClick.AddListener(() => dialogue.processClick(true));

        dialogue.outputPanel = make("OutputPanel", root);
        dialogue.outputPanel.AddComponent<CanvasGroup>();
        dialogue.nameBox = label("NameBox", dialogue.outputPanel);
        dialogue.textBox = label("TextBox", dialogue.outputPanel);
        dialogue.backButton = button("BackButton", dialogue.outputPanel, dialogue.backButtonClick);
        dialogue.saveButton = button("SaveButton", dialogue.outputPanel, dialogue.saveButtonClick);
        dialogue.loadButton = button("LoadButton", dialogue.outputPanel, dialogue.loadButtonClick);
        dialogue.settingsButton = button("PrefsButton", dialogue.outputPanel, dialogue.optionsButtonClick);
        dialogue.autoButton = button("AutoButton", dialogue.outputPanel, dialogue.autoButtonClick);

        set(dialogue, "dummyHolder", make("DummyHolder", root));
        // dummyHolder and dummyTrash are non-public fields of DialogueManager, so they are filled
        // through set. DummyTrash also carries a DummyScript.
        GameObject trash = make("DummyTrash", root);
        trash.AddComponent<DummyScript>();
        set(dialogue, "dummyTrash", trash);

        // The main menu is built last among the visible children of the dialogue root, so in
        // sibling order it covers the dialogue until it is hidden.
        dialogue.mainMenuPanel = buildMainMenu(root);

        // The Prefabs parent is inactive, so the templates below never show, even though each of
        // them is active itself. The character template gets an image, a canvas, an animator and a
        // CharacterAnimation. Its private holder and image fields are filled by reflection.
        GameObject prefabs = make("Prefabs", root, false);
        GameObject character = make("Character", prefabs);
        character.AddComponent<Image>().color = white(0f);
        character.AddComponent<Canvas>();
        character.AddComponent<Animator>();
        CharacterAnimation animation = character.AddComponent<CharacterAnimation>();
        GameObject holder = make("Holder", character);
        holder.AddComponent<CanvasGroup>();
        set(animation, "holder", holder.transform);
        Image imageA = make("ImageA", holder).AddComponent<Image>();
        imageA.color = white(0f);
        set(animation, "imageA", imageA);
        set(animation, "imageB", make("ImageB", holder).AddComponent<Image>());
        dialogue.characterPrefab = character;
        // Each background is one object added to both lists, so the desktop and mobile lists share
        // the same prefabs.
        foreach (string name in backgrounds)
        {
            Image background = panel(name, prefabs, white(1f), true, false);
            background.sprite = (Sprite)Resources.Load("CG/" + name, typeof(Sprite));
            dialogue.bgPrefabs.Add(background.gameObject);
            dialogue.bgMobilePrefabs.Add(background.gameObject);
        }
    }

    static GameObject buildMainMenu(GameObject parent)
    {
        // The two font assets differ only by name; each menu button switches between them on
        // hover.
        TMP_FontAsset regular = new TMP_FontAsset { name = "Regular" };
        TMP_FontAsset hover = new TMP_FontAsset { name = "Hover" };
        Image background = panel("MainMenu", parent, black(1f));
        GameObject root = background.gameObject;
        root.AddComponent<CanvasGroup>();
        MainMenu menu = root.AddComponent<MainMenu>();
        menu.group = root.GetComponent<CanvasGroup>();
        // Each menu button gets three things. Its action is bound first and the click sound
        // second, so both run on a click. A PointerEnter trigger plays the hover sound. A
        // MenuButton holds the label and both fonts.
        TextMeshProUGUI menuButton(string name, UnityAction onClick)
        {
            TextMeshProUGUI text = button(name, root, onClick);
            // SoundManager.instance is read inside the lambda, so it is read when a click happens,
            // not while the scene is being built.
            text.gameObject.GetComponent<Button>().onClick.AddListener(() => SoundManager.instance.playMouseClick());
            EventTrigger.Entry pointerEnter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
            pointerEnter.callback.AddListener(data => SoundManager.instance.playMouseOver());
            text.gameObject.AddComponent<EventTrigger>().triggers.Add(pointerEnter);
            MenuButton hoverFont = text.gameObject.AddComponent<MenuButton>();
            hoverFont.textBox = text;
            hoverFont.defaultFont = regular;
            hoverFont.howerFont = hover;
            return text;
        }
        menu.newGameText = menuButton("NewGame", menu.startButtonClick);
        menu.loadText = menuButton("LoadGame", menu.loadButtonClick);
        menu.galleryText = menuButton("Gallery", menu.galleryButtonClick);
        menu.creditsText = menuButton("Credits", menu.creditsButtonClick);
        menu.settingText = menuButton("Settings", menu.settingsButtonClick);
        menu.exitText = menuButton("Exit", menu.exitButtonClick);
        GameObject exit = menu.exitText.gameObject;
        // Besides its button, the Exit label gets a box at (960, 200), 240 wide and 60 high. The
        // box spans x 840 to 1080 and y 170 to 230, so a click at (1000, 210) falls inside it and
        // one at (1100, 210) does not.
        exit.transform.position = new Vector3(960, 200, 0);
        BoxCollider2D shape = exit.AddComponent<BoxCollider2D>();
        shape.size = new Vector2(240, 60);
        exit.AddComponent<ButtonShapedScript>();
        // The block and black-screen panels start inactive, for the menu to switch on.
        menu.blockPanel = panel("BlockPanel", root, white(0f), false).gameObject;
        menu.blockPanel.AddComponent<BlockRaycast>();
        menu.blackScreenPanel = panel("BlackScreen", root, black(1f), false).gameObject;
        return root;
    }

    static void buildSaveLoad()
    {
        // The save/load canvas is a plain canvas at order 30, without the aspect fitter and scaler
        // that the fitted canvases get.
        GameObject root = make("SaveLoadCanvas");
        canvas(root, 30);
        SaveLoadManager manager = root.AddComponent<SaveLoadManager>();
        manager.saveWindow = panel("SaveWindow", root, black(0.9f), false).gameObject;
        manager.loadWindow = panel("LoadWindow", root, black(0.9f), false).gameObject;
        // Each window gets three slots, so slots ends up holding six labels: the save window's
        // Slot1 to Slot3, then the load window's. The save and load slots with the same number
        // share a name, and SaveLoadManager uses that name as the file name, so both show the same
        // file.
        foreach (GameObject window in new[] { manager.saveWindow, manager.loadWindow })
        {
            for (int i = 1; i <= 3; i++)
            {
                GameObject slot = make("Slot" + i, window);
                manager.slots.Add(slot.AddComponent<TextMeshProUGUI>());
                if (window == manager.saveWindow) slot.AddComponent<SaveFileClick>();
                else slot.AddComponent<LoadFileClick>();
                // Each slot has a child "Delete1", "Delete2" or "Delete3" showing "X", carrying
                // the delete handler.
                labelOn(make("Delete" + i, slot), "X").gameObject.AddComponent<DeleteSaveClick>();
            }
            button("WindowBack", window, manager.closeWindow, "<");
        }
    }

    static void buildGallery()
    {
        GameObject root = fittedCanvas("GalleryCanvas", 20);
        GalleryCanvas gallery = root.AddComponent<GalleryCanvas>();
        gallery.panel = panel("GalleryPanel", root, black(0.9f)).gameObject;
        gallery.titleText = label("GalleryTitle", gallery.panel);
        gallery.backButtonText = button("GalleryBack", gallery.panel, gallery.close);
        foreach (string name in galleryCGs)
        {
            // The foreach variable is new in each pass, so each thumbnail's lambda keeps its own
            // sprite.
            Sprite sprite = (Sprite)Resources.Load("CG/" + name, typeof(Sprite));
            GameObject thumbnail = make("Thumb_" + name, gallery.panel);
            thumbnail.AddComponent<Image>().sprite = sprite;
            thumbnail.AddComponent<Button>().onClick.AddListener(() => gallery.showCG(sprite));
        }
        // The full-screen CG starts inactive under the gallery panel.
        Image fullscreen = panel("FullscreenCG", gallery.panel, white(1f), false);
        gallery.fsCG = fullscreen.gameObject.AddComponent<FullscreenCG>();
    }

    static void buildCredits()
    {
        // All three credits panels start inactive, and their buttons call CloseCredits on the root
        // object.
        GameObject root = make("CreditsCanvas");
        canvas(root, 40);
        CreditsCanvas credits = root.AddComponent<CreditsCanvas>();
        CloseCredits close = root.AddComponent<CloseCredits>();
        credits.creditsPanel = panel("CreditsPanel", root, black(1f), false).gameObject;
        label("CreditsText", credits.creditsPanel, "АВТОРЫ / CREDITS");
        button("CreditsClose", credits.creditsPanel, close.close, "X");
        credits.ingameCreditsPanel = panel("IngameCredits", root, black(1f), false).gameObject;
        label("IngameCreditsText", credits.ingameCreditsPanel, "АВТОРЫ / CREDITS");
        button("IngameNext", credits.ingameCreditsPanel, close.forceClick, ">");
        button("IngameClose", credits.ingameCreditsPanel, close.close, "X");
        credits.finalPanel = panel("FinalPanel", root, black(1f), false).gameObject;
        label("FinalText", credits.finalPanel, "КОНЕЦ / THE END");
        button("FinalButton", credits.finalPanel, close.final, "OK");
    }
}
