using UnityEngine;

[RequireComponent(typeof(Animator))]
public class explode : MonoBehaviour {
    // a child from exploding sprite should not be delete instant
    public float time;
    private float timer;
    private Animator anim;
	// Use this for initialization
	void Start () {
        anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
        // Set every frame, so the animation always plays four times fast.
        anim.speed = 4;
        timer += Time.deltaTime;
        // A time of zero or less destroys the object on its first frame.
        if (timer >= time)
        {
            Destroy(this.gameObject);
        }
	}
}
