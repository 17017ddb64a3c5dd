// The host's part for the battle scene: builds in code what a scene file would hold, with blank
// placeholder art and sound named for what they stand for, then plays it from standard input.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

static class Program
{
    const float FrameTime = 0.25f;
    /// <summary>
    /// Root for every object Make builds without a parent; while it is off, nothing beneath it is
    /// active.
    /// </summary>
    static GameObject scene;

    static void Main()
    {
        scene = new GameObject("scene");
        // Switched off before anything is added, since AddComponent wakes a script at once on an
        // object active in the hierarchy; every field and event below is set before turning the
        // root back on wakes them all together.
        scene.SetActive(false);

        GameObject battleObject = Make("battle");
        BattleManager battle = battleObject.AddComponent<BattleManager>();
        // Started by all six battle events below, and on finishing it calls battle.SetBusy; three
        // seconds is 12 frames of FrameTime.
        EventOnTimer releaseTimer = battleObject.AddComponent<EventOnTimer>();
        releaseTimer.timerLengthInSeconds = 3;
        releaseTimer.OnTimerFinish = Event(() => battle.SetBusy());
        AssignFightLabels labels = battleObject.AddComponent<AssignFightLabels>();
        labels.fightLabels = Placeholders<Sprite>("label");
        labels.p1SR = Make("player 1 label", battleObject).AddComponent<SpriteRenderer>();
        labels.p2SR = Make("player 2 label", battleObject).AddComponent<SpriteRenderer>();
        FightSounds sounds = battleObject.AddComponent<FightSounds>();
        sounds.fightSounds = Placeholders<AudioClip>("sound");
        sounds.p1Source = Make("player 1 sound", battleObject).AddComponent<AudioSource>();
        sounds.p2Source = Make("player 2 sound", battleObject).AddComponent<AudioSource>();
        battleObject.AddComponent<QuitOnExit>();

        Card card1 = MakeCard("card 1"), card2 = MakeCard("card 2");
        AnimationTriggers triggers1 = card1.GetComponent<AnimationTriggers>(), triggers2 = card2.GetComponent<AnimationTriggers>();

        // Zero-length and started on awake; on finishing it assigns card 1 to player 1, then card
        // 2 to player 2.
        EventOnTimer startTimer = Make("start timer").AddComponent<EventOnTimer>();
        startTimer.startTimerOnAwake = true;
        startTimer.timerLengthInSeconds = 0;
        startTimer.OnTimerFinish = Event(card1.AssignToPlayer1, card2.AssignToPlayer2);

        PlayMusic battleMusic = Make("battle music").AddComponent<PlayMusic>();
        battleMusic.musicFile = new AudioClip { name = "battle music" };
        PlayMusic championMusic = Make("champion music").AddComponent<PlayMusic>();
        // Off on awake, so only championEvent starts this clip.
        championMusic.playOnAwake = false;
        championMusic.musicFile = new AudioClip { name = "champion music" };

        // Listeners run in argument order: labels, sounds set and then played, each card's trigger
        // index (0 win, 1 lose, 2 tie), then the release timer; a player 1 win gives card 1 win
        // and card 2 lose.
        battle.player1WinEvent = Event(labels.SetLabels, sounds.SetSounds, sounds.PlaySounds,
            () => triggers1.CallTrigger(0), () => triggers2.CallTrigger(1), releaseTimer.StartTimer);
        battle.player2WinEvent = Event(labels.SetLabels, sounds.SetSounds, sounds.PlaySounds,
            () => triggers1.CallTrigger(1), () => triggers2.CallTrigger(0), releaseTimer.StartTimer);
        battle.tieWinEvent = Event(labels.SetLabels, sounds.SetSounds, sounds.PlaySounds,
            () => triggers1.CallTrigger(2), () => triggers2.CallTrigger(2), releaseTimer.StartTimer);
        // A match win refreshes player 2's card and a match loss refreshes player 1's.
        battle.matchWinEvent = Event(battle.Player2Refresh, releaseTimer.StartTimer);
        battle.matchLooseEvent = Event(battle.Player1Refresh, releaseTimer.StartTimer);
        battle.championEvent = Event(releaseTimer.StartTimer, championMusic.PlayMusicFile);

        scene.SetActive(true);
        // The first of these frames runs Start on every script; the others let the start timer and
        // other frame-driven work proceed before any input is read.
        for (int i = 0; i < 3; i++)
            Engine.Frame(FrameTime);

        System.Console.WriteLine("Type 1 or 2 to pick one of card 1's actions, esc to quit.");
        string line;
        while (!Engine.QuitCalled && (line = System.Console.ReadLine()) != null)
        {
            // 1 or 2 clicks card 1's first or second button, whose onClick calls SelectAction1 or
            // SelectAction2; any other text only runs frames.
            if (line == "1" || line == "2")
                Engine.Click((line == "1" ? card1.target1 : card1.target2).gameObject);
            else if (line == "esc")
                Engine.Press(KeyCode.Escape);

            // Until a whole frame passes with the battle not busy, so a match or champion shows too.
            bool wasBusy;
            do
            {
                // busy is read before the frame and again after it, so a frame that begins or ends
                // busy always brings another; only a frame that starts and ends not busy stops the
                // loop.
                wasBusy = battle.busy;
                Engine.Frame(FrameTime);
            } while (wasBusy || battle.busy);
        }
    }

