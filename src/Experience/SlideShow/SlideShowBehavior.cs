/*
 * Runs an auto-advancing, optionally swipeable slide show over an NGUI scroll view whose slides
 * are children of the UICenterOnChild object. Initialize records the first and last slides from
 * the enumerator, rewinds it to the first, and hooks the centering callback. While enabled, the
 * Delay coroutine waits transitionInterval seconds. DoWhenFinishedDelay then moves the iterator
 * forward and asks UICenterOnChild to center that slide; when centering finishes,
 * DoOnCenterUpdated resyncs the iterator and starts the next delay. Past the last slide the end
 * option picks replay or redirect. While a slide is pressed under Replay, CheckBounds runs every
 * frame and jumps the view between the first and last slide so dragging wraps around.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Experience.SlideShow
{
	public class SlideShowBehavior : MonoBehaviour 
	{

		#region Inspector Properties

		[Header("Sprite to apply the color to.")]
		[SerializeField] private UISprite background = null;
		[SerializeField] private UIGrid gridForSlides = null;
		[Header("Will adjust the clipping bounds on this panel based on the size of the slide show.")]
		[SerializeField] private UIPanel panelForClipping = null;
		[SerializeField] private UIScrollView uiScrollViewForSlides = null;
		[SerializeField] private UICenterOnChild uiCenterOnSlide = null;

		#endregion

		#region Private Member Variables

		/// <summary>
		/// Non-null only while a Delay coroutine is pending; DoOnCenterUpdated reads null as "no
		/// delay running" before starting one.
		/// </summary>
		private IEnumerator delayProcess;
		/// <summary>
		/// Also the loop condition of CheckBounds, so clearing it ends the loop.
		/// </summary>
		private IEnumerator checkBoundsProcess;
		private SlideshowData data;
		/// <summary>
		/// Seconds elapsed in the current delay, clamped to data.transitionInterval.
		/// StopDelayProcess does not clear it, so a delay restarted after a press carries on from
		/// the time already counted.
		/// </summary>
		private float currentTransitionInterval = 0f;
		/// <summary>
		/// Current is the slide being shown or moved to. The code relies on Reset working on this
		/// enumerator, because every repositioning rewinds it and walks forward.
		/// </summary>
		private IEnumerator<Transform> slidesIterator;
		private Transform startSlide;
		private Transform endSlide;

		#endregion

		#region Public Properties

		public UISprite Background { get { return background; } }
		public UIGrid GridForSlides { get { return gridForSlides; } }
		public UIPanel PanelForClipping { get { return panelForClipping; } }

		#endregion

		/// <summary>
		/// Panel-local vector that would bring the current slide to the view centre, for
		/// MoveRelative. Axes the scroll view cannot move on, and z, are zeroed. Example: slide at
		/// local x=300 and centre at x=0 gives (-300,0,0).
		/// </summary>
		private Vector3 OffsetToCurrentSlide
		{
			get
			{
				Transform transform = uiScrollViewForSlides.panel.cachedTransform;
				Vector3 slidePosition = transform.InverseTransformPoint(slidesIterator.Current.position);
				Vector3 viewCenter = transform.InverseTransformPoint(ScrollViewCenter);
				Vector3 difference = viewCenter - slidePosition;
				if(!uiScrollViewForSlides.canMoveHorizontally)
				{
					difference.x = 0;
				}
				if(!uiScrollViewForSlides.canMoveVertically)
				{
					difference.y = 0;
				}
				difference.z = 0;
				return difference;
			}
		}

		/// <summary>
		/// worldCorners entries 0 and 2 are opposite corners, so their midpoint is the world-space
		/// centre of the clipped view.
		/// </summary>
		private Vector3 ScrollViewCenter
		{
			get
			{
				Vector3[] drawBounds = uiScrollViewForSlides.panel.worldCorners;
				return (drawBounds[2] + drawBounds[0]) * 0.5f;
			}
		}

		/// <summary>
		/// Returns the active child nearest the view centre, or null if none is active. Squared
		/// distance keeps the same ordering without a square root.
		/// </summary>
		private Transform ClosestSlide
		{
			get
			{	
				Vector3 viewCenter = ScrollViewCenter;

				Transform tableTransform = uiCenterOnSlide.transform;
				float shortestDistance = float.MaxValue;
				Transform closestSlide = null;
				for (int i = 0, itemCount = tableTransform.childCount; i < itemCount; i++)
				{
					Transform slideTransform = tableTransform.GetChild(i);
					if(!slideTransform.gameObject.activeInHierarchy)
					{
						continue;
					}
					float currentDistance = Vector3.SqrMagnitude(slideTransform.position - viewCenter);
					if(currentDistance < shortestDistance)
					{
						shortestDistance = currentDistance;
						closestSlide = slideTransform;
					}
				}

				return closestSlide;
			}
		}

		/// <summary>
		/// Requires at least one slide, because the first MoveNext result is not checked. For
		/// slides A,B,C this gives startSlide A and endSlide C, then rewinds so Current is A again.
		/// Under Replay the factory appends a copy of the first image, so endSlide looks the same
		/// as startSlide.
		/// </summary>
		public void Initialize(SlideshowData data, IEnumerable<Transform> slides)
		{
			this.data = data;
			this.slidesIterator = slides.GetEnumerator();
			slidesIterator.MoveNext();
			this.startSlide = slidesIterator.Current;
			this.endSlide = this.startSlide;
			while(slidesIterator.MoveNext()){ this.endSlide = slidesIterator.Current; }// Move to the end of the slides, tracking the last slide.
			slidesIterator.Reset();
			slidesIterator.MoveNext();// Move back to the first slide.
			uiCenterOnSlide.onFinished = DoOnCenterUpdated;
		}

		/// <summary>
		/// Pausing auto-advance on touch. Under Replay, wrapping is watched for the whole drag.
		/// </summary>
		public void DoOnPress()
		{
			StopDelayProcess();

			if(data.endOptions.option == SlideshowExperience.EndOptions.Option.Replay)
			{
				StartCheckBoundsProcess();
			}
		}

		/// <summary>
		/// Auto-advance is not restarted here; DoOnCenterUpdated restarts it once a centering
		/// finishes.
		/// </summary>
		public void DoOnRelease()
		{
			StopCheckBoundsProcess();
		}

		#region Unity Overrides

		private void OnEnable()
		{
			// Data is null until Initialize, so enabling the component before then starts nothing.
			if(data != null)
			{
				StartDelayProcess();
			}
		}

		private void OnDisable()
		{
			StopDelayProcess();
			StopCheckBoundsProcess();
			// Rewinds to the first slide so the next activation starts from the beginning.
			Reset();
		}

		#endregion

		#region Event Handlers

		private void DoOnCenterUpdated()
		{
			// Skips the restart when a delay is already counting, so there is never more than one
			// delay at a time.
			if(delayProcess == null)
			{
				// The user may have swiped, so the iterator is matched to whatever slide actually
				// got centered.
				MoveSlideIteratorToCurrentViewingSlide();

				if(slidesIterator.Current == null)
				{
					Utilities.Log.Error("SlideShowBehavior: DoOnCenterOnSlideFinished: Could not determine the current slide the slide show is on.");
					return;
				}
				StartDelayProcess();
			}
		}

		#endregion

		#region Process Management

		#region Delay Process

		private void StopDelayProcess()
		{
			if(delayProcess != null)
			{
				StopCoroutine(delayProcess);
				delayProcess = null;
			}
		}

		private void StartDelayProcess()
		{
			// Stopping first keeps a single Delay coroutine alive.
			StopDelayProcess();
			delayProcess = Delay();
			StartCoroutine(delayProcess);
		}

		#endregion

		#region CheckBounds Process

		private void StartCheckBoundsProcess()
		{
			// Stopping first keeps a single CheckBounds coroutine alive.
			StopCheckBoundsProcess();
			checkBoundsProcess = CheckBounds();
			StartCoroutine(checkBoundsProcess);
		}

		private void StopCheckBoundsProcess()
		{
			if(checkBoundsProcess != null)
			{
				StopCoroutine(checkBoundsProcess);
				checkBoundsProcess = null;
			}
		}

		/// <summary>
		/// Continuously Check the bounds while moving.
		/// This allows the slide show to wrap infitinitely so user's can scroll forever
		/// </summary>
		/// <returns>The bounds.</returns>
		private IEnumerator CheckBounds()
		{
			while(checkBoundsProcess != null)
			{
				// Keeps the iterator on the slide nearest the centre while dragging.
				Transform closestSlide = ClosestSlide;
				if(closestSlide != null && slidesIterator.Current != closestSlide)
				{
					SetIteratorPosition(closestSlide);
				}
				if(closestSlide == startSlide)
				{
					// Beyond the left edge
					float offset = OffsetToCurrentSlide.x;
					// A negative x means the first slide sits right of centre, past the start. The
					// view then jumps to endSlide, which shows the same image, and centers it.
					if(offset < 0)
					{
						SetIteratorPosition(endSlide);
						uiScrollViewForSlides.MoveRelative(OffsetToCurrentSlide);
					}
				}
				else if(closestSlide == endSlide)
				{
					// Beyond the right edge
					float offset = OffsetToCurrentSlide.x;
					// A positive x means the last slide sits left of centre, so the view jumps
					// back to startSlide.
					if(offset > 0)
					{
						SetIteratorPosition(startSlide);
						uiScrollViewForSlides.MoveRelative(OffsetToCurrentSlide);
					}
				}

				yield return new WaitForEndOfFrame();
			}

			checkBoundsProcess = null;
		}

		/// <summary>
		/// Out putting the Delay process in a separate coroutine is more predictable when delays get short.
		/// </summary>
		/// <returns>The process.</returns>
		private IEnumerator Delay()
		{
			// Clamping with Min lets the exact equality end the loop. Example: interval 1 with 0.4
			// s frames gives 0.4, 0.8, 1.0, then exits. An interval of 0 exits at once.
			while(currentTransitionInterval != data.transitionInterval)
			{
				currentTransitionInterval = Mathf.Min(currentTransitionInterval + Time.deltaTime, data.transitionInterval);
				yield return new WaitForEndOfFrame();
			}
			currentTransitionInterval = 0;
			// Cleared before advancing so the centering callback sees no pending delay and can
			// start the next one.
			delayProcess = null;

			DoWhenFinishedDelay();
		}

		#endregion

		#endregion

		#region Movement Operations

		private void MoveSlideIteratorToCurrentViewingSlide()
		{
			// With nothing centered the iterator is left unchanged.
			if(uiCenterOnSlide.centeredObject == null)
			{
				Utilities.Log.Error("SlideShowBehavior: MoveSlideIteratorToCurrentViewingSlide: uiCenterOnSlide is not centered on a slide.");
				return;
			}
			Transform centeredSlide = uiCenterOnSlide.centeredObject.transform;
			SetIteratorPosition(centeredSlide);
		}

		/// <summary>
		/// The enumerator only moves forward, so it rewinds and walks until Current matches. If the
		/// target is not found it ends past the last item. A null target leaves it rewound before
		/// the first item.
		/// </summary>
		private void SetIteratorPosition(Transform newIteratorPosition)
		{
			if(slidesIterator.Current != newIteratorPosition)
			{
				slidesIterator.Reset();
				if(newIteratorPosition != null)
				{
					bool hasNext;
					do
					{
						hasNext = slidesIterator.MoveNext();
					}while(hasNext && slidesIterator.Current != null && slidesIterator.Current != newIteratorPosition);
				}
			}
		}

		#endregion

		#region Helpers

		private void DoWhenFinishedDelay()
		{
			// Once MoveNext fails with the None end option nothing more happens, and the iterator
			// stays exhausted.
			bool hasNext = slidesIterator.MoveNext();
			if(hasNext)
			{
				uiCenterOnSlide.CenterOn(slidesIterator.Current);
			}
			else
			{
				// Ran out of slides.
				DoWhenReachedEndOfSlides();
			}
		}

		private void Reset()
		{
			// Does nothing before Initialize. Otherwise it rewinds to the first slide and snaps
			// the view onto it without animation.
			if(data != null)
			{
				// Do a full state reset.
				currentTransitionInterval = 0;
				slidesIterator.Reset();
				slidesIterator.MoveNext();
				uiScrollViewForSlides.MoveRelative(OffsetToCurrentSlide);
			}
		}

		#region End State

		private void DoWhenReachedEndOfSlides()
		{
			// The None option falls through, so the show simply stops.
			switch(data.endOptions.option)
			{
			case SlideshowExperience.EndOptions.Option.Replay:
				DoReplay();
				break;
			case SlideshowExperience.EndOptions.Option.Redirect:
				DoRedirect();
				break;
			}
		}

		/// <summary>
		/// Reaching the end means the view is on the appended copy of the first image. The snap to
		/// the real first slide is therefore invisible, and the show then animates on to the second
		/// slide.
		/// </summary>
		private void DoReplay()
		{
			Reset();
			slidesIterator.MoveNext();
			uiCenterOnSlide.CenterOn(slidesIterator.Current);
		}

		private void DoRedirect()
		{
			// The ExperienceHandler must sit on the same GameObject as this behavior.
			ExperienceHandler handler = GetComponent<ExperienceHandler>();
			if(handler == null)
			{
				Utilities.Log.Error("SlideShowBehavior: DoRedirect: Failed to locate the ExperienceHandler.");
				return;
			}
			handler.Redirect();
		}

		#endregion

		#endregion
	}

}
