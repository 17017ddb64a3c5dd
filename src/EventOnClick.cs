using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Description: Invokes an UnityEvent when a collider is clicked
/// </summary>
public class EventOnClick : MonoBehaviour
{

    public UnityEvent onClick;

    /// <summary>
    /// Needs a collider on this object; fires once per mouse press.
    /// </summary>
    private void OnMouseDown()
    {
        onClick?.Invoke();
    }
}
