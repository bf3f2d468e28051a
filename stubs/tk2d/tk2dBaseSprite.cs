// Stand-in for the 2D Toolkit plug-in (tk2d): sprites keep their sprite name and id, collection, colour and scale; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A sprite collection: the list of sprite names an id points into.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
    public List<string> spriteNames = new List<string>();

    /// <summary>The id of the name (added when new: the stand-in has no art to check against).</summary>
    public int GetSpriteIdByName(string name)
    {
        int id = spriteNames.IndexOf(name);
        if (id < 0)
        {
            spriteNames.Add(name);
            id = spriteNames.Count - 1;
        }
        return id;
    }

    public string GetSpriteName(int id)
    {
        return id >= 0 && id < spriteNames.Count ? spriteNames[id] : "";
    }
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    /// <summary>The collection used when none is set: it names every sprite asked for.</summary>
    private static readonly tk2dSpriteCollectionData SharedCollection = new tk2dSpriteCollectionData();

    private tk2dSpriteCollectionData _collection;
    private int _spriteId;
    private string _spriteName = "";
    private Color _color = new Color(1f, 1f, 1f, 1f);
    private Vector3 _scale = new Vector3(1f, 1f, 1f);

    private tk2dSpriteCollectionData Names
    {
        get { return _collection != null ? _collection : SharedCollection; }
    }

    /// <summary>The name of the sprite shown (the stand-in's view of the picture).</summary>
    public string spriteName
    {
        get { return _spriteName; }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set { SetSprite(value); }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public bool SetSprite(string spriteName)
    {
        _spriteName = spriteName ?? "";
        _spriteId = Names.GetSpriteIdByName(_spriteName);
        return true;
    }

    public bool SetSprite(int newSpriteId)
    {
        _spriteId = newSpriteId;
        _spriteName = Names.GetSpriteName(newSpriteId);
        return true;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        _collection = newCollection;
        return SetSprite(newSpriteId);
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        _collection = newCollection;
        return SetSprite(spriteName);
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

[RequireComponent(typeof(MeshFilter))]
public class tk2dSlicedSprite : tk2dBaseSprite
{
    private Vector2 _dimensions = new Vector2(50f, 50f);

    /// <summary>Its mesh, as tk2d builds it: the 4 x 4 vertices of a nine-sliced quad.</summary>
    private void Awake()
    {
        GetComponent<MeshFilter>().sharedMesh.vertices = new Vector3[16];
    }

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    private Rect _clipRect = new Rect(0f, 0f, 1f, 1f);

    public Rect ClipRect
    {
        get { return _clipRect; }
        set { _clipRect = value; }
    }
}
