using System;
using UnityEngine;

namespace Assets.MyScripts.Controllers.Indicator
{
    /// <summary>
    /// The player's marker on the map. It swims from the button it stands on to the newly opened
    /// level and then reports the arrival.
    /// </summary>
    public class MermaidIndicator : MonoBehaviour
    {
        [SerializeField] private float _speed = 400f;

        private bool _isMoving;
        private Vector3 _target;
        private Action _callback;

        public bool GetMovingState()
        {
            return _isMoving;
        }

        public void StartMove(Vector3 localTarget, Action callback)
        {
            _target = localTarget;
            _callback = callback;
            _isMoving = true;
        }

        private void Update()
        {
            if (!_isMoving)
            {
                return;
            }

            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _target, _speed * Time.deltaTime);
            if (transform.localPosition == _target)
            {
                _isMoving = false;
                Action callback = _callback;
                _callback = null;
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
}

// TreasureWindow imports this namespace; the marker's users import the one above.
namespace Mermaid
{
}
