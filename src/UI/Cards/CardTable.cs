using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Cards {
	/// <summary>
	/// Copy of NGUI Class
	/// This script, when attached to a game object, will automatically position its children
	/// game objects that have colliders attached to them when they are visible.
	/// </summary>
	public class CardTable : MonoBehaviour {
		[SerializeField] private bool keepWithinPanel = true;
		[SerializeField] private float padding = 0f;
		[SerializeField] private bool _sorted = false;
		public Comparison<Transform> sortMethod = new Comparison<Transform>(SortByName);

		private List<Transform> _children = new List<Transform>();
		private bool reposition = false;
		private UIScrollView scrollView;
		private bool initDone = false;
		
		public bool sorted {
			get { return _sorted; }
			// Turning sorting on schedules a reposition; turning it off leaves the current layout.
			set { if (_sorted != value) { _sorted = value; if (_sorted && sortMethod != null) repositionNow = true; } }
		}
		public bool repositionNow {
			// Setting false has no effect; true re-enables the component so LateUpdate runs once
			// more.
			set { if (value) { reposition = true; enabled = true; } }
		}

		/// <summary>
		/// Force the grid to perform all update logic immediately.
		/// </summary>

		[ContextMenu("Execute")]
		public void Reposition () {
			// While playing, a call made before Init is deferred until Start.
			if (Application.isPlaying && !initDone) {
				reposition = true;
				return;
			}
			if (!initDone) Init();
                
			// Get a sorted list of children
			_children.Clear();
			List<Transform> children = GetChildren();

			if (children.Count > 0) {
				RepositionVariableSize(children);
			}

			// Scrollbars are updated only when the parent scroll view clips its content.
			if (scrollView != null && scrollView.panel != null && scrollView.panel.clipping != UIDrawCall.Clipping.None) {
				scrollView.UpdateScrollbars(true);
				scrollView.RestrictWithinBounds(true);
			}
		}

		/// <summary>
		/// Return a list of children associated with the specified transform.
		/// </summary>

		public List<Transform> GetChildren () {
			// The child list is cached; it is only rebuilt when empty, which Reposition ensures by
			// clearing it first.
			if (_children.Count == 0) {
				Transform myTrans = transform;
				_children.Clear();

				for (int i = 0; i < myTrans.childCount; ++i) {
					Transform child = myTrans.GetChild(i);
					// Inactive children are skipped and receive no position.
					if (child && child.gameObject && NGUITools.GetActive(child.gameObject)) _children.Add(child);
				}
				if (sorted) _children.Sort(sortMethod);
			}
			return _children;
		}
		
		/// <summary>
		/// Sorting logic is now externalized.
		/// </summary>
		/// <param name='a'>
		/// The Alpha.
		/// </param>
		/// <param name='b'>
		/// The Beta.
		/// </param>
		static int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }

		/// <summary>
		/// Start is called once, when the component is enabled for the first time. This will not happen later unless the component is disabled and then re-enabled again.
		/// </summary>
		
		void Start () { Init(); Reposition(); enabled = false; }

		/// <summary>
		/// Want to add this incase CardTable is used outside of the CardManager and it becomes dirty.
		/// </summary>
		
		void LateUpdate() {
			if (reposition) Reposition();
			// Each request gives a single pass, whatever the outcome.
			enabled = false;
		}

		private void Init () {
			initDone = true;
			if (keepWithinPanel) {
				// If we're still supposed to stay within the panel, try to find a scroll view and then a panel.
				scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			}
		}
		
		/// <summary>
		/// Position cells one below another, allowing for differing sizes.
		/// </summary>
		/// <param name='children'>
		/// Children.
		/// </param>
		private void RepositionVariableSize (List<Transform> children) {
			float acc = 0;
			for (int i = 0, imax = children.Count; i < imax; ++i) {
				Transform t = children[i];
				Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);

				Vector3 pos = t.localPosition;
					// Each child sits padding below the previous block, e.g. heights 10 and 20
					// with padding 2 give y = -2 and -16.
					pos.x = 0f; pos.y = -acc - padding;
					t.localPosition = pos;
				 
				// Advance the current position
				if (b.size.y > 0f) {
					acc += b.size.y + padding * 2;
				}
			}
		}
	}
}
