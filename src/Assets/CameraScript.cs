/*
 * Each frame, after the other updates, moves the capture camera to the main camera's x and y,
 * snapped toward zero onto a grid, and keeps the capture camera's own z. The grid step is one over
 * (main camera pixel height / 40) world units, so the capture camera only ever sits on whole
 * screen-pixel steps.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    private Camera mainCam;
    public Camera captureCam;
    
    float offsetX;
    float offsetY;
    int pixelSize;
    // Start is called before the first frame update
    void Start()
    {
        mainCam = Camera.main;
    }
    void LateUpdate()
    {
        // Integer division, so 1080 pixels gives 27 steps per unit. With x = 3.5, the fraction 0.5
        // becomes 13/27 ≈ 0.481 and x snaps to 3.481. With x = -3.5, C# % keeps the sign (-0.5),
        // Ceil gives -13/27, and x snaps to -3.481, so both signs truncate toward zero.
        pixelSize = mainCam.pixelHeight / 40;

        offsetX = mainCam.transform.position.x % 1;
        if (offsetX >= 0)
        {
            offsetX = Mathf.Floor(offsetX * pixelSize) / pixelSize;
        }
        else
        {
            offsetX = Mathf.Ceil(offsetX * pixelSize) / pixelSize;
        }
        if (mainCam.transform.position.x >= 0)
        {
            offsetX += Mathf.Floor(mainCam.transform.position.x);
        }
        else
        {
            offsetX += Mathf.Ceil(mainCam.transform.position.x);
        }

        offsetY = mainCam.transform.position.y % 1;
        if (offsetY >= 0)
        {
            offsetY = Mathf.Floor(offsetY * pixelSize) / pixelSize;
        }
        else
        {
            offsetY = Mathf.Ceil(offsetY * pixelSize) / pixelSize;
        }
        if (mainCam.transform.position.y >= 0)
        {
            offsetY += Mathf.Floor(mainCam.transform.position.y);
        }
        else
        {
            offsetY += Mathf.Ceil(mainCam.transform.position.y);
        }

        captureCam.transform.position = new Vector3(offsetX, offsetY, captureCam.transform.position.z);
    }
}
