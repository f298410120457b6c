// Does the engine's part that a Unity scene and its prefabs would do: builds the game scene and the
// prefabs the scripts load by path, in code, sets the serialized fields on inactive objects, then
// activates them as scene loading does.
using System.Reflection;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the components Build creates, so the caller reaches the game view and its neighbours
/// without searching the scene.
/// </summary>
public class Scene
{
    public Camera camera;
    public GameView gameView;
    public GameStart gameStart;
    public BottomMenuBarController bottomMenuBar;
    public BackgroundController background;
    public Canvas canvas;
}

public static class SceneBuilder
{
    /// <summary>
    /// Used for the card's sprite and collider and for every card base, so a card exactly covers
    /// the base it lies on.
    /// </summary>
    public const float CardWidth = 0.7f;
    public const float CardHeight = 1.0f;
    /// <summary>
    /// The horizontal distance between neighbouring pile bases.
    /// </summary>
    private const float ColumnSpacing = 0.8f;

    /// <summary>Builds the prefabs and the scene, activates them and returns the scene's parts.</summary>
    public static Scene Build(int drawCount = 1, int deckTraverseLimit = -1)
    {
        // The prefabs are registered before anything below is activated, so loads by path during
        // Awake or the first frame find them.
        RegisterPrefabs();
        var scene = new Scene();

        // Objects start inactive so components can be added and fields set before their Awake runs
        // on activation at the end.
        var cameraObj = Inactive("Main Camera");
        // Camera.main finds the camera by this tag, and CardDraggableListener converts pointer
        // positions through it.
        cameraObj.tag = "MainCamera";
        scene.camera = cameraObj.AddComponent<Camera>();
        scene.camera.orthographic = true;
        // An orthographic size of 5 shows 10 world units of height, from y -5 to 5. With the
        // camera at z -10, the board at z 0 is in front of it.
        scene.camera.orthographicSize = 5f;
        cameraObj.transform.position = new Vector3(0, 0, -10);

        // UI: canvas, bottom bar with its buttons, the two magic-stick buttons
        var canvasObj = Inactive("Canvas", typeof(RectTransform));
        scene.canvas = canvasObj.AddComponent<Canvas>();
        var bar = Inactive("BottomMenuBar", typeof(RectTransform));
        bar.transform.SetParent(canvasObj.transform, false);
        ((RectTransform)bar.transform).sizeDelta = new Vector2(1080, 150);
        // At y -4.25 the bar sits near the bottom edge of the 5-unit half height.
        bar.transform.position = new Vector3(0, -4.25f, 0);
        bar.AddComponent<Image>();
        scene.bottomMenuBar = bar.AddComponent<BottomMenuBarController>();
        scene.bottomMenuBar.buttonGame = UiButton("ButtonGame", bar.transform, Vector3.zero);
        scene.bottomMenuBar.buttonTheme = UiButton("ButtonTheme", bar.transform, Vector3.zero);
        scene.bottomMenuBar.buttonHint = UiButton("ButtonHint", bar.transform, Vector3.zero);
        scene.bottomMenuBar.buttonUndo = UiButton("ButtonUndo", bar.transform, Vector3.zero);
        var prompt = Inactive("DailyChallengePrompt", typeof(RectTransform));
        prompt.transform.SetParent(bar.transform, false);
        // The prompt is set active, but it stays inactive in the hierarchy until its inactive
        // parent bar is activated.
        prompt.SetActive(true);
        scene.bottomMenuBar.imgDailyChallengePrompt = prompt.AddComponent<RawImage>();
        // GameView takes the magic-stick buttons as GameObjects, hence .gameObject.
        var stickRight = UiButton("ButtonMagicStick", canvasObj.transform, new Vector3(2.2f, -3.2f, 0)).gameObject;
        var stickLeft = UiButton("ButtonMagicStickLeft", canvasObj.transform, new Vector3(-2.2f, -3.2f, 0)).gameObject;

        var backgroundObj = Inactive("Background");
        backgroundObj.AddComponent<SpriteRenderer>();
        scene.background = backgroundObj.AddComponent<BackgroundController>();
        scene.background.bottomMenuBar = scene.bottomMenuBar;

        // The board: Deck (stock and waste), Foundation, Tableau, each holding its card bases.
        var board = Inactive("GameBoard");
        // Two bases at y 3.6: cardbase0 (the stock) at x 2.4 and cardbase1 (the waste) at x 0.8.
        var deck = Container("Deck", board.transform, new[] { 3 * ColumnSpacing, ColumnSpacing }, 3.6f);
        // The empty stock base needs its own listener so a tap on it still reaches the delegate.
        deck.transform.Find("cardbase0").gameObject.AddComponent<CardDraggableListener>();
        var deckController = deck.AddComponent<DeckController>();
        // The sprites must be set before activation, because DeckController.Awake sets its state,
        // which assigns one of them to the stock base.
        SetField(deckController, "recycleSprite", new Sprite { name = "recycle" });
        SetField(deckController, "bannedSprite", new Sprite { name = "banned" });
        var foundation = Container("Foundation", board.transform,
            new[] { -3 * ColumnSpacing, -2 * ColumnSpacing, -ColumnSpacing, 0f }, 3.6f);
        var tableauXs = new float[7];
        // With a spacing of 0.8, i = 0 gives x -2.4, i = 3 gives 0 and i = 6 gives 2.4, centring
        // the seven columns.
        for (int i = 0; i < 7; i++) tableauXs[i] = (i - 3) * ColumnSpacing;
        var tableau = Container("Tableau", board.transform, tableauXs, 2.2f);

        // GameView sits on the board root, the parent of Deck, where
        // DeckController.GetLeftHandShift finds it through GetComponentInParent.
        scene.gameView = board.AddComponent<GameView>();
        scene.gameView.deckExpandType = GameView.DeckExpandType.RightOpen;
        scene.gameView.deckController = deckController;
        scene.gameView.foundationController = foundation.AddComponent<FoundationController>();
        scene.gameView.tableauController = tableau.AddComponent<TableauController>();
        scene.gameView.magicStickRight = stickRight;
        scene.gameView.magicStickLeft = stickLeft;
        // The z given to a card while it is taken up.
        scene.gameView.takenUpCardPositionZ = -3f;
        scene.gameView.deckHorzPadding = 0.25f;
        scene.gameView.tableauVertPaddingFront = 0.3f;
        scene.gameView.tableauVertPaddingBack = 0.12f;

        var startObj = Inactive("GameStart");
        scene.gameStart = startObj.AddComponent<GameStart>();
        scene.gameStart.gameView = scene.gameView;
        scene.gameStart.bottomMenuBar = scene.bottomMenuBar;
        // Both values come from Build's parameters, which default to 1 and -1.
        scene.gameStart.drawCount = drawCount;
        scene.gameStart.deckTraverseLimit = deckTraverseLimit;

        // Scene loading: everything becomes active, Awake runs; Start comes with the first frame.
        foreach (var obj in new[] { cameraObj, canvasObj, bar, backgroundObj, board, startObj })
        {
            // The children were activated earlier under inactive parents. Activating each root
            // here makes its whole tree active in the hierarchy at once.
            obj.SetActive(true);
        }
        return scene;
    }

