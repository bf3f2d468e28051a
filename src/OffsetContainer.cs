/*
 * Each frame, and also in the editor, moves this object's x to the target renderer's right bound
 * plus Offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OffsetContainer : MonoBehaviour
{
    public Transform TargetTransform;
    public Vector3 Offset;


    private Transform _transform;

	// Use this for initialization
	void Start ()
	{
	    _transform = GetComponent<Transform>();
	}
	
	// Update is called once per frame
	void Update () {
	    var bounds = TargetTransform.gameObject.GetComponent<Renderer>().bounds;
        // center + size/2 is bounds.max; center x 2, size x 4 and Offset x 0.5 give x 4.5.
        var posToSet = bounds.center + bounds.size/2 + Offset;
        _transform.position = new Vector3(posToSet.x, _transform.position.y, _transform.position.z);
	}
}
