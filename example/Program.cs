// The start: the engine's part and no more. It builds the scenes that the game names from the
// game's own components, loads Menu, and plays the commands read from standard input.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        // Filled first: a pending scene is built by looking its name up in Engine.scenes.
        Scenes.Register();
        SceneManager.LoadSceneAsync("Menu");
        // A waiting scene is built only at a frame's end, so the second frame is the first to
        // Start and Update Menu's behaviours.
        Engine.Frame();
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A blank line gives no words, so FirstOrDefault yields null and the help text is
            // printed.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Console.WriteLine("> " + line);
            switch (words.FirstOrDefault())
            {
                case "wait":
                    // Stops half a frame early to absorb rounding: wait 1 at 0.02 s a frame runs
                    // 50 frames.
                    Engine.Run(float.Parse(words[1]));
                    break;
                case "key":
                    Engine.Press(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "mouse":
                    Engine.MoveMouse(float.Parse(words[1]), float.Parse(words[2]));
                    break;
                case "click":
                    try
                    {
                        Scenes.Click(words[1], words[2]);
                    }
                    catch (Exception e)
                    {
                        // Invoke wraps the game's exception in a TargetInvocationException, and
                        // its inner exception holds the message.
                        Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
                    }
                    Engine.Frame();
                    break;
                case "look":
                    Console.WriteLine(Engine.Look());
                    break;
                default:
                    Console.WriteLine("Commands: wait SECONDS, key NAME, mouse DX DY, click TYPE METHOD, look");
                    break;
            }
        }
    }
}
