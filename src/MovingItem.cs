/*
 * A field item that glides to a target cell and reports its arrival, plus the ItemsMoveController
 * that runs a batch of such moves and calls one callback when all have arrived. The controller is
 * used as Prepare, then AddItemToMove for each item, then StartMove. Move stores the target and
 * the controller, MoveUpdate steps the item each frame, and OnMoveFinished calls back into the
 * controller, which counts arrivals. While a batch is running, Prepare, AddItemToMove and
 * StartMove are ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MovingItem : BaseItem {

    protected Vector3 _localPosTarget;
    protected bool _isNeedMove;
    private ItemsMoveController _currentController;

    protected bool _destroyed;
    protected float _additionalSpeed;

    private Vector3 _guiTarget;
    private bool _isNeedMoveGUI;

    public MovingItem() : base() {

    }

    protected override void Start() {
        base.Start();
    }

    public virtual void Move(ItemCoords target, ItemsMoveController currentController) {

        _localPosTarget = GetLocalPosition(target);
        _isNeedMove = true;
        _currentController = currentController;
    }

    protected virtual void Update() {
        MoveUpdate();
    }

    private void MoveUpdate() {
        if (_isNeedMove) {

            Vector3 dist = _transform.localPosition - _localPosTarget;

            float distance = dist.magnitude;

            // Speed is 750 * (0.5 + _additionalSpeed) units per second. _additionalSpeed grows by
            // 3 per second until it reaches 1, so an item starts at 375 and reaches about 1125
            // after a third of a second.
            if (distance > 0) {
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _localPosTarget,
                    Time.deltaTime * 750f * (0.5f + _additionalSpeed));

                if (_additionalSpeed < 1f) {
                    _additionalSpeed += Time.deltaTime * 3f;
                }
            } else {
                _isNeedMove = false;
                OnMoveFinished();
            }
        }
    }

    protected virtual void OnMoveFinished() {
        // The boost is reset so the next move starts slow again.
        _additionalSpeed = 0f;
        _currentController.OnItemMoveFinihed();
    }

    /// <summary>
    /// Parks a pooled item, hidden, under the given parent and resets its state. Activate shows it
    /// again.
    /// </summary>
    public void Deactivate(Transform parent) {
        GetTransform();
        _transform.parent = parent;
        _transform.position = Vector3.zero;
        gameObject.SetActive(false);
        _destroyed = false;
        MainSprite.color = Color.white;
    }

    public void Activate() {
        gameObject.SetActive(true);
        ClearType();
        _destroyed = false;
    }

    protected virtual void ClearType() {
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        
    }
}

public class MoveInfo {
    public MovingItem Item;
    public ItemCoords Position;

    public MoveInfo(MovingItem item, ItemCoords position) {
        Item = item;
        Position = position;
    }
}

public class ItemsMoveController {

    private int _itemToMove;
    private int _movedItems;
    private Action _callback;
    private List<MoveInfo> _list;

    private bool _isMoved;

    public ItemsMoveController() {

    }

    public void Prepare() {
        if (_isMoved) { return; }

        _list = new List<MoveInfo>();
        _movedItems = 0;
        _itemToMove = 0;
    }

    public void AddItemToMove(MoveInfo info) {
        if (_isMoved) { return; }

        _list.Add(info);
        _itemToMove++;
    }

    public void StartMove(Action onMoveFinished) {
        if (_isMoved) { return; }

        // An empty batch calls the callback at once and never enters the moving state.
        if (_itemToMove == 0) {
            onMoveFinished();
            return;
        }

        _isMoved = true;
        _callback = onMoveFinished;

        foreach (var item in _list) {
            item.Item.Move(item.Position, this);
        }
    }

    public void OnItemMoveFinihed() {
        _movedItems++;
        if (_itemToMove == _movedItems) {
            _isMoved = false;
            _itemToMove = 0;
            if (_callback != null) {
                _callback();
            }
        }
    }

    public bool GetMoveState() {
        return _isMoved;
    }
}
