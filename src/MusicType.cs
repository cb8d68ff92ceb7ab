/*
 * Distinguishes music from sound effects; Music is the zero default value.
 */
using UnityEngine;

public enum MusicType
{
    Music,
    SoundEffect
}
