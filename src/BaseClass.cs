using UnityEngine;

/// <summary>
/// A panel or popup that shows and hides its own object.
/// </summary>
public class BaseClass : MonoBehaviour {

    public virtual void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
