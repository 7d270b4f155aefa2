/*
 * Fire starts fading the material's alpha, and UpdateBehavior advances the fade by
 * deltaTime/fadeTime each frame, lerping from colorA to colorB until it reaches 1. A Fire during a
 * fade is ignored, and a later one restarts at 0.
 */
using UnityEngine;
using System;

/// <summary>
/// FadeReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Fade Reactor
/// </summary>
public abstract class FadeReactorImpl : FireReactorBase {
    public float fadeTime = 1.0f;
    public Material material;
    public bool fadeIn;
    private bool setupComplete;
    private Color colorA;
    private Color colorB;
    private float fade;
    private bool fading;

    #region Fire
    public override void Fire() {
        if (fading) {
            return;
        }
        // Colors are taken from the material only once, so later changes to its color or to fadeIn
        // are not picked up.
        if (!setupComplete) {
            SetupColors();
        }
        fading = true;
        fade = 0.0f;
    }
    #endregion

    void SetupColors() {
        colorA = material.color;
        colorB = material.color;
        colorA.a = fadeIn ? 0.0f : 1.0f;
        colorB.a = fadeIn ? 1.0f : 0.0f;
        setupComplete = true;
    }

    public override void UpdateBehavior() {
        if (!fading) {
            return;
        }
        if(!gameObject.transform.renderer.enabled){
            Log("Fade Reactor: Object Renderer Disabled");
            fading = false;
        }
        // Example: fadeTime 2 with 0.5 s frames ends in four steps.
        fade += (Time.deltaTime / fadeTime);
        if (fade >= 1.0f) {
            fade = 1.0f;
            fading = false;
        }
        material.color = Color.Lerp(colorA, colorB, fade);
    }

}
