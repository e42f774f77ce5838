/*
 * Runs the host side of a cable-plugging round in Unity. It builds one socket per shape-color
 * pair, plays the title, then waits in a menu while network callbacks replace the shared client
 * list and report correctly plugged plugs. Starting a round deals neighbour codes and plug types
 * to each client. A countdown then deploys sockets at set thresholds until every socket is plugged
 * or time runs out, and the end screen shows the result. Every physics step, once a state exists,
 * the current server output is pushed to the network with a time stamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ServerManager : MonoBehaviour
{
    public static ServerManager Instance { get; private set; }

    public ServerNetworkHandlerController NetworkController;

    [Header("UI")] public Canvas TitleCanvas;
    public Canvas MenuCanvas;
    public Canvas GameCanvas;
    public Canvas EndCanvas;
    public Text EndMessage;
    public ServerTimer Timer;

    [Header("Timer")] public float StartTime = 60f;
    public int MinPlayers = 4;
    public List<Transform> SocketPositions = new List<Transform>();

    [Header("Players")] public RoomCodeGridDisplay RoomCodeDisplay;
    public PlayerDisplayGrid PlayerDisplay;
    public Button StartButton;

    [Header("Cables")] public ServerSocket SocketPrefab;
    public Transform CableTarget;

    [Header("Sprites")] public SocketSpriteHelper SpriteHelper;
    public Sprite LedOff;
    public Sprite LedOn;

    [Header("Deploy")] public List<float> DeployTimes = new List<float>();

    public ServerState ServerManagerState { get; private set; }
    public string GameTag { get; private set; }

    /// <summary>
    /// Reads the count of whatever ClientsState the network callback last delivered.
    /// </summary>
    private int CurrentPlayers => _clients.Count;

    private List<ServerSocket> _sockets = new List<ServerSocket>();
    private ClientsState _clients = new ClientsState();

    /// <summary>
    /// Per-instance offset added to Time.time in the output time stamp, taken from a GUID hash
    /// scaled down by 10000.
    /// </summary>
    private float _randomNr;

    private int _shapes;
    private int _colors;

    public void Awake()
    {
        // Destroy is deferred to the end of the frame, so the rest of Awake still runs for a
        // duplicate instance.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        GameTag = GenerateGameTag();
        _randomNr = Mathf.Abs(Guid.NewGuid().GetHashCode()) / 10000f;
        NetworkController.getClientsStateCallbacks += UpdateClients;
        NetworkController.getServerInputStateCallbacks += UpdateServerInput;
    }

    public IEnumerator Start()
    {
        _shapes = Enum.GetValues(typeof(EPlugShape)).Length;
        _colors = Enum.GetValues(typeof(EPlugColor)).Length;

        // SocketPositions needs at least shapes times colors entries; with 4 shapes and 3 colors
        // that is 12 positions.
        for (var i = 0; i < _shapes * _colors; i++)
        {
            var s = Instantiate(SocketPrefab, SocketPositions[i]);
            s.transform.localPosition = Vector3.zero;
            _sockets.Add(s);
        }

        GameCanvas.enabled = false;
        MenuCanvas.enabled = false;
        TitleCanvas.enabled = true;
        EndCanvas.enabled = false;

        // ResetGame runs only after the title animation finishes; until then ServerManagerState is
        // null and FixedUpdate returns early.
        yield return StartCoroutine(TitleCanvas.GetComponent<TitleFade>()._TitleAnim());
        ResetGame();
    }

    public void ResetGame()
    {
        ServerManagerState = new ServerState();
        RoomCodeDisplay.Preset(GameTag);

        NetworkController.ResetPlayers();

        // Sockets are shuffled by random keys, then the nested loop hands each shape-color pair to
        // the next socket in that order, so every socket gets a distinct plug type.
        var rand = _sockets.OrderBy(s => UnityEngine.Random.value).ToList();
        var count = 0;

        for (var i = 0; i < _shapes; i++)
        {
            for (var j = 0; j < _colors; j++)
            {
                rand[count].ResetSocket(new PlugType {Shape = (EPlugShape) i, Color = (EPlugColor) j});
                count++;
            }
        }

        TitleCanvas.enabled = false;
        GameCanvas.enabled = false;
        MenuCanvas.enabled = true;
        EndCanvas.enabled = false;
        StartCoroutine(_WaitForPlayers());
    }

    public void FixedUpdate()
    {
        if (ServerManagerState == null)
        {
            return;
        }

        ServerManagerState.output.TimeStamp = Time.time + _randomNr;
        NetworkController.SetServerOutput(ServerManagerState.output);
    }

    private IEnumerator _WaitForPlayers()
    {
        while (ServerManagerState.output.GameState == EServerGameState.WaitingForPlayersInput)
        {
            // Reevaluated every frame while waiting; once the state changes the loop exits and the
            // button keeps its last visibility.
            StartButton.gameObject.SetActive(_clients != null && CurrentPlayers >= MinPlayers);
            PlayerDisplay.UpdatePlayers(_clients);
            yield return null;
        }
    }

    private void UpdateClients(ClientsState clients)
    {
        _clients = clients;
    }

    private void UpdateServerInput(ServerInput input)
    {
        if (input == null || input.CorrectlyPlugged == null)
        {
            return;
        }

        // The candidate list is taken once before the loop; each reported plug marks the first
        // unplugged socket with an equal plug type.
        var sockets = _sockets.Where(s => !s.PluggedIn).ToList();
        foreach (var kv in input.CorrectlyPlugged)
        {
            if (sockets.Any(s => s.Plug.IsEqualTo(kv.Value)))
            {
                sockets.First(s => s.Plug.IsEqualTo(kv.Value)).ChangeStatus(true);
            }
        }
    }

    public void StartGame()
    {
        // StartCoroutine runs _StartGame synchronously up to its first yield, so the state is
        // already StartGame when this returns and repeat calls do nothing.
        if (ServerManagerState.output.GameState == EServerGameState.WaitingForPlayersInput)
        {
            StartCoroutine(_StartGame());
        }
    }

    private IEnumerator _StartGame()
    {
        NetworkController.ResetServerInput();
        AssignNeighbours();

        Timer.ResetTimer();
        MenuCanvas.enabled = false;
        GameCanvas.enabled = true;

        SetServerState(EServerGameState.StartGame);
        yield return StartCoroutine(Timer._StartCountdown());

        SetServerState(EServerGameState.InGame);
        var time = StartTime;

        // list of sockets in randommized order
        var deployList = _sockets.OrderBy(s => UnityEngine.Random.value).ToList();

        // repeat until time is over or all sockets filled
        while (time > 0f && !_sockets.All(s => s.PluggedIn))
        {
            // The coroutine resumes once per frame, so subtracting deltaTime counts real seconds
            // down from StartTime.
            time -= Time.deltaTime;
            Timer.UpdateTimer(time);

            // deploy checks
            var deployNr = 0;
            // deployNr counts thresholds already passed; with DeployTimes {50, 30, 10} and time 29
            // it is 2, so the first two sockets in deployList deploy. DeployTimes must not have
            // more entries than there are sockets.
            foreach (var timeStamp in DeployTimes)
            {
                if (time <= timeStamp)
                {
                    deployNr++;
                }
            }

            for (var i = 0; i < deployNr; i++)
            {
                var s = deployList[i];
                if (!s.Deployed)
                {
                    s.Deploy();
                }
            }

            yield return null;
        }

        // Success is judged on the frame the loop ends, so a run that ends on timeout still
        // succeeds if every socket is plugged by then.
        _EndGame(_sockets.All(s => s.PluggedIn));
    }

    private void _EndGame(bool success)
    {
        SetServerState(EServerGameState.EndGame);
        TitleCanvas.enabled = false;
        GameCanvas.enabled = false;
        MenuCanvas.enabled = false;
        EndCanvas.enabled = true;
        EndMessage.text = success ? "SUCCESS" : "FAILURE";
    }

    public void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private string GenerateGameTag()
    {
        var tag = new List<char>();
        var ablist = new List<char>();

        // Pool of the 16 lowercase hex digits; i.ToString("x") yields a one-character string,
        // which Convert.ToChar needs.
        for (var i = 0; i < 16; i++)
        {
            ablist.Add(Convert.ToChar(i.ToString("x")));
        }

        // Three distinct digits are drawn without replacement and then sorted, so a draw of c, 3,
        // 9 gives "39c".
        for (var i = 0; i < 3; i++)
        {
            var c = ablist[UnityEngine.Random.Range(0, ablist.Count)];
            tag.Add(c);
            ablist.Remove(c);
        }

        tag.Sort();
        return string.Join("", tag);
    }

    private void SetServerState(EServerGameState state)
    {
        ServerManagerState.output.GameState = state;
    }

    private void AssignNeighbours()
    {
        // Neighbours are defined by position in this shuffled order, so the seating changes every
        // round.
        var players = _clients.Select(kv => kv.Value).OrderBy(x => UnityEngine.Random.value).ToList();

        // neighbours
        foreach (var player in players)
        {
            var dict = new SerializableDictionary<string, string>();
            var original = players.IndexOf(player);

            // P1 is one ahead and P2 two ahead; P3, one behind, is added only when there are more
            // than MinPlayers players.
            var code = FindNeighbours(original, 1, players).output.player_code;
            dict.Add("P1", code);
            code = FindNeighbours(original, 2, players).output.player_code;
            dict.Add("P2", code);
            if (players.Count > MinPlayers)
            {
                code = FindNeighbours(original, -1, players).output.player_code;
                dict.Add("P3", code);
            }

            NetworkController.AssignNeighbours(dict, player.output.player_code);
        }

        var sockets = new List<PlugType>();
        foreach (var s in _sockets)
        {
            sockets.Add(s.Plug);
        }

        sockets = sockets.OrderBy(x => UnityEngine.Random.value).ToList();
        // Floor of sockets per player; 12 sockets among 5 players gives 2 each, and the last
        // player also takes the 2 left over.
        var socketsPerPlayer = Mathf.FloorToInt(sockets.Count / (CurrentPlayers * 1f));

        // plug socket lists
        for (var i = 0; i < players.Count; i++)
        {
            var player = players[i];
            var dict = new SerializableDictionary<string, PlugType>();

            // from random list get sockets equal to sockets per player
            for (var j = 0; j < socketsPerPlayer; j++)
            {
                if (sockets.Count == 0)
                {
                    break;
                }

                var plug = sockets[UnityEngine.Random.Range(0, sockets.Count)];
                sockets.Remove(plug);
                dict.Add("socket" + j, plug);
            }

            // if last player and there are sockets left, add them to his list
            if (i == players.Count - 1 && sockets.Count > 0)
            {
                foreach (var plug in sockets)
                {
                    // Keys built from the current entry count stay unique beside the "socketN"
                    // keys, e.g. "socket rest2" then "socket rest3".
                    dict.Add("socket rest" + dict.Count, plug);
                }
            }

            NetworkController.AssignSockets(dict, player.output.player_code);
        }
    }

    private Player FindNeighbours(int original, int changeBy, List<Player> list)
    {
        // Wraps once in either direction; with 5 players, index 0 and changeBy -1 gives 4.
        var target = original + changeBy;

        if (target < 0)
        {
            target = list.Count + target;
        }
        else if (target >= list.Count)
        {
            target -= list.Count;
        }

        // The modulo keeps the index in range even for small lists; with 2 players, index 0 plus 2
        // wraps to 2, then to 0.
        target = (target + CurrentPlayers) % CurrentPlayers;

        return list[target];
    }

    public void SendCableToRandomPlayer(Cable cable)
    {
        // With no clients the cable is not sent anywhere.
        if (CurrentPlayers <= 0)
        {
            return;
        }

        // Random.Range with integers excludes the upper bound, so any client entry can be picked.
        var code = _clients.ElementAt(UnityEngine.Random.Range(0, _clients.Count)).Value.output.player_code;
        NetworkController.SendCable(cable, code);
    }
}
