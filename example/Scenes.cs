// The scenes that the game names, built from the game's own components as Unity's scene files
// would hold them. Missing art is a plain quad with a coloured material.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;

public static class Scenes
{
    public static void Register()
    {
        Engine.scenes["Menu"] = Menu;
        Engine.scenes["Level1"] = Level1;
        Engine.scenes["Level2"] = Level2;
        Engine.scenes["Credits"] = Credits;
    }

    /// <summary>
    /// What a UI button does: calls a method on the active component of that type.
    /// </summary>
    public static void Click(string type, string method)
    {
        MonoBehaviour target = Object.FindObjectsOfType<MonoBehaviour>().First(b => b.GetType().Name == type);
        target.GetType().GetMethod(method).Invoke(target, null);
    }

    public static void Menu()
    {
        CameraRig();
        Label("Menu", "click GameController StartNewGame or ResumeGame");
        new GameObject("GameController").AddComponent<GameController>().levels = new[] { "Level1", "Level2", "Credits" }.Select(Level).ToArray();
        var pause = new GameObject("PauseController");
        pause.AddComponent<PauseController>();
        var pauseMenu = new GameObject("PauseMenu");
        pauseMenu.AddComponent<CanvasGroup>();
        pauseMenu.transform.parent = pause.transform;
        new GameObject("Music").AddComponent<MusicController>();
    }

    /// <summary>
    /// The red piece matches at 30 degrees, the blue one at -30.
    /// </summary>
    public static void Level1()
    {
        LevelBase();
        var tutorial = new GameObject("Tutorial").AddComponent<TutorialController>();
        tutorial.text1 = Label("Hint1", "Orbit until a piece covers cards of its colour");
        tutorial.text2 = Label("Hint2", "Escape pauses the game");
        tutorial.text2.gameObject.SetActive(false);
        Quad("RedCard", Color.red, new Vector3(2.1f, 0, 6), 3);
        Quad("BlueCard", new Color(0, 0, 1), new Vector3(-4.3f, -2.7f, 6), 3);
        Target("RedPiece", Color.red, Vector3.zero, 1);
        Target("BluePiece", new Color(0, 0, 1), new Vector3(0, -1, 0), 0.6f);
    }

    /// <summary>
    /// The yellow piece matches at 30 degrees and turns its card green; the green one then matches
    /// it at 15.
    /// </summary>
    public static void Level2()
    {
        LevelBase();
        Quad("YellowCard", Color.yellow, new Vector3(2.1f, 0, 6), 3);
        GameObject reference = Quad("NextColour", Color.green, new Vector3(-2.5f, 1.8f, 0), 0.4f);
        Target("YellowPiece", Color.yellow, Vector3.zero, 1).nextColorReference = reference;
        Target("GreenPiece", Color.green, new Vector3(0, 0, -1), 0.5f);
    }

    public static void Credits()
    {
        CameraRig();
        Label("Credits", "Thanks for playing! click CreditsController Play");
        new GameObject("CreditsController").AddComponent<CreditsController>();
    }

    /// <summary>
    /// The camera of every scene: it orbits a pivot at the origin and holds the fade overlay.
    /// </summary>
    public static GameObject CameraRig()
    {
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraMouseOrbit>().target = new GameObject("Pivot").transform;
        var overlay = new GameObject("Fade");
        overlay.transform.parent = camera.transform;
        camera.AddComponent<CameraFade>().overlay = overlay.AddComponent<CanvasGroup>();
        return camera;
    }

    /// <summary>
    /// Every level: the camera, the progress, a grey wall, a crate seen at 180 degrees and a cloud.
    /// </summary>
    private static void LevelBase()
    {
        GameObject camera = CameraRig();
        camera.AddComponent<Bloom>();
        camera.AddComponent<PickupObjectController>();
        var progress = new GameObject("LevelProgress").AddComponent<LevelProgressController>();
        progress.targetRemovedSounds = new[] { new AudioClip { name = "chime" } };
        var grey = new Color(0.5f, 0.5f, 0.5f);
        new GameObject("UsedMaterial").AddComponent<UsedMaterialProvider>().usedMaterial = Quad("Wall", grey, new Vector3(0, 0, 6.5f), 20).GetComponent<Renderer>().sharedMaterial;
        Quad("Crate", Color.white, new Vector3(0, 0, 2.5f), 1).AddComponent<Rigidbody>();
        GameObject cloud = Quad("Cloud", new Color(0.5f, 0.5f, 1), new Vector3(0, 3, 3), 2);
        cloud.SetActive(false);
        cloud.AddComponent<PointCloud>().sampleDensity = 60;
        cloud.SetActive(true);
    }

    /// <summary>
    /// Sets a SceneField's serialized name, as Unity's loader does.
    /// </summary>
    public static SceneField Level(string sceneName)
    {
        var field = new SceneField();
        typeof(SceneField).GetField("m_SceneName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(field, sceneName);
        return field;
    }

    public static GameObject Quad(string name, Color color, Vector3 position, float size)
    {
        GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        quad.name = name;
        quad.transform.position = position;
        quad.transform.localScale = new Vector3(size, size, 1);
        quad.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", color);
        return quad;
    }

    public static TargetObject Target(string name, Color color, Vector3 position, float size)
    {
        return Quad(name, color, position, size).AddComponent<TargetObject>();
    }

    public static Text Label(string name, string text)
    {
        var label = new GameObject(name).AddComponent<Text>();
        label.text = text;
        return label;
    }
}
