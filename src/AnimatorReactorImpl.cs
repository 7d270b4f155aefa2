/*
 * Pushes parameter values into the Animator on this object when fired, then sets the Animator's
 * playback speed. Each parameter entry pairs an Animator parameter name with a logic object that
 * is asked for its value at Fire time, so values are computed fresh on every call. Awake registers
 * the reactor and caches the Animator, and must run before Fire.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AnimatorReactorImpl : FireReactorBase
{
    /// <summary>
    /// Serializable so name/value pairs can be edited as Inspector list items. The same shape is
    /// repeated below for float and bool parameters.
    /// </summary>
    [System.Serializable]
    public class IntParameter
    {
        [SerializeField]
        public string name;

        [SerializeField]
        public IntLogicBase value;
    }

    [System.Serializable]
    public class FLoatParameter
    {
        [SerializeField]
        public string name;

        [SerializeField]
        public FloatLogicBase value;
    }

    [System.Serializable]
    public class BoolParameter
    {
        [SerializeField]
        public string name;

        [SerializeField]
        public BoolLogicBase value;
    }


    public float speed;
    public bool pause;


    [SerializeField]
    public List<IntParameter> IntParametersList;

    [SerializeField]
    public List<FLoatParameter> FloatParametersList;

    [SerializeField]
    public List<BoolParameter> BoolParametersList;

    Animator animComponent;

    void Awake()
    {
        Register();
        animComponent = GetComponent<Animator>();
    }

    public override void Fire()
    {
        // normal animation
        if (animComponent != null)
        {

            // Bools are written first, then ints, then floats. All three lists must be non-null,
            // and every entry needs a value object, because each is iterated and queried.
            foreach (BoolParameter param in BoolParametersList)
            {
                animComponent.SetBool(param.name, param.value.GetBoolValue());
            }

            foreach (IntParameter param in IntParametersList)
            {
                animComponent.SetInteger(param.name, param.value.GetIntValue());
            }

            foreach (FLoatParameter param in FloatParametersList)
            {
                animComponent.SetFloat(param.name, param.value.GetFloatValue());
            }


            // Pausing sets speed to 0 without saving the previous speed. The next unpaused Fire
            // applies the speed field instead, so speed 1.5 gives 1.5 whatever ran before.
            if (pause == true)
            {
                if (animComponent.speed != 0)
                {
                    animComponent.speed = 0;
                }
            }
            else
            {
                if (animComponent.speed != speed)
                {
                    animComponent.speed = speed;
                }
            }
            
        }
        else
        {
            Debug.LogError("No animation component on " + gameObject.name);
        }
    }
}
