/*
 * Four quarter-turn rotations; for example, Rotate270 is 3, and 3 times 90 gives 270.
 */
using UnityEngine;

public enum PipeRotation { Rotate0, Rotate90, Rotate180, Rotate270 }
