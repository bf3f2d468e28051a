using UnityEngine;

/// <summary>
/// A bomb thrown by the octopus at a fish. When it lands the fish takes the bomb's colour and
/// becomes an echinus with the given moves, and the field's BombTossCounter goes down.
/// </summary>
public class BombToss : BaseItem
{
    private const float FLIGHT_TIME = 0.5f;

    public Fish target;

    private int _moves;
    private ItemType _type;
    private Vector3 _from;
    private float _timer;
    private bool _isFlying;

    public void SetTarget(Fish fish, int moves, ItemType type)
    {
        target = fish;
        _moves = moves;
        _type = type;
        _from = transform.localPosition;
        _timer = 0f;
        _isFlying = true;
    }

    private void Update()
    {
        if (!_isFlying)
        {
            return;
        }
        _timer += Time.deltaTime;
        Vector3 to = GetLocalPosition(target.Coords);
        to.z = _from.z;
        transform.localPosition = Vector3.Lerp(_from, to, Mathf.Clamp01(_timer / FLIGHT_TIME));
        if (_timer >= FLIGHT_TIME)
        {
            _isFlying = false;
            target.Type = _type;
            target.SetEchinusState(_moves);
            gameObject.SetActive(false);
            MyFieldController.BombTossCounter--;
        }
    }
}
