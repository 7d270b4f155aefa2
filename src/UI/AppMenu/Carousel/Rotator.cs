/*
 * Turns drags into rotation of a carousel of IRotatorElement children placed on a circle, one
 * every degreeStep degrees. DoFindElements runs through a deferred Invoke. It sorts the elements
 * by id, gives each its slot and gathers their angle handlers into rotateChildrenEvent. Writing
 * the angle property clamps the value and pushes it to those handlers and to rotateEvent
 * subscribers. A drag that starts on a collider under the parent is locked to one finger and to
 * one direction. On release, or on SwitchToIndex, ChaseAngle springs the angle to a slot and then
 * raises horizontalScrollEvent with false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI.Cards;

namespace UI.AppMenu.Carousel {

  public class Rotator : MonoBehaviour
  {
    public event Action<float> rotateEvent {
      add {
        // Removing the handler first means it is never registered twice. The whole event is then
        // raised, so every subscriber hears the current angle.
        externalRotateEvent -= value;
        externalRotateEvent += value;
        externalRotateEvent(currentAngle);
      }
      remove { externalRotateEvent -= value; }
    }

    public event Action<bool> horizontalScrollEvent {
      add {
        horizontalScrollEventInternal -= value;
        horizontalScrollEventInternal += value;
      }
      remove { horizontalScrollEventInternal -= value; }
    }

    /// <summary>
    /// No-op initial handlers let these be raised without null checks.
    /// </summary>
    private event Action<float> rotateChildrenEvent = (float angle) => {};
    private event Action<float> externalRotateEvent = (float angle) => {};
    private event Action<bool> horizontalScrollEventInternal = (bool started) => {};

    [SerializeField] private float radius = 640.0f;
    [SerializeField] private float _degreeStep = 25.0f;

    /// <summary>
    /// Lowest reachable slot angle; four elements with a step of 25 give -75.
    /// </summary>
    private float maxAngle;

    private int fingerIndex = -1;
    private readonly HashSet<GameObject> gestureGos = new HashSet<GameObject>();

    /// <summary>
    /// Stays null until the first non-zero movement of a drag picks a direction.
    /// </summary>
    private bool? horizontal = null;
    private float widgetScale;
    private float halfStep;

    private float currentAngle;
    [NonSerialized] public bool preventDrag = false;

    public float degreeStep {
      get { return _degreeStep; }
    }

    private float angle {
      get { return currentAngle; }
      set {
        // Allows half a step past either end. For example, four elements and a step of 25 give a
        // range from -87.5 to 12.5.
        currentAngle = Mathf.Clamp(value, maxAngle - halfStep, halfStep);
        rotateChildrenEvent(currentAngle);
        externalRotateEvent(currentAngle);
      }
    }


    public void FindElements()
    {
      // Skips scheduling while a scan is pending, so several registrations lead to one
      // DoFindElements run.
      if (!IsInvoking("DoFindElements")) {
        Invoke("DoFindElements", 0);
      }
    }

    public void SwitchToIndex(int newIndex)
    {
      // This also blocks programmatic moves, not just drags.
      if (preventDrag) {
        return;
      }
      StopCoroutine("ChaseAngle");
      // Index 2 with a step of 25 targets -50, which turns element 2 to where element 0 starts.
      StartCoroutine("ChaseAngle", newIndex*-_degreeStep);
    }

    public bool CurrentRotationIsAtRest()
    {
      return currentAngle % _degreeStep == 0.0f;
    }

    private void Start()
    {
      UIWidget widget = transform.parent.gameObject.GetComponentInChildren<UIWidget>(true);
      // Horizontal drag distance is multiplied by this to get degrees. A width of 1280 and a
      // radius of 640 give 1 degree per unit.
      widgetScale = widget.width / (radius*2f);
    }

    private void DoFindElements()
    {
      // Drops handlers from any earlier scan.
      rotateChildrenEvent = (float angle) => {};

      IRotatorElement[] elements = gameObject.GetInterfacesInChildren<IRotatorElement>();
      Array.Sort(elements, (IRotatorElement oa1, IRotatorElement oa2) => oa1.id.CompareTo(oa2.id));
      maxAngle = (elements.Length - 1) * (-_degreeStep);
      halfStep = _degreeStep * 0.5f;

      for (int i=0; i<elements.Length; i++)
      {
        Action<float> changeAngle;
        // Element i gets base angle i*step - 90, so element 0 starts at -90. It also receives
        // SwitchToIndex and hands back its angle handler.
        elements[i].Init(i, radius, i*_degreeStep - 90.0f, SwitchToIndex, out changeAngle);
        rotateChildrenEvent += changeAngle;
      }
      rotateChildrenEvent(currentAngle);

      gestureGos.Clear();
      foreach (Collider collider in transform.parent.GetComponentsInChildren<Collider>(true)) {
        gestureGos.Add(collider.gameObject);
      }
    }

    private void OnDrag(DragGesture gesture)
    {
      // Ignore if we're prohibited from doing this...
      if (preventDrag) {
        return;
      }

      FingerGestures.Finger finger = gesture.Fingers[0];

      if (gesture.Phase == ContinuousGesturePhase.Started)
      {
        // A drag that begins off the carousel is ignored.
        if (!gestureGos.Contains(gesture.Selection)) {
          return;
        }
        fingerIndex = finger.Index;
      }
      else if (fingerIndex != finger.Index) {
        return;
      }

      if (gesture.Phase == ContinuousGesturePhase.Updated)
      {
        // Zero moves are skipped, so the first real movement decides the direction.
        if (gesture.DeltaMove.x == 0.0f && gesture.DeltaMove.y == 0.0f) {
          return;
        }

        StopCoroutine("ChaseAngle");

        if (!horizontal.HasValue)
        {
          // Locked for the rest of this drag; a move of (3, -5) makes it vertical and ignored.
          horizontal = Mathf.Abs(gesture.DeltaMove.x) > Mathf.Abs(gesture.DeltaMove.y);
          if (horizontal.Value) {
            horizontalScrollEventInternal(true);
          }
        }

        if (!horizontal.Value) {
          return;
        }

        angle = currentAngle + widgetScale*gesture.DeltaMove.x;
      }
      else if (gesture.Phase == ContinuousGesturePhase.Ended)
      {
        // Snaps after a horizontal drag or when left between slots; otherwise only the tracking is
        // reset.
        if ((horizontal.HasValue && horizontal.Value) || !CurrentRotationIsAtRest()) {
          UpdateEndAngle();
        }
        else {
          fingerIndex = -1;
          horizontal = null;
        }
      }
    }

    private void UpdateEndAngle()
    {
      // C# % keeps the sign, so for negative angles these are the two neighbouring slots. With
      // step 25, maxAngle -75 and angle -70: extraAngle is -20, endAngle1 is -50 and endAngle2 is
      // -75. Since -20 < -5, it chases -75, the nearer slot.
      float extraAngle = angle % _degreeStep;
      float endAngle1 = Mathf.Max(angle - extraAngle, maxAngle);
      float endAngle2 = Mathf.Min(angle - _degreeStep - extraAngle, 0.0f);

      StopCoroutine("ChaseAngle");
      StartCoroutine("ChaseAngle", angle - endAngle1 < endAngle2 - angle ? endAngle2 : endAngle1);

      fingerIndex = -1;
      horizontal = null;
    }

    private IEnumerator ChaseAngle(float toAngle)
    {
      while (angle != toAngle)
      {
        float newAngle = NGUIMath.SpringLerp(angle, toAngle, 10.0f, Time.deltaTime);
        // Snapping within half a degree lets the exact equality in the loop end.
        if (Mathf.Abs(toAngle-newAngle) < 0.5f) {
          newAngle = toAngle;
        }
        angle = newAngle;

        yield return new WaitForEndOfFrame();
      }
      // Raised with false after every chase, including one started by SwitchToIndex.
      horizontalScrollEventInternal(false);
    }
  }
}
