/*
 * Three output kinds, where None is the value a default produces.
 */
using UnityEngine;

public enum OutputType { None, Road, Block };
