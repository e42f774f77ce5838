/*
 * Drives one client's game screen. It switches among four canvases, and Init wires the network and
 * UI callbacks. Play then loops between two states: choosing a cable in the plug tray, then
 * choosing a destination, either a socket or a neighbour arrow. Three cable lists are kept: cables
 * wanted by the incoming player input, cables connected here and cables forwarded to others. All
 * three go to the plug tray, so used cables drop out of it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ClientNetworkHandlerController))]
public class ClientController : MonoBehaviour
{
    public Canvas MenuCanvas; 
    public Canvas WaitCanvas;
    public Canvas GameCanvas; 
    public Canvas EndCanvas;
    public SocketFrameController socketsFrame;
    public ArrowsController arrows;
    public PlugsController plugs;
    public ForwardedController forwarded;
    public FeedbackMessageController messager;

    public Text waitText;
    public Text username;
    private ClientNetworkHandlerController network;

    private EClientState state;
    private Cable selectedCable;

    private List<Cable> desiredCables = new List<Cable>();
    private List<Cable> connectedCables = new List<Cable>();

    private List<Cable> forwardedCables = new List<Cable>();

    private void Start() => ToCanvas(0);

    /// <summary>
    /// Index 0 shows the menu, 1 the wait screen, 2 the game and 3 the end screen; any other index
    /// disables all four canvases.
    /// </summary>
    private void ToCanvas(int index)
    {
        MenuCanvas.enabled = index == 0;
        WaitCanvas.enabled = index == 1;
        GameCanvas.enabled = index == 2;
        EndCanvas.enabled = index == 3;
    }

    /// <summary>
    /// gameTag is the room code chosen on the code grid. Each call adds the handlers with += again,
    /// so every later event would reach these methods once per call.
    /// </summary>
    public void Init(string gameTag)
    {
        ToCanvas(1);
        Debug.Log("Client app starts.");

        SetSelectCableState();

        Debug.Log("Network starts.");
        network = GetComponent<ClientNetworkHandlerController>();
        network.getServerStateCallbacks += HandleServerState;
        network.getPlayerInputCallbacks += HandlePlayerInput;

        if (waitText != null)
        {
            waitText.text = "Hello,\n Mr. " + network.playerTag + "\nYou are in the game\n\n....wait for the others....";
        }

        if (username != null)
        {
            username.text = network.playerTag;
        }

        Debug.Log("Init networking.");
        network.Init(gameTag);
        network.CheckIn();

        Debug.Log("Register callbacks.");
        plugs.cableSelectedCallbacks += SetSelectDestinationState;
        socketsFrame.socketSelectedCallbacks += SocketSelected;
        arrows.playerSelectedCallbacks += PlayerSelected;

        Debug.Log("Game is starting.");
        messager?.ShowMessage("Start!");
    }

    /// <summary>
    /// Both destination handlers return here. It clears selectedCable, so a new cable must be
    /// picked before the next destination.
    /// </summary>
    private void SetSelectCableState()
    {
        Debug.Log("Set cable select state.");

        state = EClientState.SelectCable;

        Debug.Log("Hide arrows.");
        arrows.Hide();

        Debug.Log("Activate plugs.");
        plugs.Activate();

        Debug.Log("Block socketd.");
        socketsFrame.Block();

        selectedCable = null;
    }

    /// <summary>
    /// arrows.ShowFor shows the neighbour arrows for this cable, plugs.BlockFor dims the other
    /// plugs, and sockets become clickable.
    /// </summary>
    private void SetSelectDestinationState(Cable cable)
    {
        state = EClientState.SelectDestination;

        arrows.ShowFor(cable);
        plugs.BlockFor(cable);
        socketsFrame.Activate();

        selectedCable = cable;
    }

    private void SocketSelected(PlugType plug)
    {
        // Socket clicks while choosing a cable are ignored, because selectedCable is null in that
        // state.
        if (state != EClientState.SelectDestination)
            return;

        // Only the plug type is compared here. A wrong socket shows a message and still resets to
        // cable selection, which drops the chosen cable.
        if (selectedCable.plug.IsEqualTo(plug))
        {
            ConfirmCable(selectedCable);
            messager?.ShowMessage("Good job!");
        }
        else
            messager?.ShowMessage("Plug doesnt fit!");

        SetSelectCableState();
    }

    /// <summary>
    /// Unlike SocketSelected, this has no state check and uses whatever selectedCable currently
    /// holds.
    /// </summary>
    private void PlayerSelected(string player, EDirection direction)
    {
        messager?.ShowMessage("Cable sent to " + player);
        ForwardCable(selectedCable, player, direction);
        SetSelectCableState();
    }

    /// <summary>
    /// Adding the cable to connectedCables before UpdatePlugs makes the tray subtract it, which
    /// removes its plug.
    /// </summary>
    private void ConfirmCable(Cable cable)
    {
        connectedCables.Add(cable);
        UpdatePlugs();

        socketsFrame.Confirm(cable.plug);
        network.PlugIn(cable.plug);
    }

    /// <summary>
    /// The x position is read from the tray before UpdatePlugs removes the plug, so the forwarded
    /// marker lines up with where the plug was.
    /// </summary>
    private void ForwardCable(Cable cable, string player, EDirection direction)
    {
        forwardedCables.Add(cable);
        forwarded.Insert(direction, plugs.getX(cable), cable.plug);
        UpdatePlugs();

        network.SendCable(selectedCable, player);
    }

    private void HandleServerState(ServerState state)
    {
        // An empty state node gives no state to act on.
        if (state?.output == null) return;
        // The state's timestamp goes back to the network layer on every update. Only InGame and
        // EndGame change the canvas; any other game state leaves the current screen as it is.
        network.CheckIn(state.output.TimeStamp);
        switch (state.output.GameState)
        {
            default: return;
            case EServerGameState.InGame: ToCanvas(2); break;
            case EServerGameState.EndGame: ToCanvas(3); break;
        }
    }

    /// <summary>
    /// Each non-null section replaces only its own part. A null section keeps the previous sockets,
    /// neighbours or cables.
    /// </summary>
    private void HandlePlayerInput(PlayerInput input)
    {
        if (input.sockets != null)
        {
            socketsFrame.SetSockets(input.sockets.Values.ToList());
        }

        if (input.neighbourPlayers != null)
        {
            arrows.SetNeighbours(input.neighbourPlayers.Values.ToList());
        }

        if (input.cables != null)
        {
            // The wanted list is replaced whole. UpdatePlugs then subtracts connected and
            // forwarded cables again, so they are not shown twice.
            desiredCables = input.cables.Values.ToList();
            UpdatePlugs();
        }
    }

    private void UpdatePlugs()
    {
        plugs.SetDesiredCables(desiredCables, connectedCables, forwardedCables);
    }

    /// <summary>
    /// Builds a fixed input with three cables of different shapes and colours, keyed test1 to
    /// test3, in the same shape HandlePlayerInput reads.
    /// </summary>
    private PlayerInput MockInput()
    {
        PlayerInput input = new PlayerInput();
        input.cables.Add("test1", new Cable()
        {
            plug = new PlugType(EPlugShape.Circle, EPlugColor.Blue),
            cable_id = "306ee1ef-8cb2-4748-b046-27fa5c488c90",
        });
        input.cables.Add("test2", new Cable()
        {
            plug = new PlugType(EPlugShape.Square, EPlugColor.Red),
            cable_id = "306ee1ef-8cb2-4748-b046-27fa5c488c91",
        });
        input.cables.Add("test3", new Cable()
        {
            plug = new PlugType(EPlugShape.Cross, EPlugColor.Yellow),
            cable_id = "306ee1ef-8cb2-4748-b046-27fa5c488c92",
        });
        return input;
    }
}
