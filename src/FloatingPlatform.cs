using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Platform that loops through targets, easing in near each one and pausing waitTime on arrival;
/// needs at least one target.
/// </summary>
public class FloatingPlatform : MonoBehaviour
{
    public List<Transform> targets;
    private int targetIndex;
    public float normalSpeed;
    public float closeSpeed;
    public float closingDistance;
    public float waitTime;
    private float waitTimer;
    [HideInInspector]
    public Vector2 platformVelocity;

    // Use this for initialization
    void Start()
    {
        waitTimer = 0;
        targetIndex = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Note we <dont> store changes to a result position as we rely on internal position state and only need local position as a persistent state
        var newPos = transform.position;
        // Applies the velocity worked out last frame and then clears it, so riders reading
        // platformVelocity this frame get the same step the platform just made.
        newPos.x += platformVelocity.x * Time.deltaTime;
        newPos.y += platformVelocity.y * Time.deltaTime;
        transform.position = newPos;
        platformVelocity = Vector2.zero;

        // Check if timer expired
        if (waitTimer >= waitTime)
        {
            // Compute distance to target
            var distance = targets[targetIndex].position - transform.position;
            distance.z = 0;
            // Arrival tolerance of 0.01 units; a speed that overshoots it every frame would make
            // the platform oscillate around the target.
            if (distance.magnitude <= 0.01f)
            {
                // Archieved target
                waitTimer = 0;
                targetIndex++;
                if (targetIndex >= targets.Count)
                {
                    targetIndex = 0;
                }
            }
            else
            {
                // Move towards target
                var slowdownFactor = Mathf.Clamp01(distance.magnitude / closingDistance);
                var velocityValue = Mathf.Lerp(closeSpeed, normalSpeed, slowdownFactor);
                platformVelocity = distance.normalized * velocityValue;
            }
        }
        else
        {
            waitTimer += Time.deltaTime;
        }
    }
}
