using System.Collections;
using SimpleFirebaseUnity;
using UnityEngine;
using UnityEngine.UI;

// This class handles periodic updates to Game/*/input
public class ServerNetworkHandlerController : MonoBehaviour
{
    public GetClientsState getClientsStateCallbacks;
    public delegate void GetClientsState(ClientsState state);
    public GetServerInputState getServerInputStateCallbacks;
    public delegate void GetServerInputState(ServerInput state);
    
    private string gameTag;

    private Firebase firebase;
    private FirebaseObserver playerObserver;
    private FirebaseObserver serverObserver;


    /// <summary>
    /// Waits frame by frame until the manager has a game tag, since every path depends on it.
    /// </summary>
    private IEnumerator Start()
    {
        while (string.IsNullOrEmpty(ServerManager.Instance.GameTag))
        {
            yield return null;
        }
        gameTag = ServerManager.Instance.GameTag;
        
        firebase = Database.CreateRoot();
        CreateObservers();
    }

    public void CreateObservers()
    {
        // player observer
        var players = Database.AllPlayers(firebase, gameTag);
        // Polls every 0.5 seconds, slower than the 0.2 second client observers.
        playerObserver = new FirebaseObserver(players, .5f);
        playerObserver.OnChange += HandlePlayers;
        playerObserver.Start();
        // get immediately initial value and setup a callback so that we don't miss any update that is done before we start the observer
        players.OnGetSuccess += HandlePlayers;
        players.GetValue();
  
        // server inputs observer
        var serverInput = Database.GameInput(firebase, gameTag);
        serverObserver = new FirebaseObserver(serverInput, .5f);
        serverObserver.OnChange += HandleServerInput;
        serverObserver.Start();

        // get immediately initial value and setup a callback so that we don't miss any update that is done before we start the observer
        serverInput.OnGetSuccess += HandleServerInput;
        serverInput.GetValue();
    }

    // This gets called as soon as a change is notified
    private void HandlePlayers(Firebase sender, DataSnapshot snapshot)
    {
        // Deserialization runs even with no subscribers, so malformed JSON surfaces here either
        // way.
        var clientsState = UnpackClientsState(snapshot.RawJson);
        if (getClientsStateCallbacks != null)
        {
            getClientsStateCallbacks(clientsState);
        }
    }
    
    private void HandleServerInput(Firebase sender, DataSnapshot snapshot)
    {
        var serverInput = UnpackServerInputState(snapshot.RawJson);
        if (getServerInputStateCallbacks != null)
        {
            getServerInputStateCallbacks(serverInput);
        }
    }

    public ServerInput UnpackServerInputState(string content)
    {
        return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerInput>(content);
    }

    private ClientsState UnpackClientsState(string content)
    {
        return Newtonsoft.Json.JsonConvert.DeserializeObject<ClientsState>(content);
    }

    // assigns datastructure state to this node (if it exists, otherwise creates it as expected)
    public void SetServerOutput(ServerOutput output)
    {
        var outputNode = Database.GameOutput(firebase, gameTag);
        // SetValue replaces the whole output node, so every field must be filled on each call.
        outputNode.SetValue(Newtonsoft.Json.JsonConvert.SerializeObject(output));
    }
	
    /// <summary>
    /// Overwrites game input with a default instance, which also wipes any CorrectlyPlugged
    /// entries.
    /// </summary>
    public void ResetServerInput()
    {
        var state = new ServerInput();
        var inputNode = Database.GameInput(firebase, gameTag);
        inputNode.SetValue(Newtonsoft.Json.JsonConvert.SerializeObject(state));
    }

    /// <summary>
    /// Replaces every player node, dropping their check-ins, inputs and cables in one write.
    /// </summary>
    public void ResetPlayers()
    {
        var state = new ClientsState();
        var playersNode = Database.AllPlayers(firebase, gameTag);
        playersNode.SetValue(Newtonsoft.Json.JsonConvert.SerializeObject(state));
    }
    
    public void SendCable(Cable cable, string dest_player_code)
    {
        Database.PlayerInputCables(firebase, gameTag, dest_player_code).Push(Newtonsoft.Json.JsonConvert.SerializeObject(cable));
    }
    
    public void AssignNeighbours(SerializableDictionary<string, string> neighbors, string dest_player_code)
    {
        // SetValue replaces the previous neighbour map rather than merging into it.
        Database.PlayerInputNeighbours(firebase, gameTag, dest_player_code).SetValue(Newtonsoft.Json.JsonConvert.SerializeObject(neighbors));
    }
    
    public void AssignSockets(SerializableDictionary<string, PlugType> sockets, string dest_player_code)
    {
        Database.PlayerInputSockets(firebase, gameTag, dest_player_code).SetValue(Newtonsoft.Json.JsonConvert.SerializeObject(sockets));
    }
}
