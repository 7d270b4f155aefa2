using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// View transition.
/// </summary>
public class ViewTransition
{
    /// <summary>
    /// Intent.
    /// </summary>
    public enum Intent
    {
        Immediate,
        Forward,
        Back
    }

    /// <summary>
    /// The default name of the element root.
    /// </summary>
    public const string default_element_root_name = "Element Root";

    /// <summary>
    /// The name of the experience element root.
    /// </summary>
    public const string experience_element_root_name = "Experience UI Root";

    /// <summary>
    /// The anim backwards.
    /// </summary>
    public bool anim_backwards;

    /// <summary>
    /// Occurs when finished.
    /// </summary>
    public Action on_finished;

    /// <summary>
    /// The intent of this transition.
    /// </summary>
    public readonly Intent intent;

    readonly List<ViewElement> to_intro = new List<ViewElement>();
    readonly List<ViewElement> to_outro = new List<ViewElement>();
    bool did_begin;
    readonly View from_view;
    readonly View to_view;
    string element_root_name;

    ViewTransition(View from_view, View to_view, Intent intent, string element_root_name)
    {
        this.from_view = from_view;
        this.to_view = to_view;
        this.intent = intent;
        this.element_root_name = element_root_name;

        if (to_view != null)
        {
            if (to_view.gameobjects != null){
                for (var i = 0; i < to_view.gameobjects.Count; i++)
                {
                    var name = to_view.elements[i];

                    ViewElement result = null;
                    if (from_view == null || !from_view.element_instances.TryGetValue(name, out result) || !result)
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            result = ViewElement.Load(to_view.gameobjects[i], element_root_name);

                            if (result != null)
                            {
                                result.gameObject.SetActive(true);
                                to_intro.Add(result);
                            }
                        }
                    }
                    // A name can map to null when loading failed. Its key is still recorded, so
                    // the outro pass treats the element as kept.
                    to_view.element_instances[name] = result;
                }
            }
            else {  
                for (var i = 0; i < to_view.elements.Count; i++)
                {
                    var name = to_view.elements[i];

                    // Elements already instanced in this view are not loaded a second time.
                    if (!to_view.element_instances.ContainsKey(name))
                    {
                        ViewElement result = null;
                        if (from_view == null || !from_view.element_instances.TryGetValue(name, out result) || !result)
                        {
                            if (!string.IsNullOrEmpty(name))
                            {
                                    result = ViewElement.Load(name, element_root_name);
                                    if (result != null)
                                        to_intro.Add(result);
                            }
                        }
                        to_view.element_instances[name] = result;
                    }
                }
            }
        }

        if (from_view != null)
        {
            //since transitions are not yet guaranteed to completely encompass both views,
            //figure out what needs to be outro'd and add the elements to that list.
            //we need to iterate in reverse, since elements added later
            //should be destroyed first to prevent conflict.
            for (var i = from_view.elements.Count-1; i >= 0; i--)
            {
                var name = from_view.elements[i];

                if (to_view != null && to_view.element_instances.ContainsKey(name))
                    continue;

                // This throws if a name in elements was never recorded in element_instances.
                var element = from_view.element_instances[name];
                if (element != null)
                    to_outro.Add(element);
            }
        }
    }

    /// <summary>
    /// Prepare the specified to view and intent.
    /// </summary>
    /// <param name='to_view'>
    /// To view.
    /// </param>
    /// <param name='intent'>
    /// Intent.
    /// </param>
    public static ViewTransition Prepare(View to_view, Intent intent = Intent.Forward,
        string element_root_name = default_element_root_name)
    {
        // The source view is whatever view is currently active under the same root, and can be
        // null on first use.
        View from = null;
        if (View.activeViews.ContainsKey(element_root_name)) {
            from = View.activeViews[element_root_name];
        }
        return new ViewTransition(from, to_view, intent, element_root_name);
    }

    /// <summary>
    /// Begin this instance.
    /// </summary>
    public void Begin()
    {
        if (destroyed)
            return;

        // This is balanced by InputController.Allow in End. A transition that begins but never
        // ends leaves input blocked until the 5-second timeout.
        InputController.Disallow();

        for (var i = 0; i < to_outro.Count; i++)
            to_outro[i].BeginOutro(this);

        for (var i = 0; i < to_intro.Count; i++)
            to_intro[i].BeginIntro(this);

        did_begin = true;
    }

    bool destroyed;

    /// <summary>
    /// End this instance.
    /// </summary>
    public void End()
    {
        if (destroyed)
            return;

        // This is set first so that the EndRoutine coroutine or a nested call cannot end the
        // transition twice.
        destroyed = true;

        for (var i = 0; i < to_outro.Count; i++)
            to_outro[i].EndOutro();

        for (var i = 0; i < to_intro.Count; i++)
            to_intro[i].EndIntro();

        // A transition played backwards leaves the source view active, because nothing actually
        // changed.
        View.activeViews[element_root_name] = anim_backwards ? from_view : to_view;

        if (on_finished != null)
        {
            // The callback is detached before it is invoked, so it runs once even if it starts a
            // new transition.
            var temp = on_finished;
            on_finished = null;
            to_outro.Clear();
            to_intro.Clear();
            temp();
        }

        InputController.Allow();
    }

    /// <summary>
    /// Control the specified alpha.
    /// </summary>
    /// <param name='alpha'>
    /// Alpha.
    /// </param>
    public void Control(float alpha)
    {
        for (var i = 0; i < to_outro.Count; i++)
            to_outro[i].ControlTransition(alpha);

        for (var i = 0; i < to_intro.Count; i++)
            to_intro[i].ControlTransition(alpha);
    }

    /// <summary>
    /// Play this instance, possibly backwards.
    /// </summary>
    /// <param name='backwards'>
    /// If set to <c>true</c> backwards.
    /// </param>
    public void Play(bool backwards = false)
    {
        if (destroyed)
            return;

        if (!did_begin)
            Begin();

        // This is set before PlayTransition is called on each element, because PlayTransition
        // reads it to pick the direction.
        anim_backwards = backwards;

        var length = 0f;

        //find the length of the longest animation, and end this
        //transition when that animation is complete.
        //used to wait until outro animations are completed before
        //destroying the elements, so that we can see/manage their
        //animations for the full duration.

        for (var i = 0; i < to_outro.Count; i++)
        {
            var t = to_outro[i].PlayTransition();
            if (t > length)
                length = t;
        }

        for (var i = 0; i < to_intro.Count; i++)
        {
            var t = to_intro[i].PlayTransition();
            if (t > length)
                length = t;
        }

        // With no clip on any element, the transition ends synchronously inside Play.
        if (length > 0f)
        {
            Scheduler.StartCoroutine(EndRoutine(length));
        }
        else
        {
            End();
        }
    }

    IEnumerator EndRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!destroyed) {
            End();
        }
    }
}
