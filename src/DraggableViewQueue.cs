/*
 * Pages through a fixed list of element sets, one page at a time, by swiping, and keeps an
 * optional page indicator in step. OnEnable hooks the swipe and drag recognizers and the host
 * ViewElement's transition events. Start waits until UIManager stops transitioning, then plays
 * page 0 in. Each page change builds a View from the persistent menu-state elements plus that
 * page's names and plays a ViewTransition to it. When it finishes, FinishTransition records the
 * page, updates the indicator and raises on_view_changed. The transition field and
 * allow_start_transition together let only one page change run at a time.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One page of the queue: the element names added onto the menu-state view when this page is shown.
/// </summary>
[Serializable]
class ViewQueueEntry
{
    public string[] elements;
}

class DraggableViewQueue : MonoBehaviour
{
    /// <summary>
    /// Passed to UIManager.GetMenuStateElements; those elements form the base of every page GetView
    /// builds.
    /// </summary>
    public string persistentMenuStateKey;
    public ViewQueueEntry[] views;

    /// <summary>
    /// Index into views of the last finished page; swipes step from it by one.
    /// </summary>
    public int current_view;

    /// <summary>
    /// Raised from FinishTransition after current_view and the indicator are updated.
    /// </summary>
    public Action on_view_changed;

    /// <summary>
    /// Target page; the on_finished lambdas in Start and UpdateGesture read this field when the
    /// transition ends, not when it was created.
    /// </summary>
    int next_view;
    ViewElement element;

    PageIndicator indicator;

    /// <summary>
    /// Starts true, but Start clears it until page 0 has played in; false while a page change or
    /// the host element's own transition runs.
    /// </summary>
    bool allow_start_transition = true;
    /// <summary>
    /// Holds allow_start_transition while the host element transitions, so the same value can be
    /// restored afterwards.
    /// </summary>
    bool can_allow_start_transition;

    bool forward = true;

    /// <summary>
    /// Non-null while a page change is in progress; FinishTransition clears it.
    /// </summary>
    ViewTransition transition;
    /// <summary>
    /// Drag progress in 0..1, passed to transition.Control.
    /// </summary>
    float alpha;

    Vector3 start_position = Vector3.zero;
    Vector3 last_position = Vector3.zero;

    SwipeRecognizer swipe_recognizer;
    DragRecognizer drag_recognizer;
    void OnEnable()
    {
        element = GetComponent<ViewElement>();
        // The host element's callbacks pause page changes while this object itself is being
        // brought in or taken out.
        if (element)
        {
            element.on_begin_transition += OnElementBeginTransition;
            element.on_end_transition += OnElementEndTransition;

        }

        indicator = GetComponentInChildren<PageIndicator>();
        if (indicator)
        {
            indicator.Prepare(0, views.Length);
        }

        // Swipe
        swipe_recognizer = GetComponentInChildren<SwipeRecognizer>();
        // Removing before adding leaves at most one subscription; both recognizers are used
        // without a null check, so they must exist among the children.
        swipe_recognizer.OnGesture -= OnSwipeGesture;
        swipe_recognizer.OnGesture += OnSwipeGesture;

        // Drag
        drag_recognizer = GetComponentInChildren<DragRecognizer>();
        drag_recognizer.OnGesture -= OnDragGesture;
        drag_recognizer.OnGesture += OnDragGesture;
    }

    /// <summary>
    /// Polls at each frame end until UIManager reports no transition, so page 0 does not start on
    /// top of another transition.
    /// </summary>
    IEnumerator Start()
    {
        while(UIManager.Transitioning) {
            yield return new WaitForEndOfFrame();
        }

        next_view = 0;
        // Gestures stay blocked until FinishTransition(0) reopens them.
        allow_start_transition = false;

        transition = ViewTransition.Prepare(GetView(next_view), ViewTransition.Intent.Forward, ViewTransition.default_element_root_name);
        transition.on_finished = () => FinishTransition(next_view);
        transition.Play();

    }

    void OnDisable()
    {
        if (swipe_recognizer != null) {
            swipe_recognizer.OnGesture -= OnSwipeGesture;
        }

        if (drag_recognizer != null) {
            drag_recognizer.OnGesture -= OnDragGesture;
        }

        if (element)
        {
            element.on_begin_transition -= OnElementBeginTransition;
            element.on_end_transition -= OnElementEndTransition;
        }
    }

    void OnElementBeginTransition()
    {
        // The saved value is restored rather than true, so gestures blocked by a running page
        // change stay blocked.
        can_allow_start_transition = allow_start_transition;
        allow_start_transition = false;
    }

    void OnElementEndTransition()
    {
        allow_start_transition = can_allow_start_transition;
    }

    void OnSwipeGesture(SwipeGesture gesture)
    {
        if (!allow_start_transition || transition != null)
        {
            return;
        }

        // Stays -1 for any direction not listed, so the range check below rejects it.
        int next_view = -1;

        ViewTransition.Intent intent = ViewTransition.Intent.Forward;

        // Leftward swipes advance and rightward ones go back; with current_view 2 of 3 pages, a
        // left swipe gives 3, which is out of range and dropped.
        switch (gesture.Direction)
        {
            case FingerGestures.SwipeDirection.Left:
                intent = ViewTransition.Intent.Forward;
                next_view = current_view + 1;
                break;
            case FingerGestures.SwipeDirection.UpperLeftDiagonal:
                intent = ViewTransition.Intent.Forward;
                next_view = current_view + 1;
                break;
            case FingerGestures.SwipeDirection.LowerLeftDiagonal:
                intent = ViewTransition.Intent.Forward;
                next_view = current_view + 1;
                break;
            case FingerGestures.SwipeDirection.Right:
                intent = ViewTransition.Intent.Back;
                next_view = current_view - 1;
                break;
            case FingerGestures.SwipeDirection.UpperRightDiagonal:
                intent = ViewTransition.Intent.Back;
                next_view = current_view - 1;
                break;
            case FingerGestures.SwipeDirection.LowerRightDiagonal:
                intent = ViewTransition.Intent.Back;
                next_view = current_view - 1;
                break;
        }

        if (next_view < 0 || next_view >= views.Length)
        {
            return;
        }

        allow_start_transition = false;

        transition = ViewTransition.Prepare(GetView(next_view), intent, ViewTransition.default_element_root_name);
        transition.on_finished = () => FinishTransition(next_view);
        transition.Play();
    }

    void OnDragGesture(DragGesture gesture)
    {

    }

    /// <summary>
    /// Mouse scrubbing: a press records the start point. Past 10 px of horizontal movement, a
    /// transition is begun but not played, then driven by alpha until the button is released.
    /// </summary>
    void UpdateGesture()
    {
        if (allow_start_transition && transition == null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                alpha = 0f;

                start_position = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                var delta = Input.mousePosition - start_position;

                if (Mathf.Abs(delta.x) > 10f)
                {
                    forward = delta.x < 0f;
                    next_view = forward ? current_view + 1 : current_view - 1;

                    if (next_view < 0 || next_view >= views.Length)
                        return;

                    allow_start_transition = false;
                    var intent = forward ? ViewTransition.Intent.Forward : ViewTransition.Intent.Back;

                    var to_view = GetView(next_view);
                    // Begin rather than Play leaves the animations paused for Control to scrub.
                    transition = ViewTransition.Prepare(to_view, intent);
                    transition.on_finished = () => FinishTransition(next_view);
                    transition.Begin();
                }
            }
        }
        else if (transition != null)
        {

            if (Input.GetMouseButtonUp(0))
            {
                // Released before a quarter of the way, the transition plays backwards. The swap
                // makes the on_finished lambda, which reads next_view, land on the original page:
                // current 1 and next 2 become current 2 and next 1, so FinishTransition(1) runs.
                if (alpha < 0.25f)
                {
                    var temp = current_view;
                    current_view = next_view;
                    next_view = temp;

                    transition.Play(true);
                }
                else
                {
                    transition.Play();
                }
                // Stops further scrubbing; the playing transition still calls FinishTransition
                // when done.
                transition = null;
            }
            else
            {
                var delta = Input.mousePosition - last_position;

                // Negated going forward so leftward movement raises alpha; a 300 px left move on a
                // 1000 px wide screen adds 0.3.
                if (forward)
                    delta = -delta;

                alpha = Mathf.Clamp01(alpha + delta.x / Screen.width);
                transition.Control(alpha);
            }
        }
        // Saved on every call so each step measures only the movement since the previous one.
        last_position = Input.mousePosition;
    }

    View GetView(int index)
    {
        // Starts from the persistent menu-state elements and adds this page's names through
        // View.FromViewElements; an index outside views throws.
        View view = View.FromElements(UIManager.GetMenuStateElements(persistentMenuStateKey));
        view = View.FromViewElements(view, views[index].elements);
        return view;
    }

    /// <summary>
    /// Reopens gestures and clears transition before notifying listeners, so a handler may start
    /// another page change.
    /// </summary>
    void FinishTransition(int view)
    {
        current_view = view;

        allow_start_transition = true;
        transition = null;

        if (indicator)
        {
            indicator.SetPage(view);
        }

        if (on_view_changed != null)
            on_view_changed();
    }

    /// <summary>
    /// Loads the queue prefab from Resources under Elements/ and plays a transition to page 0,
    /// using the prefab asset's own settings rather than a scene instance.
    /// </summary>
    public static void Show(string view_queue_element)
    {
        // Load prefab
        string resource_path = "Elements/" + view_queue_element;
        GameObject loaded_game_object = (GameObject)Resources.Load(resource_path, typeof(GameObject));

        // Find DraggableViewQueue
        DraggableViewQueue[] queues = loaded_game_object.GetComponents<DraggableViewQueue>();
        // Exactly one DraggableViewQueue must sit on the prefab root; otherwise an error is logged
        // and nothing is shown.
        if (queues.Length != 1) {
            Debug.LogError("One instance of DraggableViewQueue must be attached to " + view_queue_element + ". " + queues.Length + " found.");
            return;
        }
        DraggableViewQueue queue = queues[0];

        // Create transition
        ViewTransition transition = ViewTransition.Prepare(queue.GetView(0), ViewTransition.Intent.Forward, ViewTransition.default_element_root_name);
        transition.Play();
    }
}
