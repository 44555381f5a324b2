using System;
using System.Collections.Generic;
using UnityEngine;

// Sample points off the mesh and assign them to particles.
// Uniform sample points with even sample density. Supports flat shading.
[RequireComponent(typeof(MeshFilter), typeof(ParticleSystem))]
public class PointCloud : MonoBehaviour
{
    static int globalParticleCount = 0;
    static int numObjectsToInitLeft = 0;

    Mesh mesh;
    /// <summary>
    /// A set, so a vertex shared by several triangles becomes one particle.
    /// </summary>
    HashSet<Vector3> uniquePoints;
    int numUniquePoints;

    ParticleSystem particleSystem;
    ParticleSystem.Particle[] particles;

    // Sample density is the number of points per vertex.
    public float sampleDensity = 1.0f;

    // If true, the density between all faces will be 
    // the same, despite triangle size. 
    // If false, the density will be constant per vertex.
    public bool sampleFacesByArea = true;

    private void Awake()
    {
        mesh = GetComponent<MeshFilter>().mesh;

        // Disable the old mesh renderer to show only the point cloud.
        MeshRenderer r = GetComponent<MeshRenderer>();
        if (r != null)
        {
            r.enabled = false;
        }

        // Create a set of unique points to reduce redundancy.
        uniquePoints = new HashSet<Vector3>();

        // First, add all the vertices to ensure complete coverage.
        foreach (Vector3 p in mesh.vertices)
        {
            uniquePoints.Add(p);
        }

        // Add random points within all triangles.
        int j = 0;
        // Triangles are read three indices at a time.
        while (j < mesh.triangles.Length)
        {
            // Vertices of a triangle
            Vector3 a = mesh.vertices[mesh.triangles[j++]];
            Vector3 b = mesh.vertices[mesh.triangles[j++]];
            Vector3 c = mesh.vertices[mesh.triangles[j++]];

            // Number of points to sample in triangle.
            int sampleCount = (int)sampleDensity;

            // Get the area of the triangle if the user wants.
            if (sampleFacesByArea)
            {
                float x = (a - b).magnitude;
                float y = (b - c).magnitude;
                float z = (c - a).magnitude;
                float s = (x + y + z) / 2;
                // Heron's formula: with sides 3, 4 and 5, s is 6 and the area is 6.
                float area = Mathf.Sqrt(s * (s - x) * (s - y) * (s - z));
                // A density of 2 on a triangle of area 0.4 gives 0 points, so small faces only
                // keep their vertices.
                sampleCount = (int)(sampleDensity * area);
            }

            // Add sample points on the triangle.
            for (int i = 0; i < sampleCount; i++)
            {
                float u, v;
                // Rejects pairs outside the lower triangle so the barycentric point stays inside
                // the face.
                do
                {
                    u = UnityEngine.Random.value;
                    v = UnityEngine.Random.value;
                }
                while (u + v > 1);
                Vector3 p = u * a + v * b + (1 - (u + v)) * c;
                uniquePoints.Add(p);
            }
        }

        numUniquePoints = uniquePoints.Count;
        // The random delay spreads the set-up of several clouds over different frames.
        Invoke("Initialize", UnityEngine.Random.Range(0.2f, 1f));
    }

    void Initialize()
    {
        globalParticleCount += numUniquePoints;

        // The first caller counts all clouds, and each call then decrements, so the total is
        // logged once after the last one.
        if (numObjectsToInitLeft == 0)
        {
            numObjectsToInitLeft = FindObjectsOfType<PointCloud>().Length;
        }
        numObjectsToInitLeft--;
        if (numObjectsToInitLeft <= 0)
        {
            Debug.Log("Global number of particles: " + globalParticleCount);
        }

        particleSystem = GetComponent<ParticleSystem>();
        // Zero speed and an endless lifetime keep each particle fixed at its sampled point.
        particleSystem.startSpeed = 0;
        particleSystem.startLifetime = float.MaxValue;

        // To target an existing particle array, you need to first set the particle 
        // array size to the size of your point set, otherwise you will 
        // run into an "index out of range" error. Once set you can get and set the 
        // particle list as required.

        particleSystem.maxParticles = numUniquePoints;

        particles = new ParticleSystem.Particle[numUniquePoints];

        // Emit the correct number of particles.
        particleSystem.Emit(numUniquePoints);

        // Get the particle list.
        particleSystem.GetParticles(particles);

        // The particle system needs to be re-started after getting the particle list.
        particleSystem.Play();

        int i = 0;
        foreach (Vector3 p in uniquePoints)
        {
            particles[i].position = p;
            // Divides by the x scale so particles keep a roughly constant world size under uniform
            // scaling.
            particles[i].startSize = 0.1f / transform.localScale.x;
            // Each particle's colour is tinted with a random blue-violet hue.
            particles[i].startColor *= UnityEngine.Random.ColorHSV(0.6f, 0.7f, 0.8f, 1, 1, 1);
            if (UnityEngine.Random.value < 0.1f)
            {
            }


            i++;
        }

        particleSystem.SetParticles(particles, numUniquePoints);

        UpdateParticleSystem();
    }

    void UpdateParticleSystem()
    {



    }
}
