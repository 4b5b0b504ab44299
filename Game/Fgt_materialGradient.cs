/*
 * Drives a material's _TintColor along a gradient: it starts fully transparent black, then each
 * frame advances a scaled clock and applies the colour sampled at that time.
 */
using UnityEngine;

public class Fgt_materialGradient : MonoBehaviour
{

    public Gradient Gradient;
    private Color curColor;

    private float time;
    public float timeMultiplier = 1;


    // Use this for initialization
    void Start()
    {
        renderer.material.SetColor("_TintColor", new Color(0, 0, 0, 0));
    }




    void Update()
    {
        time += Time.deltaTime * timeMultiplier;

        curColor = Gradient.Evaluate(time);

        renderer.material.SetColor("_TintColor", curColor);



    }
}
