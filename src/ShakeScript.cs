/*
 * Jiggles the object's RectTransform to a new random offset each frame for 0.3 seconds, then puts
 * it back at the anchored position saved in Awake. A static accessor finds the one instance in the
 * scene and keeps it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes its object for a moment and puts it back where it stood when the scene woke.
/// </summary>
public class ShakeScript : MonoBehaviour {

    private static ShakeScript shakeScriptInstance;
    private Vector2 originalPosition;

    public static ShakeScript Instance()
    {
        if (!shakeScriptInstance)
        {
            shakeScriptInstance = FindObjectOfType(typeof(ShakeScript)) as ShakeScript;
            if (!shakeScriptInstance)
            {
                Debug.Log("There needs to be one active ShakeScript script on a GameObject in your scene");
            }
        }
        return shakeScriptInstance;
    }

    void Awake()
    {
        // Saved only once, so each shake ends by snapping the object back to this spot, even if it
        // was moved since.
        originalPosition = GetComponent<RectTransform>().anchoredPosition;
    }

    public void ShakeGameObject()
    {
        StartCoroutine(Shake(0.3f, 10f));
    }

    private IEnumerator Shake(float duration, float magnitude)
    {
        RectTransform rect = GetComponent<RectTransform>();
        float end = Time.time + duration;
        while (Time.time < end)
        {
            // Each axis gets a fresh offset between -10 and 10 every frame; Unity's float
            // Random.Range can return either end.
            rect.anchoredPosition = originalPosition + new Vector2(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude));
            yield return null;
        }
        rect.anchoredPosition = originalPosition;
    }
}
