/*
 * Runs the image review flow. ShowReview stores the image paths, the menu to return to and the
 * review type, pauses playing media and switches the UI to the matching review state. It then
 * starts a coroutine on Loom.Current that waits for that state and asks IOManager for the texture.
 * GotTexture either keeps the texture in ReviewTexture and moves to the matching show state, or
 * falls back to ReturnToPreviousMenu. That method restores the saved menu, clears all shared state
 * and resumes media. The review type's integer value indexes both two-entry state arrays.
 */
using System.Collections;
using UnityEngine;
using UI.AppMenu.ImageReview;
using Utilities;

public static class ReviewManager
{
  #region PUBLIC
  public static string PathToImageFile {get; private set;}
  public static Texture2D ReviewTexture = null;

  /// <summary>
  /// With no fourth argument to ShowReview, fullImagePath is null, so this yields PathToImageFile.
  /// </summary>
  public static string PrintImageFile { get{ return string.IsNullOrEmpty(fullImagePath)? PathToImageFile : fullImagePath;} }

  public static void ShowReview(string imagePath, string menuToReturnTo, ReviewType reviewType, string fullImagePath = null) {
		PathToImageFile = imagePath;
		ReviewManager.fullImagePath = fullImagePath;
    ReviewManager.menuToReturnTo = menuToReturnTo;
    ReviewManager.reviewType = reviewType;

    MediaPlayer.Utils.PauseAllPlayingMedia();
    UIManager.ChangeMenuState(menuStatesReview[(int)ReviewManager.reviewType]);
    StartSetup();
  }

  public static void ReturnToPreviousMenu()
  {
    // Cleared before the check, so a second call without a new ShowReview logs an error instead of
    // changing menus again.
    string menuState = menuToReturnTo;
    menuToReturnTo = string.Empty;
    if (!string.IsNullOrEmpty(menuState)) {
      UIManager.ChangeMenuState(menuState);
      ClearValues();
    } else {
      Log.Error("ReviewBehavior: ReturnToPreviousMenu: Menu state was not set.");
    }
    
    // Media resumes even when no menu was restored.
    MediaPlayer.Utils.ResumeAllPreviouslyPlayingMedia();
  }
  #endregion PUBLIC

  // Cached Strings
  static string fullImagePath = string.Empty;
  static string menuToReturnTo = string.Empty;
  static ReviewType reviewType = ReviewType.Photo;
  private static readonly int MAX_TEXTURE_DIMENSION = 2048;
  private static readonly string[] menuStatesReview = new string[] {
    "ReviewPhoto",
    "ReviewPrint"};

  private static readonly string[] menuStatesShow = new string[] {
    "ShowPhoto",
    "ShowPrint"};

  static IEnumerator setup = null;

  static void StartSetup() {
    // Stops any wait left from an earlier ShowReview, so only the latest request loads a texture.
    StopSetup();
    setup = WaitForUIState();
    Loom.Current.StartCoroutine(setup);
  }

  static void StopSetup() {
    if (setup != null) {
      Loom.Current.StopCoroutine(setup);
      setup = null;
    }
  }

  static IEnumerator WaitForUIState()
  {
    // Polls once per frame until the review menu is current and settled.
    while (UIManager.CurrentState != menuStatesReview[(int)reviewType] || UIManager.Transitioning) {
      yield return new WaitForEndOfFrame();
    }
    LoadTexture();
  }

  #region Private Helpers

  static void LoadTexture() {
    if (!string.IsNullOrEmpty(PathToImageFile)) {
      IOManager.GetTexture(PathToImageFile, GotTexture, MAX_TEXTURE_DIMENSION);
    } else {
      Log.Error("ReviewBehavior: AppMenuFinished: PathToImageFile is null or empty");
      ReturnToPreviousMenu();
    }
  }

  static void GotTexture(Texture2D data, string url, string error)
  {
    if (!string.IsNullOrEmpty(error)) {
      Log.Warning("ReviewBehavior: GotTexture: Could not locate texture at: " + PathToImageFile + " error: " + error);
      ReturnToPreviousMenu();
      return;
    }
    ReviewTexture = data;
    UIManager.ChangeMenuState(menuStatesShow[(int)reviewType]);
  }

  static void ClearValues()
  {
    // The IsNullOrEmpty checks treat these nulls like the initial empty strings.
    fullImagePath = null;
    menuToReturnTo = null;
    reviewType = ReviewType.Photo;
    ReviewTexture = null;
    PathToImageFile = null;
  }
  #endregion Private Helpers
}
