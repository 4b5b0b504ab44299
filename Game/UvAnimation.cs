using UnityEngine;

/// <summary>
/// Plays the renderer's material as a sprite sheet of columns x rows frames.
/// </summary>
public class UvAnimation : MonoBehaviour
{
    public int columns = 4;
    public int rows = 4;
    public float framesPerSecond = 16;

    private float _startTime;

    void Start()
    {
        reset();
    }

    void Update()
    {
        showFrame((int)((Time.time - _startTime) * framesPerSecond));
    }

    /// <summary>
    /// Starts again at frame 0.
    /// </summary>
    public void reset()
    {
        _startTime = Time.time;
        showFrame(0);
    }

    void showFrame(int frame)
    {
        frame = frame % (columns * rows);
        Vector2 size = new Vector2(1.0f / columns, 1.0f / rows);
        renderer.material.mainTextureScale = size;
        renderer.material.mainTextureOffset = new Vector2((frame % columns) * size.x, 1 - size.y - (frame / columns) * size.y);
    }
}
