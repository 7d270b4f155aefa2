/*
 * On click, stores 1 under the PlayerPrefs key showedIntro.
 */
using UnityEngine;

namespace UI.AppMenu.Intro {
  public class ShownIntroButtonSetter : MonoBehaviour {
    void OnClick() {
      PlayerPrefs.SetInt ("showedIntro", 1);
    }
  }
}
