/*
 * Connects one client to a shared Firebase game. Start creates the database root and a random
 * player name, and Init then stores the game tag and starts two observers: one on this player's
 * input node and one on the game's global state. Each change arrives as raw JSON, is deserialized
 * with Newtonsoft.Json and passed to any subscribed delegates. Outgoing calls write to the same
 * tree: CheckIn echoes the server timestamp into this player's output, and PlugIn and SendCable
 * append entries.
 */
using System;
using SimpleFirebaseUnity;
using UnityEngine;

// This class handles periodic updates to Game/*/output as well as registering observers upon player input changes
public class ClientNetworkHandlerController : MonoBehaviour
{
    public GetServerState getServerStateCallbacks;
    public delegate void GetServerState(ServerState state);
    public GetPlayerInput getPlayerInputCallbacks;
    public delegate void GetPlayerInput(PlayerInput input);
    /// <summary>
    /// Start overwrites this with a generated name, so the inspector value only lasts until then.
    /// </summary>
    public string playerTag = "player2";
    
    private string gameTag;
    private Firebase firebase;

    private FirebaseObserver playerObserver;
    private FirebaseObserver gameObserver;
    private Firebase gameNode;

    private void Start()
    {
        firebase = Database.CreateRoot();
        playerTag = Haikunator.GetName();
    }
    
    public void Init(string gTag)
    {
        gameTag = gTag;
        // Start must have run first, since the observer paths are built from firebase and
        // playerTag.
        CreateObservers();
    }

    private void CreateObservers()
    {
        // setup and start a new playerObserver to receive player inputs
        var playerNode = Database.PlayerInput(firebase, gameTag, playerTag);
        playerObserver = new FirebaseObserver(playerNode, .2f);
        playerObserver.OnChange += HandlePlayerInput;
        playerObserver.Start();

        // setup and start a new gameObserver to receive the global game state
        var gameNode = Database.GlobalState(firebase, gameTag);
        gameObserver = new FirebaseObserver(gameNode, .2f);
        gameObserver.OnChange += HandleServerState;
        gameObserver.Start();
    }

    private void HandleServerState (Firebase sender, DataSnapshot snapshot)
    {
        // When nobody has subscribed, the snapshot is dropped without being deserialized.
        if (getServerStateCallbacks != null)
        {
            getServerStateCallbacks(UnpackServerState(snapshot.RawJson));
        }
    }

    public ServerState UnpackServerState(string content)
    {
        return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerState>(content);
    }

    private void HandlePlayerInput(Firebase sender, DataSnapshot snapshot)
    {
        if (getPlayerInputCallbacks != null)
        {
            getPlayerInputCallbacks(UnpackPlayerInput(snapshot.RawJson));
        }
    }

    private PlayerInput UnpackPlayerInput(string content)
    {
        return Newtonsoft.Json.JsonConvert.DeserializeObject<PlayerInput>(content);
    }
    
    public void TryGetGame(string gTag, Action<Firebase, DataSnapshot> callback)
    {
        var node = Database.Game(firebase, gTag);
        node.OnGetSuccess += callback;
        node.GetValue();
    }

    public void CheckIn()
    {
        var node = Database.GlobalState(firebase, gameTag);
        // The write happens only after this read succeeds; a JSON null deserializes to null and is
        // replaced by a default ServerState.
        node.OnGetSuccess += (Firebase sender, DataSnapshot snapshot) =>
        {
            var state = UnpackServerState(snapshot.RawJson) ?? new ServerState();
            CheckIn(state.output.TimeStamp);
        };
        node.GetValue();
    }
    
    // keep_alive: copy the server timestamp from state.output.TimeStamp to echo back that I'm still alive
    public void CheckIn(float keep_alive)
    {
        Debug.Log("Player: " + playerTag);
        Debug.Log("Game: " + gameTag);
        
        var output = new PlayerOutput();
        output.player_code = playerTag;
        output.keep_alive = keep_alive;
        // player_code and keep_alive are written together, replacing whatever the output node
        // held.
        var node = Database.PlayerOutput(firebase, gameTag, playerTag);
        node.SetValue(Newtonsoft.Json.JsonConvert.SerializeObject(output));
    }

    public void PlugIn(PlugType plug)
    {
        Database.GameInputPlugged(firebase, gameTag).Push(Newtonsoft.Json.JsonConvert.SerializeObject(plug));
    }
    
    
    public void SendCable(Cable cable, string dest_player_code)
    {
        // Push stores each cable under a generated key, so repeated cables accumulate in the
        // destination player's input, where that player's input observer sees them.
        Database.PlayerInputCables(firebase, gameTag, dest_player_code).Push(Newtonsoft.Json.JsonConvert.SerializeObject(cable));
    }

}
