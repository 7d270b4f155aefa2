/*
 * On every enable, hides the intro pages whose bit is set in UIManager.introPageFilter, then
 * enables the DraggableViewQueue.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;

namespace UI.AppMenu.Intro {
	[RequireComponent(typeof(DraggableViewQueue))]
	public class IntroPageFilter : MonoBehaviour {
		private ViewQueueEntry[] originalViews;
		
	#region Unity Methods  
		void OnEnable () {
			DraggableViewQueue queue = GetComponent<DraggableViewQueue>();
			if (queue == null) {
				Log.Error("IntroPageFilter: OnEnable: Could not find the component DraggableViewQueue.");
				return;
			}
			// A zero filter leaves the queue's views untouched.
			if (UIManager.introPageFilter != 0) {
					if (originalViews == null) {
						originalViews = queue.views;
					}
					List<ViewQueueEntry> tmpViews = new List<ViewQueueEntry>();
					for (int i = 0, cnt = originalViews.Length; i < cnt; ++i) {
						// Page i is dropped when bit i is set. A filter of 5 (bits 0 and 2) over
						// five pages keeps pages 1, 3 and 4.
						int bit = 1 << i;
						if ((bit & UIManager.introPageFilter) == 0) {
							tmpViews.Add(originalViews[i]);
						}
					}
					// Filtering always starts from the original pages, so enabling again gives the
					// same result.
					queue.views = tmpViews.ToArray();
			}
			queue.enabled = true;
		}
	#endregion Unity Methods	
	}
}
