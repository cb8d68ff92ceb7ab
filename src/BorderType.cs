/*
 * Declares a serializable enum marking a border as None, Input or Output.
 */
using UnityEngine;

[System.Serializable]
public enum BorderType { None, Input, Output };
