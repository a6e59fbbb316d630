using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part of the engine: builds the level in code (the engine's scene files can't be had
/// here), adds it to the engine stand-in as a scene and loads it.
/// </summary>
public static class Level
{
    public const string Name = "Level";
    private const int Environment = 8;
    private const int Agent = 9;

    // Every sprite is one blank placeholder
    private static readonly Sprite blank = new Sprite();

    public static void Load()
    {
        Screen.width = 1280;
        Screen.height = 720;
        SceneManager.AddScene(Name, Build);
        SceneManager.LoadScene(Name);
    }

    private static void Build()
    {
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.gravity = 30;
        manager.framerate = 60;

        // Prefabs: inactive templates
        var laser = Art("Laser", null).gameObject.AddComponent<Laser>();
        laser.fadeTime = 0.25f;
        laser.gameObject.SetActive(false);
        var explosion = new GameObject("Explosion");
        explosion.AddComponent<Animator>();
        explosion.AddComponent<explode>().time = 0.5f;
        explosion.SetActive(false);

        // The player before the platforms, so that it rides a platform's step in the same frame
        var player = Box("Player", null, 0, 1.5f, 1, 1, Agent).gameObject.AddComponent<PlayerController>();
        player.jumpHeight = 12;
        player.moveSpeed = 5;
        player.attackDelay = 0.25f;
        player.health = 3;
        player.droidFollowDistance = 1;
        player.droidShootSpot = new Vector3(0.6f, 0.2f, 0);
        player.droidShootSpotRadius = 0.2f;
        player.laserPrefab = laser;
        player.playerArt = Child("Art", player.transform);
        player.animations.Add(Art("Idle", player.playerArt));
        player.animations.Add(Art("Walk", player.playerArt, false));
        player.animations[1].gameObject.AddComponent<Animator>();
        player.animations.Add(Art("Jump", player.playerArt, false));
        player.droid = new GameObject("Droid").transform;
        player.droidAnimations.Add(Art("DroidIdle", player.droid));
        player.droidAnimations.Add(Art("DroidShoot", player.droid, false));

        // Ground with a gap at x 15..19, walls at both ends and a block
        var environment = new GameObject("Environment").transform;
        Box("Ground", environment, 5, 0.5f, 20, 1, Environment);
        Box("Wall", environment, -5.5f, 3, 1, 6, Environment);
        Box("Block", environment, 3, 1.5f, 1, 1, Environment);
        Box("Ground", environment, 30, 0.5f, 22, 1, Environment);
        Box("Wall", environment, 41.5f, 3, 1, 6, Environment);

        var floating = Box("FloatingPlatform", null, 16.1f, 0.75f, 2, 0.5f, Environment).gameObject.AddComponent<FloatingPlatform>();
        foreach (var x in new[] { 16.1f, 17.9f })
        {
            var target = new GameObject("Target").transform;
            target.parent = environment;
            target.position = new Vector3(x, 0.75f, 0);
            floating.targets.Add(target);
        }
        floating.normalSpeed = 2;
        floating.closeSpeed = 0.5f;
        floating.closingDistance = 0.5f;
        floating.waitTime = 1;

        var falling = Box("FallingPlatform", null, 23, 2.75f, 2, 0.5f, Environment).gameObject;
        falling.AddComponent<SpriteRenderer>().sprite = blank;
        var fallingPlatform = falling.AddComponent<FallingPlatform>();
        fallingPlatform.breakTime = 0.5f;
        fallingPlatform.fadeTime = 0.5f;
        fallingPlatform.resetTime = 1;
        fallingPlatform.resetDistance = 3;

        Goomba("Goomba", 6, explosion.transform);
        Goomba("ExplosiveGoomba", 11, explosion.transform).explosive = true;

        var shooter = Box("Shooter", null, 34, 1.5f, 1, 1, Agent).gameObject.AddComponent<EnemyShooter>();
        shooter.moveSpeed = 1.5f;
        shooter.attackDelay = 1;
        shooter.attackStartDistance = 5;
        shooter.attackStopDistance = 7;
        shooter.aggroDistance = 9;
        shooter.laserPrefab = laser;
        shooter.art = Child("Art", shooter.transform);
        shooter.animations.Add(Art("ShooterIdle", shooter.art));
        shooter.animations.Add(Art("ShooterShoot", shooter.art, false));

        // The camera last, so that CameraController's Awake finds it and the player
        var camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = 5;
        camera.AddComponent<CameraController>().maxDistance = 3;
    }

    // An object at (x, y) with a box collider of width x height on layer
    private static BoxCollider2D Box(string name, Transform parent, float x, float y, float width, float height, int layer)
    {
        var go = new GameObject(name);
        go.layer = layer;
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    // An object at its parent's position
    private static Transform Child(string name, Transform parent)
    {
        var child = new GameObject(name).transform;
        child.parent = parent;
        child.localPosition = Vector3.zero;
        return child;
    }

    // A sprite at its parent's position
    private static SpriteRenderer Art(string name, Transform parent, bool shown = true)
    {
        var go = Child(name, parent).gameObject;
        go.SetActive(shown);
        var art = go.AddComponent<SpriteRenderer>();
        art.sprite = blank;
        return art;
    }

    private static EnemyGoomba Goomba(string name, float x, Transform explosionPrefab)
    {
        var goomba = Box(name, null, x, 1.5f, 1, 1, Agent).gameObject.AddComponent<EnemyGoomba>();
        goomba.moveSpeed = 2;
        goomba.art = Art("Art", goomba.transform);
        goomba.explosionPrefab = explosionPrefab;
        return goomba;
    }
}
