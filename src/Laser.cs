using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Instant hitscan beam: the hit is resolved in Start and the sprite is stretched to the hit point,
/// then it fades out.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class Laser : MonoBehaviour
{
    /// <summary>
    /// Filled by the shooter right after Instantiate and before Start runs, which is where hits are
    /// resolved.
    /// </summary>
    public List<Collider2D> friendlies;
    public Vector2 direction;
    public float fadeTime;
    private float fadeTimer;
    private SpriteRenderer art;

    // Use this for initialization
    void Start()
    {
        var pos = transform.position;
        pos.z = -9.5f;
        transform.position = pos;
        fadeTimer = 0;
        var scale = Vector3.one;
        art = GetComponent<SpriteRenderer>();

        var originalBounds = art.sprite.bounds.size.x;

        // Raycast based on screen size to destroy things with ray
        var screenHeight = Camera.main.orthographicSize * 2f;
        // The visible world width, the vertical size times the aspect ratio, is the beam's range.
        var screenWidth = screenHeight / Screen.height * Screen.width;
        // Scale is in units of the sprite's width, and the sign of direction.x flips the beam
        // left.
        scale.x = direction.x * screenWidth / originalBounds;

        var castMask = LayerMask.GetMask("Environment", "Agent");
        var lineCast = Physics2D.RaycastAll(transform.position, direction, screenWidth, castMask);
        for (int i = 0; i < lineCast.Length; i++)
        {
            // Skip everything marked as friendly
            if (friendlies.Contains(lineCast[i].collider))
            {
                continue;
            }

            // Hit something unfriendly
            scale.x = (lineCast[i].point - (Vector2)transform.position).x / originalBounds;

            // Check if its an agent
            if (lineCast[i].collider.gameObject.layer == LayerMask.NameToLayer("Agent"))
            {
                // Check if we hit the player
                if (lineCast[i].collider.GetComponent<PlayerController>() == null)
                {
                    // Destroy the thing
                    Destroy(lineCast[i].collider.gameObject);
                }
                // Hit player
                else
                {
                    // Non-player agents are destroyed outright, while the player only loses one
                    // health; Environment hits just stop the beam.
                    lineCast[i].collider.GetComponent<PlayerController>().TakeHit();
                }
            }

            // Dont continue checking if we hit something
            break;
        }

        transform.localScale = scale;
    }

    // Update is called once per frame
    void Update()
    {
        // Lerp towards transparent
        if (fadeTimer >= fadeTime)
        {
            Destroy(gameObject);
        }
        else
        {
            fadeTimer += Time.deltaTime;
            var fadeStep = fadeTimer / fadeTime;
            var clr = art.color;
            clr.a = 1 - fadeStep;
            art.color = clr;
        }
    }
}
