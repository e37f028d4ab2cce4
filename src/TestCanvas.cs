using UnityEngine;

/// <summary>
/// Debug jumps to a line of the script.
/// </summary>
public class TestCanvas : MonoBehaviour
{
    public static TestCanvas instance = null;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Makes the 0-based script line the current one and shows it.
    /// </summary>
    public void jumpToLine(int line)
    {
        DialogueManager.instance.nextLine = line - 1;
        DialogueManager.instance.processLine(true);
    }
}