    /// <summary>
    /// Called while the root is off, so none of the card's scripts wakes here; the look child's
    /// SpriteAssemblor gets three sprites and the parts child's Assemblor gets three child objects.
    /// </summary>
    static Card MakeCard(string name)
    {
        GameObject cardObject = Make(name);
        Card card = cardObject.AddComponent<Card>();
        card.actionButtons = Placeholders<Sprite>("button");
        card.target1 = MakeButton(name + " button 1", cardObject, card.SelectAction1);
        card.target2 = MakeButton(name + " button 2", cardObject, card.SelectAction2);
        cardObject.AddComponent<Animator>();
        // This order fixes the trigger indices used in Main's battle events.
        cardObject.AddComponent<AnimationTriggers>().triggerNames = new[] { "win", "lose", "tie" }.ToList();

        GameObject look = Make(name + " look", cardObject);
        look.AddComponent<SpriteRenderer>();
        look.AddComponent<SpriteAssemblor>().toAssemblo =
            Enumerable.Range(0, 3).Select(i => new Sprite { name = "look " + i }).ToList();
        GameObject parts = Make(name + " parts", cardObject);
        parts.AddComponent<Assemblor>().toAssemblo =
            Enumerable.Range(0, 3).Select(i => Make(name + " part " + i, parts)).ToList();
        return card;
    }

    static SpriteRenderer MakeButton(string name, GameObject card, UnityAction select)
    {
        GameObject button = Make(name, card);
        button.AddComponent<EventOnClick>().onClick = Event(select);
        return button.AddComponent<SpriteRenderer>();
    }

    static GameObject Make(string name, GameObject parent = null)
    {
        GameObject gameObject = new GameObject(name);
        // A null parent means the scene root, so every object Make builds is switched on and off
        // with it.
        gameObject.transform.parent = (parent ?? scene).transform;
        return gameObject;
    }

    /// <summary>
    /// Five objects, named action 0 to action 4 followed by the kind.
    /// </summary>
    static System.Collections.Generic.List<T> Placeholders<T>(string kind) where T : Object, new() =>
        Enumerable.Range(0, 5).Select(i => new T { name = $"action {i} {kind}" }).ToList();

    static UnityEvent Event(params UnityAction[] calls)
    {
        // Listeners are added in argument order, which Invoke keeps when it calls them.
        UnityEvent unityEvent = new UnityEvent();
        foreach (UnityAction call in calls) unityEvent.AddListener(call);
        return unityEvent;
    }
}
