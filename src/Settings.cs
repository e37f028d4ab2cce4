/*
 * Keeps one shared Settings object, created on the first call to instance(). It is read from
 * settings.dat when that file exists and uses the field defaults otherwise. Later calls return the
 * same object, and changes reach the disk only when saveSettings writes the whole object back.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Player settings, read once from the persistent data path and written back by saveSettings.
/// Also remembers every CG and background shown.
/// </summary>
[System.Serializable]
public class Settings
{
    public enum lang { ru, en }

    public lang currentLanguage = lang.ru;
    public float vBGM = 1f;
    public float vSFX = 1f;
    public float textSpeed = 0.5f;
    public List<string> openedCG = new List<string>();

    private static Settings _instance;

    private static string path
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "settings.dat");
        }
    }

    public static Settings instance()
    {
        if (_instance == null)
        {
            _instance = new Settings();
            if (File.Exists(path))
            {
                using (FileStream file = File.OpenRead(path))
                {
                    // When the file exists, its contents replace the defaults completely.
                    _instance = (Settings)new BinaryFormatter().Deserialize(file);
                }
            }
        }
        return _instance;
    }

    public void addCG(string name)
    {
        // Adding a name twice has no effect, so openedCG holds each CG only once.
        if (!openedCG.Contains(name))
        {
            openedCG.Add(name);
        }
    }

    public void saveSettings()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        using (FileStream file = File.Create(path))
        {
            new BinaryFormatter().Serialize(file, this);
        }
    }
}
