/*
 * Builds every Firebase reference the game uses from one root, with each helper extending the path
 * of the one it calls: games/{gameTag}, then game with input (holding CorrectlyPlugged) and
 * output, and player/{playerTag} with input (cables, neighbourPlayers, sockets) and output.
 * Because the helpers chain, renaming a segment in Game, GlobalState, AllPlayers or PlayerInput
 * moves every path below it.
 */
using SimpleFirebaseUnity;

public class Database
{
    /// <summary>
    /// Each call creates a new root object, and the client and server handlers each keep their own.
    /// </summary>
    public static Firebase CreateRoot()
    {
        return Firebase.CreateNew("YOUR_FIREBASE_PROJECT.firebaseio.com");
    }

    public static Firebase Game(Firebase root, string gameTag)
    {
        return root.Child("games").Child(gameTag);
    }

    public static Firebase GlobalState(Firebase root, string gameTag)
    {
        return Game(root, gameTag).Child("game");
    }

    public static Firebase AllPlayers(Firebase root, string gameTag)
    {
        return Game(root, gameTag).Child("player");
    }

    public static Firebase Player(Firebase root, string gameTag, string playerTag)
    {
        return AllPlayers(root, gameTag).Child(playerTag);
    }

    public static Firebase PlayerInput(Firebase root, string gameTag, string playerTag)
    {
        // The client observes this node, so cables, neighbourPlayers and sockets written below it
        // all reach that player's observer.
        return Player(root, gameTag, playerTag).Child("input");
    }

    public static Firebase PlayerInputCables(Firebase root, string gameTag, string playerTag)
    {
        return PlayerInput(root, gameTag, playerTag).Child("cables");
    }

    public static Firebase PlayerInputNeighbours(Firebase root, string gameTag, string playerTag)
    {
        return PlayerInput(root, gameTag, playerTag).Child("neighbourPlayers");
    }

    public static Firebase PlayerInputSockets(Firebase root, string gameTag, string playerTag)
    {
        return PlayerInput(root, gameTag, playerTag).Child("sockets");
    }

    public static Firebase PlayerOutput(Firebase root, string gameTag, string playerTag)
    {
        return Player(root, gameTag, playerTag).Child("output");
    }

    public static Firebase GameInput(Firebase root, string gameTag)
    {
        return GlobalState(root, gameTag).Child("input");
    }

    public static Firebase GameInputPlugged(Firebase root, string gameTag)
    {
        return GameInput(root, gameTag).Child("CorrectlyPlugged");
    }

    public static Firebase GameOutput(Firebase root, string gameTag)
    {
        return GlobalState(root, gameTag).Child("output");
    }
}
