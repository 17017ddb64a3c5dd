/*
 * Sets both players' label sprites from their current BattleManager action numbers, so fightLabels
 * must be ordered by action number.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssignFightLabels : MonoBehaviour
{
    public List<Sprite> fightLabels;
    public SpriteRenderer p1SR, p2SR;

    public void SetLabels()
    {
        BattleManager battleManager = FindObjectOfType<BattleManager>();
        p1SR.sprite = fightLabels[battleManager.player1Action];
        p2SR.sprite = fightLabels[battleManager.player2Action];
    }
}
