/*
 * Holds the script command markers as shared static strings, filled in for one language by
 * initializeRus or initializeEng.
 */
using UnityEngine;

public static class Commands {
    /// <summary>
    /// Every field stays null until one of the two initializers runs, so the initializer must be
    /// called before these are read.
    /// </summary>
    public static string music;
    public static string sound;
    public static string bg;
    public static string cg;
    public static string hideCg;
    public static string sprite;
    public static string hide;
    public static string stay;
    public static string hideInside;
    public static string numberInside;
    public static string pause;
    public static string shakeHor;
    public static string shakeVert;
    public static string zoom;

    /// <summary>
    /// Sets the Russian markers, replacing whatever either initializer set before.
    /// </summary>
    public static void initializeRus()
    {
        music = "!музыка.";
        sound = "!звук.";
        bg = "!бг.";
        cg = "!цг.";
        hideCg = "!убратьцг";
        sprite = "!спрайт.";
        hide = "!убрать.";
        stay = "!оставить.";
        // Only hideInside and numberInside start with '*'; all the other markers start with '!'.
        hideInside = "*убрать";
        numberInside = "*номер.";
        pause = "!пауза.";
        shakeHor = "!тряскагор";
        shakeVert = "!тряскаверт";
        zoom = "!зум.";
    }

    /// <summary>
    /// Sets the English markers; each field here matches a Russian one set above.
    /// </summary>
    public static void initializeEng()
    {
        music = "!music.";
        sound = "!sound.";
        bg = "!bg.";
        cg = "!cg.";
        // hideCg, hideInside, shakeHor and shakeVert end without the trailing '.', unlike the
        // other markers.
        hideCg = "!hidecg";
        sprite = "!sprite.";
        hide = "!hide.";
        stay = "!stay.";
        hideInside = "*hide";
        numberInside = "*number.";
        pause = "!pause.";
        shakeHor = "!shakehor";
        shakeVert = "!shakevert";
        zoom = "!zoom.";
    }
}
