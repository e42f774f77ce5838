/*
 * Builds every scene of a text-driven session and lets it be read and tapped. The constructor
 * fills one shared sprite helper with all sixteen plug types, then builds the host, each phone and
 * the picker under inactive roots. Load appends each root to Screens and wakes it, so screen
 * numbers follow build order. Run advances the player loop in fixed frames. Screen and Tap both go
 * through Elements, so the [screen.element] labels that Screen prints are the indexes Tap accepts.
 * A collider tap only sets mouse state, and the next Run clears it after one frame.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the game's scripts: builds the objects that the host's, the phones' and
/// the picker's scenes hold, runs the frames, shows the screens and passes taps on.
/// </summary>
public class Game
{
    /// <summary>
    /// Seconds per frame, so one second is 50 frames: Run(1f) runs CeilToInt(50 - 0.01) = 50 of
    /// them.
    /// </summary>
    public const float Frame = 0.02f;

    /// <summary>
    /// Indexed in build order: 0 is the host, 1 to phones are the phones, and phones + 1 is the
    /// picker.
    /// </summary>
    public readonly List<GameObject> Screens = new List<GameObject>();

    /// <summary>
    /// Holder of every template the scenes get as a prefab; it is kept inactive, so nothing under
    /// it is ever woken.
    /// </summary>
    private readonly GameObject prefabs = new GameObject("Prefabs");
    /// <summary>
    /// One helper shared by the host and every phone, filled with all sixteen types before any
    /// scene is built.
    /// </summary>
    private readonly SocketSpriteHelper sprites = ScriptableObject.CreateInstance<SocketSpriteHelper>();

    public Game(int phones)
    {
        // Prefabs are assets: they sit under an inactive object and never run.
        prefabs.SetActive(false);
        // 16 types are 4 shapes times 4 colours: i / 4 picks the shape and i % 4 the colour, so i
        // = 6 gives Square and Yellow.
        for (var i = 0; i < 16; i++)
        {
            var type = new PlugType((EPlugShape)(i / 4), (EPlugColor)(i % 4));
            // A name such as "Square Yellow"; the three sprites of that type are then named
            // "Square Yellow plug", "... socket" and "... connected".
            var name = type.Shape + " " + type.Color;
            sprites.SocketSprites.Add(new SocketSpriteHelper.SpriteData()
            {
                Type = type,
                PlugSprite = Art(name + " plug"),
                SocketSprite = Art(name + " socket"),
                connectedSprite = Art(name + " connected"),
            });
        }
        // Each scene is wired completely before Load wakes it, so Awake already sees its
        // references; the host is woken first.
        Load(BuildHost());
        for (var i = 1; i <= phones; i++)
        {
            Load(BuildPhone(i));
        }
        // The picker is built last, so its screen number is phones + 1.
        Load(BuildPicker());
    }

    /// <summary>
    /// Runs frames of game time; a mouse button pressed by a tap is held for the first of them.
    /// </summary>
    public void Run(float seconds)
    {
        // Subtracting 0.01 absorbs float error in the division, so an exact multiple of Frame adds
        // no extra frame: Run(Frame) runs 1 frame, and Run(1 - Frame) runs CeilToInt(48.99) = 49.
        // A zero or negative time runs none.
        for (var i = 0; i < Mathf.CeilToInt(seconds / Frame - 0.01f); i++)
        {
            PlayerLoop.RunFrame(Frame);
            // The press set by Tap is seen only during the first frame that Run advances.
            Input.mouseButtonDown = false;
        }
    }

    /// <summary>
    /// Taps for a line "tap A.B"; false for any other line.
    /// </summary>
    public bool Tap(string line)
    {
        // Surrounding spaces are accepted, and only unsigned decimal numbers match; a number
        // beyond int range makes int.Parse throw OverflowException.
        var match = Regex.Match(line.Trim(), @"^tap (\d+)\.(\d+)$");
        if (match.Success)
        {
            Tap(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value));
        }
        // True whenever the line matched, even if no element was found to tap.
        return match.Success;
    }

    /// <summary>
    /// Clicks a button, or a click handler, or holds the mouse button down over a collider.
    /// </summary>
    public void Tap(int screen, int element)
    {
        // The element index counts only tappable elements, in the order Screen labels them; an
        // index past the end gives null and the tap is dropped, but a screen number past Screens
        // throws.
        var target = Elements(screen).Where(e => e.tappable).Select(e => e.gameObject).ElementAtOrDefault(element);
        if (target == null)
        {
            return;
        }
        // Checks run in the same order as in Elements: an enabled Button first, then a click
        // handler, and anything else must have come from an enabled collider.
        if (target.GetComponent<Button>() is Button button && button.enabled)
        {
            button.onClick.Invoke();
        }
        else if (target.GetComponent<IPointerClickHandler>() is IPointerClickHandler handler)
        {
            // The handler receives empty event data, with no pointer position.
            handler.OnPointerClick(new PointerEventData());
        }
        else
        {
            // Puts the mouse at the target's world position, so code reading the mouse finds it
            // over the collider.
            Input.mousePosition = target.transform.position;
            Input.mouseButtonDown = true;
        }
    }

    /// <summary>
    /// The screen's name, its enabled canvas and a line for each active object under that canvas that
    /// shows something; each element that can be tapped is labelled [screen.element].
    /// </summary>
    public string Screen(int screen)
    {
        var root = Screens[screen];
        var canvas = Canvas(root);
        // The header reads like "Host | MenuCanvas"; the canvas part is left out when no canvas is
        // enabled.
        var text = new StringBuilder(root.name + (canvas ? " | " + canvas.gameObject.name : "") + "\n");
        var element = 0;
        foreach (var (gameObject, tappable, shows) in Elements(screen))
        {
            // The counter advances only on tappable lines, so the labels match Tap's filter.
            var label = tappable ? $"[{screen}.{element++}] " : "";
            // Each line reads like "  [0.n] StartButton: Start", and several things shown are
            // joined by commas.
            text.Append($"  {label}{gameObject.name}{(shows.Any() ? ": " : "")}{string.Join(", ", shows)}\n");
        }
        return text.ToString();
    }

    /// <summary>
    /// Walks the active objects depth-first, each parent before its children. An object is kept
    /// when it can be tapped or shows text, a sprite or a sprite renderer.
    /// </summary>
    private List<(GameObject gameObject, bool tappable, List<string> shows)> Elements(int screen)
    {
        var root = Screens[screen];
        var canvas = Canvas(root);
        var elements = new List<(GameObject, bool, List<string>)>();
        // With no enabled canvas the whole root is walked, which is how the picker's sprite
        // renderer and collider appear.
        foreach (var gameObject in Active(canvas ? canvas.gameObject : root))
        {
            var shows = new List<string>();
            // Empty text is skipped, and newlines are flattened so each element stays on one
            // output line.
            if (gameObject.GetComponent<Text>() is Text text && !string.IsNullOrEmpty(text.text))
            {
                shows.Add(text.text.Replace("\n", " "));
            }
            if (gameObject.GetComponent<Image>() is Image image && image.sprite != null)
            {
                // Alpha is printed only below 1, with up to two decimals (0.5 prints "(alpha
                // 0.5)"), so a fading title can be followed frame by frame.
                shows.Add(image.sprite.name + (image.color.a < 1f ? $" (alpha {image.color.a:0.##})" : ""));
            }
            if (gameObject.GetComponent<SpriteRenderer>() is SpriteRenderer sprite)
            {
                shows.Add(sprite.sprite.name + " " + sprite.color);
            }
            // An element counts as tappable through any of the three cases Tap handles; a disabled
            // Button or collider alone does not make it tappable.
            var tappable = (gameObject.GetComponent<Button>() is Button button && button.enabled)
                || gameObject.GetComponent<IPointerClickHandler>() != null
                || (gameObject.GetComponent<Collider2D>() is Collider2D collider && collider.enabled);
            if (tappable || shows.Any())
            {
                elements.Add((gameObject, tappable, shows));
            }
        }
        return elements;
    }

    private static Canvas Canvas(GameObject root)
    {
        // Only direct children of the root are searched, in child order; if several canvases are
        // enabled, the first one wins.
        return Children(root).Select(c => c.GetComponent<Canvas>()).FirstOrDefault(c => c != null && c.enabled);
    }

    private static IEnumerable<GameObject> Active(GameObject gameObject)
    {
        // An inactive object hides its whole subtree, because the walk never descends past it.
        return gameObject.activeSelf ? Children(gameObject).SelectMany(Active).Prepend(gameObject) : Enumerable.Empty<GameObject>();
    }

    private static IEnumerable<GameObject> Children(GameObject gameObject)
    {
        // The child list is copied before it is returned.
        return gameObject.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
    }

    /// <summary>
    /// A scene is built under an inactive root and woken once its references are set, as it loads.
    /// </summary>
    private void Load(GameObject root)
    {
        Screens.Add(root);
        // Activation sends Awake to every component under the root; templates under prefabs stay
        // asleep.
        root.SetActive(true);
    }

    private GameObject BuildHost()
    {
        var root = Root("Host");
        var manager = root.AddComponent<ServerManager>();
        manager.NetworkController = root.AddComponent<ServerNetworkHandlerController>();

        manager.TitleCanvas = AddCanvas(root, "TitleCanvas");
        manager.TitleCanvas.gameObject.AddComponent<TitleFade>().Title = Picture(manager.TitleCanvas, "Title", "title");

        manager.MenuCanvas = AddCanvas(root, "MenuCanvas");
        manager.RoomCodeDisplay = RoomCode(manager.MenuCanvas);
        manager.PlayerDisplay = Add<PlayerDisplayGrid>(manager.MenuCanvas, "Players");
        manager.PlayerDisplay.Grid = manager.PlayerDisplay.gameObject.AddComponent<GridLayoutGroup>();
        // The player template lives under prefabs, apart from the menu canvas.
        manager.PlayerDisplay.PlayerDisplayPrefab = Add<PlayerDisplay>(prefabs, "Player");
        manager.PlayerDisplay.PlayerDisplayPrefab.LedIcon = Picture(manager.PlayerDisplay.PlayerDisplayPrefab, "Led", "led off");
        manager.PlayerDisplay.PlayerDisplayPrefab.TextLabel = Label(manager.PlayerDisplay.PlayerDisplayPrefab, "Name", "No Player");
        // The Start button is a Text with a Button added, so Screen shows it with its label
        // "Start".
        manager.StartButton = Label(manager.MenuCanvas, "StartButton", "Start").gameObject.AddComponent<Button>();
        manager.StartButton.onClick.AddListener(manager.StartGame);

        manager.GameCanvas = AddCanvas(root, "GameCanvas");
        manager.Timer = Label(manager.GameCanvas, "Timer", "").gameObject.AddComponent<ServerTimer>();
        for (var i = 0; i < 16; i++)
        {
            // Sixteen empty positioned objects, one for each socket slot.
            manager.SocketPositions.Add(Add(manager.GameCanvas, "Position " + i).transform);
        }

        manager.EndCanvas = AddCanvas(root, "EndCanvas");
        manager.EndMessage = Label(manager.EndCanvas, "EndMessage", "");

        manager.StartTime = 60f;
        manager.MinPlayers = 4;
        // Sixteen deploy times, 3 s apart: 58, 55, 52 and so on down to 58 - 45 = 13 for i = 15.
        manager.DeployTimes = Enumerable.Range(0, 16).Select(i => 58f - 3f * i).ToList();
        manager.SpriteHelper = sprites;
        manager.LedOn = Art("led on");
        manager.LedOff = Art("led off");
        // The socket template has no sprite; the host gets its own template, separate from the
        // phones' one.
        manager.SocketPrefab = Picture(prefabs, "Socket", null).gameObject.AddComponent<ServerSocket>();
        return root;
    }

    private GameObject BuildPhone(int number)
    {
        // The number is used only to name the root.
        var root = Root("Phone " + number);
        var client = root.AddComponent<ClientController>();
        var network = root.AddComponent<ClientNetworkHandlerController>();

        client.MenuCanvas = AddCanvas(root, "MenuCanvas");
        var roomCode = RoomCode(client.MenuCanvas);
        roomCode.Client = client;
        roomCode.Network = network;
        roomCode.access_denied = Add<AccessDeniedController>(client.MenuCanvas, "AccessDenied");
        Label(roomCode.access_denied, "Message", "Access denied");
        // The Join button runs CheckCode on this phone's own code grid.
        Label(client.MenuCanvas, "JoinButton", "Join").gameObject.AddComponent<Button>().onClick.AddListener(roomCode.CheckCode);

        client.WaitCanvas = AddCanvas(root, "WaitCanvas");
        client.waitText = Label(client.WaitCanvas, "WaitText", "");

        client.GameCanvas = AddCanvas(root, "GameCanvas");
        client.username = Label(client.GameCanvas, "Username", "");

        var frame = Picture(client.GameCanvas, "Sockets", "socket frame");
        frame.rectTransform.rect = new Rect(0f, 0f, 400f, 100f);
        client.socketsFrame = frame.gameObject.AddComponent<SocketFrameController>();
        client.socketsFrame.socketSpriteHelper = sprites;
        var socket = Picture(prefabs, "Socket", null);
        // The button's target graphic is the socket's own Image.
        socket.gameObject.AddComponent<Button>().image = socket;
        socket.gameObject.AddComponent<SocketButtonController>();
        client.socketsFrame.socketPrefab = socket.gameObject;
        client.socketsFrame.connectedPrefab = Picture(prefabs, "Connected", "connected").gameObject;

        client.plugs = Add<PlugsController>(client.GameCanvas, "Plugs");
        client.plugs.GetComponent<RectTransform>().rect = new Rect(0f, 0f, 600f, 200f);
        client.plugs.socketSpriteHelper = sprites;
        var plug = Add<PlugController>(prefabs, "Plug");
        plug.plugImage = plug.gameObject.AddComponent<Image>();
        plug.button = plug.gameObject.AddComponent<Button>();
        plug.button.image = plug.plugImage;
        plug.clickPrompt = Label(plug, "ClickPrompt", "tap me").gameObject;
        client.plugs.cablePrefab = plug.gameObject;

        client.arrows = Add<ArrowsController>(client.GameCanvas, "Arrows");
        client.arrows.left = Arrow(client.arrows, "Left", EDirection.Left);
        client.arrows.right = Arrow(client.arrows, "Right", EDirection.Right);
        // The Down arrow is the object named "Bottom", and its sprite is "arrow down".
        client.arrows.bottom = Arrow(client.arrows, "Bottom", EDirection.Down);

        client.forwarded = Add<ForwardedController>(client.GameCanvas, "Forwarded");
        client.forwarded.GetComponent<RectTransform>().rect = new Rect(0f, 0f, 600f, 400f);
        client.forwarded.socketSpriteHelper = sprites;
        client.forwarded.leftPrefab = Picture(prefabs, "SentLeft", "sent left").gameObject;
        client.forwarded.rightPrefab = Picture(prefabs, "SentRight", "sent right").gameObject;
        client.forwarded.downPrefab = Picture(prefabs, "SentDown", "sent down").gameObject;

        client.messager = Label(client.GameCanvas, "Message", "").gameObject.AddComponent<FeedbackMessageController>();

        client.EndCanvas = AddCanvas(root, "EndCanvas");
        Label(client.EndCanvas, "EndText", "Game over");
        return root;
    }

    private GameObject BuildPicker()
    {
        var root = Root("Picker");
        // The root has no parent, so this is its world position; Tap puts the mouse there, inside
        // the 50 by 50 collider.
        root.transform.position = new Vector3(100f, 100f, 0f);
        root.AddComponent<SpriteRenderer>().sprite = Art("direction picker");
        root.AddComponent<DirectionPickerController>();
        root.AddComponent<BoxCollider2D>().size = new Vector2(50f, 50f);
        return root;
    }

    private RoomCodeGridDisplay RoomCode(Component canvas)
    {
        var grid = Add<RoomCodeGridDisplay>(canvas, "RoomCode");
        grid.CodeElements = new List<RoomCodeGridElement>();
        for (var i = 0; i < 16; i++)
        {
            // A lowercase hex digit, so i = 10 gives "a" and builds "Code a" with the sprite "code
            // a".
            var digit = i.ToString("x");
            var element = Picture(grid, "Code " + digit, "code " + digit);
            grid.CodeElements.Add(element.gameObject.AddComponent<RoomCodeGridElement>());
            // Element i was just appended at index i, so this indexing is in step with the loop.
            grid.CodeElements[i].CodeSprite = element;
        }
        return grid;
    }

    private GameObject Arrow(Component arrows, string name, EDirection direction)
    {
        // The sprite name uses the lowercased direction, so EDirection.Left gives "arrow left".
        var image = Picture(arrows, name, "arrow " + direction.ToString().ToLower());
        image.gameObject.AddComponent<Button>().image = image;
        image.gameObject.AddComponent<ArrowController>().direction = direction;
        return image.gameObject;
    }

    private static GameObject Root(string name)
    {
        var root = new GameObject(name);
        // Built inactive, so the components added while wiring are not woken until Load.
        root.SetActive(false);
        return root;
    }

    private static Canvas AddCanvas(GameObject root, string name) => Add(root, name).AddComponent<Canvas>();

    /// <summary>
    /// Every object built here gets a RectTransform. The parent must be a GameObject or a
    /// Component; any other Object fails the cast.
    /// </summary>
    private static GameObject Add(Object parent, string name)
    {
        var gameObject = new GameObject(name, typeof(RectTransform));
        gameObject.transform.parent = parent is Component component ? component.transform : ((GameObject)parent).transform;
        return gameObject;
    }

    private static T Add<T>(Object parent, string name) where T : Component => Add(parent, name).AddComponent<T>();

    private static Text Label(Object parent, string name, string text)
    {
        var label = Add<Text>(parent, name);
        label.text = text;
        return label;
    }

    private static Image Picture(Object parent, string name, string sprite)
    {
        var image = Add<Image>(parent, name);
        // A null name leaves the Image without a sprite, and Screen then omits it unless it also
        // has text or can be tapped.
        image.sprite = sprite == null ? null : Art(sprite);
        return image;
    }

    /// <summary>
    /// Each call makes a new Sprite, so two calls with the same name give distinct objects that
    /// share only the name.
    /// </summary>
    private static Sprite Art(string name) => new Sprite() { name = name };
}
