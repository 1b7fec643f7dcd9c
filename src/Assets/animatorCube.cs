using UnityEngine;

public class animatorCube : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        // 0.25 degrees per fixed step; with a 0.02 s step that is 12.5 degrees per second.
        transform.Rotate(0, 0, 0.25f);
    }
}
