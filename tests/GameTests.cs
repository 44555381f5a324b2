using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using Xunit;
using static UnityEngine.Engine;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job in the start's scenes, run frame by frame.
/// </summary>
public class GameTests
{
    private static readonly string Completed = GameController.LAST_LEVEL_COMPLETED_KEY;
    /// <summary>
    /// The colour a matched card ends at, and the start colour of the painted quad.
    /// </summary>
    private static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f);
    /// <summary>
    /// xUnit builds a new instance per test, so each test reads only its own output.
    /// </summary>
    private readonly StringWriter _output = new StringWriter();

    public GameTests()
    {
        // Reset runs before the scenes are registered and Menu is loaded, so nothing from an
        // earlier test survives into the new one.
        Reset();
        Console.SetOut(_output);
        Scenes.Register();
        PlayerPrefs.DeleteKey(Completed);
        // The event is static and outlives scenes and tests, so a handler added by an earlier test
        // would still fire here.
        LevelProgressController.targetRemoved = null;
        Load("Menu");
    }

    private static void Load(string scene)
    {
        SceneManager.LoadSceneAsync(scene);
        Frame();
        Frame();
    }

    private static string Scene() => SceneManager.GetActiveScene().name;

    private static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// First throws when no transform's object has that name, so a renamed scene object fails the
    /// test here.
    /// </summary>
    private static GameObject Named(string name) => Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == name).gameObject;

    /// <summary>
    /// Reads sharedMaterial, which after a renderer's material property is used is that renderer's
    /// own copy, so changes made through either are seen.
    /// </summary>
    private static Material Material(string name) => Named(name).GetComponent<Renderer>().sharedMaterial;

    [Theory]
    [InlineData("GameController", "StartNewGame")]
    [InlineData("CreditsController", "Play")]
    public void NewGameClearsProgressFadesAndStartsTheFirstLevel(string type, string method)
    {
        Load(type == "GameController" ? "Menu" : "Credits");
        // Progress is stored first so the test can show that starting a new game deletes it.
        PlayerPrefs.SetInt(Completed, 1);
        Scenes.Click(type, method);
        Run(1.4f);
        Assert.False(PlayerPrefs.HasKey(Completed));
        // At 1.4 seconds the fade must be nearly opaque while the scene has not yet been checked;
        // by 1.6 seconds Level1 must be active.
        Assert.True(Find<CameraFade>().overlay.alpha > 0.9f);
        Run(0.2f);
        Assert.Equal("Level1", Scene());
        Assert.Equal(0, PlayerPrefs.GetInt(GameController.LAST_LEVEL_STARTED_KEY));
        Assert.True(Find<PauseController>().interactable);
    }

    [Theory]
    [InlineData(0, "Level2")]
    [InlineData(-1, "Level1")]
    [InlineData(2, "Credits")]
    public void ContinueStartsTheLevelAfterTheLastCompleted(int completed, string level)
    {
        // -1 stands for no stored key: 0 completed leads to Level2, no key to Level1, and 2 to
        // Credits.
        if (completed >= 0)
        {
            PlayerPrefs.SetInt(Completed, completed);
        }
        Scenes.Click("GameController", "ResumeGame");
        Run(1.6f);
        Assert.Equal(level, Scene());
    }

    [Fact]
    public void RestartLoadsTheActiveLevelAgain()
    {
        Load("Level2");
        var progress = Find<LevelProgressController>();
        GameController.Restart();
        Run(1.6f);
        Assert.Equal("Level2", Scene());
        // The controller from before the restart must read as false, having been destroyed by the
        // reload, while a new one exists.
        Assert.False(progress);
        Assert.True(Find<LevelProgressController>());
    }

    [Fact]
    public void EscapePausesAndResumesOnlyInAStartedLevel()
    {
        var pause = Find<PauseController>();
        var canvas = pause.GetComponentInChildren<CanvasGroup>(true);
        // In Menu no level has started, so Escape must leave the pause canvas hidden.
        Press(KeyCode.Escape);
        Assert.False(canvas.gameObject.activeSelf);
        Scenes.Click("GameController", "StartNewGame");
        Run(1.6f);
        Press(KeyCode.Escape);
        Assert.True(canvas.gameObject.activeSelf);
        // While paused the camera ignores the mouse, and the canvas reaches full alpha within 0.6
        // seconds.
        Assert.False(Find<CameraMouseOrbit>().interactable);
        Run(0.6f);
        Assert.Equal(1f, canvas.alpha);
        Press(KeyCode.Escape);
        Assert.True(Find<CameraMouseOrbit>().interactable);
        Run(0.6f);
        Assert.False(canvas.gameObject.activeSelf);
        Press(KeyCode.Escape);
        var orbit = Find<CameraMouseOrbit>();
        // The pause controller and canvas found in Menu are still used after two scene loads;
        // restarting from a pause must hide the canvas, destroy the old orbit and reload Level1.
        pause.Restart();
        Run(2.2f);
        Assert.False(canvas.gameObject.activeSelf);
        Assert.False(orbit);
        Assert.Equal("Level1", Scene());
    }

    [Fact]
    public void FadeOutReachesFullBlackOverTheGivenTime()
    {
        Find<CameraFade>().FadeOut(2f);
        Run(1f);
        Assert.InRange(Find<CameraFade>().overlay.alpha, 0.5f, 0.9f);
        Run(1.02f);
        // The extra 0.02 seconds takes the run just past the two-second fade.
        Assert.Equal(1f, Find<CameraFade>().overlay.alpha);
    }

    [Theory]
    [InlineData(-1, 0, "Level2")]
    [InlineData(1, 1, "Credits")]
    public void CompletingALevelStoresItPaintsEverythingAndStartsTheNext(int completed, int stored, string next)
    {
        Load("Level1");
        // Level index 0 is marked as started; with nothing completed the stored value becomes 0,
        // but with 1 already stored it stays 1, so a lower index never overwrites a higher one.
        PlayerPrefs.SetInt(GameController.LAST_LEVEL_STARTED_KEY, 0);
        if (completed >= 0)
        {
            PlayerPrefs.SetInt(Completed, completed);
        }
        var orbit = Find<CameraMouseOrbit>();
        // Both pieces are hidden and two removals registered, which completes the level directly.
        Named("RedPiece").SetActive(false);
        Named("BluePiece").SetActive(false);
        Find<LevelProgressController>().RegisterTargetRemoved();
        Find<LevelProgressController>().RegisterTargetRemoved();
        Frame();
        Assert.Equal(stored, PlayerPrefs.GetInt(Completed));
        // Right after completion the camera orbits by itself, slowly and without mouse control; by
        // 2.1 seconds its speed has reached 20.
        Assert.True(orbit.autoMovement && !orbit.interactable && orbit.autoSpeedX < 1f);
        Run(2.1f);
        Assert.Equal(20f, orbit.autoSpeedX);
        Run(3.5f);
        Assert.Equal(2f, Find<Bloom>().settings.intensity);
        // After 5.6 seconds bloom is at 2, every mesh renderer glows fully and the fade is nearly
        // black; 0.6 seconds later the next scene is active.
        Assert.All(Object.FindObjectsOfType<MeshRenderer>(), r => Assert.Equal(1f, r.sharedMaterial.GetFloat("_Emission")));
        Assert.True(Find<CameraFade>().overlay.alpha > 0.95f);
        Run(0.6f);
        Assert.Equal(next, Scene());
    }

    [Fact]
    public void MusicIsKeptAcrossSceneLoads()
    {
        var music = Find<MusicController>();
        Load("Credits");
        // The music object found in Menu must be the very same instance after Credits loads.
        Assert.Same(music, Find<MusicController>());
    }

    [Fact]
    public void MatchingAPieceHidesItAndFadesItsCardsToTheUsedColour()
    {
        Load("Level1");
        GameObject piece = Named("RedPiece");
        int removals = 0;
        LevelProgressController.targetRemoved += () => removals++;
        // After turning the camera 30 degrees, the piece must vanish within 30 frames, with one
        // removal and a chime logged.
        MoveMouse(30f, 0f);
        for (int i = 0; i < 30 && piece.activeSelf; i++)
        {
            Frame();
        }
        Assert.False(piece.activeSelf);
        Assert.Equal(1, removals);
        Assert.Contains("Sound: chime", _output.ToString());
        Run(0.5f);
        // Half a second into the card fade the green channel lies between 0.1 and 0.45; just over
        // a second in it equals Grey.
        Assert.InRange(Material("RedCard").GetColor("_Color").g, 0.1f, 0.45f);
        Run(0.52f);
        Assert.Equal(Grey.ToString(), Material("RedCard").GetColor("_Color").ToString());
    }

    [Theory]
    [InlineData("one corner hidden", false)]
    [InlineData("off screen", false)]
    [InlineData("overhang", false)]
    [InlineData("other colour", false)]
    public void APieceStaysUnlessItExactlyCoversCardsOfItsColour(string change, bool removed)
    {
        // Every case breaks one condition of a match, and each must leave the piece in place.
        Load("Level1");
        Transform crate = Named("Crate").transform, card = Named("RedCard").transform;
        GameObject piece = Named("RedPiece");
        switch (change)
        {
            case "one corner hidden":
                // Moved and shrunk so that the crate hides one corner.
                crate.position = new Vector3(-1.25f, 0.4f, -1.73f);
                crate.localScale = new Vector3(0.4f, 0.4f, 1f);
                break;
            case "off screen":
                // A 10-degree view pushes the cards outside the viewport.
                Camera.main.fieldOfView = 10f;
                break;
            case "overhang":
                // With the wall off and the card at full scale, the card reaches beyond the piece.
                Named("Wall").SetActive(false);
                card.localScale = Vector3.one;
                break;
            case "other colour":
                Material("RedCard").SetColor("_Color", Color.green);
                break;
        }
        MoveMouse(30f, 0f);
        Run(0.6f);
        Assert.Equal(!removed, piece.activeSelf);
    }

    [Fact]
    public void APieceWithoutColourIsTurnedOffWithAWarning()
    {
        GameObject piece = Scenes.Quad("Plain", Color.red, Vector3.zero, 1f);
        // A fresh material has no properties, so HasProperty finds no colour.
        piece.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        var target = piece.AddComponent<TargetObject>();
        Frame();
        Assert.Contains("Warning", _output.ToString());
        Assert.False(target.enabled);
    }

    [Fact]
    public void ANextColourReferencePulsesAndGivesItsColourToTheCards()
    {
        Load("Level2");
        GameObject reference = Named("NextColour"), piece = Named("YellowPiece");
        Material glow = Material("NextColour");
        // The reference's particle shape must use the reference's own renderer.
        Assert.Same(reference.GetComponent<Renderer>(), reference.transform.GetComponentInChildren<ParticleSystem>(true).shape.meshRenderer);
        // The glow stays at 0 until about 1.9 seconds, then rises into the ranges checked at 2.5
        // and 3.2 seconds.
        Run(1.9f);
        Assert.Equal(0f, glow.GetFloat("_Emission"));
        Run(0.6f);
        Assert.InRange(glow.GetFloat("_Emission"), 0.05f, 0.3f);
        Run(0.7f);
        Assert.InRange(glow.GetFloat("_Emission"), 0.2f, 0.29f);
        MoveMouse(30f, 0f);
        // Waits until the glow gains a red channel; the piece must still be visible then and
        // disappear, with the reference, within 0.45 seconds.
        for (int i = 0; i < 30 && glow.GetColor("_Color").r == 0f; i++)
        {
            Frame();
        }
        Assert.True(piece.activeSelf);
        Run(0.45f);
        Assert.False(piece.activeSelf || reference.activeSelf);
        Assert.Equal(Color.yellow.ToString(), glow.GetColor("_Color").ToString());
        Run(1.02f);
        // The cards named YellowCard must end green, not yellow.
        Assert.Equal(Color.green.ToString(), Material("YellowCard").GetColor("_Color").ToString());
    }

    [Theory]
    [InlineData(true, 2.5f)]
    [InlineData(true, 0f)]
    [InlineData(false, 0f)]
    public void TutorialHintsFadeInAndOutWithTheRemovals(bool secondHint, float wait)
    {
        Load("Level1");
        // A second load of Level1 must leave exactly one handler on the static event, so the
        // destroyed scene's tutorial is no longer subscribed.
        Load("Level1");
        Assert.Single(LevelProgressController.targetRemoved.GetInvocationList());
        var tutorial = Find<TutorialController>();
        Text first = tutorial.text1, second = tutorial.text2;
        // Null tests a tutorial with a single hint.
        tutorial.text2 = secondHint ? second : null;
        // The first hint is still invisible at 2.9 seconds and fully shown by 4.05 seconds.
        Run(2.9f);
        Assert.Equal(0f, first.color.a);
        Run(1.15f);
        Assert.Equal(1f, first.color.a);
        Find<LevelProgressController>().RegisterTargetRemoved();
        Run(1.52f);
        Assert.Equal(0f, first.color.a);
        Assert.Equal(secondHint, second.gameObject.activeSelf);
        if (secondHint)
        {
            Run(wait);
            // With no wait the second hint is still at alpha 0; after 2.5 seconds it is fully
            // shown.
            Assert.Equal(wait > 0 ? 1f : 0f, second.color.a);
            Find<LevelProgressController>().RegisterTargetRemoved();
            Run(1.52f);
            Assert.Equal(0f, second.color.a);
            Run(1.5f);
            Assert.Equal(0f, second.color.a);
        }
        // After its last hint the tutorial must have left the event with no handlers, whether it
        // had one hint or two.
        Assert.Null(LevelProgressController.targetRemoved);
    }

    [Fact]
    public void TheCameraOrbitsByMouseWhileInteractableAndByItselfInAutoMovement()
    {
        Load("Level1");
        var orbit = Find<CameraMouseOrbit>();
        MoveMouse(90f, 0f);
        // Turning 90 degrees by mouse puts the camera four units along negative x; with
        // interactable off the same move is ignored.
        Assert.Equal("(-4.00, 0.00, 0.00)", orbit.transform.position.ToString());
        orbit.interactable = false;
        MoveMouse(90f, 0f);
        Assert.Equal("(-4.00, 0.00, 0.00)", orbit.transform.position.ToString());
        orbit.autoMovement = true;
        orbit.autoSpeedX = 90f;
        orbit.autoSpeedY = 45f;
        orbit.autoSpeedDistance = 1f;
        Run(1f);
        // One second of auto movement turns 90 degrees, rises 45 degrees and adds 1 to the
        // distance: 4 + 1 = 5, and 5 × 0.7071 ≈ 3.54 for both y and z.
        Assert.Equal("(0.00, 3.54, 3.54)", orbit.transform.position.ToString());
    }

    [Theory]
    [InlineData(1f, 5f, true)]
    [InlineData(10f, 5f, false)]
    [InlineData(1f, 1f, false)]
    public void EPicksUpALightNearObjectAndDropsIt(float mass, float reach, bool carried)
    {
        Load("Level1");
        GameObject crate = Named("Crate");
        var body = crate.GetComponent<Rigidbody>();
        body.mass = mass;
        Find<PickupObjectController>().maxPickupDistance = reach;
        MoveMouse(180f, 0f);
        Press(KeyCode.E);
        // A carried crate hangs from the camera, kinematic and without gravity.
        Assert.Equal(carried, crate.transform.parent == Camera.main.transform && body.isKinematic && !body.useGravity);
        MoveMouse(90f, 0f);
        // A carried crate follows the camera's further 90-degree turn to (2.5, 0, 0); a crate left
        // behind stays at (0, 0, 2.5).
        Assert.Equal(carried ? "(2.50, 0.00, 0.00)" : "(0.00, 0.00, 2.50)", crate.transform.position.ToString());
        Press(KeyCode.E);
        // A second E leaves the crate unparented with gravity on and kinematic off, whether or not
        // it was carried.
        Assert.True(crate.transform.parent == null && body.useGravity && !body.isKinematic);
    }

    [Fact]
    public void PaintingColoursOneVertexAFrameThenMovesTheColourToTheMaterial()
    {
        GameObject quad = Scenes.Quad("Paint", Grey, Vector3.zero, 1f);
        var paintable = quad.AddComponent<PaintableObject>();
        paintable.Init();
        // The vertex colours take twice each channel of the paint, 0.4 becoming 0.8, and one more
        // vertex takes it each frame.
        paintable.Paint(new Color(0.4f, 0.2f, 0.1f));
        Mesh mesh = quad.GetComponent<MeshFilter>().mesh;
        Frame();
        int painted = mesh.colors.Count(c => c.r == 0.8f && c.g == 0.4f && c.b == 0.2f);
        Frame();
        Assert.Equal(painted + 1, mesh.colors.Count(c => c.r == 0.8f && c.g == 0.4f && c.b == 0.2f));
        Run(0.1f);
        // After 0.1 seconds every vertex is white again and the material holds the paint colour
        // itself.
        Assert.All(mesh.colors, c => Assert.Equal(Color.white.ToString(), c.ToString()));
        Assert.Equal("(0.40, 0.20, 0.10)", quad.GetComponent<Renderer>().sharedMaterial.GetColor("_Color").ToString());
    }

    [Fact]
    public void PointCloudsHoldOneParticlePerUniquePointAndLogTheTotalOnce()
    {
        Load("Level1");
        GameObject cloud = Named("Cloud");
        // The cloud's own renderer is turned off.
        Assert.False(cloud.GetComponent<Renderer>().enabled);
        GameObject small = Scenes.Quad("SmallCloud", Color.white, Vector3.one, 1f);
        small.AddComponent<PointCloud>();
        Run(1.1f);
        // Splitting on the message gives two parts only if the total is logged exactly once.
        Assert.Equal(2, _output.ToString().Split("Global number of particles").Length);
        var particles = new ParticleSystem.Particle[100];
        // A quad has four distinct vertices, so it gives four particles.
        Assert.Equal(4, small.GetComponent<ParticleSystem>().GetParticles(particles));
        int count = cloud.GetComponent<ParticleSystem>().GetParticles(particles);
        // The scene's cloud holds 64 particles, includes every vertex of its mesh, and all points
        // stay within half a unit in x and y and at z = 0.
        Assert.Equal(4 + 2 * 30, count);
        Vector3[] points = particles.Take(count).Select(p => p.position).ToArray();
        Assert.All(cloud.GetComponent<MeshFilter>().mesh.vertices, v => Assert.Contains(v, points));
        Assert.All(points, p => Assert.True(Math.Abs(p.x) <= 0.5f && Math.Abs(p.y) <= 0.5f && p.z == 0f));
    }
}
