/*
 * Idle motion for the octopus mesh. While _isAnimated is set, a phase timer cycles through 0..2π
 * at 3 per second. The phase moves the object up and down and shifts the first eight mesh vertices
 * vertically, a quarter period ahead. Play and Stop toggle the motion. PrepareForceScale snapshots
 * the current vertices, and ForceScale multiplies that snapshot by a factor. Start must run first
 * to cache the mesh and the default positions.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;



public class OctopusAnimationHelper : MonoBehaviour
{
    private Transform _transform;
    private float _timer;
    [SerializeField]
    private bool _isAnimated;
    [SerializeField] private float _posFactor = 20f;

    private Vector2 _defaultDimensions;
    private const float _maxTimer = Mathf.PI*2f;
    private const float _morphDiff = Mathf.PI/2f;
    private const float _bombDiff = Mathf.PI/24f;

    private Mesh _mesh;
    private Vector3[] _defaultVerts;
    private Vector3[] _prescaledVerts;
    private Vector3 _defaultPosition;
    [SerializeField]
    private float _morphFactor = 8f;
    [SerializeField]
    private float _bombFactor = 5f;

    // Use this for initialization
    void Start()
    {
        _transform = GetComponent<Transform>();
        _mesh = GetComponent<MeshFilter>().sharedMesh;
        _defaultVerts = _mesh.vertices;
        _defaultPosition = _transform.localPosition;
    }

    public void Play()
    {
        _isAnimated = true;
    }

    public void Stop()
    {
        _isAnimated = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (_isAnimated)
        {
            if (_timer < _maxTimer)
            {
                // One cycle takes about 2.09 s (2π / 3).
                _timer += Time.deltaTime * 3f;
            }
            else
            {
                _timer = 0;
            }
            var vert = _mesh.vertices;

            // GetSinValue maps the sine into 0..1, so diff spans 0.._morphFactor and posValue
            // spans 0.._posFactor. At timer 0 with the defaults, posValue is 10 and diff is 8.
            var diff = GetSinValue(_timer + _morphDiff) * _morphFactor;
            var posValue = GetSinValue(_timer) * _posFactor;

            var bombMorph = GetSinValue(_timer + _bombDiff) * _bombFactor;

            // Only vertices 0 to 7 are moved, so the mesh needs at least eight vertices.
            for (int i = 0; i < 8; i++)
            {
                vert[i] = RefreshVertex(i, diff);
            }

            _mesh.vertices = vert;
            _transform.localPosition = _defaultPosition + new Vector3(0, posValue);

        }
    }

    private Vector3 RefreshVertex(int index, float meshMorph)
    {
        // The offset is applied to the stored default each frame rather than accumulated, so the
        // vertices do not drift.
        return _defaultVerts[index] + new Vector3(0, meshMorph);
    }

    private float GetSinValue(float value)
    {
        return 0.5f + 0.5f * Mathf.Sin(value);
    }

    public void PrepareForceScale()
    {
        _prescaledVerts = _mesh.vertices;
    }

    /// <summary>
    /// Needs PrepareForceScale first. Each call scales from the snapshot, so repeated calls do not
    /// compound; a factor of 0.5 halves each vertex's distance from the mesh origin.
    /// </summary>
    public void ForceScale(float factor)
    {
        var vert = _mesh.vertices;

        
        for (int i = 0; i < _mesh.vertices.Length; i++)
        {
            vert[i] = _prescaledVerts[i]*factor;
        }

        _mesh.vertices = vert;
    }
}
