using UnityEngine;

/// <summary>
/// Patrolling enemy that walks until a wall, another agent or a ledge turns it around, and hurts
/// the player on contact.
/// </summary>
public class EnemyGoomba : MonoBehaviour
{
    // ====== Public fields ====== //
    public float moveSpeed;
    public SpriteRenderer art;

    // ====== Body Properties ====== //

    [HideInInspector]
    public BoxCollider2D bodyCollider;
    /// <summary>
    /// Centre of the box collider in world space; setting it moves the transform so the collider
    /// lands on the given point.
    /// </summary>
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

    // X movement
    private int moveX;

    public bool explosive;
    public Transform explosionPrefab;

    void Start()
    {
        // X movement
        moveX = 1;

        // Find the bodyCollider
        bodyCollider = GetComponent<BoxCollider2D>();

        // Ray towards the ground until we hit something
        var rayMask = LayerMask.GetMask("Environment");
        // Snaps onto ground up to 10 units below so its feet rest on the surface; if nothing is
        // hit it keeps its placed position.
        var groundRay = Physics2D.Raycast(bodyPosition, Vector2.down, 10, rayMask);
        if (groundRay.collider != null)
        {
            bodyPosition = groundRay.point + Vector2.up * bodyCollider.size.y / 2;
        }
    }

    void Update()
    {
        // Face the move direction
        var scale = art.transform.localScale;
        // Scale x of +1 or -1 mirrors the art to face moveX.
        scale.x = moveX;
        art.transform.localScale = scale;

        // Horizontal move collision logic solving
        var newPos = transform.position;
        var moveStep = moveSpeed * Time.deltaTime * moveX;
        var boxCast = bodyCollider.size;
        boxCast.x *= 0.5f;
        // Casting a slightly shorter box keeps the floor under the body from counting as a
        // sideways obstruction.
        boxCast.y -= 0.02f;
        var moveCastMask = LayerMask.GetMask("Environment", "Agent");
        // Distance adds half the cast width because the half-width box starts at the centre, so
        // its leading edge only reaches the body's side after that much travel.
        var castedObjects = Physics2D.BoxCastAll(bodyPosition, boxCast, 0, Vector2.right * moveX, Mathf.Abs(moveStep) + boxCast.x * 0.5f, moveCastMask);
        bool collided = false;
        for (int i = 0; i < castedObjects.Length; i++)
        {
            var direction = Mathf.Sign(castedObjects[i].point.x - bodyPosition.x);
            var unitStep = Mathf.Sign(moveStep);

            bool obstructing = direction == unitStep;
            // Only hits within half the body height of the centre count as blocking, which ignores
            // floor and ceiling contacts.
            bool vertObstructing = Mathf.Abs(castedObjects[i].point.y - bodyPosition.y) < bodyCollider.size.y * 0.5f;
            bool notSelf = castedObjects[i].collider != bodyCollider;

            if (obstructing && vertObstructing && notSelf)
            {
                // Obstructed
                collided = true;

                // Update position to avoid overlap
                newPos.x += (castedObjects[i].distance - (boxCast.x * 0.5f)) * moveX;

                // Flip direction and decide movement based on the object hit
                moveX *= -1;

                // Check if we collide with the player
                var player = castedObjects[i].collider.GetComponent<PlayerController>();
                if (player != null)
                {
                    // Every contact costs the player one hit; an explosive one costs a second hit
                    // and removes itself.
                    player.TakeHit();
                    if (explosive)
                    {
                        // Hit the player again, explode and die
                        player.TakeHit();
                        var explosionPos = art.transform.position;
                        explosionPos.z = -9.9f;
                        Instantiate(explosionPrefab, explosionPos, Quaternion.identity);
                        Die();
                    }
                }

                // End this for loop because weve collided
                break;
            }
        }
        // If we havent collided, then we can move with no interferance
        if (!collided)
        {
            // If no edge, move
            var terrainCheckOrigin = Vector2.zero;
            // Probes the ground just past the leading edge, reaching one body height plus 0.01
            // downward, to spot a ledge before stepping off it.
            terrainCheckOrigin.x = bodyCollider.size.x / 2 * moveX;
            var terrainCheck = Physics2D.Raycast(bodyPosition + terrainCheckOrigin, Vector2.down, bodyCollider.size.y + 0.01f, LayerMask.GetMask("Environment"));
            if (terrainCheck.collider == null)
            {
                // Switch direction instead of moving
                moveX *= -1;
            }
            else
            {
                newPos.x += moveStep;
            }
        }

        // Apply horizontal position
        transform.position = newPos;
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
