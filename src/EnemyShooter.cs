using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Enemy that falls under gravity, walks toward the player inside aggroDistance and stands still
/// firing lasers while inside the attack range.
/// </summary>
public class EnemyShooter : MonoBehaviour
{
    // ====== Public fields ====== //
    // Movement

    public float moveSpeed;

    // Attack
    public float attackDelay;
    private float attackTimer;
    public float attackDamage;
    /// <summary>
    /// The start distance should not exceed the stop distance, or the shooter will start and stop
    /// firing on alternate frames.
    /// </summary>
    public float attackStartDistance;
    public float attackStopDistance;
    public float aggroDistance;
    public Transform art;
    public List<SpriteRenderer> animations;

    public Laser laserPrefab;

    // Semi-quick movement approach:
    // 
    // - move up until we hit whereever we're supposed to
    // - check sideways movement and adjust as needed
    // - move sideways as usual

    private bool shooting;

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

    [HideInInspector]
    public BoxCollider2D bodyCollider;
    private float vertVelocity;

    void Start()
    {
        // Find the bodyCollider
        bodyCollider = GetComponent<BoxCollider2D>();

        // Start attacking
        attackTimer = 0;

        // Start with no vertical velocity and not shooting
        vertVelocity = 0;
        shooting = false;
    }

    void Update()
    {

        // Store new position
        var newPos = transform.position;

        // Vertical move collision logic solving

        bool collided = false;

        // Apply gravity
        vertVelocity -= GameManager.inst.gravity * Time.deltaTime;

        var moveStep = vertVelocity * Time.deltaTime;
        var boxCast = bodyCollider.size;
        // Narrowing the box by 0.02 stops walls beside the body from registering as floor or
        // ceiling.
        boxCast.x -= 0.02f;
        boxCast.y *= 0.5f;
        var moveCastMask = LayerMask.GetMask("Environment", "Agent");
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
                var newVec = transform.position;
                // Moves the body flush against the hit surface, taking off the half-height the
                // cast started inside the body.
                newVec.y += (castedObjects[i].distance - (boxCast.y * 0.5f)) * Mathf.Sign(moveStep);
                transform.position = newVec;

                vertVelocity = 0;
                // platform moving:
                var platform = castedObjects[i].collider.GetComponent<FloatingPlatform>();
                if (platform != null)
                {
                    // Riding a FloatingPlatform: copies that platform's velocity for this frame so
                    // the shooter moves with it.
                    newVec.x += platform.platformVelocity.x * Time.deltaTime;
                    newVec.y += platform.platformVelocity.y * Time.deltaTime;
                    transform.position = newVec;
                }
                break;
            }
        }
        // If we havent collided, then we can move with no interferance
        if (!collided)
        {
            var newVec = transform.position;
            newVec += Vector3.up * moveStep;
            transform.position = newVec;
        }

        // Move towards player

        // Horizontal move collision
        // Flip based on Player position
        int moveX = 0;
        // Needs a PlayerController in the scene; the search runs every frame.
        var playerDistance = FindObjectOfType<PlayerController>().transform.position - transform.position;
        playerDistance.z = 0;
        if (shooting)
        {
            // If player gets too far, stop attacking
            if (playerDistance.magnitude > attackStopDistance)
            {
                shooting = false;

                // Also start moving if player still in range
                if (playerDistance.magnitude <= aggroDistance)
                {
                    // Sign gives -1 or +1, so the shooter walks toward the player at full speed
                    // whatever the distance.
                    moveX = Mathf.RoundToInt(Mathf.Sign(playerDistance.x));
                }
            }
            else
            {
                // Change direction
                var scale1 = art.localScale;
                // While shooting it only turns to face the player and never moves.
                scale1.x = Mathf.Sign(playerDistance.x);
                art.localScale = scale1;
            }
        }
        else
        {
            // Start shooting again if player gets too close
            if (playerDistance.magnitude <= attackStartDistance)
            {
                shooting = true;
            }
            // Setting moveX will override starting to shoot due to stacked if's so only run move code if were not shooting since we also just started shooting
            else if (playerDistance.magnitude <= aggroDistance)
            {
                moveX = Mathf.RoundToInt(Mathf.Sign(playerDistance.x));
            }
        }

        // Move if moveX has been set
        if (moveX != 0)
        {
            // Face the move direction
            var scale = art.localScale;
            scale.x = moveX;
            art.localScale = scale;

            // Calc position
            newPos = transform.position;
            var spd = moveSpeed * Time.deltaTime * moveX;
            boxCast = bodyCollider.size;
            boxCast.x *= 0.5f;
            boxCast.y -= 0.02f;
            // Same half-width sideways cast as the player, stopping flush against the first
            // blocking hit.
            castedObjects = Physics2D.BoxCastAll(bodyPosition, boxCast, 0, Vector2.right * moveX, Mathf.Abs(spd) + boxCast.x * 0.5f, moveCastMask);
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
                    newPos.x += (castedObjects[i].distance - (boxCast.x * 0.5f)) * moveX;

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

        // Animations
        if (shooting)
        {
            SetAnimation(1);
        }
        else
        {
            SetAnimation(0);
        }

        // Attack
        if (attackTimer <= 0)
        {
            if (shooting)
            {
                attackTimer = attackDelay;
                // The shooter's own collider is marked friendly so the laser starting inside it
                // does not hit it; the facing sign from the art sets the beam's left or right
                // direction.
                Laser laser = (Laser)Instantiate(laserPrefab, art.position, Quaternion.identity);
                laser.friendlies.Add(bodyCollider);
                laser.direction.x = art.localScale.x;
            }
        }
        else
        {
            // The timer only counts down while above zero, so the first shot comes on the first
            // frame the shooter is in shooting mode.
            attackTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Turns on only the child sprite at index; an index outside the list hides them all.
    /// </summary>
    private void SetAnimation(int index)
    {
        for (int i = 0; i < animations.Count; i++)
        {
            animations[i].gameObject.SetActive(i == index);
        }
    }

    public void TakeHit()
    {
        Die();
    }
    public void Die()
    {
        Debug.Log("shooterDie");
        Destroy(gameObject);
    }
}
