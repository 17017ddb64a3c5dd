using UnityEngine;

//Description: Closes the game when Escape is pressed

public class QuitOnExit : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Closing Dual-Ality");
            // Application.Quit has no effect in the Editor, only in builds.
            Application.Quit();
        }
    }
}
