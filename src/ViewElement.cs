using UnityEngine;
using System;

/// <summary>
/// View element.
/// </summary>
public class ViewElement : MonoBehaviour
{
    /// <summary>
    /// Occurs when element loaded.
    /// </summary>
    public static event Action<ViewElement> OnElementLoaded;
    /// <summary>
    /// Occurs when begin transition.
    /// </summary>
    public Action on_begin_transition;
    /// <summary>
    /// Occurs when end transition.
    /// </summary>
    public Action on_end_transition;
    /// <summary>
    /// Gets or sets a value indicating whether this instance is transitioning out.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is transitioning out; otherwise, <c>false</c>.
    /// </value>
    public bool? transition_out;

    /// <summary>
    /// Set only between BeginTransition and EndTransition; the current transition's intent and
    /// anim_backwards flag are read through it.
    /// </summary>
    ViewTransition active_transition;
    AnimationState anim;
    /// <summary>
    /// True when the outro reuses the intro clip, so alpha and play direction must be mirrored.
    /// </summary>
    bool anim_backwards;

    void Awake()
    {
        //ensure we are not active until an intro is called on this element
        gameObject.SetActive(false);
    }

    void BeginTransition(ViewTransition transition, bool is_transition_out)
    {
        // Unity's overloaded equality makes this true once the GameObject has been destroyed, so
        // callbacks on a dead element do nothing.
        if (this == null) return;

        // A second Begin while one is active is logged but not refused; the newer transition
        // replaces the older one.
        if (active_transition != null)
            Debug.LogError("Transition already active", this);

        active_transition = transition;
        transition_out = is_transition_out;
        if (on_begin_transition != null)
            on_begin_transition();
    }

    void EndTransition()
    {
        if (this == null) return;

        if (active_transition == null)
            Debug.LogError("Transition already ended: "+this);

        // Listeners run before the state is cleared, so during the callback transition_out still
        // tells intro from outro.
        if (on_end_transition != null)
            on_end_transition();

        active_transition = null;
        transition_out = null;
        anim = null;
        anim_backwards = false;
    }

    /// <summary>
    /// Controls the transition.
    /// </summary>
    /// <param name='alpha'>
    /// Alpha.
    /// </param>
    public void ControlTransition(float alpha)
    {
        // Elements without a matching clip ignore scrubbing and simply appear or vanish when the
        // transition ends.
        if (!anim) return;

        // For a reused intro clip, alpha 0.25 scrubs the clip to normalizedTime 0.75, so the outro
        // runs the intro in reverse.
        if (anim_backwards)
            alpha = 1f - alpha;

        anim.normalizedTime = alpha;
    }

    /// <summary>
    /// Plays the transition.
    /// </summary>
    public float PlayTransition()
    {
        if (!anim) return 0;

        anim.weight = 1f;
        anim.enabled = true;

        float length;
        // The XOR cancels two reversals: a reused intro clip (backwards) played by a backwards
        // transition runs forward again.
        var playInReverse = anim_backwards ^ active_transition.anim_backwards;
        
        if (playInReverse)
        {
            anim.speed = -1f;
            // Running in reverse, the time left is the time already played; at time 0.3 of a 1.0
            // clip, 0.3 seconds remain.
            length = anim.time;
        }
        else
        {
            anim.speed = 1f;
            // Running forward, the time left is the rest of the clip; at time 0.3 of a 1.0 clip,
            // 0.7 seconds remain.
            length = anim.length - anim.time;
        }

        return length;
    }

    /// <summary>
    /// Begins the intro.
    /// </summary>
    /// <param name='transition'>
    /// Transition.
    /// </param>
    public void BeginIntro(ViewTransition transition)
    {
        if (this == null) return;

        // The element must be active before BeginTransition runs, because Awake deactivated it.
        gameObject.SetActive(true);
        BeginTransition(transition, false);

        PrepareIntroAnimation(transition.intent);

        if (!anim) return;

        anim.enabled = true;
        // Speed 0 holds the clip at its first frame until Control scrubs it or PlayTransition sets
        // a speed.
        anim.speed = 0f;
        anim.weight = 1f;
    }

