/*
 * Tracks each player's chosen action, scores a round as soon as both are set, and counts match
 * wins toward a champion streak. The busy flag gates everything: each outcome sets it, new actions
 * are ignored while it is true, and within this class only SetBusy clears it, so events wired to
 * the outcomes must call SetBusy(false) for play to continue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//Description: Keeps track of player actions and wins

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// -1 means no action chosen; valid actions are 0 to 4 because of the modulo-5 rule below.
    /// </summary>
    public int player1Action = -1, player2Action = -1, winsToChampion= 5;
    public int totalWins = 0, p1wins = 0, p2wins = 0;
    public bool busy = false;
    public Card player1Card, player2Card;
    public UnityEvent player1WinEvent, player2WinEvent, tieWinEvent, matchWinEvent, matchLooseEvent, championEvent;

    private void Update()
    {
        if (player1Action >= 0 && player2Action >= 0 && busy == false)
        {
            Debug.Log(player1Action + " vs " + player2Action);

            //Determine Winner
            if ((player1Action + 1) % 5 == player2Action || (player1Action + 3) % 5 == player2Action)
            {
                // Player 1 wins when player 2's action is one or three steps ahead modulo 5: with
                // action 0, an opponent's 1 or 3 loses to it and 2 or 4 beats it; action 4 beats 0
                // since (4+1)%5 is 0.
                p1wins++;
                busy = true;
                player1WinEvent?.Invoke();
                StartCoroutine(ResetAction());
                Debug.Log("Player1 Wins!");
            }
            else if (player1Action == player2Action)
            {
                busy = true;
                tieWinEvent?.Invoke();
                StartCoroutine(ResetAction());
                Debug.Log("Tie!");
            }
            else
            {
                p2wins++;
                busy = true;
                player2WinEvent?.Invoke();
                StartCoroutine(ResetAction());
                Debug.Log("Player2 Wins!");
            }
        }

        // Two round wins end a match; this runs only once busy is cleared, and p1wins stays at 2
        // until ResetWins finishes, so clearing busy sooner would fire it again.
        if(p1wins >= 2 && busy == false)
        {
            busy = true;
            matchWinEvent?.Invoke();
            StartCoroutine(ResetWins());
            totalWins++;
            Debug.Log("Player1 Continues!");
        }

        if (p2wins >= 2 && busy == false)
        {
            busy = true;
            matchLooseEvent?.Invoke();
            StartCoroutine(ResetWins());
            totalWins = 0;
            Debug.Log("Player1 Is Out!");
        }

        // totalWins counts consecutive match wins, since a lost match sets it back to 0.
        if (totalWins >= winsToChampion && busy == false)
        {
            busy = true;
            championEvent?.Invoke();
            StartCoroutine(ResetWins());
            totalWins = 0;
            Debug.Log("Player1 Is The Champion!");
        }
    }

    public void Player1Action(int actionNum)
    {
        if (busy == true)
            return;

        player1Action = actionNum;
    }

    public void Player2Action(int actionNum)
    {
        if (busy == true)
            return;

        player2Action = actionNum;
    }

    public void Player1Refresh()
    {
        player1Card.Refresh();
    }

    public void Player2Refresh()
    {
        player2Card.Refresh();
    }

    public void SetBusy(bool isBusy = false)
    {
        busy = isBusy;
    }

    IEnumerator ResetAction()
    {
        yield return new WaitForSeconds(2.0f);
        player1Action = -1;
        player2Action = -1;
    }

    IEnumerator ResetWins()
    {
        yield return new WaitForSeconds(2.0f);
        p1wins = 0;
        p2wins = 0;
    }
}
