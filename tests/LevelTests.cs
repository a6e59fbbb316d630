/*
 * Drives the game's own level through the engine's global scene and frame state to check each
 * behaviour: every test starts from a freshly loaded level, moves objects with Place, holds keys
 * and steps frames with Run, then asserts positions, health, animations and destruction. Tests
 * share static state (SceneManager, GameManager.inst, Time, Cursor, Application), so they cannot
 * run in parallel and each one rebuilds the scene in the constructor. Destroyed objects are
 * checked by comparing with null or as a bool, which the engine's Object treats as gone once
 * destroyed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in keeps global state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job through the start's own level, stepped frame by frame with held keys; then the rules
/// the jobs rest on.
/// </summary>
public class LevelTests
{
    public LevelTests()
    {
        // Reset on every test because the Escape test sets isPlaying to false and the value is
        // global.
        Application.isPlaying = true;
        // Hold no keys, so nothing held by an earlier test carries into this one.
        Input.Hold();
        Level.Load();
    }

    /// <summary>
    /// The keys stay held for every one of the frames; called with no keys, it holds none.
    /// </summary>
    private static void Run(int frames, params KeyCode[] keys)
    {
        Input.Hold(keys);
        for (int i = 0; i < frames; i++)
        {
            Engine.Step();
        }
    }

    private static T Find<T>() where T : Component
    {
        return Object.FindObjectOfType<T>();
    }

    private static GameObject Root(string name)
    {
        // Looks only at root objects and returns null when no root has the name; clones carry the
        // "(Clone)" suffix.
        return SceneManager.GetActiveScene().GetRootGameObjects().FirstOrDefault(go => go.name == name);
    }

    private static void Place(Component component, float x, float y)
    {
        component.transform.position = new Vector3(x, y, 0);
    }

    private static float Distance(Vector3 a, Vector3 b)
    {
        // Casting to Vector2 drops z, so the camera's z of -10 does not count towards the
        // distance.
        return ((Vector2)a - (Vector2)b).magnitude;
    }

    // ====== The jobs ====== //

    [Fact]
    public void Run_MovesAtMoveSpeedFacesTheWayAndStopsFlushAtTheBlock()
    {
        var player = Find<PlayerController>();
        // Twelve frames of D reach x = 1; a further 30 frames reach only x = 2, which is where the
        // block stops the player flush.
        Run(12, KeyCode.D);
        Assert.Equal(1f, player.transform.position.x, 3);
        Assert.True(player.animations[1].gameObject.activeSelf);
        Assert.Equal(1.25f, player.animations[1].GetComponent<Animator>().speed);
        Run(30, KeyCode.D);
        Assert.Equal(2f, player.transform.position.x, 4);
        // One frame of LeftArrow is enough to flip both the art and the droid to a negative x
        // scale.
        Run(1, KeyCode.LeftArrow);
        Assert.Equal(-1f, player.playerArt.localScale.x);
        Assert.Equal(-1f, player.droid.localScale.x);
    }

    [Fact]
    public void JumpAndFall_StandsStillJumpsAtJumpHeightAndLandsFlush()
    {
        var player = Find<PlayerController>();
        // Three hundred frames let the player settle on the ground at y = 1.5 in the idle
        // animation (index 0).
        Run(300);
        Assert.Equal(1.5f, player.transform.position.y, 4);
        Assert.True(player.animations[0].gameObject.activeSelf);
        Run(1, KeyCode.Space);
        Assert.True(player.animations[2].gameObject.activeSelf);
        // After 24 frames in total from the jump key, the player is 2.2 to 2.4 above the ground,
        // and 40 more frames bring it back to exactly 1.5.
        Run(23);
        Assert.InRange(player.transform.position.y, 3.7f, 3.9f);
        Run(40);
        Assert.Equal(1.5f, player.transform.position.y, 4);
        Assert.True(player.animations[0].gameObject.activeSelf);
    }

    [Fact]
    public void Stomp_DestroysTheGoombaAndBouncesThePlayer()
    {
        var player = Find<PlayerController>();
        var goomba = Find<EnemyGoomba>();
        // The goomba starts at x = 6 (see the reload check in the health test), so the player
        // drops onto it from y = 3.
        Place(player, 6, 3);
        Run(12);
        Assert.True(goomba == null);
        var y = player.transform.position.y;
        Run(5);
        // Rising over the next five frames shows the bounce, and health stays at 3 because a stomp
        // costs nothing.
        Assert.True(player.transform.position.y > y);
        Assert.Equal(3, player.health);
    }

    [Fact]
    public void DroidAndLaser_DroidTrailsAndFiresABeamThatDestroysTheGoombaAndFades()
    {
        var player = Find<PlayerController>();
        var goomba = Find<EnemyGoomba>();
        Run(1);
        Place(player, 4.5f, 1.5f);
        Run(60);
        Assert.InRange(Distance(player.droid.position, player.transform.position), 1f, 1.05f);
        Run(1, KeyCode.Z);
        // The frame Z is pressed, the droid moves to within 0.2 of the player's droidShootSpot.
        Assert.InRange(Distance(player.droid.position, player.transform.position + player.droidShootSpot), 0f, 0.201f);
        var laser = Find<Laser>();
        Assert.Contains(player.bodyCollider, laser.friendlies);
        // The beam's end, position.x + localScale.x, must land on the goomba's left face, half a
        // unit short of its centre.
        var face = goomba.transform.position.x - 0.5f;
        Run(1, KeyCode.Z);
        Assert.True(goomba == null);
        Assert.Equal(face, laser.transform.position.x + laser.transform.localScale.x, 3);
        Run(16);
        Assert.True(laser == null);
    }

    [Fact]
    public void HealthAndDeath_HitsLowerHealthAndDeathOrAFallRestartsTheLevel()
    {
        var player = Find<PlayerController>();
        // Moving the goomba to x = 9 lets the reload be seen: it comes back at x = 6.
        Place(Find<EnemyGoomba>(), 9, 1.5f);
        player.TakeHit();
        Assert.Equal(2, player.health);
        player.TakeHit();
        // The third hit reloads the level at once, so the old player is destroyed and a new one
        // has full health.
        player.TakeHit();
        var fresh = Find<PlayerController>();
        Assert.True(player == null);
        Assert.Equal(3, fresh.health);
        Assert.Equal(6f, Find<EnemyGoomba>().transform.position.x);
        // From x = 18.5 the player falls off the level, and within 25 frames the level restarts
        // with the player at x = 0.
        Place(fresh, 18.5f, 1.5f);
        Run(25);
        Assert.True(fresh == null);
        Assert.Equal(0f, Find<PlayerController>().transform.position.x);
    }

    [Fact]
    public void FloatingPlatform_WaitsSlowsNearATargetLoopsAndCarriesThePlayer()
    {
        var platform = Find<FloatingPlatform>();
        var player = Find<PlayerController>();
        Place(player, 16.1f, 1.5f);
        // For 59 frames the platform has not moved.
        Run(59);
        Assert.Equal(16.1f, platform.transform.position.x);
        // Step until the platform nears 17.6, where its speed must have dropped to between 0.5 and
        // 1.9.
        while (platform.transform.position.x < 17.6f)
        {
            Run(1);
        }
        Assert.InRange(platform.platformVelocity.magnitude, 0.5f, 1.9f);
        Run(45);
        Assert.InRange(platform.transform.position.x, 17.89f, 17.91f);
        // The player standing on the platform is carried to the same x of about 17.9.
        Assert.InRange(player.transform.position.x, 17.89f, 17.91f);
        // After 150 more frames the platform is back at 16.1, so its route loops.
        Run(150);
        Assert.InRange(platform.transform.position.x, 16.09f, 16.11f);
    }

    [Fact]
    public void FallingPlatform_BreaksFadesAndComesBackOnceThePlayerIsAway()
    {
        var platform = Find<FallingPlatform>();
        var collider = platform.GetComponent<BoxCollider2D>();
        var art = platform.GetComponent<SpriteRenderer>();
        var player = Find<PlayerController>();
        Place(player, 23, 3.5f);
        // The player lands on the platform; it breaks between frames 30 and 32 after landing.
        Run(29);
        Assert.True(collider.enabled);
        Run(3);
        Assert.False(collider.enabled);
        // Just after breaking, the art has begun to fade, but its red channel stays at 1.
        Assert.InRange(art.color.a, 0.8f, 1f);
        Assert.Equal(1f, art.color.r);
        Run(30);
        Assert.Equal(0f, art.color.a);
        // Thirty frames later it is fully transparent and the player has dropped to the ground
        // below.
        Assert.Equal(1.5f, player.transform.position.y, 4);
        Run(90);
        // Ninety frames with the player still close by leave the platform broken; moving the
        // player to x = 26 restores it in one frame.
        Assert.False(collider.enabled);
        Place(player, 26, 1.5f);
        Run(1);
        Assert.True(collider.enabled);
        Assert.Equal(1f, art.color.a);
    }

    [Fact]
    public void Goomba_SnapsToTheGroundPatrolsAndBumpingThePlayerCostsOneHealth()
    {
        var goomba = Find<EnemyGoomba>();
        var player = Find<PlayerController>();
        Place(goomba, 6, 3);
        Place(player, 7.5f, 1.5f);
        Run(1);
        // A goomba placed at y = 3 is on the ground at y = 1.5 after a single frame instead of
        // falling there.
        Assert.Equal(1.5f, goomba.transform.position.y);
        Run(15);
        Assert.Equal(2, player.health);
        // The bump costs one health without pushing the player.
        Assert.Equal(7.5f, player.transform.position.x);
        var x = goomba.transform.position.x;
        Run(5);
        // After the bump the goomba moves back the way it came.
        Assert.True(goomba.transform.position.x < x);
    }

    [Fact]
    public void Shooter_FallsWalksUpToThePlayerAndItsLaserCostsOneHealth()
    {
        var shooter = Find<EnemyShooter>();
        var player = Find<PlayerController>();
        Place(shooter, 34, 3);
        Place(player, 28, 1.5f);
        // The shooter falls from y = 3 and walks from 34 to about 33, toward the player at 28, and
        // its laser costs one health; the shooter itself survives.
        Run(45);
        Assert.Equal(1.5f, shooter.transform.position.y, 4);
        Assert.InRange(shooter.transform.position.x, 32.9f, 33.1f);
        Assert.Equal(2, player.health);
        Assert.True(shooter);
    }

    [Fact]
    public void Explosion_PlaysAtFourTimesAndRemovesItselfAfterItsTime()
    {
        var prefab = Root("Explosion").transform;
        // A copy of the root Explosion object is made, and the prefab itself must still exist
        // after the copy is gone.
        var explosion = (Transform)Object.Instantiate(prefab, new Vector3(5, 2, 0), Quaternion.identity);
        Run(1);
        Assert.Equal(4f, explosion.GetComponent<Animator>().speed);
        // The copy is still there after 28 frames and gone by frame 31.
        Run(27);
        Assert.True(explosion);
        Run(3);
        Assert.True(explosion == null);
        Assert.True(prefab);
    }

    [Fact]
    public void Camera_SnapsOntoThePlayerTrailsItAndStaysWithinMaxDistance()
    {
        var camera = Camera.main.transform;
        var player = Find<PlayerController>();
        Run(1);
        // On the first frame the camera snaps exactly onto the player, at z = -10.
        Assert.Equal(0f, camera.position.x);
        Assert.Equal(1.5f, camera.position.y, 4);
        Assert.Equal(-10f, camera.position.z);
        Run(12, KeyCode.D);
        // Twelve frames of D move the player to x = 1, but the camera trails, reaching only 0.1 to
        // 0.9.
        Assert.InRange(camera.position.x, 0.1f, 0.9f);
        Place(player, 10, 1.5f);
        Run(1);
        // A jump to x = 10 leaves the camera exactly 3 away, its maximum distance.
        Assert.Equal(3f, Distance(camera.position, player.transform.position), 3);
    }

    [Fact]
    public void GameManager_AppliesTheFramerateAndEscapeQuitsWithTheCursorFreed()
    {
        var manager = GameManager.inst;
        Assert.Same(Find<GameManager>(), manager);
        manager.framerate = 30;
        Run(1);
        // The framerate set on the manager takes effect as Time.deltaTime on the next frame.
        Assert.Equal(1 / 30f, Time.deltaTime);
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        Run(1, KeyCode.Escape);
        Assert.False(Application.isPlaying);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    // ====== The rules ====== //

    [Fact]
    public void ExplosiveGoomba_CostsTwoHealthAndExplodesWhenStompedOrBumped()
    {
        // The first run drops the player onto the explosive goomba from above, and the second
        // places it beside the goomba on the ground; Level.Load resets everything between the
        // runs.
        foreach (var x in new[] { 11f, 12.5f })
        {
            Level.Load();
            var player = Find<PlayerController>();
            var goomba = Root("ExplosiveGoomba");
            Place(player, x, x == 11 ? 3 : 1.5f);
            Run(16);
            // Both ways cost two health (3 to 1), destroy the goomba and leave an Explosion clone.
            Assert.Equal(1, player.health);
            Assert.True(goomba == null);
            Assert.NotNull(Root("Explosion(Clone)"));
        }
    }

    [Fact]
    public void Goomba_TurnsAtALedgeAndAtAWall()
    {
        var goomba = Find<EnemyGoomba>();
        var explosive = Root("ExplosiveGoomba").transform;
        Place(goomba, 37, 1.5f);
        // After 110 frames the goomba at 40.2 to 40.5 and the explosive goomba at 14.2 to 14.5 are
        // each at a turning point, and on the next frame both move left.
        Run(110);
        var x = goomba.transform.position.x;
        var edge = explosive.position.x;
        Assert.InRange(x, 40.2f, 40.5f);
        Assert.InRange(edge, 14.2f, 14.5f);
        Run(1);
        Assert.True(goomba.transform.position.x < x);
        Assert.True(explosive.position.x < edge);
    }

    [Fact]
    public void Shooter_StartsFiringInsideStartDistanceAndWalksOnlyBeyondStopDistance()
    {
        var shooter = Find<EnemyShooter>();
        var player = Find<PlayerController>();
        // At 4 units away the shooter is in its firing animation (index 1) within two frames.
        Place(player, 30, 1.5f);
        Run(2);
        Assert.True(shooter.animations[1].gameObject.activeSelf);
        Place(player, 27.5f, 1.5f);
        // At 6.5 away it holds its place at x = 34 for 30 frames; at 7.5 away it walks again in
        // animation 0, so its stop distance lies between those two.
        Run(30);
        Assert.Equal(34f, shooter.transform.position.x);
        Place(player, 26.5f, 1.5f);
        Run(2);
        Assert.True(shooter.transform.position.x < 34f);
        Assert.True(shooter.animations[0].gameObject.activeSelf);
    }

    [Fact]
    public void Laser_StopsAtTheBlockAndLeavesTheGoombaBehindItAlone()
    {
        var goomba = Find<EnemyGoomba>();
        Run(1);
        Run(2, KeyCode.Z);
        var laser = Find<Laser>();
        // Fired from the start at x = 0, the beam ends at x = 2.5, the block's face, and the
        // goomba behind the block survives.
        Assert.Equal(2.5f, laser.transform.position.x + laser.transform.localScale.x, 3);
        Run(1);
        Assert.True(goomba);
    }

    [Fact]
    public void CameraControllerInst_FindsTheSceneOneOrAddsOneToTheGameManager()
    {
        var controller = Find<CameraController>();
        Assert.Same(controller, CameraController.inst);
        // Once the component is destroyed, the next frame's inst is a new controller on the
        // GameManager's object, wired to the main camera and the player.
        Object.Destroy(controller);
        Run(1);
        var added = CameraController.inst;
        Assert.Same(GameManager.inst.gameObject, added.gameObject);
        Assert.Same(Camera.main, added.sceneCamera);
        Assert.Same(Find<PlayerController>(), added.followPlayer);
    }

    [Fact]
    public void GameManagerInst_ASecondOneRemovesItsComponentAndOneIsCreatedWhenNone()
    {
        var first = GameManager.inst;
        var second = new GameObject("Second").AddComponent<GameManager>();
        Run(1);
        // The second manager's component is removed but its GameObject "Second" stays.
        Assert.True(second == null);
        Assert.NotNull(Root("Second"));
        Assert.Same(first, GameManager.inst);
        Object.Destroy(first.gameObject);
        Run(1);
        var created = GameManager.inst;
        Assert.True(created != first);
        // Once the first manager's object is destroyed, a new manager is created and its object
        // becomes the first root object.
        Assert.Same(created.gameObject, SceneManager.GetActiveScene().GetRootGameObjects()[0]);
    }

    [Fact]
    public void LevelComplete_LoadsNextSceneAndAnUnknownNameChangesNothing()
    {
        SceneManager.AddScene("Next", () => new GameObject("Next level"));
        GameManager.inst.nextScene = "Missing";
        // LoadScene rejects a name that is not in the build list, so the level and player stay as
        // they are.
        GameManager.inst.LevelComplete();
        Assert.Equal(Level.Name, SceneManager.GetActiveScene().name);
        Assert.NotNull(Find<PlayerController>());
        GameManager.inst.nextScene = "Next";
        // Called outside a frame, the load happens at once: every object is cleared and the Next
        // build runs.
        GameManager.inst.LevelComplete();
        Assert.Equal("Next", SceneManager.GetActiveScene().name);
        Assert.Null(Find<PlayerController>());
        Assert.NotNull(Root("Next level"));
    }
}
