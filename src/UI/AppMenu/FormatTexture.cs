/*
 * Base for components that size a sibling UITexture. Subclasses implement Format, which runs
 * whenever the component is enabled, in edit mode too, and again whenever Dirty schedules it.
 */
using UnityEngine;

namespace UI.AppMenu {
	
	[ExecuteInEditMode]
	[RequireComponent(typeof(UITexture))]
	public abstract class FormatTexture : MonoBehaviour {
		
		/// <summary>
		/// Cache filled lazily on first access; it stays null only while no UITexture is attached.
		/// </summary>
		private UITexture _uiTexture;
		protected UITexture uiTexture {
			get {
				if (_uiTexture != null) {
					return _uiTexture;
				}
				return _uiTexture = GetComponent<UITexture>();
			}
		}
		
		protected abstract void Format();
		
		protected void Dirty() {
			// IsInvoking stops repeated Dirty calls from queuing more than one pending run. The
			// method is invoked by its name, so renaming ApplyFormating breaks the scheduling.
			if (!IsInvoking("ApplyFormating")) {
				Invoke("ApplyFormating", 0.0001f);
			}
		}
		
		private void ApplyFormating() {
			if (uiTexture != null) {
				Format();
			}
			else {
				Utilities.Log.Error("FormatTexture: OnEnable: Missing its required UITexture component.", null);
			}
		}
		
		private void OnEnable() {
			ApplyFormating();
		}
		
	}

}