    /// <summary>
    /// Ends the intro.
    /// </summary>
    public void EndIntro()
    {
        if (this == null)
            return;

        // This is read before EndTransition clears active_transition. A backwards transition
        // undoes an intro, so the new element is destroyed.
        var bck = active_transition != null && active_transition.anim_backwards;

        EndTransition();

        if (bck)
        {
            // The name is cleared so that GameObject.Find calls in the same frame cannot match an
            // object whose destruction is still pending.
            gameObject.name = string.Empty;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Begins the outro.
    /// </summary>
    /// <param name='transition'>
    /// Transition.
    /// </param>
    public void BeginOutro(ViewTransition transition)
    {
        if (this == null)
            return;

        BeginTransition(transition, true);

        PrepareOutroAnimation(transition.intent);

        if (!anim) return;

        anim.enabled = true;
        anim.speed = 0f;
        anim.weight = 1f;
    }

    /// <summary>
    /// Ends the outro.
    /// </summary>
    public void EndOutro()
    {
        if (this == null)
            return;

        // An outro that finishes forward removes the element. If the transition played backwards,
        // the element stays because the view was restored.
        var fwd = active_transition != null && !active_transition.anim_backwards;

        EndTransition();

        if (fwd)
        {
            gameObject.name = string.Empty;
            Destroy(gameObject);
        }
    }

    void PrepareIntroAnimation(ViewTransition.Intent intent)
    {
        if (!animation) return;

        // The clip names are built from the intent, for example "intro_forward" or "intro_back".
        anim = animation["intro_"+intent.ToString().ToLower()];

        //if we have a specific animation for the given intent, use it
        //otherwise, unless we are an immediate intent, fall back to the pure
        //intro animation, scrubbing it forward or backward depending on whether
        //our intent is forward or reverse.
        if (!anim && intent != ViewTransition.Intent.Immediate)
        {
            anim = animation["intro"];
        }
    }

    void PrepareOutroAnimation(ViewTransition.Intent intent)
    {
        if (this == null)
            return;

        if (!animation) return;

        anim = animation["outro_"+intent.ToString().ToLower()];

        //if we have a specific animation for the given intent, use it
        //otherwise, unless we are an immediate intent, fall back to the pure
        //outro animation, scrubbing it forward or backward depending on whether
        //our intent is forward or reverse.
        if (!anim && intent != ViewTransition.Intent.Immediate)
        {
            anim = animation["outro"];
        }

        // With no outro clip of any kind, the intro clip is used from its end and played
        // backwards.
        if (anim)
            return;

        PrepareIntroAnimation(intent);

        if (anim)
        {
            anim.normalizedTime = 1f;
            anim_backwards = true;
        }
    }

    /// <summary>
    /// Load the specified element_name and element_root_name.
    /// </summary>
    /// <param name='element_name'>
    /// Element_name.
    /// </param>
    /// <param name='element_root_name'>
    /// Element_root_name.
    /// </param>
    public static ViewElement Load(string element_name, string element_root_name)
    {
        // Once the application quit hook has run, nothing more is instantiated during teardown.
        if (string.IsNullOrEmpty(element_name) || ViewElementLoadingStatus.Disabled)
            return null;

        var prefab = (GameObject)Resources.Load(element_name, typeof(GameObject));

        if (prefab == null)
        {
            ErrorSystem.RaiseSoftError(new Exception("No prefab found for "+element_name));
            return null;
        }

        var element_object = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        return FinishLoad(element_object, element_root_name);
    }

    /// <summary>
    /// Load the specified obj from a GameObject and element_root_name name.
    /// </summary>
    /// <param name='obj'>
    /// Object.
    /// </param>
    /// <param name='element_root_name'>
    /// Element_root_name.
    /// </param>
    public static ViewElement Load(GameObject obj, string element_root_name)
    {                    
        if (ViewElementLoadingStatus.Disabled)
            return null;

        // Primitives like Plane can't be instantiated if disabled.
        obj.SetActive(true);
		var element_object = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
        obj.SetActive(false);

        // Old versions of unity may require adding viewElement to the prefab manually
        if (!element_object.GetComponent<ViewElement>())
            element_object.AddComponent<ViewElement>();

        // The clone stays inactive until BeginIntro, in the same way Awake deactivates
        // prefab-based elements.
        element_object.SetActive(false);

        return FinishLoad(element_object, element_root_name);
    }

    static ViewElement FinishLoad(GameObject element_object, string element_root_name)
    {
        // The root is created lazily and kept alive across scene loads, so loaded elements outlive
        // the scene.
        var root = GameObject.Find(element_root_name);
        if (!root)
        {
            root = new GameObject(element_root_name);
            GameObject.DontDestroyOnLoad(root);
        }

        var transform = element_object.transform;
        transform.parent = root.transform;
        transform.MakeLocalIdentity();

        var result = element_object.GetComponent<ViewElement>();

        if (OnElementLoaded != null)
            OnElementLoaded(result);

        return result;
    }
}

public static class ViewElementLoadingStatus {
    static ViewElementLoadingStatus() {
        ApplicationManager.DoOnApplicationQuit += TurnOffLoading;
    }

    public static bool Disabled { get; private set; }

    static void TurnOffLoading() {
        Disabled = true;
    }
}
