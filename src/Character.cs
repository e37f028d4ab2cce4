using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character of the script: its current emotion and its place on scene. Saved with the game, so
/// the actions queued for its next appearance are not serialized.
/// </summary>
[System.Serializable]
public class Character
{
    public string name;
    public string sprite;
    public bool stay;
    public bool onScene;
    public int positionOnScene;
    public bool zoom;

    [NonSerialized]
    private List<Action> _playOnCreate;

    public List<Action> playOnCreate
    {
        get
        {
            if (_playOnCreate == null)
            {
                _playOnCreate = new List<Action>();
            }
            return _playOnCreate;
        }
    }

    public Character(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// Remembers the sprite; on scene it cross-fades to it, and a position of 0 or more moves the
    /// character to that place among the others.
    /// </summary>
    public void changeSprite(string sprite, int position)
    {
        this.sprite = sprite;
        if (!onScene)
        {
            return;
        }
        GameObject characterObject = DialogueManager.instance.charactersOnScene[this];
        if (position >= 0)
        {
            positionOnScene = position;
            characterObject.transform.SetSiblingIndex(position);
            CharacterManager.instance.resetCharacters();
        }
        characterObject.GetComponent<CharacterAnimation>().changeSprite("Characters/" + name + "/" + sprite);
    }

    public void hideCharacter()
    {
        if (!onScene)
        {
            return;
        }
        DialogueManager.instance.charactersOnScene[this].GetComponent<CharacterAnimation>().hideCharacter();
        DialogueManager.instance.charactersOnScene.Remove(this);
        onScene = false;
        CharacterManager.instance.numberOfCharactersOnScene--;
    }
}
