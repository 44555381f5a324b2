// Stand-in for the Unity engine's meshes, materials, camera, physics and particles: the camera
// projects, Raycast hits the triangles of the colliders' meshes, and a particle system keeps its
// particles. Nothing is drawn and nothing is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Mesh : Object
{
    public Vector3[] vertices;
    public int[] triangles;
    public Color[] colors;
}

public class MeshFilter : Component
{
    public Mesh mesh;
}

public class Shader : Object
{
    /// <summary>
    /// Any name gives a new shader carrying that name in this stub, whereas Unity returns null for
    /// a shader it cannot find.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
}

/// <summary>
/// Named colour and float properties; a missing one reads as zero.
/// </summary>
public class Material : Object
{
    private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
    private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
    public Shader shader;

    public Material(Shader shader)
    {
        this.shader = shader;
    }

    public Material(Material source)
    {
        name = source.name;
        shader = source.shader;
        _colors = new Dictionary<string, Color>(source._colors);
        _floats = new Dictionary<string, float>(source._floats);
    }

    public bool HasProperty(string name) => _colors.ContainsKey(name) || _floats.ContainsKey(name);

    public Color GetColor(string name) => _colors.TryGetValue(name, out Color value) ? value : default;

    public void SetColor(string name, Color value) => _colors[name] = value;

    public float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;

    public void SetFloat(string name, float value) => _floats[name] = value;
}

public class Renderer : Behaviour
{
    public Material sharedMaterial;
    private Material _material;

    /// <summary>
    /// This renderer's own copy of the shared material, made on first use, as in Unity.
    /// </summary>
    public Material material
    {
        get
        {
            if (_material == null)
            {
                _material = sharedMaterial = new Material(sharedMaterial);
            }
            return _material;
        }
    }

    internal override string Describe()
    {
        string emission = sharedMaterial.HasProperty("_Emission") ? " emission " + sharedMaterial.GetFloat("_Emission").ToString("0.00") : "";
        return enabled ? " colour " + sharedMaterial.GetColor("_Color") + emission : " renderer off";
    }
}

public class MeshRenderer : Renderer
{
}

public class Collider : Behaviour
{
}

public class Rigidbody : Component
{
    public float mass = 1f;
    public bool useGravity = true;
    public bool isKinematic;
}

public static class Screen
{
    /// <summary>
    /// The screen size is fixed at 1280 by 720 here, whereas Unity reports the real window size.
    /// </summary>
    public static int width => 1280;
    public static int height => 720;
}

/// <summary>
/// A perspective camera; the viewport runs from (0, 0) at the bottom left to (1, 1).
/// </summary>
public class Camera : Behaviour
{
    public float fieldOfView = 60f;

    /// <summary>
    /// Gives the first enabled camera without looking at its tag, whereas Unity takes the first
    /// enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

    private float HalfHeight => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
    private float HalfWidth => HalfHeight * Screen.width / Screen.height;

    public Vector3 WorldToViewportPoint(Vector3 position)
    {
        Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        return new Vector3(0.5f + p.x / (2f * HalfWidth * p.z), 0.5f + p.y / (2f * HalfHeight * p.z), p.z);
    }

    public Ray ViewportPointToRay(Vector3 position)
    {
        var direction = new Vector3((position.x - 0.5f) * 2f * HalfWidth, (position.y - 0.5f) * 2f * HalfHeight, 1f);
        return new Ray(transform.position, transform.rotation * direction);
    }

    public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height));
}

public static class Physics
{
    /// <summary>
    /// The nearest hit of the ray with the triangles of each enabled collider's mesh.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
    {
        hitInfo = new RaycastHit { distance = maxDistance };
        foreach (Collider collider in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
        {
            // Every enabled collider is tested against its MeshFilter mesh whatever its kind, and
            // layers are ignored, whereas Unity uses each collider's own shape and the layer mask.
            Mesh mesh = collider.GetComponent<MeshFilter>().mesh;
            Vector3[] v = mesh.vertices.Select(collider.transform.TransformPoint).ToArray();
            for (int i = 0; i < mesh.triangles.Length; i += 3)
            {
                float distance = Intersect(ray, v[mesh.triangles[i]], v[mesh.triangles[i + 1]], v[mesh.triangles[i + 2]]);
                if (distance >= 0f && distance < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { distance = distance, collider = collider };
                }
            }
        }
        return hitInfo.collider != null;
    }

    private static float Intersect(Ray ray, Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3 edge1 = b - a, edge2 = c - a, p = Vector3.Cross(ray.direction, edge2), s = ray.origin - a;
        float det = Vector3.Dot(edge1, p);
        Vector3 q = Vector3.Cross(s, edge1);
        float u = Vector3.Dot(s, p) / det, v = Vector3.Dot(ray.direction, q) / det;
        return Math.Abs(det) < 1e-8f || u < 0f || v < 0f || u + v > 1f ? -1f : Vector3.Dot(edge2, q) / det;
    }
}

/// <summary>
/// Keeps its particles; nothing is drawn or moved.
/// </summary>
public class ParticleSystem : Component
{
    public float startSpeed = 5f;
    public float startLifetime = 5f;
    public int maxParticles = 1000;
    internal MeshRenderer _shapeRenderer;
    private Particle[] _particles = new Particle[0];

    public ShapeModule shape => new ShapeModule(this);

    public void Emit(int count)
    {
        // New particles sit at the origin, white and of size one, whereas Unity places them by the
        // shape module with the start speed and lifetime.
        var added = Enumerable.Repeat(new Particle { startSize = 1f, startColor = Color.white }, count);
        _particles = _particles.Concat(added).Take(maxParticles).ToArray();
    }

    public int GetParticles(Particle[] particles)
    {
        int count = Math.Min(particles.Length, _particles.Length);
        Array.Copy(_particles, particles, count);
        return count;
    }

    public void SetParticles(Particle[] particles, int size) => _particles = particles.Take(size).ToArray();

    /// <summary>
    /// Does nothing here, whereas Unity starts simulating and emitting.
    /// </summary>
    public void Play()
    {
    }

    internal override string Describe() => " particles " + _particles.Length;

    public struct Particle
    {
        public Vector3 position;
        public float startSize;
        public Color startColor;
    }

    public struct ShapeModule
    {
        private readonly ParticleSystem _system;

        internal ShapeModule(ParticleSystem system)
        {
            _system = system;
        }

        public MeshRenderer meshRenderer
        {
            get { return _system._shapeRenderer; }
            set { _system._shapeRenderer = value; }
        }
    }
}
