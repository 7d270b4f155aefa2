using UnityEngine;

//welcome screen script; similar to SimpleView, except with a intro rather than forward transition
class TransitionViewTimed : MonoBehaviour
{
    public string[] elements;
    public float time = 1f;
    public ViewTransition.Intent intent = ViewTransition.Intent.Forward;

    void Start()
    {
        // Time is in seconds; the default waits 1 second before the view appears.
        Invoke("OnTimerExpired", time);
    }

    
    /// <summary>
    /// Raises the timer expired event.
    /// </summary>
    void OnTimerExpired()
    {
        var myView = View.FromElements(elements);

        //we dont want to ViewStack.Push(myView), as this involves a Forward transition
        var toTransition = ViewTransition.Prepare(myView, intent);

        toTransition.Play(false);
    }


}
