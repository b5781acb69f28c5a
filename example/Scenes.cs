/*
 * Builds in code the object hierarchies that scenes and prefabs would hold, so the scripts can
 * find them by name, tag, layer, component and clip. Register builds the prefabs once, then hands
 * the engine one builder per scene, which runs when that scene loads. Every scene builder starts
 * with Common, which creates the event system, the fade overlay used by SceneControl and the
 * Canvas that the UI hangs under. Prefabs are passed into the managers' public fields, and the
 * GameManager prefab links the board piece prefabs.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// What the Unity editor's scenes and prefabs hold: the objects, components, fields, tags, layers,
/// clips and wired buttons that the scripts look up. Each scene is a builder the engine runs.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Used as a layer index on objects and shifted into the mask 1 &lt;&lt; 8 = 256 given to Block
    /// and Player, so outer walls, walls, holes, blocks and the player are what those masks hit.
    /// </summary>
    const int BlockingLayer = 8;
    /// <summary>
    /// These stay null until BuildPrefabs runs, and they survive across Host instances because they
    /// are static.
    /// </summary>
    static GameObject gameManagerPrefab, levelItemPrefab, levelBottomPrefab, abyssItemPrefab;

    public static void Register()
    {
        // gameManagerPrefab serves as the built-once flag, so the prefabs are made only on the
        // first Register while these static fields are set.
        if (gameManagerPrefab == null) BuildPrefabs();
        Engine.RegisterScene("StartScreen", StartScreen);
        Engine.RegisterScene("AbyssSelection", AbyssSelection);
        Engine.RegisterScene("LevelSelection", LevelSelection);
        Engine.RegisterScene("Stage", Stage);
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // Passing false to SetParent keeps the child's local transform as created; with a null
        // parent the object stays a root of the scene.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Inactive(GameObject go)
    {
        // Objects are returned for chaining. Host's Describe skips inactive objects and their
        // subtrees, so these stay off the printed screen until a script activates them.
        go.SetActive(false);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent, typeof(Text)).GetComponent<Text>();
        // The default text is empty, and Describe prints no empty text, so such labels appear only
        // once a script fills them.
        label.text = text;
        return label;
    }

    static Button MakeButton(string name, Transform parent, string label = null, string labelName = "Text")
    {
        var button = Make(name, parent, typeof(Image), typeof(Button));
        // A null label means no Text child at all, so Host's LabelOf returns null. An empty string
        // makes an empty child for a script to fill. labelName lets dialogs use names such as
        // "TextYes".
        if (label != null) Label(labelName, button.transform, label);
        return button.GetComponent<Button>();
    }

    static AnimationClip Clip(string name, float length, string endEvent = null, Action<GameObject> atEnd = null, bool loop = false) =>
        new AnimationClip { name = name, length = length, endEvent = endEvent, atEnd = atEnd, loop = loop };

    static Animation Clips(GameObject go, params AnimationClip[] clips)
    {
        var animation = go.AddComponent<Animation>();
        foreach (var clip in clips) animation.AddClip(clip);
        return animation;
    }

    static SpriteRenderer Renderer(GameObject go) => go.AddComponent<SpriteRenderer>();

    static BoxCollider2D Collider(GameObject go, float size, bool trigger)
    {
        // Size is square in cells: solid pieces use 0.9 or 1, while slot and highlight triggers
        // use 0.5.
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(size, size);
        box.isTrigger = trigger;
        return box;
    }

    static void SetAlpha(GameObject go, float alpha)
    {
        var image = go.GetComponent<Image>();
        // Only alpha changes, keeping the image's colour; the fade clips use this to end fully
        // clear or fully black.
        image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
    }

    /// <summary>The event system, and the fading image that SceneControl shows between scenes.</summary>
    static Transform Common()
    {
        Make("EventSystem", null, typeof(EventSystem));
        var root = Make("TransitionRoot", null, typeof(SceneControl));
        var fade = Make("FadeImage", root.transform, typeof(Image));
        // The fade image starts opaque black; fade-in ends at alpha 0 and fade-out ends at alpha
        // 1.
        fade.GetComponent<Image>().color = new Color(0, 0, 0, 1);
        var animator = fade.AddComponent<Animator>();
        animator.AddClip(Clip("fade-in", 0.3f, atEnd: go => SetAlpha(go, 0)));
        animator.AddClip(Clip("fade-out", 0.3f, atEnd: go => SetAlpha(go, 1)));
        // Making fade-in the default clip means each scene opens by uncovering itself, while the
        // "fade" parameter maps to fade-out for leaving.
        animator.defaultClip = "fade-in";
        animator.parameters["fade"] = "fade-out";
        // The Canvas is a bare root that each scene builder hangs its UI under.
        return Make("Canvas", null).transform;
    }

    static void StartScreen()
    {
        var canvas = Common();
        // Empty labels give these buttons a Text child for the start screen script to fill.
        MakeButton("StartGameButton", canvas, "");
        MakeButton("AchievementsButton", canvas, "");
        MakeButton("MusicCreditsButton", canvas, "");
        Label("LanguageText", canvas);
        MakeButton("EnglishButton", canvas);
        MakeButton("PortugueseButton", canvas);
        // The credits panel and the error and loading panels start inactive, so none of them
        // prints or takes clicks until shown.
        var credits = Inactive(Make("MusicCreditsPanel", canvas));
        Label("Text", credits.transform);
        var close = MakeButton("CloseButton", credits.transform, "X");
        var error = Inactive(Make("ErrorDialogPanel", canvas, typeof(ErrorDialogScript)));
        var dialog = Make("Dialog", error.transform);
        Label("DialogText", dialog.transform);
        // OK is wired to the dialog script's okAction, so the script must exist on the panel
        // before this line.
        MakeButton("OKButton", dialog.transform, "OK").onClick.AddListener(error.GetComponent<ErrorDialogScript>().okAction);
        var loading = Inactive(Make("Loading", canvas));
        var loadingPanel = Make("LoadingPanel", loading.transform);
        // A looping one-second clip is set as the panel's clip, so it can repeat without end.
        Clips(loadingPanel, Clip("loading", 1f, loop: true)).clip = "loading";
        Label("Text", loadingPanel.transform);
        var manager = Make("StartScreenManager", null, typeof(StartScreenManager)).GetComponent<StartScreenManager>();
        // The close button is wired only here, because hideMusicCredits needs the manager that was
        // created on the line above.
        close.onClick.AddListener(manager.hideMusicCredits);
    }

    static void AbyssSelection()
    {
        var canvas = Common();
        // The grid is where AbyssSelectManager parents one button per abyss.
        var grid = Make("AbyssGrid", canvas, typeof(RectTransform));
        var manager = Make("AbyssSelectManager", null, typeof(AbyssSelectManager)).GetComponent<AbyssSelectManager>();
        // The manager gets the prefabs it instantiates, and gameManagerPrefab for the case when no
        // GameManager exists yet.
        manager.abyssItem = abyssItemPrefab;
        manager.grid = (RectTransform)grid.transform;
        manager.gameManager = gameManagerPrefab;
    }

    static void Hearts(Transform parent)
    {
        var panel = Make("HeartPanel", parent, typeof(HeartManager));
        // Hearts are named Heart1 to Heart5, and each one's clip ends by naming
        // decreaseHeartAnimationEnd.
        for (int i = 1; i <= 5; i++)
        {
            var heart = Make("Heart" + i, panel.transform, typeof(Image), typeof(HeartAnimationScript));
            Clips(heart, Clip("decrease-heart", 0.5f, "decreaseHeartAnimationEnd"));
        }
    }

    /// <summary>The no-hearts dialog, the no-connection notice and the loading panel that both menus share.</summary>
    static void Dialogs(Transform canvas)
    {
        // The no-hearts panel starts hidden, and its slide-out clip ends by naming
        // hideDialogCallback.
        var noHearts = Inactive(Make("NoHeartDialogPanel", canvas, typeof(NoHeartsDialogScript), typeof(ToastMessage)));
        Clips(noHearts, Clip("no-hearts-dialog-slide-in", 0.3f), Clip("no-hearts-dialog-slide-out", 0.3f, "hideDialogCallback"));
        var dialog = Make("Dialog", noHearts.transform);
        Label("DialogText", dialog.transform);
        MakeButton("ButtonYes", dialog.transform, "", "TextYes");
        MakeButton("ButtonNo", dialog.transform, "", "TextNo");
        // The inactive NoConnectionPanel holds one Text label.
        Label("Text", Inactive(Make("NoConnectionPanel", canvas)).transform);
        var loading = Inactive(Make("LoadingPanel", canvas));
        Clips(loading, Clip("loading", 1f, loop: true));
        Label("LoadingText", loading.transform);
    }

    static void LevelSelection()
    {
        var canvas = Common();
        Label("Title", canvas);
        Label("AbyssName", canvas);
        Label("AbyssCompletion", canvas);
        Make("AbyssLine", canvas, typeof(Image));
        Label("StarNumber", canvas);
        Hearts(canvas);
        MakeButton("ButtonBack", canvas, "<");
        MakeButton("LeaderboardButton", canvas, "Leaderboard");
        // The scroll view wraps the grid that LevelSelectManager fills with level items and the
        // bottom extra item.
        var scroll = Make("ScrollView", canvas, typeof(ScrollRect));
        var grid = Make("Grid", scroll.transform, typeof(RectTransform));
        Dialogs(canvas);
        var manager = Make("LevelSelectManager", null, typeof(LevelSelectManager)).GetComponent<LevelSelectManager>();
        manager.levelItem = levelItemPrefab;
        manager.grid = (RectTransform)grid.transform;
        manager.gameManager = gameManagerPrefab;
        manager.scrollRect = scroll.GetComponent<ScrollRect>();
        manager.levelExtraItemBottomPrefab = levelBottomPrefab;
    }

    static void Stage()
    {
        var canvas = Common();
        // Loader gets the GameManager prefab, so Stage can create the manager when entered
        // directly.
        Make("Loader", null, typeof(Loader)).GetComponent<Loader>().gameManager = gameManagerPrefab;
        var camera = Make("Main Camera", null, typeof(Camera), typeof(CameraShake));
        // The MainCamera tag is what makes Camera.main, used by Host's swipe and tap, find this
        // camera.
        camera.tag = "MainCamera";
        // The centre is (-1.5, 0.5), and the span is 1.5 - (-4.5) + 3 = 9: seven cells plus a wall
        // on each side.
        float centerX = (Constants.MIN_POS_X + Constants.MAX_POS_X) / 2, centerY = (Constants.MIN_POS_Y + Constants.MAX_POS_Y + 1) / 2;
        float span = Constants.MAX_POS_X - Constants.MIN_POS_X + 3;
        // The camera sits at z = -10, behind the board plane at z = 0.
        camera.transform.position = new Vector3(centerX, centerY, -10);
        var grid = Make("Grid", null);
        for (int i = 1; i <= 4; i++) Make("Tilemap" + i, grid.transform, typeof(Tilemap));
        foreach (var name in new[] { "back-walls", "back-walls 2", "bottom-wall", "back-tile", "background-outer" }) Make(name, null, typeof(SpriteRenderer));
        // The board's outer walls.
        foreach (var (x, y, w, h) in new[] { (Constants.MIN_POS_X - 1, centerY, 1f, span), (Constants.MAX_POS_X + 1, centerY, 1f, span),
                     (centerX, Constants.MIN_POS_Y + 1, span, 1f), (centerX, Constants.MAX_POS_Y, span, 1f) })
        {
            var edge = Make("OuterWall", null, typeof(Wall));
            // The blocking layer makes the Block and Player masks hit these edges.
            edge.layer = BlockingLayer;
            edge.transform.position = new Vector3(x, y, 0);
            edge.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        }
        // Character is an empty, componentless object.
        Make("Character", null);

        // The level intro image carries PauseMenuScript and plays its clip automatically; the
        // clip's end names onLevelImageAnimationCallback.
        var intro = Make("LevelImage", canvas, typeof(PauseMenuScript));
        var introClips = Clips(intro, Clip("level-image", 1f, "onLevelImageAnimationCallback"));
        introClips.clip = "level-image";
        introClips.playAutomatically = true;
        foreach (var name in new[] { "TextDepth", "TextKick", "TextMove", "TextScore" }) Label(name, canvas);
        MakeButton("TipButton", canvas, "");
        MakeButton("PauseMenuButton", canvas, "||");
        MakeButton("ControlsButton", canvas, "?");

        // The pause panel's slide-in and slide-out clips end by naming its show and close
        // callbacks.
        var pause = Inactive(Make("PauseMenuPanel", canvas, typeof(PauseMenuScript)));
        Clips(pause, Clip("pause-menu-slide-in", 0.3f, "onPauseMenuShowAnimationEnd"), Clip("pause-menu-slide-out", 0.3f, "onPauseMenuCloseAnimationEnd"));
        Label("PauseMenuTitle", pause.transform);
        foreach (var name in new[] { "ResumeButton", "RestartButton", "QuitButton", "MusicButton", "SFXButton" }) MakeButton(name, pause.transform, "");
        MakeButton("PauseMenuBackground", pause.transform);
        Hearts(pause.transform);

        // The controls panel is itself an Image and Button, so once active it can be pressed with
        // "click ControlsPanel".
        var controls = Inactive(Make("ControlsPanel", canvas, typeof(Image), typeof(Button)));
        Label("Text", controls.transform);
        Label("TouchToCloseText", controls.transform);

        var end = Inactive(Make("CompleteStagePanel", canvas, typeof(PauseMenuScript)));
        // The end panel gets the "3-stars" clip and a slide-out whose end names
        // onEndLevelCloseAnimationEnd.
        Clips(end, Clip("3-stars", 1f), Clip("end-panel-slide-out", 0.3f, "onEndLevelCloseAnimationEnd"));
        Label("PauseMenuTitle", end.transform);
        Label("EndScore", end.transform);
        var stars = Make("PanelStars", end.transform);
        var starSprites = ResourceLoader.loadStageUISprites();
        // Each star's starting sprite comes from the stage UI sheet.
        for (int i = 1; i <= 3; i++) Make("star" + i, stars.transform, typeof(Image)).GetComponent<Image>().sprite = starSprites[13];
        foreach (var name in new[] { "NextButton", "RestartButton", "QuitButton", "NoAdsButton" }) MakeButton(name, end.transform, "");

        Dialogs(canvas);
        // The cycle indicator starts hidden with a looping clip.
        Clips(Inactive(Make("CycleIndicator", canvas)), Clip("cycle-indicator-animation", 1f, loop: true));
    }

    static void BuildPrefabs()
    {
        var sprites = ResourceLoader.loadAbyssSprites();
        var uiSprites = ResourceLoader.loadStageUISprites();
        GameObject Piece(string name, string tag, int layer, Sprite sprite)
        {
            var go = Make(name, null);
            go.tag = tag;
            go.layer = layer;
            Renderer(go).sprite = sprite;
            return go;
        }

        var block = Engine.Prefab(() =>
        {
            // Blocks are tagged "Block" on the blocking layer, with a solid 0.9 collider just
            // under a cell and a Rigidbody2D.
            var go = Piece("Block", "Block", BlockingLayer, sprites[52]);
            Collider(go, 0.9f, false);
            go.AddComponent<Rigidbody2D>();
            var script = go.AddComponent<Block>();
            // The mask is a layer bit, 1 << 8, not the layer number 8.
            script.blockingLayer = 1 << BlockingLayer;
            script.dustParticles = Make("Dust", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            Clips(go, Clip("block-in-the-hole", 0.5f, "blockInTheHoleAnimationCallback"));
            return go;
        });
        var slot = Engine.Prefab(() =>
        {
            var go = Piece("Slot", "Untagged", 0, sprites[3]);
            // Slots and highlights use half-cell triggers and stay on layer 0, out of the blocking
            // mask.
            Collider(go, 0.5f, true);
            go.AddComponent<Slot>();
            return go;
        });
        var wall = Engine.Prefab(() =>
        {
            var go = Piece("Wall", "Untagged", BlockingLayer, sprites[10]);
            Collider(go, 1f, false);
            go.AddComponent<Wall>();
            return go;
        });
        var highlight = Engine.Prefab(() =>
        {
            var go = Piece("Highlight", "Highlight", 0, sprites[4]);
            Collider(go, 0.5f, true);
            go.AddComponent<Highlight>();
            return go;
        });
        var mud = Engine.Prefab(() => Piece("Mud", "Untagged", 0, sprites[5]));
        var hole = Engine.Prefab(() =>
        {
            // A hole has no script, only a solid collider on the blocking layer; Host's Board
            // finds it by its "Hole" name prefix.
            var go = Piece("Hole", "Untagged", BlockingLayer, sprites[6]);
            Collider(go, 1f, false);
            return go;
        });
        var indicator = Engine.Prefab(() => Piece("RGBIndicator", "Untagged", 0, sprites[1]));
        var point = Engine.Prefab(() => Piece("PointMarker", "Untagged", 0, sprites[7]));
        var player = Engine.Prefab(() =>
        {
            var go = Piece("Player", "Player", BlockingLayer, sprites[8]);
            Collider(go, 0.9f, false);
            go.AddComponent<Rigidbody2D>();
            var animator = go.AddComponent<Animator>();
            animator.AddClip(Clip("kick", 0.25f, "kickBlock"));
            animator.AddClip(Clip("walk", 0.1f));
            // When the start fall ends, the player is set at y = 3.5 + 0.125 = 3.625; the end fall
            // drops it to y = -10, below the board.
            animator.AddClip(Clip("fall-start-stage", 0.6f, "fallStartAnimationCallback",
                p => p.transform.position = new Vector3(p.transform.position.x, Constants.MIN_POS_Y + 0.125f, 0)));
            animator.AddClip(Clip("fall-end-stage", 0.6f, "fallEndAnimationCallback",
                p => p.transform.position = new Vector3(p.transform.position.x, -10f, 0)));
            // Both animator parameters map to clip names.
            animator.parameters["stonoKick"] = "kick";
            animator.parameters["stonoWalk"] = "walk";
            var script = go.AddComponent<Player>();
            script.blockingLayer = 1 << BlockingLayer;
            script.pointPrefab = point;
            return go;
        });
        gameManagerPrefab = Engine.Prefab(() =>
        {
            var go = Make("GameManager", null, typeof(GameManager), typeof(BoardManager));
            // The manager gets four audio sources and a ToastMessage, beside GameManager and
            // BoardManager on the same object.
            for (int i = 0; i < 4; i++) go.AddComponent<AudioSource>();
            go.AddComponent<ToastMessage>();
            var board = go.GetComponent<BoardManager>();
            board.blockPrefab = block;
            board.slotPrefab = slot;
            board.wallPrefab = wall;
            board.highlightPrefab = highlight;
            board.mudFloorPrefab = mud;
            board.holePrefab = hole;
            board.rgbIndicatorPrefab = indicator;
            board.player = player;
            return go;
        });
        levelItemPrefab = Engine.Prefab(() =>
        {
            var go = Make("LevelItem", null, typeof(Image));
            // Level items and the bottom item share the "LevelSelect" tag.
            go.tag = "LevelSelect";
            Make("UpperDetail", go.transform, typeof(Image));
            var button = Make("LevelSelectButton", go.transform, typeof(RectTransform), typeof(Image), typeof(Button));
            Label("Text", button.transform);
            for (int i = 1; i <= 3; i++) Make("star" + i, button.transform, typeof(Image)).GetComponent<Image>().sprite = uiSprites[15];
            return go;
        });
        levelBottomPrefab = Engine.Prefab(() =>
        {
            var go = Make("LevelItemBottom", null, typeof(Image));
            go.tag = "LevelSelect";
            return go;
        });
        // The abyss button's empty label is overwritten with the abyss name by AbyssSelectManager.
        abyssItemPrefab = Engine.Prefab(() => MakeButton("AbyssButton", null, "").gameObject);
    }
}
