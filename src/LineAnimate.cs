/*
 * Animates a line by cycling its material's main texture through a list at a fixed frame rate.
 */
using UnityEngine;

public class LineAnimate : MonoBehaviour
{
    [SerializeField]
    private float fps = 20;

    private LineRenderer lineRenderer;

    [SerializeField]
    private Texture[] textures;

    private int animationStep;
    private float fpsCounter;

    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    void Update()
    {
        fpsCounter += Time.deltaTime;
        // At 20 fps, a frame lasts 0.05 seconds. The counter is reset to zero rather than reduced,
        // so any extra time past the frame is dropped.
        if (fpsCounter >= 1f / fps)
        {
            // The step is advanced before the first texture is applied, so with several textures
            // the cycle starts on index 1 and wraps to 0 after the last.
            animationStep++;
            if (animationStep == this.textures.Length)
            {
                animationStep = 0;
            }
            lineRenderer.material.SetTexture("_MainTex", this.textures[animationStep]);

            fpsCounter = 0f;
        }
    }
}
