using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Flies a particle from a field cell to its goal on the goals panel; the goal's counter changes
/// when the particle lands.
/// </summary>
public class TaskParticlesController : MonoBehaviour
{
    private const float FLIGHT_TIME = 0.5f;

    public Transform FieldParent;

    private int _quantity;
    private float _scale = 1f;
    private int _flying;

    /// <summary>
    /// At most quantity particles fly at once; the ones over that land at once. The scale is the
    /// field camera's zoom.
    /// </summary>
    public void Init(int quantity, float scale)
    {
        _quantity = quantity;
        _scale = scale;
        _flying = 0;
    }

    public void EmmitParticle(ItemCoords coords, TaskType type, Vector3 targetPos, Action<TaskType> onLanded)
    {
        if (_flying >= _quantity)
        {
            onLanded(type);
            return;
        }
        StartCoroutine(Fly(coords, type, targetPos, onLanded));
    }

    private IEnumerator Fly(ItemCoords coords, TaskType type, Vector3 targetPos, Action<TaskType> onLanded)
    {
        _flying++;
        GameObject particle = new GameObject("TaskParticle_" + type);
        Transform particleTransform = particle.transform;
        particleTransform.parent = FieldParent;
        particleTransform.localPosition = new Vector3(coords.I * Constants.CELL_SIZE, -coords.J * Constants.CELL_SIZE, -5f);
        particleTransform.localScale = Vector3.one * _scale;
        Vector3 from = particleTransform.position;
        float timer = 0f;
        while (timer < FLIGHT_TIME)
        {
            timer += Time.deltaTime;
            particleTransform.position = Vector3.Lerp(from, targetPos, timer / FLIGHT_TIME);
            yield return null;
        }
        Destroy(particle);
        _flying--;
        onLanded(type);
    }
}
