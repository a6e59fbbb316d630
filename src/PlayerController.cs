using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player moves by its own box casts instead of a rigidbody, and it carries the droid
/// companion that shoots lasers.
/// </summary>
// Require a box collider
[RequireComponent(typeof(BoxCollider2D))]
public class PlayerController : MonoBehaviour
{
    // ====== Public fields ====== //
    // Movement
    public float jumpHeight;
    public float moveSpeed;

    // Attack
    public float attackDelay;
    private float attackTimer;
    public float attackDamage;
    public float attackDistance;

    // Health
    public int health;

    // ===== Animation Properties ===== //
    public Transform playerArt;
    public List<SpriteRenderer> animations;
    public Transform droid;
    public List<SpriteRenderer> droidAnimations;
    public float droidFollowDistance;
    public Vector3 droidShootSpot;
    public float droidShootSpotRadius;
    public Laser laserPrefab;

    // ====== Body Properties ====== //

    // The collider object
    [HideInInspector]
    public BoxCollider2D bodyCollider;
    // The bodye position in a variable
    public Vector2 bodyPosition
    {
        get
        {
            return (Vector2)transform.position + bodyCollider.offset;
        }
        set
        {
            var newPos = (Vector3)(value - bodyCollider.offset);
            newPos.z = transform.position.z;
            transform.position = newPos;
        }
    }

    // ====== Movement solving ====== //

    // Velocity used for simulating jump and gravity
    private float vertVelocity;

