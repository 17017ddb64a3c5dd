/*
 * Shows exactly one randomly chosen object from the list whenever enabled or refreshed.
 */
using System.Collections.Generic;
using UnityEngine;

//Description: Shuffles objects to show one random object
public class Assemblor : MonoBehaviour
{
    public List<GameObject> toAssemblo = new List<GameObject>();

    private void OnEnable() { Refresh(); }

    public void Refresh()
    {
        if (toAssemblo.Count <= 0)
            return;

        foreach (GameObject _object in toAssemblo) _object.SetActive(false);
        // Integer Random.Range excludes Count, so the index stays valid.
        toAssemblo[Random.Range(0, toAssemblo.Count)].SetActive(true);
    }
}
