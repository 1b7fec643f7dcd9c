/*
 * Each frame, writes the frame rate, rounded from one over the last frame time, to a label, and
 * offers a method that quits the application.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneControlls : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI fpsText;
    
    void LateUpdate()
    {
        fpsText.text = "FPS : " + System.Math.Round(1/Time.deltaTime);
    }
    public void ExitGame()
    {
        Application.Quit();
    }
}