    // Use this for initialization
    void Start()
    {
        // Find ourself
        bodyCollider = GetComponent<BoxCollider2D>();

        // Start attacking
        attackTimer = 0;

        // Start with 0 vertical velocity (no falling)
        vertVelocity = 0;

        // DroidMove:
        droid.position = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Falling to or below world y 0 counts as death; any level ground must sit above that.
        if (transform.position.y <= 0)
        {
            Die();
        }
        // Store new position
        Vector3 newPos;

        // True only when standing on non-enemy ground with no jump pressed this frame; idle and
        // run animations need it.
        bool standing = false;

        // Vertical move collision logic solving

        bool collided = false;

        // Apply gravity
        vertVelocity -= GameManager.inst.gravity * Time.deltaTime;

        var moveStep = vertVelocity * Time.deltaTime;
        var boxCast = bodyCollider.size;
        boxCast.x -= 0.02f;
        boxCast.y *= 0.5f;
        var moveCastMask = LayerMask.GetMask("Environment", "Agent");
        // Half-height box cast along the fall or rise direction; the extra boxCast.y * 0.5 is the
        // gap from the body centre to the box's leading edge.
        var castedObjects = Physics2D.BoxCastAll(bodyPosition, boxCast, 0, Vector2.up * Mathf.Sign(moveStep), Mathf.Abs(moveStep) + boxCast.y * 0.5f, moveCastMask);
        for (int i = 0; i < castedObjects.Length; i++)
        {
            var direction = Mathf.Sign(castedObjects[i].point.y - bodyPosition.y);
            var unitStep = Mathf.Sign(moveStep);

            bool obstructing = direction == unitStep;
            bool vertObstructing = Mathf.Abs(castedObjects[i].point.x - bodyPosition.x) < bodyCollider.size.x * 0.5f;
            bool notSelf = castedObjects[i].collider != bodyCollider;

            if (obstructing && vertObstructing && notSelf)
            {
                // Obstructed

                // Set y speed to 0 -> stop moving so we dont fall through the ground
                collided = true;
                Vector3 agentPos = transform.position;
                agentPos.y += (castedObjects[i].distance - (boxCast.y * 0.5f)) * Mathf.Sign(moveStep);
                transform.position = agentPos;

                vertVelocity = 0;
                // Landed on something
                if (moveStep < 0)
                {
                    // stomp on enemies
                    if (castedObjects[i].collider.gameObject.layer == LayerMask.NameToLayer("Agent"))
                    {
                        var goomba = castedObjects[i].collider.GetComponent<EnemyGoomba>();
                        if (goomba != null)
                        {
                            // If we try and stomp on an explosive enemy
                            if (goomba.explosive)
                            {
                                // Take two hits and explode
                                TakeHit();
                                // Stomping an explosive goomba costs two health, but any Agent
                                // landed on is still destroyed and bounces the player at half the
                                // jump speed.
                                TakeHit();
                                var explosionPos = goomba.art.transform.position;
                                explosionPos.z = -9.9f;
                                Instantiate(goomba.explosionPrefab, explosionPos, Quaternion.identity);
                            }
                        }
                        Destroy(castedObjects[i].collider.gameObject);
                        vertVelocity = jumpHeight * 0.5f;
                    }
                    else
                    {

                        // Jump if a jump key was pressed
                        if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Space))
                        {
                            vertVelocity = jumpHeight;
                            SetAnimation(0);
                            SetAnimation(2);
                        }
                        else
                        {
                            standing = true;
                            // Otherwise check if floating and handle logic
                            var platform = castedObjects[i].collider.GetComponent<FloatingPlatform>();
                            if (platform != null)
                            {
                                // Adds the platform's velocity for this frame so the player rides
                                // a FloatingPlatform.
                                agentPos.x += platform.platformVelocity.x * Time.deltaTime;
                                agentPos.y += platform.platformVelocity.y * Time.deltaTime;
                                transform.position = agentPos;
                            }
                        }
                        // drop falling platforms
                        FallingPlatform fallingPlatform = castedObjects[i].collider.GetComponent<FallingPlatform>();
                        if (fallingPlatform != null)
                        {
                            // Activating an already running platform changes nothing, since its
                            // timer keeps going.
                            fallingPlatform.activated = true;
                        }
                    }
                }
                break;
            }
        }
        // If we havent collided, then we can move with no interferance
        if (!collided)
        {
            // Airborne: nothing was hit along the step, so the full vertical move is applied.
            newPos = transform.position;
            newPos += Vector3.up * moveStep;
            transform.position = newPos;

            // in the air, fall anim
            SetAnimation(2);

        }

        // Horizontal move collision logic solving

        var moveDir = 0;
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            moveDir--;
        }
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {

            moveDir++;
        }
        if (moveDir == 0)
        {
            // Standing on the ground, idle anim
            if (standing)
            {
                SetAnimation(0);
            }
        }
        else
        {
            // Store player scale
            var scale1 = playerArt.localScale;
            // moveDir is -1 or +1 here, which mirrors both the player and droid art.
            scale1.x = moveDir;
            playerArt.localScale = scale1;
            scale1 = droid.localScale;
            scale1.x = moveDir;
            droid.localScale = scale1;

            if (standing)
            {
                SetAnimation(1);
                // Walk animation speed scales with moveSpeed, for example moveSpeed 8 plays it at
                // double rate.
                animations[1].GetComponent<Animator>().speed = 0.25f * moveSpeed;
            }

            newPos = transform.position;
            var spd = moveSpeed * Time.deltaTime * moveDir;
            boxCast = bodyCollider.size;
            boxCast.x *= 0.5f;
            boxCast.y -= 0.02f;
            castedObjects = Physics2D.BoxCastAll(bodyPosition, boxCast, 0, Vector2.right * moveDir, Mathf.Abs(spd) + boxCast.x * 0.5f, moveCastMask);
            collided = false;
            for (int i = 0; i < castedObjects.Length; i++)
            {
                var direction = Mathf.Sign(castedObjects[i].point.x - bodyPosition.x);
                var unitStep = Mathf.Sign(spd);

                bool obstructing = direction == unitStep;
                bool vertObstructing = Mathf.Abs(castedObjects[i].point.y - bodyPosition.y) < bodyCollider.size.y * 0.5f;
                bool notSelf = castedObjects[i].collider != bodyCollider;

                if (obstructing && vertObstructing && notSelf)
                {
                    // Obstructed
                    collided = true;

                    // Update position to avoid overlap
                    newPos.x += (castedObjects[i].distance - (boxCast.x * 0.5f)) * moveDir;

                    break;
                }
            }
            // If we havent collided, then we can move with no interferance
            if (!collided)
            {
                newPos.x += spd;
            }

            // Apply horizontal position
            transform.position = newPos;
        }

        // DroidMove:

        newPos = droid.transform.position;
        newPos.z = -7f;
        var droidDistance = newPos - transform.position;
        droidDistance.z = 0;
        var shootSpot = droidShootSpot;
        // The shoot spot is mirrored to the side the player faces.
        shootSpot.x *= playerArt.localScale.x;

        bool shooting = Input.GetKey(KeyCode.Z) || Input.GetKey(KeyCode.Comma) || Input.GetKey(KeyCode.O);
        if (shooting)
        {
            // Over the head
            // For some reason we have to bring the player position only on the x-axis for the offset into a local reference
            SetDroidAnimation(1);
            // When firing, the droid snaps quickly toward the shoot spot but never strays more
            // than droidShootSpotRadius from it.
            newPos = Vector3.Lerp(newPos, transform.position + shootSpot, 20 * Time.deltaTime);
            newPos.z = -9f;
            var spotOffset = newPos - (transform.position + shootSpot);
            spotOffset.z = 0;
            if (spotOffset.magnitude > droidShootSpotRadius)
            {
                newPos = transform.position + shootSpot + spotOffset.normalized * droidShootSpotRadius;
            }
        }
        else
        {
            SetDroidAnimation(0);
            if (droidDistance.magnitude > droidFollowDistance)
            {
                // When idle, the droid only moves once it is more than droidFollowDistance away,
                // easing toward a point on that ring.
                var droidTarget = transform.position + droidDistance.normalized * droidFollowDistance;
                newPos = Vector3.Lerp(newPos, droidTarget, 10 * Time.deltaTime);
            }
        }
        droid.transform.position = newPos;

        // Attack
        if (attackTimer <= 0)
        {
            // Shooting 
            if (shooting)
            {
                attackTimer = attackDelay;
                Laser laser = (Laser)Instantiate(laserPrefab, droid.position, Quaternion.identity);
                // The player's collider is friendly so its own shots pass through it; enemies are
                // destroyed outright by Laser.
                laser.friendlies.Add(bodyCollider);
                laser.direction.x = playerArt.localScale.x;
            }
        }
        else
        {
            attackTimer -= Time.deltaTime;
        }
    }

    private void SetAnimation(int index)
    {
        for (int i = 0; i < animations.Count; i++)
        {
            animations[i].gameObject.SetActive(i == index);
        }
    }

    private void SetDroidAnimation(int index)
    {
        for (int i = 0; i < droidAnimations.Count; i++)
        {
            droidAnimations[i].gameObject.SetActive(i == index);
        }
    }

    public void TakeHit()
    {
        // Health can go below zero on a double hit; each call at or below zero triggers another
        // restart.
        health--;
        if (health <= 0)
        {
            Die();
        }
    }

    public void Die()
    {
        Debug.Log("playerDie");
        GameManager.inst.LevelFail();
    }
}
