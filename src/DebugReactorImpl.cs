using UnityEngine;

/// <summary>
/// DebugReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Debug Reactor
/// </summary>
public abstract class DebugReactorImpl : FireReactorBase {
    public string outputText;
    /// <summary>
    /// Seconds the box stays visible; 0 or less keeps it shown until the behavior is disabled.
    /// </summary>
    public float displayTime;
    public Rect displayBoxRectangle = new Rect(0,0,150,25);
    public Color textColor = Color.white;
    float currentTime;
    bool debugDisplayActive;
    
	public override void Fire ()
    {
        // Each fire restarts the timer, so the box shows for the full display time.
        currentTime = 0.0f;
        debugDisplayActive = true;
    }
	public override void UpdateBehavior ()
	{
        if(displayTime >0 && debugDisplayActive){
            currentTime += Time.deltaTime;
            if(currentTime >= displayTime){
                debugDisplayActive = false;
            }
        }
        
    }

    /// <summary>
    /// Called when the Behavior is disabled. Override for functionality.
    /// </summary>
    protected override void DeactivateBehavior() {
        currentTime = 0.0f;
        debugDisplayActive = false;
    }

    /// <summary>
    /// OnGUI shows the text box screen.
    /// </summary>
    void OnGUI(){
        if(debugDisplayActive){
            // contentColor stays set for any GUI calls that follow in this pass.
            GUI.contentColor = textColor;
            GUI.Box(displayBoxRectangle, outputText);
        }
    }
    
}
