/*
 * Fades the material's alpha between opaque and transparent as control values arrive. Each value
 * times speed is added to a fade amount, clamped to 0..1, that interpolates between two colors
 * captured on the first call. fadeIn chooses the direction. With speed 1, four values of 0.25 take
 * fade from 0 to 1.
 */
using UnityEngine;

public abstract class FadeControlReactorImpl : ControlReactorBase 
{
    public Material material;
    public float speed = 1;
    public bool fadeIn = false;

    private bool setupComplete = false;
    private Color colorA;
    private Color colorB;
    private float fade = 0;

    public override void Control(float val) 
    {
        if( !setupComplete )
            SetupColors();

        fade += val * speed;

        if( fade < 0 ) fade = 0;
        if( fade > 1 ) fade = 1;

        material.color = Color.Lerp( colorA, colorB, fade );

    }

    void SetupColors() 
    {
        // Both endpoints keep the material's current RGB and differ only in alpha.
        colorA = material.color;
        colorB = material.color;

        colorA.a = fadeIn ? 0 : 1;
        colorB.a = fadeIn ? 1 : 0;

        setupComplete = true;

    }
}
