/*
 * Loads the scene named GameScene as soon as this object wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGame : MonoBehaviour
{
    void Awake()
    {
        SceneManager.LoadScene("GameScene");
    }
}
