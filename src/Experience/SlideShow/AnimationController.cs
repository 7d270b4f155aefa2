/*
 * Drives a Unity Animation as a sequence of clips, with one state active at a time. The
 * constructor registers each clip under its array index as a string and poses the object on the
 * first frame of clip 0. The private index setter switches the active state and leaves it paused.
 * Change, Play and QuickPlay all go through ProcessAnimationState, which either keeps playing the
 * current state or steps to the next or previous one. The enabled setter saves and restores the
 * current state's normalized time, and velocity holds the last speed so pause can resume it.
 */
using System;
using UnityEngine;

namespace Experience.SlideShow
{
    public class AnimationController
    {
        /// <summary>
        /// QuickPlay multiplies by this, so it runs at 4 forward or -4 in reverse.
        /// </summary>
        private const float QUICK_PLAY_SPEED = 4;

        readonly GameObject gameObject;
        readonly Animation animation;
        readonly bool loop, redirect;
        /// <summary>
        /// Slots line up with the clip array, so index i names the clip added as i.ToString().
        /// </summary>
        readonly AnimationState[] states;

        /// <summary>
        /// Holds the last speed set, and its sign sets playDirection. Unpausing reapplies it.
        /// </summary>
        float velocity = 1;
        int _index = -1;
        /// <summary>
        /// A saved normalized time for the current state; it holds a value only between disabling
        /// and re-enabling.
        /// </summary>
        float? _lastIndexTime = null;

        public AnimationController(Animation animation, AnimationClip[] clips, bool loop, bool redirect)
        {
            gameObject = animation.gameObject;
            this.animation = animation;
            this.loop = loop;
            this.redirect = redirect;

            states = new AnimationState[clips.Length];

            for (int i = 0, len = clips.Length; i < len; i++)
            {
                if (clips[i] != null)
                {
                    // Each clip is named by its index string, which is how states[i] is later
                    // looked up.
                    this.animation.AddClip(clips[i], i.ToString());

                    states[i] = this.animation[i.ToString()];
                }
                else
                    Utilities.Log.Error(String.Format("{0}: ctor: Clip index #{1} was null.", this, i));
            }

            if (clips.Length > 0)
            {
                // Ensures that the first frame is always the first frame.
                index = 0;
                // Samples clip 0 at time zero so the object shows that pose before anything plays.
                gameObject.SampleAnimation(states[index].clip, 0);
            }
            else
                Utilities.Log.Warning(String.Format("{0}: ctor: No animation states where generated.", this));
        }

        int index
        {
            get { return _index; }

            set
            {
                // Setting the same index again does nothing, so the current state keeps its speed
                // and time.
                if (_index != value)
                {
                    // Turns off the old state first, so only one state stays enabled.
                    if ((_index > -1) && (_index < states.Length))
                        states[_index].enabled = false;

                    if ((value > -1) && (value < states.Length))
                    {
                        // NOTE: The new Unity animation system has a bug, where changing clips from one state
                        //       to another underlying clip will cause a discontinuity in the object transform.
                        //       Always use the same clip in animation objects to avoid this.
                        _index = value;
                        animation.clip = states[_index].clip;

                        states[_index].enabled = true;
                        states[_index].layer = 1;
                        states[_index].weight = 1;
                        // A new state starts with zero speed, so the caller must set
                        // normalizedSpeed for it to play.
                        states[_index].normalizedSpeed = 0;
                    }
                    else
                        Utilities.Log.Warning(String.Format("{0}: set_index: Invalid index was attempted to be set of {1} out of {2} number of states.", this, value, states.Length));
                }
            }
        }

        public bool pause
        {
            get { return states[index].normalizedSpeed == 0; }
            set
            {
                if (!states[index].enabled)
                    states[index].enabled = true;

                // Unpausing restores the last velocity, such as -4 after a reverse QuickPlay.
                states[index].normalizedSpeed = value ? 0 : velocity;
            }
        }

        public PlayDirection playDirection
        {
            // A positive velocity maps to value 0, a negative one to 1, and zero to 2.
            get { return (PlayDirection)((velocity > 0) ? 0 : ((velocity < 0) ? 1 : 2)); }
        }

        public bool enabled
        {
            get { return _lastIndexTime.HasValue; }
            set
            {
                // NOTE: This state cannot be applied to the base object at index 0.
                if ((index > 0) && (index < states.Length))
                {
                    if (value)
                    {
                        if (_lastIndexTime.HasValue)
                        {
                            states[index].enabled = true;
                            states[index].normalizedTime = _lastIndexTime.Value;
                            _lastIndexTime = null;

                            // Sample the animation when re-enabling the controller so the position is the same as before.
                            gameObject.SampleAnimation(states[index].clip, states[index].time);
                        }
                    }
                    else
                    {
                        // Redirect the back of the animation state machine to its previous front to prevent abrupt animation before disable.
                        if (redirect && ((index + 1) == states.Length))
                            index--;

                        // With redirect on, at the last of three states this saves the time of
                        // state 1, which index-- has just activated paused.
                        _lastIndexTime = states[index].normalizedTime;
                    }

                }
                else
                    _lastIndexTime = null; // Be sure we are in a valid state.
            }
        }

        public void Change()
        {
            // Passes zero velocity, so whichever state is chosen is left with zero speed and does
            // not play.
            ProcessAnimationState(0);
        }

        public void Play()
        {
            ProcessAnimationState(1);
        }

        public void QuickPlay(bool forward)
        {
            ProcessAnimationState(QUICK_PLAY_SPEED * (forward ? 1 : -1));
        }

        private void ProcessAnimationState(float newVelocity)
        {
            PlayDirection newDirection = (PlayDirection)((newVelocity > 0) ? 0 : ((newVelocity < 0) ? 1 : 2));

            // Keeps the current state when it still has time left in the new direction; otherwise
            // it steps to a neighbour.
            if (((newDirection != PlayDirection.Reverse) && (states[index].time < states[index].length)) ||
                ((newDirection == PlayDirection.Reverse) && (states[index].time > 0)))
            {
                states[index].enabled = true;
                velocity = states[index].normalizedSpeed = newVelocity;

                // Clamps time to [0, length] for the chosen direction, so play starts from the
                // nearer valid end.
                if ((newDirection != PlayDirection.Reverse) && (states[index].time < 0))
                    states[index].time = 0;

                else if ((newDirection == PlayDirection.Reverse) && (states[index].time > states[index].length))
                    states[index].time = states[index].length;
            }
            else
                if (newDirection != PlayDirection.Reverse)
                {
                    // For example, with three states at index 2, ready is false and nothing
                    // changes unless loop is set, which wraps to 0.
                    bool ready = (index + 1) < states.Length;

                    if (ready || loop)
                    {
                        index = ready ? index + 1 : 0;
                        velocity = newVelocity;
                        // Moving forward starts the new state at its beginning.
                        states[index].normalizedTime = 0;
                        states[index].normalizedSpeed = velocity;
                    }
                }
                else
                {
                    bool ready = (index - 1) > -1;

                    if (ready || loop)
                    {
                        // Moving backward from index 0 wraps to the last state only when loop is
                        // set.
                        index = ready ? index - 1 : states.Length - 1;
                        velocity = newVelocity;
                        // Moving in reverse starts the new state at its end.
                        states[index].normalizedTime = 1;
                        states[index].normalizedSpeed = velocity;
                    }
                }
        }
    }
}
