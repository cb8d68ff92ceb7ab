using UnityEngine;

/// <summary>
/// A minion on the play area; it remembers the side it came from.
/// </summary>
public class Minion : MonoBehaviour {

    public PositionScreen spawnPosition;
}
