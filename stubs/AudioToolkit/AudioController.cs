// Stand-in for ClockStone's Audio Toolkit (AudioController, AudioCategory, UIPlayAudiotoolkit):
// nothing is played; categories hold their volume.
using System.Collections.Generic;
using UnityEngine;

public class AudioCategory
{
    public float Volume = 1f;
}

public class AudioController : MonoBehaviour
{
    private static readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();

    public static void Play(string audioID)
    {
    }

    public static void PlayMusic(string audioID)
    {
    }

    public static void Stop(string audioID)
    {
    }

    public static AudioCategory GetCategory(string name)
    {
        AudioCategory _category;
        if (!categories.TryGetValue(name, out _category))
        {
            _category = new AudioCategory();
            categories[name] = _category;
        }
        return _category;
    }

    public static void PauseCategory(string categoryName, float fadeOut)
    {
    }

    public static void UnpauseCategory(string categoryName, float fadeIn)
    {
    }
}

/// <summary>A sound set on a UI object: Play plays it after its delay, Stop cancels and stops it.</summary>
public class UIPlayAudiotoolkit : MonoBehaviour
{
    public string audioID = "";
    public float delay = 0f;

    public void Play()
    {
        Invoke("PlayNow", delay);
    }

    public void Stop()
    {
        CancelInvoke("PlayNow");
        AudioController.Stop(audioID);
    }

    private void PlayNow()
    {
        AudioController.Play(audioID);
    }
}
