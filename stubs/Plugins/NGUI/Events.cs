// Stand-in for NGUI: event delegates and the controls that run them (EventDelegate, UIButtonColor, UIButton, UISlider, UIEventTrigger).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A call to a method of a script, by name (as serialized in the content), or to a C# callback.
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	public bool oneShot = false;

	[NonSerialized] Callback mCachedCallback;
	[NonSerialized] bool mRawDelegate;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCachedCallback = null; mRawDelegate = false; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCachedCallback = null; mRawDelegate = false; }
	}

	public bool isValid { get { return mRawDelegate && mCachedCallback != null || mTarget != null && !string.IsNullOrEmpty(mMethodName); } }

	void Set(Callback call)
	{
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = call != null ? call.Method.Name : null;
		mCachedCallback = call;
		// A callback on something other than a script (a lambda) is kept as it is.
		mRawDelegate = call != null && mTarget == null;
	}

	void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCachedCallback = null;
		mRawDelegate = false;
	}

	Callback Get()
	{
		if (mRawDelegate || mCachedCallback != null) return mCachedCallback;
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
		// A parameterless method of that name on the target's type or a base of it, private ones included.
		for (Type t = mTarget.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			// Only a parameterless method that returns void can be bound here; NGUI's
			// EventDelegate can also bind a method that takes arguments and fill them from its
			// serialized parameters.
			MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null && m.ReturnType == typeof(void))
			{
				mCachedCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
				return mCachedCallback;
			}
		}
		Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
		return null;
	}

	public bool Execute()
	{
		// A destroyed script is not called.
		if (!mRawDelegate && mTarget == null) return false;
		Callback call = Get();
		if (call == null) return false;
		call();
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count;)
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				try
				{
					del.Execute();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				// The call may have changed the list.
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		var del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(callback)) return d;
		var del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(ev)) return;
		var copy = new EventDelegate { mTarget = ev.mTarget, mMethodName = ev.mMethodName, mCachedCallback = ev.mCachedCallback, mRawDelegate = ev.mRawDelegate, oneShot = oneShot };
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Equals(callback));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Equals(ev));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}

	// Two delegates are equal when they call the same method of the same object.
	public override bool Equals(object obj)
	{
		if (obj is Callback call)
		{
			if (mRawDelegate) return mCachedCallback == call;
			return call.Target as MonoBehaviour == mTarget && call.Method.Name == mMethodName;
		}
		if (obj is EventDelegate del)
			return mRawDelegate ? del.mRawDelegate && del.mCachedCallback == mCachedCallback : !del.mRawDelegate && del.mTarget == mTarget && del.mMethodName == mMethodName;
		return false;
	}

	public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

	public override string ToString()
	{
		if (mTarget != null) return mTarget.GetType() + "/" + mMethodName;
		return mRawDelegate ? "[delegate]" : null;
	}
}

public class UIWidgetContainer : MonoBehaviour { }

// Colours the widget of tweenTarget by state: normal, hover, pressed, disabled.
public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	[NonSerialized] protected Color mDefaultColor;
	[NonSerialized] protected bool mInitDone;
	[NonSerialized] protected State mState = State.Normal;

	public State state { get { return mState; } set { SetState(value, false); } }

	public Color defaultColor
	{
		get { if (!mInitDone) OnInit(); return mDefaultColor; }
		set { if (!mInitDone) OnInit(); mDefaultColor = value; }
	}

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		// When the target has no UIWidget, the default colour stays white and SetState changes no
		// colour at all. NGUI's UIButtonColor would instead take the colour of the target's
		// renderer material or light.
		mDefaultColor = w != null ? w.color : Color.white;
	}

	protected virtual void OnEnable()
	{
		if (mInitDone && isEnabled) SetState(State.Normal, true);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!isEnabled) return;
		if (!mInitDone) OnInit();
		if (mState != State.Pressed) SetState(isOver ? State.Hover : State.Normal, false);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		if (!mInitDone) OnInit();
		if (isPressed) SetState(State.Pressed, false);
		else SetState(UICamera.hoveredObject == gameObject ? State.Hover : State.Normal, false);
	}

	// The colour is set at once; the tween's duration is kept as a value.
	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		mState = state;
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w == null) return;
		switch (state)
		{
			case State.Hover: w.color = hover; break;
			case State.Pressed: w.color = pressed; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = mDefaultColor; break;
		}
	}
}

// A button: its onClick delegates run on the OnClick message, with UIButton.current set; isEnabled switches its collider.
public class UIButton : UIButtonColor
{
	public static UIButton current;

	/// <summary>
	/// Here only the colour changes with the button's state; NGUI's UIButton can also swap its
	/// target's sprite for each state.
	/// </summary>
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
				SetState(value ? State.Normal : State.Disabled, false);
			}
			else enabled = value;
		}
	}

	protected override void OnEnable()
	{
		if (!isEnabled) SetState(State.Disabled, true);
		else base.OnEnable();
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}

/// <summary>
/// In this stub UISlider is an empty class, unlike NGUI's UISlider, which holds a value from 0 to 1
/// and runs onChange delegates when it changes.
/// </summary>
public class UISlider : UIWidgetContainer { }

// Runs delegate lists on the messages its object receives.
public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	/// <summary>
	/// This stub handles only press and release. NGUI's UIEventTrigger also has delegate lists for
	/// hover, selection, clicks and drags, each run from its own message.
	/// </summary>
	void OnPress(bool pressed)
	{
		current = this;
		EventDelegate.Execute(pressed ? onPress : onRelease);
		current = null;
	}
}
