/*
 * Every frame, in edit mode as well, shifts _transform along X so that the combined horizontal
 * extent of the listed renderers is centered on the target renderer's extent.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AlignmentContainer : MonoBehaviour
{
    [SerializeField] private GameObject _target;
    [SerializeField] private Transform _transform;
    [SerializeField] private List<Renderer> _renderers = new List<Renderer>();

    private void Update()
    {
        var bounds = new Bounds();
        foreach(var renderer in _renderers)
        {
            // A default Bounds has zero extents, so the first renderer replaces it instead of
            // stretching the bounds out from the origin.
            if (bounds.extents == Vector3.zero)
            {
                bounds = renderer.bounds;
            }
            bounds.Encapsulate(renderer.bounds);
        }

        var targetBounds = _target.GetComponent<Renderer>().bounds;

        float rendererBoundsLeftMinX = (bounds.center - bounds.extents).x;
        float rendererBoundsRightMaxX = (bounds.center + bounds.extents).x;
        float targetLeftMinX = (targetBounds.center - targetBounds.extents).x;
        float targetRightMaxX = (targetBounds.center + targetBounds.extents).x;

        float leftSideError = targetLeftMinX - rendererBoundsLeftMinX;
        float rightSideError = targetRightMaxX - rendererBoundsRightMaxX;

        // Averaging the two edge gaps equals the difference between the two centers; for example,
        // gaps of 2 and 4 shift the transform right by 3.
        float avgError = (leftSideError + rightSideError) / 2;
        _transform.position = new Vector3(_transform.position.x + avgError, _transform.position.y, _transform.position.z);
    }
}
