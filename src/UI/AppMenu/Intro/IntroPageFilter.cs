using UnityEngine;
using System.Collections.Generic;
using Utilities;

namespace UI.AppMenu.Intro {
	[RequireComponent(typeof(DraggableViewQueue))]
	public class IntroPageFilter : MonoBehaviour {
		
	#region Unity Methods  
		void OnEnable () {
			DraggableViewQueue queue = GetComponent<DraggableViewQueue>();
			if (queue == null) {
				Log.Error("IntroPageFilter: OnEnable: Could not find the component DraggableViewQueue.");
				return;
			}
			// Bit i set hides page i, e.g. filter 5 hides pages 0 and 2; 0 keeps all.
			if (UIManager.introPageFilter != 0) {
					List<ViewQueueEntry> tmpViews = new List<ViewQueueEntry>();
					for (int i = 0, cnt = queue.views.Length; i < cnt; ++i) {
						int bit = 1 << i;
						if ((bit & UIManager.introPageFilter) == 0) {
							tmpViews.Add(queue.views[i]);
						}
					}
					// Pages are filtered away permanently, so enabling again filters the shorter
					// list.
					queue.views = tmpViews.ToArray();
			}
			// The queue is enabled only after filtering.
			queue.enabled = true;
		}
	#endregion Unity Methods	
	}
}
