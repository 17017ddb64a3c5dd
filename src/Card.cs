/*
 * Holds two distinct random actions for a card, shows their sprites, and sends the chosen one to
 * BattleManager for whichever player the card is assigned to. An active card that is not player 1
 * picks one of its two actions at random every frame, while player 1 chooses through the Select
 * methods. Refresh rerolls the actions and reshuffles every Assemblor beneath the card.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//Description: Player Card that has actions
public class Card : MonoBehaviour
{
    public bool activeCard;
    public bool isPlayer1;
    public int action1, action2 = 1;
    public List<Sprite> actionButtons;
    public SpriteRenderer target1, target2;
    public UnityEvent onActionSelect;

    void Start()
    {
        //Set the cards to have different actions
        action1 = Random.Range(0, 5);
        action2 = Random.Range(0, 5);

        // Bumping a duplicate by one keeps the actions distinct, turning 4 and 4 into 4 and 0;
        // actionButtons needs at least five sprites.
        if (action2 == action1)
            action2 = (action2 + 1) % 5;

        target1.sprite = actionButtons[action1];
        target2.sprite = actionButtons[action2];
    }

    // Update is called once per frame
    void Update()
    {
        if(activeCard && !isPlayer1)
        {
            // Runs every frame while active, so onActionSelect fires each frame; BattleManager
            // ignores the action while busy.
            if(Random.Range(0, 2) == 0) //Ai based decision making 
            {
                SelectAction1();
                return;
            }
            SelectAction2();
        }
    }

    public void SelectAction1()
    {
        if (!activeCard)
            return;

        if (isPlayer1)
            FindObjectOfType<BattleManager>().Player1Action(action1);
        else
            FindObjectOfType<BattleManager>().Player2Action(action1);

        onActionSelect?.Invoke();
    }

    public void SelectAction2()
    {
        if (!activeCard)
            return;

        if (isPlayer1)
            FindObjectOfType<BattleManager>().Player1Action(action2);
        else
            FindObjectOfType<BattleManager>().Player2Action(action2);

        onActionSelect?.Invoke();
    }

    public void Refresh()
    {
        action1 = Random.Range(0, 5);
        action2 = Random.Range(0, 5);

        if (action2 == action1)
            action2 = (action2 + 1) % 5;

        target1.sprite = actionButtons[action1];
        target2.sprite = actionButtons[action2];

        Assemblor[] actorParts = GetComponentsInChildren<Assemblor>();
        foreach (Assemblor ap in actorParts) ap.Refresh();
    }

    public void AssignToPlayer1()
    {
        activeCard = true;
        isPlayer1 = true;
        // Registering here lets BattleManager.Player1Refresh reach this card.
        FindObjectOfType<BattleManager>().player1Card = this;
    }

    public void AssignToPlayer2()
    {
        activeCard = true;
        isPlayer1 = false;
        FindObjectOfType<BattleManager>().player2Card = this;
    }
}
