/*
 * Loads each player's fight sound by action number, then plays both sources; SetSounds must run
 * before PlaySounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class FightSounds : MonoBehaviour
{
    public List<AudioClip> fightSounds;
    public AudioSource p1Source, p2Source;

    public void SetSounds()
    {
        BattleManager battleManager = FindObjectOfType<BattleManager>();
        // -1 means no action, so that source keeps its previous clip.
        if (battleManager.player1Action >= 0)
            p1Source.clip = fightSounds[battleManager.player1Action];
        if (battleManager.player2Action >= 0)
            p2Source.clip = fightSounds[battleManager.player2Action];
    }

    public void PlaySounds()
    {
        p1Source.Play();
        p2Source.Play();
    }
}
