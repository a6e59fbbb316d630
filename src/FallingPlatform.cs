using UnityEngine;

/// <summary>
/// Platform that, once activated, waits breakTime, fades out over fadeTime, stays gone for
/// resetTime, then returns only once the player is at least resetDistance away.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class FallingPlatform : MonoBehaviour
{

    public float breakTime;
    public float fadeTime;
    public float resetTime;
    public float resetDistance;
    private float timer;
    [HideInInspector]
    public bool activated;
    private BoxCollider2D coll;
    private SpriteRenderer art;
    private Color originalColour;

    // Use this for initialization
    void Start()
    {
        timer = 0;
        activated = false;
        coll = GetComponent<BoxCollider2D>();
        art = GetComponent<SpriteRenderer>();
        originalColour = art.color;
    }

    // Update is called once per frame
    void Update()
    {

        // Update timers based on time related properties
        if (activated)
        {
            // Check if animation is done
            if (timer >= breakTime + fadeTime + resetTime)
            {
                // Reset if player is far
                var playerDistance = FindObjectOfType<PlayerController>().transform.position - transform.position;
                playerDistance.z = 0;
                // Returning while the player stands over the spot would drop the collider back in
                // around them, so the reset waits for them to move off.
                if (playerDistance.magnitude >= resetDistance)
                {
                    timer = 0;
                    activated = false;
                    coll.enabled = true;
                    art.color = originalColour;
                }
            }
            else if (timer >= breakTime + fadeTime)
            {
                timer += Time.deltaTime;
                // Ensure clear
                art.color = Color.clear;
            }
            else if (timer >= breakTime)
            {
                timer += Time.deltaTime;
                // Lerp towards clear based on fade time
                coll.enabled = false;
                var fadeStep = (timer - breakTime) / fadeTime;
                // Fades the original colour: at fadeTime 1 and timer breakTime + 0.25, alpha is 0.75.
                var clr = originalColour;
                clr.a = 1 - fadeStep;
                art.color = clr;
            }
            else
            {
                timer += Time.deltaTime;
            }
        }
    }

}
