/*
 * Spreads the CharacterAnimation children of this object evenly across the screen whenever the
 * character count is set. It throws if that count differs from the actual child count.
 */
using System;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
    public static CharacterManager instance = null;
    private int _numberOfCharactersOnScene;
    public GameObject tempPanel;
    public int numberOfCharactersOnScene
    {
        get
        {
            return _numberOfCharactersOnScene;
        }

        set
        {
            _numberOfCharactersOnScene = value;
            moveCharacters();
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public void resetCharacters()
    {
        numberOfCharactersOnScene = DialogueManager.instance.charactersOnScene.Count;
        moveCharacters();
    }

    private void moveCharacters()
    {
        if (numberOfCharactersOnScene != transform.childCount)
        {
            throw new System.InvalidOperationException("Кол-во персонажей не соответствует " + numberOfCharactersOnScene + " " + transform.childCount);
        }

        // n children split the width into n + 1 gaps; e.g. 2 children at 1280 px give step 426.7
        // and mult 1.5, so x = 640 and 1280 in 1920-wide space.
        int divider = transform.childCount + 1;

        float step = (float)Screen.width / divider;

        float mult = 1920 / (float)Screen.width;

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<CharacterAnimation>().moveChar(new Vector2(step * (i + 1) * mult, 0));
        }
    }
}
