/*
 * Keeps one shared AudioSource and a table of clips by sound type; Init sets both, LoadSound fills
 * the table, and the play methods use them until Clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager {
    #region Static fields

    private static Dictionary<SoundType, AudioClip> _sounds;

    private static AudioSource _source;

    #endregion

    #region Public methods

    /// <summary>
    /// Инициализация
    /// </summary>
    public static void Init(AudioSource source) {
        _source = source;

        _sounds = new Dictionary<SoundType, AudioClip>();
    }

    /// <summary>
    /// Загрузка звука
    /// </summary>
    public static void LoadSound(SoundData data) {
        // Init must run first; Dictionary.Add throws if the type is already loaded.
        _sounds.Add(data.Type, data.Clip);
    }

    /// <summary>
    /// Проиграть звук
    /// </summary>
    public static void PlaySound(SoundType type) {
        // Skips silently after Clear, when the sound option is off, or for an unloaded type.
        if (_source != null && UserDataHolder.Options.Sound && _sounds.ContainsKey(type)) {
            _source.PlayOneShot(_sounds[type]);
        }
    }

    public static void PlayComboSound() {
        // Integer Random.Range excludes the upper bound, so 0 to 3 picks one of four sounds.
        switch (Random.Range(0, 4)) {
            case 0:
                PlaySound(SoundType.Line1);
                break;
            case 1:
                PlaySound(SoundType.Line2);
                break;
            case 2:
                PlaySound(SoundType.Line3);
                break;
            case 3:
                PlaySound(SoundType.Line4);
                break;
        }
    }

    public static void Clear() {
        // PlaySound stays silent until Init runs again.
        _source = null;
        _sounds?.Clear();
    }

    #endregion
}
