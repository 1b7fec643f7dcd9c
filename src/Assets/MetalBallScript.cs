using UnityEngine;

public class MetalBallScript : MonoBehaviour
{
    [SerializeField] private Transform trackPoint;
    [SerializeField] private float speed;
    [SerializeField] private float speedAnimation;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The animator speed is set again every frame, so changing speedAnimation takes effect
        // immediately.
        GetComponent<Animator>().speed = speedAnimation;
        // The ball moves at most speed*deltaTime per frame and stops exactly on trackPoint without
        // overshooting.
        transform.position = Vector3.MoveTowards(transform.position, trackPoint.position, speed * Time.deltaTime);
    }
}
