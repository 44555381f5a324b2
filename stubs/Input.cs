// Stand-in for the Unity engine's Time, Input, PlayerPrefs, Debug, audio, coroutine waits and the
// UI's CanvasGroup. Input is set by the host for one frame; sound is only printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
}

public enum KeyCode
{
    /// <summary>
    /// Only two keys exist here; Unity's KeyCode names every key.
    /// </summary>
    E,
    Escape
}

public static class Input
{
    internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
    internal static float _mouseX;
    internal static float _mouseY;

    public static bool backButtonLeavesApp { get; set; } = true;

    public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);

    /// <summary>
    /// Any other axis name gives 0 here, where Unity throws an ArgumentException for an axis that
    /// is not set up.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Mouse X" ? _mouseX : axisName == "Mouse Y" ? _mouseY : 0f;
}

/// <summary>
/// Kept in a small text file beside the program, so that progress survives a restart.
/// </summary>
public static class PlayerPrefs
{
    private static readonly string _path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

    private static Dictionary<string, int> Read()
    {
        return File.Exists(_path) ? File.ReadAllLines(_path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
    }

    private static void Write(Dictionary<string, int> values) => File.WriteAllLines(_path, values.Select(p => p.Key + "=" + p.Value));

    public static bool HasKey(string key) => Read().ContainsKey(key);

    public static int GetInt(string key) => Read().TryGetValue(key, out int value) ? value : 0;

    public static void SetInt(string key, int value)
    {
        Dictionary<string, int> values = Read();
        values[key] = value;
        Write(values);
    }

    public static void DeleteKey(string key)
    {
        Dictionary<string, int> values = Read();
        values.Remove(key);
        Write(values);
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);

    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

    public static void LogError(object message) => Console.WriteLine("Error: " + message);

    /// <summary>
    /// Draws nothing here; Unity draws the line in the editor's Scene view.
    /// </summary>
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
    {
    }
}

public class AudioClip : Object
{
}

public class AudioSource : Behaviour
{
    public void PlayOneShot(AudioClip clip) => Console.WriteLine("Sound: " + clip.name);
}

public class WaitForSeconds
{
    internal readonly float _seconds;

    public WaitForSeconds(float seconds)
    {
        _seconds = seconds;
    }
}

public class WaitForEndOfFrame
{
}

public class CanvasGroup : Behaviour
{
    public float alpha = 1f;

    internal override string Describe() => " alpha " + alpha.ToString("0.00");
}
