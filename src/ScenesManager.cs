/*
 * Restart reloads the active scene by name after requesting an asynchronous unload of it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScenesManager : MonoBehaviour
{
    public static void Restart()
    {
        SceneManager.UnloadSceneAsync( SceneManager.GetActiveScene() );//операция очистки сцены
        SceneManager.LoadScene( SceneManager.GetActiveScene().name );
    }
}