    /// <summary>
    /// Each template is built under an inactive root and registered with Resources under the path
    /// the scripts load it from.
    /// </summary>
    public static void RegisterPrefabs()
    {
        // The card: CardController with its parts, a Shake animation that ends in OnShakeEnd.
        var card = Inactive("PokerCard");
        var renderer = Inactive("Renderer");
        renderer.transform.SetParent(card.transform, false);
        // The renderer child is active, but it remains inactive in the hierarchy until a copy of
        // the card is activated.
        renderer.SetActive(true);
        renderer.AddComponent<SpriteRenderer>().size = new Vector2(CardWidth, CardHeight);
        card.AddComponent<BoxCollider2D>().size = new Vector2(CardWidth, CardHeight);
        card.AddComponent<Animator>().AddState("Shake", 0.4f, "OnShakeEnd");
        card.AddComponent<CardFace>();
        card.AddComponent<CardBack>();
        card.AddComponent<CardDraggableListener>();
        card.AddComponent<CardController>();
        Resources.Register("Prefabs/GameCore/PokerCard", card);

        var glow = Inactive("CardGlow");
        glow.AddComponent<SpriteRenderer>();
        Resources.Register("Prefabs/Effects/CardGlow", glow);
        foreach (var effect in new[] { "pokereffect", "Fireworks", "msineffect", "msouteffect" })
        {
            var obj = Inactive(effect);
            var particles = obj.AddComponent<ParticleSystem>();
            // MainModule is a struct that forwards its setters to the particle system, so setting
            // fields through this local copy changes the system.
            var main = particles.main;
            main.duration = 1f;
            main.startLifetime = 0.5f;
            Resources.Register("Prefabs/Effects/" + effect, obj);
        }
        var stick = Inactive("mseffect");
        stick.AddComponent<UnityArmatureComponent>();
        Resources.Register("Prefabs/Effects/mseffect", stick);

        // Dialogs, loaded by name through DialogManager.
        Dialog<DialogController>("DialogRedeemCode");
        // Both names get the same controller type and fields, so the two prefabs differ only in
        // name.
        foreach (var name in new[] { "DialogCoins", "DialogBigPack" })
        {
            var coins = Dialog<DialogCoinsController>(name);
            SetField(coins, "_isFullScreen", true);
            SetField(coins, "txtPackOne", Child<Text>(coins.gameObject, "TextPackOne"));
        }
        var about = Dialog<DialogAboutUs>("DialogAboutUs");
        SetField(about, "m_versionMsg", Child<Text>(about.gameObject, "TextVersion"));
        var award = Dialog<DialogAwardItemController>("DialogAwardItem");
        SetField(award, "image", Child<RawImage>(award.gameObject, "Image"));
    }

