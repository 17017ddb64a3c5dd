using System.Collections.Generic;
using UnityEngine;

//Description: Lets you set a trigger in the animator from the Unity Editor

public class AnimationTriggers : MonoBehaviour
{
    /// <summary>
    /// Called to assign a trigger in the animator
    /// </summary>
    /// <param name="triggerIndex">Sets the trigger in the list which you want to use</param>
    public void CallTrigger(int triggerIndex)
    {
        // triggerIndex must be a valid index into triggerNames; the Animator is fetched on every
        // call.
        GetComponent<Animator>().SetTrigger(triggerNames[triggerIndex]);
    }
    public List<string> triggerNames;
}
