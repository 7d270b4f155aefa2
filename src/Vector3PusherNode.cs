/*
 * Generic pushers that act on each "react" trigger. They read the typed input and push it to the
 * typed output, and for non-string types they also push its ToString() text to "string". The
 * concrete classes below only choose the value type and its matching hook pair.
 */
using UnityEngine;
using Newtonsoft.Json;

// Data pusher (in => out + react)
public abstract class PusherNode<T, U, V>
    : BehaviorNode, iReactorNode
    where U : InHook<V, T>, new()
    where V : OutHook<U, T>, new()
{
    /// <summary>
    /// The key for both typed hooks, from NodeUtils.GetTypeName. It is assigned before either hook
    /// is added, and React indexes by it.
    /// </summary>
    private string typeString;

    protected override void SetupHooks()
    {
        base.SetupHooks();

        inputs.Add("react", new ReactorHook(this, React));

        typeString = NodeUtils.GetTypeName(typeof(T));

        // The constraints require parameterless constructors, so hooks are built with new() and
        // then given the node through Init.
        U inHook = new U();
        inHook.Init(this, null);
        inputs.Add(typeString, inHook);

        V outHook = new V();
        outHook.Init(this, null);
        outputs.Add(typeString, outHook);

        // A string pusher's typed output is its "string" output already.
        if (typeof(T) != typeof(string))
        {
            outputs.Add("string", new StringOutHook(this));
        }
    }

    private void React(NodeHookBase trigger, NodeHookBase hook)
    {
        // Nothing is pushed without a connected input. Each connected output is written
        // independently, so an IntPusherNode reading 7 sends 7 to its typed output and "7" to
        // "string".
        if (inputs[typeString].GetHook() != null)
        {
            T t = (inputs[typeString] as U).GetValue();

            if (outputs[typeString].GetHook() != null)
            {
                (outputs[typeString] as V).SetValue(t);
            }

            if (typeof(T) != typeof(string) && outputs["string"].GetHook() != null)
            {
                (outputs["string"] as StringOutHook).SetValue(t.ToString());
            }
        }
    }
}

/// <summary>
/// Each concrete pusher only fixes T and its in/out hook types, and all behaviour comes from
/// PusherNode.
/// </summary>
public class StringPusherNode : PusherNode<string, StringInHook, StringOutHook>
{

}

public class IntPusherNode : PusherNode<int, IntInHook, IntOutHook>
{

}

public class FloatPusherNode : PusherNode<float, FloatInHook, FloatOutHook>
{

}

public class BoolPusherNode : PusherNode<bool, BoolInHook, BoolOutHook>
{

}

public class Vector2PusherNode : PusherNode<Vector2, Vector2InHook, Vector2OutHook>
{

}

public class Vector3PusherNode : PusherNode<Vector3, Vector3InHook, Vector3OutHook>
{

}

public class Vector4PusherNode : PusherNode<Vector4, Vector4InHook, Vector4OutHook>
{

}

public class ColorPusherNode : PusherNode<Color, ColorInHook, ColorOutHook>
{

}

public class Color32PusherNode : PusherNode<Color32, Color32InHook, Color32OutHook>
{

}

public class MaterialPusher : PusherNode<Material, MaterialInHook, MaterialOutHook>
{

}

public class TexturePusher : PusherNode<Texture, TextureInHook, TextureOutHook>
{

}

public class ShaderPusher : PusherNode<Shader, ShaderInHook, ShaderOutHook>
{
   
}