    /// <summary>
    /// The "Prefabs/Dialogs/" prefix matches the path DialogManager.LoadDialog loads from.
    /// </summary>
    private static T Dialog<T>(string name) where T : DialogController
    {
        var obj = Inactive(name, typeof(RectTransform));
        var dialog = obj.AddComponent<T>();
        Resources.Register("Prefabs/Dialogs/" + name, obj);
        obj.SetActive(true);
        return dialog;
    }

    /// <summary>
    /// The child gets a RectTransform at creation and its component after activation. Its Awake
    /// still waits while the parent is inactive.
    /// </summary>
    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        var obj = Inactive(name, typeof(RectTransform));
        obj.transform.SetParent(parent.transform, false);
        obj.SetActive(true);
        return obj.AddComponent<T>();
    }

    private static Button UiButton(string name, Transform parent, Vector3 position)
    {
        var obj = Inactive(name, typeof(RectTransform));
        obj.transform.SetParent(parent, false);
        // The position is set in world space after parenting, not relative to the parent.
        obj.transform.position = position;
        obj.AddComponent<Image>();
        var button = obj.AddComponent<Button>();
        obj.SetActive(true);
        return button;
    }

    /// <summary>
    /// Bases are named "cardbase" plus their index, the names the controllers look up with
    /// transform.Find. Their positions are local to the container.
    /// </summary>
    private static GameObject Container(string name, Transform board, float[] xs, float y)
    {
        var container = Inactive(name);
        container.transform.SetParent(board, false);
        container.SetActive(true);
        for (int i = 0; i < xs.Length; i++)
        {
            var cardBase = Inactive("cardbase" + i);
            cardBase.transform.SetParent(container.transform, false);
            cardBase.transform.localPosition = new Vector3(xs[i], y, 0);
            cardBase.AddComponent<SpriteRenderer>().size = new Vector2(CardWidth, CardHeight);
            cardBase.AddComponent<BoxCollider2D>().size = new Vector2(CardWidth, CardHeight);
            cardBase.SetActive(true);
        }
        return container;
    }

    private static GameObject Inactive(string name, params System.Type[] components)
    {
        // Only the components passed here exist before deactivation; the rest are added while the
        // object is inactive.
        var obj = new GameObject(name, components);
        obj.SetActive(false);
        return obj;
    }

    /// <summary>Sets a serialized field, as the scene file would.</summary>
    public static void SetField(object target, string field, object value)
    {
        var type = target.GetType();
        FieldInfo info = null;
        // GetField with NonPublic does not return private fields declared on base classes, so each
        // base type is searched in turn up the chain.
        while (info == null && type != null)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            type = type.BaseType;
        }
        // If no type in the chain declares the field, info is still null here and SetValue throws.
        info.SetValue(target, value);
    }
}
