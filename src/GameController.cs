using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    public SceneField[] levels;

    /// <summary>
    /// Both PlayerPrefs keys store indices into levels, not scene names.
    /// </summary>
    public static String LAST_LEVEL_STARTED_KEY = "Empty::LastLevelStarted";
    public static String LAST_LEVEL_COMPLETED_KEY = "Empty::LastLevelCompleted";

    /// <summary>
    /// Static copy so static methods can reach the list; it is only set once Start has run.
    /// </summary>
    private static SceneField[] _levels;

    private void Start()
    {
        // Keeps this object across scene loads.
        DontDestroyOnLoad(this);
        _levels = levels;
    }

    public virtual void StartNewGame()
    {
        StartFirstLevel();
    }
    
    // start the first level and reset the progress
    public static void StartFirstLevel()
    {
        if (_levels.Length <= 0)
        {
            Debug.LogError("No levels provided to the GameController component");
            return;
        }

        // With no completed key, StartNextLevel falls back to the first level.
        PlayerPrefs.DeleteKey(LAST_LEVEL_COMPLETED_KEY);
        StartScene(_levels[0]);
    }

    // start the next level after the last completed one
    public static void StartNextLevel()
    {
        if (_levels == null)
        {
            return;
        }

        if (PlayerPrefs.HasKey(LAST_LEVEL_COMPLETED_KEY))
        {
            // The stored value is the index of the completed level, so the next level is that
            // index plus one; after the final level it stays the final one.
            int nextLevel = PlayerPrefs.GetInt(LAST_LEVEL_COMPLETED_KEY);
            StartScene(_levels[Math.Min(nextLevel+1, _levels.Length-1)]);
        }
        else
        {
            StartFirstLevel();
        }
    }

    // restart the current level
    public static void Restart()
    {
        string curLevel = SceneManager.GetActiveScene().name;
        for (int i=0; i < _levels.Length; i++)
        {
            // Matches by scene name, so each level needs a distinct name.
            if (_levels[i].SceneName.Equals(curLevel))
            {
                StartScene(_levels[i]);
            }
        }
    }

    public virtual void ResumeGame()
    {
        StartNextLevel();
    }

    // actually start the scene
    private static void StartScene(SceneField scene)
    {
        PauseController pc = FindObjectOfType<PauseController>();
        if (pc != null)
        {
            pc.interactable = true;
        }

        // keep the last started level
        PlayerPrefs.SetInt(LAST_LEVEL_STARTED_KEY, Array.IndexOf(_levels, scene));
        
		// Fade to black
        var screenFade = FindObjectOfType<CameraFade>();
        if (screenFade != null)
        {
            screenFade.FadeOut(1.5f);
        }
        else
        {
            Debug.LogError("Can't find CameraFade.");
        }

        // Loading waits for the 1.5 s fade, so the switch happens on a black screen.
        DOVirtual.DelayedCall(1.5f, () =>
                              {
                                  SceneManager.LoadSceneAsync(scene);
                              });
    }
}
