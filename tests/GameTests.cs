/*
 * Each test builds a Game, advances it with Run in seconds of play, and taps elements found by
 * pattern in the text that Screen gives for a screen index. Index 0 is the host and 1 onward are
 * the phones. Checks read that text and the JSON that Stored fetches from the database under the
 * room code. The helpers build on each other: Host reads the code, Lobby joins every phone and
 * Round starts play, all through the shared game, phones and code fields. Dispose clears the loop
 * and the database between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the scenes that the example builds, through its loop and taps, and reads what the screens
/// and the database then hold.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Only Host sets phones, and only Host or the first test sets code, so Stored and the helpers
    /// that loop over phones need Host to have run first.
    /// </summary>
    private Game game;
    private int phones;
    private string code;

    /// <summary>
    /// A fixed seed, so that no two phones draw the same name, which would give them one player node.
    /// </summary>
    public GameTests() => UnityEngine.Random.InitState(1);

    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so resetting the loop
    /// and nulling the database root keeps objects and room nodes from reaching the next test.
    /// </summary>
    public void Dispose()
    {
        PlayerLoop.Reset();
        Database.CreateRoot().SetValue(null);
    }

    [Fact]
    public void HostShowsTitleThenRoomCodeAndDealsSixteenSockets()
    {
        game = new Game(4);
        game.Run(Game.Frame);
        Assert.Contains("Host | TitleCanvas", game.Screen(0));
        Assert.Contains("Title: title", game.Screen(0));

        // After 1.5 seconds the title has given way to the menu and its lit room code, the same
        // wait that Host uses.
        game.Run(1.5f);
        code = RoomCode();
        Assert.Contains("Host | MenuCanvas", game.Screen(0));
        Assert.Equal(3, code.Length);
        Assert.Equal((int)EServerGameState.WaitingForPlayersInput, (int)Stored()["game"]["output"]["GameState"]);
        // Reads the plug of the ServerSocket on the first child of each socket position; Distinct
        // over (Shape, Color) pairs, so 16 means no two sockets share both.
        var plugs = ServerManager.Instance.SocketPositions.Select(p => p.GetChild(0).GetComponent<ServerSocket>().Plug);
        Assert.Equal(16, plugs.Select(p => (p.Shape, p.Color)).Distinct().Count());
    }

    [Fact]
    public void LobbyListsPhonesShowsStartAtTheFourthAndDropsOneThatLeaves()
    {
        Host(4);
        // The start button is checked before each join, so it may appear only after the fourth
        // phone; the led count must equal the phones joined so far, e.g. 2 after the second.
        for (var phone = 1; phone <= 4; phone++)
        {
            Assert.DoesNotContain("StartButton", game.Screen(0));
            TapCode(phone, code);
            Tap(phone, "JoinButton");
            // The phone checks in at once with the host's latest timestamp.
            Assert.Equal((float)Stored()["game"]["output"]["TimeStamp"], (float)Stored()["player"][Tag(phone)]["output"]["keep_alive"]);
            game.Run(1f);
            Assert.Contains("WaitCanvas", Lines(phone)[0]);
            Assert.Contains("Name: " + Tag(phone), game.Screen(0));
            Assert.Equal(phone, Lines(0).Count(l => l.Contains("Led: led on")));
        }
        Assert.Contains("StartButton: Start", game.Screen(0));

        // Phone 4 goes quiet, as when its app closes, and its node is removed.
        game.Screens[4].GetComponent<ClientNetworkHandlerController>().getServerStateCallbacks = null;
        // With its callbacks cleared and its node gone, a second of play must drop the name and
        // leave three leds lit.
        Database.Player(Database.CreateRoot(), code, Tag(4)).SetValue(null);
        game.Run(1f);
        Assert.DoesNotContain("Name: " + Tag(4), game.Screen(0));
        Assert.Equal(3, Lines(0).Count(l => l.Contains("Led: led on")));
    }

    [Fact]
    public void WrongOrEmptyCodeShowsAccessDeniedForAMoment()
    {
        Host(4);
        // Tries a code that can't be the room's, 345 if the room happens to be 012 and 012
        // otherwise, then the empty code, which taps no digits.
        foreach (var attempt in new[] { code == "012" ? "345" : "012", "" })
        {
            TapCode(1, attempt);
            Tap(1, "JoinButton");
            // One frame is enough for the message, and a further second must clear it and leave
            // phone 1 on its menu.
            game.Run(Game.Frame);
            Assert.Contains("Message: Access denied", game.Screen(1));
            game.Run(1f);
            Assert.DoesNotContain("Access denied", game.Screen(1));
            Assert.Contains("Phone 1 | MenuCanvas", game.Screen(1));
            TapCode(1, attempt);
        }
    }

    /// <summary>
    /// Run with 4 and 6 phones, because only more than four gives each player a third neighbour.
    /// </summary>
    [Theory]
    [InlineData(4)]
    [InlineData(6)]
    public void RoundStartsWithNeighboursInARingAndEverySocketDealtOnce(int count)
    {
        Lobby(count);
        Tap(0, "StartButton");
        game.Run(Game.Frame);
        // The host counts down from 3 while phones wait; 3.5 s later every phone must be on its
        // game screen.
        Assert.Contains("Timer: 3", game.Screen(0));
        Assert.Contains("Phone 1 | WaitCanvas", game.Screen(1));
        game.Run(3.5f);
        Assert.All(Enumerable.Range(1, count), phone => Assert.Contains("GameCanvas", Lines(phone)[0]));

        var players = ((JObject)Stored()["player"]).Properties().ToDictionary(p => p.Name, p => p.Value["input"]);
        var neighbours = players.ToDictionary(p => p.Key, p => p.Value["neighbourPlayers"]);
        var visited = new HashSet<string>();
        // Follows P1 links from any player; HashSet.Add returns false on a revisit and ends the
        // loop, and the visit count must equal the phone count, so the P1 links form one ring
        // through all players.
        for (var name = players.Keys.First(); visited.Add(name); name = (string)neighbours[name]["P1"])
        {
            var next = (string)neighbours[name]["P1"];
            // P2 is always two steps along the ring; with six players, if A's P1 is B, then B's P3
            // must be A, and with four it must be null.
            Assert.Equal((string)neighbours[next]["P1"], (string)neighbours[name]["P2"]);
            Assert.Equal(count > 4 ? name : null, (string)neighbours[next]["P3"]);
        }
        Assert.Equal(count, visited.Count);

        // Socket values are compared as strings, so 16 distinct ones across players mean none was
        // dealt twice; the screens must then show exactly 16 sockets in all.
        var sockets = players.Values.SelectMany(p => ((JObject)p["sockets"]).Properties().Select(s => s.Value.ToString())).ToList();
        Assert.Equal(16, sockets.Distinct().Count());
        Assert.Equal(16, Enumerable.Range(1, count).Sum(phone => Lines(phone).Count(l => l.Contains("Socket(Clone)"))));
    }

    [Fact]
    public void FirstDeployedCableShowsOnAPhoneAsAPlug()
    {
        Round();
        // No plug shows one second into the round, but by three seconds some phone holds one.
        Assert.DoesNotContain(Enumerable.Range(1, phones), phone => game.Screen(phone).Contains("Plug(Clone)"));
        game.Run(2f);
        Assert.Contains(Enumerable.Range(1, phones), phone => game.Screen(phone).Contains("Plug(Clone)"));
    }

    [Fact]
    public void CablePluggedIntoItsSocketShowsConnectedOnPhoneAndHost()
    {
        Round();
        var (phone, type) = FirstCable();
        // Passes the cable left every half second until it reaches a phone owning its socket;
        // Holder throws unless exactly one phone shows it.
        while (!Owns(phone, type))
        {
            Move(phone, type);
            game.Run(0.5f);
            phone = Holder(type);
        }

        // The negative lookahead picks the first socket not of this type; that tap must be refused
        // and leave the plug in hand.
        Tap(phone, $@"Plug\(Clone\): {type} plug");
        Tap(phone, $@"Socket\(Clone\): (?!{type} plug)");
        Assert.Contains("Message: Plug doesnt fit!", game.Screen(phone));
        Assert.Contains($"Plug(Clone): {type} plug", game.Screen(phone));

        // Now Move taps the matching socket: the message and mark show at once, the plug line
        // leaves after a frame, and the host marks the socket within a second.
        Move(phone, type);
        Assert.Contains("Message: Good job!", game.Screen(phone));
        Assert.Contains("Connected(Clone): connected", game.Screen(phone));
        game.Run(Game.Frame);
        Assert.DoesNotContain($"Plug(Clone): {type} plug", game.Screen(phone));
        game.Run(1f);
        Assert.Contains($"Socket(Clone): {type} connected", game.Screen(0));
    }

    [Fact]
    public void CablePassedOnReachesTheNeighbourThatTheArrowNames()
    {
        Round();
        var (phone, type) = FirstCable();
        var neighbour = (string)Stored()["player"][Tag(phone)]["input"]["neighbourPlayers"]["P1"];

        Tap(phone, $@"Plug\(Clone\): {type} plug");
        // The left arrow is expected to send to the P1 neighbour read above.
        Tap(phone, "Left: arrow");
        game.Run(Game.Frame);
        Assert.Contains("Message: Cable sent to " + neighbour, game.Screen(phone));
        Assert.Contains("SentLeft(Clone): sent left", game.Screen(phone));
        Assert.DoesNotContain($"Plug(Clone): {type} plug", game.Screen(phone));
        game.Run(0.5f);
        Assert.Equal(neighbour, Tag(Holder(type)));
    }

    [Fact]
    public void RoundEndsInSuccessWhenEverySocketIsPlugged()
    {
        Round();
        // Up to 300 steps of 0.3 s, each moving every shown cable one step; the loop stops once
        // the host shows its end screen.
        for (var step = 0; step < 300 && !game.Screen(0).Contains("EndCanvas"); step++)
        {
            for (var phone = 1; phone <= phones; phone++)
            {
                // The two-word type before " plug" is what Move and Owns match on.
                var cable = Regex.Match(game.Screen(phone), @"Plug\(Clone\): (\w+ \w+) plug");
                if (cable.Success)
                {
                    Move(phone, cable.Groups[1].Value);
                }
            }
            game.Run(0.3f);
        }
        game.Run(0.5f);
        Assert.Contains("EndMessage: SUCCESS", game.Screen(0));
        Assert.All(Enumerable.Range(1, phones), phone => Assert.Contains("EndCanvas", Lines(phone)[0]));
    }

    [Fact]
    public void RoundEndsInFailureWhenTimeRunsOut()
    {
        Round();
        // Round leaves play 1 s into the round, so the host is still playing at 59 s and must show
        // failure by 61 s.
        game.Run(58f);
        Assert.Contains("Host | GameCanvas", game.Screen(0));
        game.Run(2f);
        Assert.Contains("EndMessage: FAILURE", game.Screen(0));
        Assert.All(Enumerable.Range(1, phones), phone => Assert.Contains("EndText: Game over", game.Screen(phone)));
    }

    [Fact]
    public void FeedbackMessageIsClearedAfterSevenTenthsOfASecond()
    {
        Host(4);
        TapCode(1, code);
        Tap(1, "JoinButton");
        // Joining puts "Start!" on the messager; it must still be there at 0.6 s and gone by 0.8
        // s.
        var message = game.Screens[1].GetComponent<ClientController>().messager.GetComponent<Text>();
        game.Run(0.6f);
        Assert.Equal("Start!", message.text);
        game.Run(0.2f);
        Assert.Equal("", message.text);
    }

    [Fact]
    public void DirectionPickerTurnsRedWhenClickedOrTouchedButNotBeside()
    {
        game = new Game(4);
        // The last screen holds the picker, whose SpriteRenderer colour is checked; here Input is
        // set directly rather than through Tap.
        var picker = game.Screens.Count - 1;
        var sprite = game.Screens[picker].GetComponent<SpriteRenderer>();
        game.Run(Game.Frame);

        // A click far from the picker must leave it white.
        Input.mousePosition = new Vector3(-500f, -500f, 0f);
        Input.mouseButtonDown = true;
        game.Run(Game.Frame);
        Assert.Equal(Color.white, sprite.color);

        game.Tap(picker, 0);
        game.Run(Game.Frame);
        Assert.Equal(Color.red, sprite.color);

        // Reset to white, then a touch beginning and ending at the picker's position must turn it
        // red again; the touches are cleared afterwards so later frames see none.
        sprite.color = Color.white;
        foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
        {
            Input.touches = new[] { new Touch() { phase = phase, position = game.Screens[picker].transform.position } };
            game.Run(Game.Frame);
        }
        Input.touches = new Touch[0];
        Assert.Equal(Color.red, sprite.color);
    }

    [Fact]
    public void PlugsCountEachConnectedOrForwardedCableAgainstOneDesired()
    {
        game = new Game(4);
        game.Run(Game.Frame);
        // Drives phone 1's plugs directly through SetDesiredCables, with no host code, and counts
        // the children it keeps.
        var plugs = game.Screens[1].GetComponent<ClientController>().plugs;
        var cable = new Cable() { plug = new PlugType(EPlugShape.Circle, EPlugColor.Blue), cable_id = "a" };

        // Sent on and later sent back, the cable stands twice in the desired list and shows again.
        plugs.SetDesiredCables(new List<Cable> { cable, cable }, new List<Cable>(), new List<Cable> { cable });
        game.Run(Game.Frame);
        Assert.Equal(1, plugs.transform.childCount);

        // With one entry in each of the second and third lists set against the two desired ones,
        // no child remains.
        plugs.SetDesiredCables(new List<Cable> { cable, cable }, new List<Cable> { cable }, new List<Cable> { cable });
        game.Run(Game.Frame);
        Assert.Equal(0, plugs.transform.childCount);
    }

    private void Host(int count)
    {
        // The count serves both as the Game argument and as the number of phones the helpers loop
        // over.
        phones = count;
        game = new Game(count);
        // Waits 1.5 s for the menu and its code grid, then reads the code that the other helpers
        // and Stored rely on.
        game.Run(1.5f);
        code = RoomCode();
    }

    /// <summary>
    /// The digits lit on the host's grid.
    /// </summary>
    private string RoomCode() => string.Concat(Lines(0).Select(l => Regex.Match(l, @"Code (\w): code \w$")).Where(m => m.Success).Select(m => m.Groups[1].Value));

    private void Lobby(int count)
    {
        Host(count);
        for (var phone = 1; phone <= count; phone++)
        {
            Join(phone);
        }
    }

    /// <summary>
    /// Four phones, a second into the round.
    /// </summary>
    private void Round()
    {
        Lobby(4);
        Tap(0, "StartButton");
        game.Run(4f);
    }

    private void Join(int phone)
    {
        TapCode(phone, code);
        Tap(phone, "JoinButton");
        // A second lets the host list the phone before the next step.
        game.Run(1f);
    }

    private void TapCode(int phone, string digits)
    {
        // Each digit taps the first line matching "Code d:"; an empty string taps nothing.
        foreach (var digit in digits)
        {
            Tap(phone, $"Code {digit}:");
        }
    }

    /// <summary>
    /// Plugs the cable into this phone's socket of its type, or passes it to the left neighbour.
    /// </summary>
    private void Move(int phone, string type)
    {
        Tap(phone, $@"Plug\(Clone\): {type} plug");
        Tap(phone, Owns(phone, type) ? $@"Socket\(Clone\): {type} plug" : "Left: arrow");
    }

    private (int phone, string type) FirstCable()
    {
        // Waits 2 s, by when some phone holds a cable, then takes the first such phone and its
        // two-word type.
        game.Run(2f);
        var phone = Enumerable.Range(1, phones).First(p => game.Screen(p).Contains("Plug(Clone)"));
        return (phone, Regex.Match(game.Screen(phone), @"Plug\(Clone\): (\w+ \w+) plug").Groups[1].Value);
    }

    /// <summary>
    /// Matches only a socket line that still reads "plug" after the type.
    /// </summary>
    private bool Owns(int phone, string type) => game.Screen(phone).Contains($"Socket(Clone): {type} plug");

    private int Holder(string type) => Enumerable.Range(1, phones).Single(p => game.Screen(p).Contains($"Plug(Clone): {type} plug"));

    private string Tag(int phone) => game.Screens[phone].GetComponent<ClientNetworkHandlerController>().playerTag;

    private List<string> Lines(int screen) => game.Screen(screen).Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();

    private void Tap(int screen, string pattern)
    {
        // Lines look like "[0.12] JoinButton: Join": the first line whose text matches the regex
        // gives 12 for Game.Tap, and First throws if none matches. Because patterns are regexes,
        // callers escape the parentheses in Plug(Clone).
        var element = Lines(screen).Select(l => Regex.Match(l, @"\[\d+\.(\d+)\] (.*)")).First(m => m.Success && Regex.IsMatch(m.Groups[2].Value, pattern));
        game.Tap(screen, int.Parse(element.Groups[1].Value));
    }

    private JToken Stored()
    {
        string json = null;
        var node = Database.Game(Database.CreateRoot(), code);
        // The handler is added before GetValue so the raw JSON is captured; the node is found by
        // code, so Host must have run.
        node.OnGetSuccess += (firebase, snapshot) => json = snapshot.RawJson;
        node.GetValue();
        return JToken.Parse(json);
    }
}
