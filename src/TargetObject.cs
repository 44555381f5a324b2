using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Class needed to verify if the object shape was matched 
/// and to change the background color accordingly
/// </summary>
public class TargetObject: MonoBehaviour
{
    // This value means how often traverse all vertices, 
    // for example value = 1 means traverse all vertices, value = 2 - every second one and so on
    [Tooltip("Value of 1 means traverse all vertices, 2 - every second one and so on.")]
    private static int vertexTraversalStep = 2;

    // The threshold that defines what part of object needs to 
    // be occluded so that it is still considered to be completed
    private static float maxTargetOcclusion = 0.35f;    // 35%

    // Gameobject that defines the next color. Target represented by this GO 
    // will glow before transitioning to next color.
    public GameObject nextColorReference;

    // The last time object shape was verified
    private float _lastCheckTime;

    // Time between cheking if object has matched its shape
    public float timeBetweenChecks = 0.5f;

    private Mesh _mesh;
    private Vector3[] _verts;
    private Rect _viewport;
    private Color _color;
    private Material _material;
    private HashSet<Renderer> _backgroundRenderers;
    private bool _isActive = true;

    // GO that glows
    private GameObject _referenceParticleSystem;

    private Vector3 _currentVertex;
    private Vector3 _viewportPoint;
    private Vector3 _cameraPosition;
    private RaycastHit _hitInfo;
    private Ray _ray;

    static private Material _usedMaterial;
    static private LevelProgressController _levelProgressController;

    void Start()
    {
        _backgroundRenderers = new HashSet<Renderer>();
        // The instance mesh is read once, so later edits to the mesh are not seen by the occlusion
        // check.
        _mesh = GetComponent<MeshFilter>().mesh;
        _verts = _mesh.vertices;
        _viewport = new Rect(0, 0, 1, 1);
        // Accessing .material gives this renderer its own material instance, and background cards
        // are compared against its shader and colour.
        _material = GetComponent<Renderer>().material;

        if (!_material.HasProperty("_Color"))
        {
            Debug.LogWarning("This component requires a material with property '_Color'. Object: " + gameObject.name);
            this.enabled = false;
            return;
        }

        _color = _material.GetColor("_Color");
        
        // These statics are shared by every target and are filled by the first one to start; the
        // providers must exist in the scene by then.
        if (_usedMaterial == null)
        {
            UsedMaterialProvider prov = FindObjectOfType<UsedMaterialProvider>();
            _usedMaterial = prov.usedMaterial;
        }

        if (_levelProgressController == null)
        {
            _levelProgressController = FindObjectOfType<LevelProgressController>();
        }

        if (nextColorReference != null)
        {
            _referenceParticleSystem = Instantiate(Resources.Load("ReferenceParticleSystem") as GameObject);
            _referenceParticleSystem.transform.parent = nextColorReference.transform;
            _referenceParticleSystem.transform.position = Vector3.zero;

            ParticleSystem par = _referenceParticleSystem.GetComponent<ParticleSystem>();
            ParticleSystem.ShapeModule shape = par.shape;
            shape.meshRenderer = nextColorReference.GetComponent<Renderer>() as MeshRenderer;

            Material mat = nextColorReference.GetComponent<Renderer>().material;

            // The emission pulses between its current value and 0.3 forever after a 2 second
            // delay.
            Tweener tween = mat.DOFloat(0.3f, "_Emission", 1.0f).SetDelay(2.0f).SetEase(Ease.Flash).SetLoops(-1, LoopType.Yoyo);

            tween.OnStepComplete(() =>
            {
                // After each full up-and-down pair the tween restarts, so the 2 second delay runs
                // again between pulses.
                if (tween.CompletedLoops() % 2 == 0)
                {
                    tween.Restart();
                }
            });
        }
    }

