/*
 * Lets the player pick up and drop objects with the E key. PickUp casts a ray through the screen
 * center of the main camera. If it hits a rigidbody lighter than maxPickupMass within
 * maxPickupDistance, it parents that object to this transform and makes it kinematic without
 * gravity. Drop restores the object's original parent and physics.
 */
using UnityEngine;

public class PickupObjectController : MonoBehaviour
{
    public float maxPickupMass = 10f;
    public float maxPickupDistance = 5f;

	private bool _isCarrying;
	private GameObject _carriedObject;
	private Transform _originalParent;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if (_isCarrying)
        {
            Carry();
            if (Input.GetKeyDown(KeyCode.E))
            {
                Drop();
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.E))
            {
                PickUp();
            }
        }
	}

    private void Carry()
    {
    }
    
    private void PickUp()
    {
        int w = Screen.width/2;
        int h = Screen.height/2;
        var screenRay = Camera.main.ScreenPointToRay(new Vector3(w,h));

        RaycastHit hit;
        if (Physics.Raycast(screenRay, out hit))
        {
            if (hit.distance < maxPickupDistance)
            {
                // check for a rigidbody
                Rigidbody rb = hit.collider.GetComponent<Rigidbody>();
                // Hits whose collider object has no Rigidbody are ignored. The comparison is
                // strict, so a mass of exactly 10 is rejected.
                if (rb != null && rb.mass < maxPickupMass)
                {
                    _isCarrying = true;
                    _carriedObject = rb.gameObject;
                    rb.useGravity = false;
                    _originalParent = rb.transform.parent;
                    rb.transform.parent = this.transform;
                    rb.isKinematic = true;
                }
            }
        }
    }
    
    private void Drop()
    {
        // If the carried object was destroyed, this is skipped, but the flag and reference are
        // still cleared below so E can pick up again.
        if (_carriedObject != null)
        {
            _carriedObject.transform.parent = _originalParent;
            _carriedObject.GetComponent<Rigidbody>().useGravity = true;
            _carriedObject.GetComponent<Rigidbody>().isKinematic = false;
        }

        _isCarrying = false;
        _carriedObject = null;
    }
}
