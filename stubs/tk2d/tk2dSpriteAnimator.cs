// Stand-in for the 2D Toolkit plug-in (tk2d): sprite animations that play for their clip's length and then raise AnimationCompleted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
    /// <summary>
    /// Only two wrap modes exist in this stub; tk2d has more, such as ping-pong and single.
    /// </summary>
    public enum WrapMode
    {
        Loop,
        Once
    }

    public string name = "";
    public float fps = 30f;
    public int frameCount = 15;
    public WrapMode wrapMode = WrapMode.Once;

    /// <summary>Seconds one pass of the clip takes.</summary>
    public float Length
    {
        get { return fps > 0f ? frameCount / fps : 0f; }
    }
}

/// <summary>
/// The clips: tk2dClips.json in the resources folder may give a clip's "length" (seconds) and "loop";
/// other clips play once for the default length.
/// </summary>
public class tk2dSpriteAnimation
{
    private static Dictionary<string, JsonElement> _data;

    internal static tk2dSpriteAnimationClip GetClip(string name)
    {
        if (_data == null)
        {
            _data = new Dictionary<string, JsonElement>();
            string file = Path.Combine(EngineHost.ResourcesPath, "tk2dClips.json");
            if (File.Exists(file))
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    _data[p.Name] = p.Value.Clone();
                }
            }
        }
        // Any name, even one absent from the file, gives a new clip here, unlike tk2d, whose
        // lookup of an unknown clip name gives null.
        tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = name ?? "" };
        if (name != null && _data.TryGetValue(name, out JsonElement e))
        {
            if (e.TryGetProperty("length", out JsonElement length))
            {
                clip.frameCount = Math.Max(1, (int)Math.Round(length.GetSingle() * clip.fps));
            }
            if (e.TryGetProperty("loop", out JsonElement loop) && loop.GetBoolean())
            {
                clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
            }
        }
        return clip;
    }
}

/// <summary>Plays the clips of the sprite on its object.</summary>
[RequireComponent(typeof(tk2dSprite))]
public class tk2dSpriteAnimator : MonoBehaviour
{
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    public string DefaultClipName = "";
    public bool playAutomatically;

    private tk2dSpriteAnimationClip _current;
    private float _clipTime;
    private bool _playing;
    private bool _paused;

    public tk2dSpriteAnimationClip DefaultClip
    {
        get { return string.IsNullOrEmpty(DefaultClipName) ? null : tk2dSpriteAnimation.GetClip(DefaultClipName); }
    }

    public bool Playing
    {
        get { return _playing && !_paused; }
    }

    private void Start()
    {
        if (playAutomatically && !_playing)
        {
            Play();
        }
    }

    public void Play()
    {
        if (_current == null)
        {
            _current = DefaultClip;
        }
        if (_current != null)
        {
            Play(_current);
        }
    }

    public void Play(string name)
    {
        Play(tk2dSpriteAnimation.GetClip(name));
    }

    public void Play(tk2dSpriteAnimationClip clip)
    {
        _current = clip;
        _clipTime = 0f;
        _playing = clip != null;
        _paused = false;
    }

    public bool IsPlaying(string name)
    {
        return _playing && _current != null && _current.name == name;
    }

    public bool IsPlaying(tk2dSpriteAnimationClip clip)
    {
        return _playing && _current == clip;
    }

    public void Stop()
    {
        _playing = false;
    }

    public void Pause()
    {
        _paused = true;
    }

    public void Resume()
    {
        _paused = false;
    }

    private void Update()
    {
        if (!_playing || _paused || _current == null)
        {
            return;
        }
        // Only a clock advances here; the sprite is never set to the clip's frames, unlike tk2d,
        // which shows each frame on the sprite as the clip plays.
        _clipTime += Time.deltaTime;
        if (_current.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && _clipTime >= _current.Length)
        {
            _playing = false;
            AnimationCompleted?.Invoke(this, _current);
        }
    }
}