    void Update()
    {
        if (!_isActive)
        {
            return;
        }

        if (Time.time - _lastCheckTime < timeBetweenChecks)
        {
            return;
        }

        _lastCheckTime = Time.time;

        // Turned off so rays from the camera pass through this object and hit whatever lies behind
        // it; it is turned back on below on every path.
        GetComponent<Collider>().enabled = false;
        _backgroundRenderers.Clear();

        Camera cam = Camera.main;
        _cameraPosition = Camera.main.transform.position;
        bool isUndecided = false, isOccluded = false, isMismatched = false;
        int occlusionCount = 0;
        float occlusionAmount = 0.0f;
        // With a step of 2 and 100 vertices, vertices 0, 2, ..., 98 are tested, so 50 samples.
        for (int i = 0; i < _verts.Length; i += vertexTraversalStep)
        {
            if (i >= _verts.Length)
            {
                break;
            }

            _currentVertex = transform.TransformPoint(_verts[i]);
            _viewportPoint = cam.WorldToViewportPoint(_currentVertex);

            bool pointOutsideViewport = !_viewport.Contains(_viewportPoint);
            // A vertex off screen cannot be judged, so the whole check fails this round.
            if (pointOutsideViewport)
            {
                isUndecided = true;

                Vector3 direction = _currentVertex - _cameraPosition;
                Debug.DrawRay(_cameraPosition, direction, Color.yellow, timeBetweenChecks);

                break;
            }

            // Cast a ray from the viewpoint straight forth, and see if it hits anything
            _ray = cam.ViewportPointToRay(_viewportPoint);
            bool doesRayHit = Physics.Raycast(_ray, out _hitInfo, 1000f);
            if (doesRayHit)
            {
                // The hit is nearer to the camera than the vertex, so something sits in front of
                // this part of the piece.
                if ((_currentVertex - _ray.origin).magnitude > _hitInfo.distance)
                {
                    occlusionCount += 1;
                    // The ratio is over the sampled vertices: with 100 vertices and a step of 2,
                    // 18 occluded samples of 50 pass 0.35.
                    occlusionAmount = (float)occlusionCount / ((_verts.Length - 1) / vertexTraversalStep + 1);

                    if (occlusionAmount > maxTargetOcclusion)
                    {
                        isOccluded = true;
                        break;
                    }
                }
                else
                {
                    Renderer rend = _hitInfo.transform.GetComponent<Renderer>();
                    // The ray hit something that is not a card 
                    if (rend == null)
                    {
                        isUndecided = true;

                        Debug.DrawRay(_ray.origin, _ray.direction * _hitInfo.distance, Color.yellow);

                        break;
                    }
                    else
                    {
                        // The ray hit card with another shader or another color
                        Material m = rend.material;
                        // A background card counts only when it shares this piece's shader and has
                        // a near-identical colour.
                        if (m.shader.name.Equals(_material.shader.name) && ColorsEqual(_color, m.GetColor("_Color")))
                        {
                            _backgroundRenderers.Add(rend);
                            Debug.DrawRay(_ray.origin, _ray.direction * _hitInfo.distance, Color.green, timeBetweenChecks);
                            continue;
                        }
                        else
                        {
                            Debug.DrawRay(_ray.origin, _ray.direction * _hitInfo.distance, Color.red, timeBetweenChecks);
                            isMismatched = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Nothing behind the vertex means the piece overhangs empty space.
                isMismatched = true;
                break;
            }
        }

        
        GetComponent<Collider>().enabled = true;

        // If all vertices are either occluded or shape is fully covered, 
        // remove the object from scene and make background of the same 
        // color as object
        if (!isUndecided && !isMismatched && !isOccluded)
        {
            // Set first so later Update calls stop checking while the colour tween is running.
            _isActive = false;
            ChangeBackgroundColor();

            if (_levelProgressController != null)
            {
                _levelProgressController.RegisterTargetRemoved();
            }
        }
    }

    /// <summary>
    /// Verify if colors are similar
    /// </summary>
    /// <param name="c1">Color #1</param>
    /// <param name="c2">Color #2</param>
    /// <param name="threshold">Threshold</param>
    private bool ColorsEqual(Color c1, Color c2, float threshold = 0.001f)
    {
        // Compares the squared RGB distance and ignores alpha: a difference of 0.03 in one channel
        // gives 0.0009, which still counts as equal.
        return (c1.r - c2.r) * (c1.r - c2.r) + (c1.g - c2.g) * (c1.g - c2.g) + (c1.b - c2.b) * (c1.b - c2.b) < threshold;
    }

    // Change background color
    private void ChangeBackgroundColor()
    {
        Material mat;
        if (nextColorReference == null)
        {
            mat = _usedMaterial;
            RemoveObject();
            ChangeBackgroundColorCore(mat.GetColor("_Color"));
        }
        else
        {
            mat = nextColorReference.GetComponent<Renderer>().material;
            // Stops the looping emission pulse before the fade-out so the two tweens do not fight.
            DOTween.Kill(mat);
            mat.DOFloat(0.0f, "_Emission", 0.3f).SetEase(Ease.Flash);

            Color nextColor = mat.GetColor("_Color");
            // The piece is hidden only after the reference has faded to this piece's colour; the
            // background takes on the reference's previous colour.
            mat.DOColor(_color, 0.4f).OnComplete(() =>
            {
                RemoveObject();
                ChangeBackgroundColorCore(nextColor);
                nextColorReference.SetActive(false);
            });
        }
    }

    // Change background color
    private void ChangeBackgroundColorCore(Color nextColor)
    {
        foreach (Renderer rend in _backgroundRenderers)
        {
            // Other pieces that were hit are not recoloured.
            if (rend.gameObject.GetComponent<TargetObject>() == null)
            {
                var material = rend.material;
                material.DOColor(nextColor, 1);
            }
        }
    }

    // Disable object
    private void RemoveObject()
    {
        this.enabled = false;
        this.gameObject.SetActive(false);
    }
}
