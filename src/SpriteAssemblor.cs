/*
 * Shows one randomly chosen sprite from the list on a SpriteRenderer each time it is enabled or
 * refreshed.
 */
using System.Collections.Generic;
using UnityEngine;

//Description: Shuffles sprites to show one random sprite
public class SpriteAssemblor : MonoBehaviour
{
    public List<Sprite> toAssemblo = new List<Sprite>();
    public SpriteRenderer sRenderer;

    private void OnEnable()
    {
        // Falls back to this object's own renderer when none is assigned.
        if (!sRenderer)
            sRenderer = GetComponent<SpriteRenderer>();
        Refresh();
    }

    public void Refresh()
    {
        if (toAssemblo.Count <= 0)
            return;

        sRenderer.sprite = toAssemblo[Random.Range(0,toAssemblo.Count)];
    }
}
