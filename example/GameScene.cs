// The Game scene: track, tiles and lanes (world units: camera size 14, lanes at x -4.5..4.5, tap line y -10) and the HUD.
using System.Collections.Generic;
using BeldaFen.Music;
using BeldaFen.Music.Synth;
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class GameScene
{
    /// <summary>
    /// Lanes are 3 units apart, so the 3-unit-wide activator boxes centred on them span -6..-3,
    /// -3..0, 0..3 and 3..6 and meet without gaps.
    /// </summary>
    static readonly float[] laneX = { -4.5f, -1.5f, 1.5f, 4.5f };
    const float TapLine = -10f;

    public static void Build()
    {
        // The Track Manager's object carries an AudioSource; the Synthesizer with its eight
        // SynthTrack children and the lane, spawn and tap-line markers are all parented under it.
        TrackManager track = Add<AudioSource>("Track Manager").gameObject.AddComponent<TrackManager>();
        Transform synth = Add<Synthesizer>("Synthesizer", track.transform).transform;
        for (int i = 0; i < 8; i++)
        {
            Add<AudioSource>("Synth Track " + i, synth).gameObject.AddComponent<SynthTrack>();
        }
        // One lane per laneX entry; this array and the activator loop below must stay at the same
        // count of four.
        track.lanes = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            track.lanes[i] = Obj("Lane " + i, track.transform, laneX[i]).transform;
        }
        // y 14 is the top edge of the view, since orthographic size 14 shows y -14..14 around the
        // camera at the origin.
        track.spawnPosition = Obj("Spawn Position", track.transform, 0, 14).transform;
        track.removePosition = Obj("Tap Line", track.transform, 0, TapLine).transform;
        track.defaultTileSpawnY = 14;
        track.beatsShownInAdvance = 8;
        track.countIn = 2;

        GameObject cam = Obj("Main Camera");
        cam.tag = "MainCamera";
        // At z -10 the camera sits in front of the z 0 plane that Obj places everything on.
        cam.transform.position = new Vector3(0, 0, -10);
        Camera camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 14;
        cam.AddComponent<CameraShake>();
        Add<MeshRenderer>("Background").gameObject.AddComponent<BackgroundScroll>().speed = 0.05f;

        Transform p = Prefabs();
        // The tile prefab lives under the inactive Prefabs holder and is shared by TrackManager
        // and the ObjectPooler below.
        GameObject tile = Obj("Tile", p);
        tile.tag = "Tile";
        // Layer 2 is Unity's built-in Ignore Raycast layer.
        tile.layer = 2;
        tile.AddComponent<Rigidbody2D>();
        tile.AddComponent<Animator>();
        tile.AddComponent<SpriteRenderer>();
        // 2.8 units wide in 3-unit lanes, leaving 0.2 between neighbouring tiles.
        tile.AddComponent<BoxCollider2D>().size = new Vector2(2.8f, 1f);
        Tile tileScript = tile.AddComponent<Tile>();
        tileScript.fallSpeed = 10;
        tileScript.outlinesr = Add<SpriteRenderer>("Outline", tile.transform);
        track.tilePrefab = tile;
        SelfDestruct explosion = Add<SelfDestruct>("Tile Explosion", p);
        explosion.time = 0.5f;
        track.tileExplosionPrefab = explosion.gameObject;

        ObjectPooler pooler = Add<ObjectPooler>("Object Pooler");
        // Pools the very tile object the track spawns from, as a list of one item.
        pooler.itemsToPool = new List<ObjectPoolItem> { new ObjectPoolItem { amountToPool = 20, objectToPool = tile, shouldExpand = true } };

        track.activators = new List<TileActivator>();
        for (int i = 0; i < 4; i++)
        {
            // Activators are root objects at each lane's x on the tap line; each 3 by 3 box covers
            // y -11.5..-8.5.
            BoxCollider2D box = Add<BoxCollider2D>("Activator " + i, null, laneX[i], TapLine);
            box.size = new Vector2(3f, 3f);
            Add<SpriteRenderer>("Lane Effect", box.transform).gameObject.SetActive(false);
            TileActivator activator = box.gameObject.AddComponent<TileActivator>();
            activator.position = i;
            // Every activator refers to the same Tap Line transform the track uses as its remove
            // position.
            activator.referenceTapline = track.removePosition;
            track.activators.Add(activator);
        }
        // The collector sits 4 below the tap line at y -14; its 14 by 2 box spans x -7..7 and y
        // -15..-13, across all four lanes.
        BoxCollider2D bin = Add<BoxCollider2D>("Tile Collector", null, 0, TapLine - 4);
        bin.size = new Vector2(14f, 2f);
        track.tileCollector = bin.gameObject.AddComponent<TileCollector>();

        Add<TouchManager>("Touch Manager");
        Add<iPhoneXSimulator>("iPhone X Simulator");
        Add<GameManager>("Game Manager");
        SFXManager sfx = Add<AudioSource>("SFX Manager").gameObject.AddComponent<SFXManager>();
        sfx.countInBlip = Clip("count-in-blip");
        sfx.death = Clip("death");
        sfx.victory = Clip("victory");
        sfx.powerUp = Clip("powerup");
        sfx.levelUp = Clip("levelup");
        sfx.multiplier = Clip("multiplier");
        sfx.missed = Clip("missed");

        Transform canvas = Canvas();
        GameUIController ui = canvas.gameObject.AddComponent<GameUIController>();
        ui.scoreText = Label("Score", canvas);
        ui.multiplierText = Label("Multiplier", canvas);
        ui.accuracyText = Label("Accuracy", canvas);
        ui.countInText = Label("Count In", canvas);
        ui.trackProgressPinpoint = (RectTransform)Obj("Progress Pinpoint", canvas).transform;
        ui.hpBar = Picture("HP Bar", canvas);
        ui.manaBar = Picture("Mana Bar", canvas);
        ui.specialSubpanel = Obj("Special Panel", canvas);
        ui.specialButton = Btn("Special", ui.specialSubpanel.transform);
        // Hidden after its Special button is made under it, so the button is hidden too, and show
        // and click skip it until the panel is activated.
        ui.specialSubpanel.SetActive(false);
        ui.animatedText = Animated("Streak", canvas);
        ui.multiplierAnimatedText = Animated("Multiplier Popup", canvas);
        ui.accuracyCommentAnimatedText = Animated("Accuracy Comment", canvas);
        // The HUD gets the same list object and collector as the track, not copies.
        ui.activators = track.activators;
        ui.tileCollector = track.tileCollector;

        DebugUIController debug = Add<DebugUIController>("Debug UI", canvas);
        debug.secondText = Label("Second", debug.transform);
        debug.barText = Label("Bar", debug.transform);
        debug.offsetText = Label("Offset", debug.transform);
        debug.lastHitScoreText = Label("Last Hit Score", debug.transform);
        debug.precisionStatsText = Label("Precision Stats", debug.transform);
        debug.specialText = Label("Special Status", debug.transform);
    }

    /// <summary>
    /// A label that also carries an Animator and an AnimatedText on the same object.
    /// </summary>
    static AnimatedText Animated(string name, Transform parent)
    {
        GameObject go = Label(name, parent).gameObject;
        go.AddComponent<Animator>();
        return go.AddComponent<AnimatedText>();
    }
}
