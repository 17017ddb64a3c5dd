/*
 * Checks the battle, card, look, timer, music and quit scripts with xUnit, driving them through
 * Engine.Frame, Engine.Click and Engine.Press and reading the event records, printed lines and
 * fields they leave behind. The constructor resets the engine's static state and the music
 * manager's Instance, then points the console at a fresh writer, so each test starts from an empty
 * scene. Helpers build a BattleManager whose six events only record a name, cards with two
 * clickable child buttons, and scripts whose fields are set before they wake.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// One class, so the tests run one at a time over the static scene, music manager and console.
public class JobTests
{
    /// <summary>
    /// Console output is redirected here, so lines printed by scripts, renderers, audio sources and
    /// animators can be searched.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    readonly List<string> fired = new List<string>();

    public JobTests()
    {
        // Comes first, since the GameObject constructor adds to the static scene list.
        Engine.Clear();
        SimpleMusicManager.Instance = null;
        System.Console.SetOut(output);
    }

    BattleManager Battle()
    {
        // The object is active, so BattleManager wakes inside AddComponent, before its events are
        // assigned below.
        BattleManager battle = new GameObject("battle").AddComponent<BattleManager>();
        UnityEvent Record(string name) => Event(() => fired.Add(name));
        (battle.player1WinEvent, battle.player2WinEvent, battle.tieWinEvent) = (Record("1"), Record("2"), Record("tie"));
        (battle.matchWinEvent, battle.matchLooseEvent, battle.championEvent) = (Record("match"), Record("lost"), Record("champion"));
        return battle;
    }

    static Card MakeCard()
    {
        Card card = new GameObject("card").AddComponent<Card>();
        card.actionButtons = Named<Sprite>("action");
        (card.target1, card.target2) = (Button(card, card.SelectAction1), Button(card, card.SelectAction2));
        return card;
    }

    static SpriteRenderer Button(Card card, UnityAction select)
    {
        GameObject button = new GameObject("button");
        button.transform.parent = card.transform;
        button.AddComponent<EventOnClick>().onClick = Event(select);
        return button.AddComponent<SpriteRenderer>();
    }

    // Fields set before Awake and OnEnable, as a scene file would hold them.
    static T Woken<T>(System.Action<T> set) where T : MonoBehaviour, new()
    {
        GameObject gameObject = new GameObject(typeof(T).Name);
        // Switching the object off first keeps AddComponent from waking the script; turning it
        // back on then runs Awake and OnEnable with set already applied.
        gameObject.SetActive(false);
        T behaviour = gameObject.AddComponent<T>();
        set(behaviour);
        gameObject.SetActive(true);
        return behaviour;
    }

    static List<T> Named<T>(string kind) where T : Object, new() =>
        Enumerable.Range(0, 5).Select(i => new T { name = kind + " " + i }).ToList();

    static UnityEvent Event(UnityAction call)
    {
        UnityEvent unityEvent = new UnityEvent();
        unityEvent.AddListener(call);
        return unityEvent;
    }

    [Fact]
    public void ClickedActionFightsTheOpponentsPick()
    {
        BattleManager battle = Battle();
        Card player1 = MakeCard(), player2 = MakeCard();
        Engine.Frame(1);
        Engine.Click(player1.target1.gameObject);
        // A click before the cards are assigned to players is expected to leave both actions at
        // -1.
        Assert.Equal((-1, -1), (battle.player1Action, battle.player2Action));

        player1.AssignToPlayer1();
        player2.AssignToPlayer2();
        Engine.Frame(1);
        Engine.Click(player1.target2.gameObject);
        Assert.Equal(player1.action2, battle.player1Action);
        Assert.Contains(battle.player2Action, new[] { player2.action1, player2.action2 });
        string round = battle.player1Action + " vs " + battle.player2Action;
        // One frame later, exactly one result event and the printed a vs b line are expected.
        Engine.Frame(1);
        Assert.Single(fired);
        Assert.Contains(round, output.ToString());
        // A second click in the same round is expected not to change player 1's action.
        Engine.Click(player1.target1.gameObject);
        Assert.Equal(player1.action2, battle.player1Action);
    }

    [Fact]
    public void EachActionBeatsTwoOthers()
    {
        // Row a lists the two actions a beats: action 0 beats 1 and 3, so (0, 3) expects 1, and
        // (3, 0) expects 2 since row 3 holds only 4 and 1.
        int[][] beats = { new[] { 1, 3 }, new[] { 2, 4 }, new[] { 3, 0 }, new[] { 4, 1 }, new[] { 0, 2 } };
        for (int action1 = 0; action1 < 5; action1++)
            for (int action2 = 0; action2 < 5; action2++)
            {
                // Each of the 25 pairs needs a fresh scene and record, because the constructor
                // runs only once per test.
                Engine.Clear();
                fired.Clear();
                BattleManager battle = Battle();
                battle.Player1Action(action1);
                battle.Player2Action(action2);
                Engine.Frame(1);
                Assert.Equal(action1 == action2 ? "tie" : beats[action1].Contains(action2) ? "1" : "2", fired.Single());
            }
    }

    [Fact]
    public void TwoRoundWinsTakeTheMatchAndAStreakMakesTheChampion()
    {
        BattleManager battle = Battle();
        battle.winsToChampion = 2;
        // After each round two frames pass and SetBusy is called by hand, where Program's release
        // timer would call it.
        void Play(int action1, int action2)
        {
            battle.Player1Action(action1);
            battle.Player2Action(action2);
            Engine.Frame(1);
            Engine.Frame(2);
            battle.SetBusy();
        }

        battle.Player1Action(0);
        battle.Player2Action(1);
        Engine.Frame(1);
        // Time.time reaches 1, 2.5 and 3 over these frames; the actions are expected to be still
        // set at 2.5 and back to -1 at 3.
        Engine.Frame(1.5f);
        Assert.Equal((0, 1), (battle.player1Action, battle.player2Action));
        Engine.Frame(0.5f);
        Assert.Equal((-1, -1), (battle.player1Action, battle.player2Action));
        battle.SetBusy();
        Play(0, 1);
        Engine.Frame(1);
        Assert.Equal((1, 2), (battle.totalWins, battle.p1wins));
        Engine.Frame(2);
        Engine.Frame(5);
        Assert.Equal((0, 3), (battle.p1wins, fired.Count));

        battle.SetBusy();
        foreach ((int action1, int action2) in new[] { (1, 0), (0, 1), (0, 1) })
        {
            Play(action1, action2);
            Play(action1, action2);
            Engine.Frame(1);
            Engine.Frame(2);
            battle.SetBusy();
            Engine.Frame(1);
        }
        Engine.Frame(5);
        Assert.Equal(0, battle.totalWins);
        // Past the first three records, each pair is played twice: (1, 0) gives two player 2 wins
        // then lost, (0, 1) gives two player 1 wins then match, and the same again gives match
        // plus champion, since winsToChampion is 2.
        Assert.Equal("2 2 lost 1 1 match 1 1 match champion", string.Join(" ", fired.Skip(3)));
    }

    [Fact]
    public void CardsDealTwoDifferentActionsAndRegisterWithTheBattle()
    {
        BattleManager battle = Battle();
        Card player1 = MakeCard(), player2 = MakeCard();
        GameObject parts = new GameObject("parts");
        parts.transform.parent = player1.transform;
        Assemblor assemblor = parts.AddComponent<Assemblor>();
        assemblor.toAssemblo = Enumerable.Range(0, 3).Select(i => new GameObject("part")).ToList();
        Engine.Frame(1);
        AssertDealt(player1);

        player1.AssignToPlayer1();
        player2.AssignToPlayer2();
        for (int i = 0; i < 20; i++)
        {
            // Each pass starts with all four actions equal and every part on, so a refresh that
            // dealt two equal actions or left more than one part on fails; twenty passes repeat
            // this over many deals.
            player1.action1 = player1.action2 = player2.action1 = player2.action2 = 0;
            assemblor.toAssemblo.ForEach(part => part.SetActive(true));
            battle.Player1Refresh();
            battle.Player2Refresh();
            AssertDealt(player1);
            AssertDealt(player2);
            Assert.Single(assemblor.toAssemblo, part => part.activeSelf);
        }
    }

    static void AssertDealt(Card card)
    {
        // The two actions must differ, and each button must show the actionButtons sprite at its
        // action's index.
        Assert.NotEqual(card.action1, card.action2);
        Assert.Same(card.actionButtons[card.action1], card.target1.sprite);
        Assert.Same(card.actionButtons[card.action2], card.target2.sprite);
    }

    [Fact]
    public void RoundShowsLabelsAndPlaysSoundsOfBothActions()
    {
        BattleManager battle = Battle();
        AssignFightLabels labels = battle.gameObject.AddComponent<AssignFightLabels>();
        labels.fightLabels = Named<Sprite>("label");
        (labels.p1SR, labels.p2SR) = (new GameObject().AddComponent<SpriteRenderer>(), new GameObject().AddComponent<SpriteRenderer>());
        FightSounds sounds = battle.gameObject.AddComponent<FightSounds>();
        sounds.fightSounds = Named<AudioClip>("sound");
        (sounds.p1Source, sounds.p2Source) = (new GameObject("1").AddComponent<AudioSource>(), new GameObject("2").AddComponent<AudioSource>());
        battle.player2WinEvent.AddListener(labels.SetLabels);
        battle.player2WinEvent.AddListener(sounds.SetSounds);
        battle.player2WinEvent.AddListener(sounds.PlaySounds);

        // Action 4 beats action 2, as in the beats table of EachActionBeatsTwoOthers, so
        // player2WinEvent fires.
        battle.Player1Action(2);
        battle.Player2Action(4);
        Engine.Frame(1);
        Assert.Equal((labels.fightLabels[2], labels.fightLabels[4]), (labels.p1SR.sprite, labels.p2SR.sprite));
        // AudioSource.Play prints the source object's name, its clip and its volume; the two
        // sources are named 1 and 2.
        Assert.Contains("1 plays sound 2 at volume 1\n2 plays sound 4 at volume 1", output.ToString());
        (battle.player1Action, battle.player2Action) = (-1, 1);
        sounds.SetSounds();
        Assert.Equal((sounds.fightSounds[2], sounds.fightSounds[1]), (sounds.p1Source.clip, sounds.p2Source.clip));
    }

    [Fact]
    public void CallTriggerSetsTheNamedTrigger()
    {
        AnimationTriggers triggers = new GameObject("card").AddComponent<AnimationTriggers>();
        triggers.gameObject.AddComponent<Animator>();
        triggers.triggerNames = new List<string> { "win", "lose" };
        triggers.CallTrigger(1);
        Assert.Equal("card is triggered: lose", output.ToString().Trim());
    }

    [Fact]
    public void RandomLookShowsOneObjectAndOneSprite()
    {
        List<GameObject> parts = Enumerable.Range(0, 3).Select(i => new GameObject("part")).ToList();
        // A copy of parts is passed, so clearing toAssemblo below leaves the test's own list
        // intact for the checks.
        Assemblor assemblor = Woken<Assemblor>(a => a.toAssemblo = parts.ToList());
        Assert.Single(parts, part => part.activeSelf);
        SpriteAssemblor look = Woken<SpriteAssemblor>(s =>
        {
            s.gameObject.AddComponent<SpriteRenderer>();
            s.toAssemblo = Named<Sprite>("look");
        });
        Assert.Contains(look.GetComponent<SpriteRenderer>().sprite, look.toAssemblo);

        parts.ForEach(part => part.SetActive(true));
        // With empty lists, Refresh is expected to leave all parts on and the shown sprite
        // unchanged.
        assemblor.toAssemblo.Clear();
        assemblor.Refresh();
        Assert.All(parts, part => Assert.True(part.activeSelf));
        Sprite shown = look.sRenderer.sprite;
        look.toAssemblo.Clear();
        look.Refresh();
        Assert.Same(shown, look.sRenderer.sprite);
    }

    [Fact]
    public void TimerFiresOnceAfterItsLengthAndRestartsInFull()
    {
        EventOnTimer timer = Woken<EventOnTimer>(t =>
        {
            (t.startTimerOnAwake, t.timerLengthInSeconds) = (true, 2);
            t.OnTimerFinish = Event(() => fired.Add("timer"));
        });
        // Time.time goes 1.5, 3, 3.5, 8.5: restarted at 1.5, the 2-second timer must not have
        // fired at 3, though 3 seconds have passed since waking, and must have fired exactly once
        // by 8.5.
        Engine.Frame(1.5f);
        timer.StartTimer();
        Engine.Frame(1.5f);
        Assert.Empty(fired);
        Engine.Frame(0.5f);
        Engine.Frame(5);
        Assert.Single(fired);
    }

    [Fact]
    public void PlayMusicMakesOneManagerAndFadesBetweenClips()
    {
        Woken<PlayMusic>(p => p.musicFile = new AudioClip { name = "battle music" });
        SimpleMusicManager manager = SimpleMusicManager.Instance;
        // Waking PlayMusic is expected to create the manager with one AudioSource child playing
        // the clip.
        AudioSource first = manager.GetComponentsInChildren<AudioSource>().Single();
        Assert.EndsWith("battle music plays battle music at volume 1", output.ToString().Trim());

        PlayMusic champion = Woken<PlayMusic>(p => p.playOnAwake = false);
        champion.musicFile = new AudioClip { name = "champion music" };
        champion.PlayMusicFile();
        // 0.075 s after the switch the old source is expected at half volume, and by 0.175 s its
        // object destroyed, leaving one source with the champion clip.
        Engine.Frame(0.075f);
        Assert.Equal(0.5f, first.volume, 3);
        Engine.Frame(0.1f);
        Assert.False(first.gameObject);
        AudioSource second = manager.GetComponentsInChildren<AudioSource>().Single();
        Assert.Same(champion.musicFile, second.clip);

        champion.volume = 0.5f;
        champion.PlayMusicFile();
        Engine.Frame(0.2f);
        // Replaying the same clip at volume 0.5 is expected to leave the source at 0.5 after 0.2
        // s.
        Assert.Equal(0.5f, second.volume);
        string shown = output.ToString();
        champion.PlayMusicFile();
        champion.musicFile = null;
        champion.PlayMusicFile();
        // Replaying the same clip, and playing with a null clip, are both expected to print
        // nothing.
        Assert.Equal(shown, output.ToString());
    }

    [Fact]
    public void ASecondManagerIsDestroyedAndHandsOnItsStartingMusic()
    {
        SimpleMusicManager first = Woken<SimpleMusicManager>(m => m.startingMusic = new AudioClip { name = "battle music" });
        SimpleMusicManager second = Woken<SimpleMusicManager>(m => m.startingMusic = new AudioClip { name = "champion music" });
        // The first manager stays Instance and the second's object is destroyed, with its starting
        // music expected on the first manager's last source.
        Assert.Same(first, SimpleMusicManager.Instance);
        Assert.False(second.gameObject);
        Assert.Equal("champion music", first.GetComponentsInChildren<AudioSource>().Last().clip.name);
    }

    [Fact]
    public void EscapeQuits()
    {
        new GameObject().AddComponent<QuitOnExit>();
        Engine.Frame(1);
        Assert.False(Engine.QuitCalled);
        // Press holds the key only for the next frame, since Frame clears the keys at its end.
        Engine.Press(KeyCode.Escape);
        Engine.Frame(1);
        Assert.True(Engine.QuitCalled);
        Assert.StartsWith("Closing ", output.ToString());
    }
}
