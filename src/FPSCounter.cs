using UnityEngine;

/// <summary>
/// Holds the settings and counters for an on-screen FPS readout.
/// </summary>
[AddComponentMenu("Utilities/HUDFPS")]
public class FPSCounter : MonoBehaviour
{
    public Rect startRect; // The rect the window is initially displayed at.
    public bool updateColor = true; // Do you want the color to change if the FPS gets low
    public bool allowDrag = true; // Do you want to allow the dragging of the FPS window
    /// <summary>
    /// Seconds between refreshes; the FPS shown is averaged over this interval.
    /// </summary>
    public float frequency = 0.5F; // The update frequency of the fps
    public int nbDecimal = 1; // How many decimal do you want to display
    
    private float accum; // FPS accumulated over the interval
    private int frames; // Frames drawn over the interval
    /// <summary>
    /// Colour thresholds: red below 10 FPS, yellow below 30, green otherwise.
    /// </summary>
    private Color color = Color.white; // The color of the GUI, depending of the FPS ( R < 10, Y < 30, G >= 30 )
    private string sFPS = string.Empty; // The fps formatted into a string.
    private GUIStyle style;

}
