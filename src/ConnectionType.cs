/*
 * Enumerates four connection kinds, with None as the zero default value.
 */
using UnityEngine;

public enum ConnectionType
{
    None,
    Local,
    Test,
    Prod
}
