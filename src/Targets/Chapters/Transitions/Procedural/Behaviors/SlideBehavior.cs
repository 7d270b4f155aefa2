/*
 * Moves its GameObject from a start transform to an end transform over a fixed duration, then
 * hands control back. Play checks that both transforms are set, stores the callback and restarts
 * the Slide coroutine. Each frame, Slide lerps between the two positions plus their offsets,
 * re-reading them so moving ends are followed. It then resets the local transform, removes this
 * component and invokes the callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Targets.Chapters.Transitions.Procedural.Behaviors {
	public class SlideBehavior : MonoBehaviour {
        private const float DURATION = 0.38196602f;

        [NonSerialized]
        public Transform startTransform = null;
        [NonSerialized]
        public Transform endTransform = null;
		[NonSerialized]
        public Vector3 startOffset = Vector3.zero;
		[NonSerialized]
        public Vector3 endOffset = Vector3.zero;
		
		private Action doneCallback = () => { };

        public bool Play(Action doneCallback) {
            if (startTransform == null) {
                Utilities.Log.Error("Targets.Chapters.Transitions.Procedural.Behaviors.SlideBehavior: Play: Did not have startTransform set.");
                return false;
            } else if (endTransform == null) {
                Utilities.Log.Error("Targets.Chapters.Transitions.Procedural.Behaviors.SlideBehavior: Play: Did not have endTransform set.");
                return false;
            } else {
				this.doneCallback = doneCallback;
	            StopCoroutine("Slide");
	            StartCoroutine("Slide");
	            return true;
			}
        }

		private IEnumerator Slide() {
	        var currentTime = 0f;
	        while(currentTime < DURATION ) {
	            var startPos = startTransform.position + startOffset;
				var endPos = endTransform.position + endOffset;
				var lerp = currentTime / DURATION;
				transform.position = Vector3.Lerp(startPos, endPos, lerp);

				yield return new WaitForEndOfFrame();
	            // Clamping ends the loop once time reaches DURATION, so the final position comes
	            // from MakeLocalIdentity below and not from a lerp of 1.
	            currentTime = Mathf.Min(currentTime + Time.deltaTime, DURATION);
	        }
			
			transform.MakeLocalIdentity();
			// This removes only this component, and Unity defers the destruction, so doneCallback
			// below still runs.
			Destroy(this);
			doneCallback();
        }
    }
}
