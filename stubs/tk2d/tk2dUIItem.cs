// Stand-in for the 2D Toolkit plug-in (tk2d UI): buttons raising their press and click events when the host taps them, scroll areas, toggles, the camera.
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;
    public event Action OnRelease;
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnUpUIItem;
    public event Action<tk2dUIItem> OnClickUIItem;
    public event Action<tk2dUIItem> OnReleaseUIItem;

    /// <summary>Gets, by name, the messages SendMessageOnDownMethodName... (tk2d's "send message" wiring), when set.</summary>
    public GameObject sendMessageTarget;
    public string SendMessageOnDownMethodName = "";
    public string SendMessageOnUpMethodName = "";
    public string SendMessageOnClickMethodName = "";
    public string SendMessageOnReleaseMethodName = "";

    public bool IsPressed { get; private set; }

    /// <summary>A tap: down, up, click, release (with their UIItem forms and messages), while the button is active and enabled.</summary>
    internal void SimulateClick()
    {
        Collider box = GetComponent<Collider>();
        if (!isActiveAndEnabled || (box != null && !box.enabled))
        {
            Console.Error.WriteLine("[tk2d] '" + name + "' is not active or its collider is off: the tap misses it");
            return;
        }
        IsPressed = true;
        Raise(OnDown, OnDownUIItem, SendMessageOnDownMethodName);
        IsPressed = false;
        Raise(OnUp, OnUpUIItem, SendMessageOnUpMethodName);
        Raise(OnClick, OnClickUIItem, SendMessageOnClickMethodName);
        Raise(OnRelease, OnReleaseUIItem, SendMessageOnReleaseMethodName);
    }

    /// <summary>Raises one step of the tap; an exception in a handler is logged, as the engine does, and the tap goes on.</summary>
    private void Raise(Action plain, Action<tk2dUIItem> withItem, string message)
    {
        try
        {
            plain?.Invoke();
        }
        catch (Exception e)
        {
            EngineHost.ReportException(e, name + " tk2dUIItem event");
        }
        try
        {
            withItem?.Invoke(this);
        }
        catch (Exception e)
        {
            EngineHost.ReportException(e, name + " tk2dUIItem event");
        }
        Send(message);
    }

    private void Send(string method)
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(method))
        {
            sendMessageTarget.SendMessage(method, this);
        }
    }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes
    {
        XAxis,
        YAxis
    }

    public Axes scrollAxes = Axes.YAxis;
    public Transform contentContainer;
    private float _contentLength;
    private float _visibleAreaLength = 100f;
    private float _value;

    public event Action<tk2dUIScrollableArea> OnScroll;

    public float ContentLength
    {
        get { return _contentLength; }
        set
        {
            _contentLength = value;
            Value = _value;
        }
    }

    public float VisibleAreaLength
    {
        get { return _visibleAreaLength; }
        set { _visibleAreaLength = value; }
    }

    /// <summary>The scroll position, 0 (start) to 1 (end).</summary>
    public float Value
    {
        get { return _value; }
        set
        {
            _value = Mathf.Clamp(value, 0f, 1f);
            if (contentContainer != null)
            {
                float offset = Math.Max(0f, _contentLength - _visibleAreaLength) * _value;
                Vector3 p = contentContainer.localPosition;
                contentContainer.localPosition = scrollAxes == Axes.YAxis ? new Vector3(p.x, offset, p.z) : new Vector3(-offset, p.y, p.z);
            }
            OnScroll?.Invoke(this);
        }
    }
}

public class tk2dUIToggleButton : tk2dUIItem
{
    private bool _isOn;

    public event Action<tk2dUIToggleButton> OnToggle;

    public tk2dUIToggleButton()
    {
        OnClick += () => IsOn = !IsOn;
    }

    public bool IsOn
    {
        get { return _isOn; }
        set
        {
            if (_isOn != value)
            {
                _isOn = value;
                OnToggle?.Invoke(this);
            }
        }
    }
}

public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor { get; set; } = 1f;
}
