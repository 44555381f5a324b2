// Stand-in for the Bloom image effect of Unity's Cinematic Effects, a part of the renderer: it keeps
// its settings and draws nothing.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects;

public class Bloom : MonoBehaviour
{
    public Settings settings;

    public struct Settings
    {
        public float intensity;
    }

    internal override string Describe() => " bloom " + settings.intensity.ToString("0.00");
}
