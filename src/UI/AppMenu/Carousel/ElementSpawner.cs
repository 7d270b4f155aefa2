using System.Collections;
using System.Collections.Generic;
using UI.Cards;
using UnityEngine;
using Utilities;

namespace UI.AppMenu.Carousel {
  /// <summary>
  /// This class spawns new 3D menu elements pertinent to the card column types.
  /// </summary>
  public class ElementSpawner : ViewElementBranch {

    /// <summary>
    /// Column the carousel rotates to once every spawner has finished its intro; if that column
    /// isn't shown, index 0 is used.
    /// </summary>
    public static CardColumnType startingCardColumn = CardColumnType.Discover;

    #region PUBLIC INTERFACE

    [SerializeField]
    string cardColumnPath = "_AppMenu/_Main/Card Column";

    readonly List<SpawnerData> spawnersNeeded = new List<SpawnerData>();

    /// <summary>
    /// Hands out the first SpawnerData not yet applied, or null when all are taken, then asks the
    /// rotator to rebuild its element list on the next frame.
    /// </summary>
    public void RegisterElement(out SpawnerData spawnerData) {
      // Each ElementSpawner grabs the next available spawner of data.
      spawnerData = spawnersNeeded.Find(sData => !sData.isAppliedToSpawner);
      rotator.FindElements();
    }

		/// <summary>
		/// Clears each spawner branch by giving it an empty element list.
		/// </summary>
		public void Close() {
			for (int i=0; i<spawnersNeeded.Count; i++) {
				SpawnerData sData = spawnersNeeded[i];
				SetBranchElements(sData.rootName, new string[]{}, null);
			}
		}

    #endregion PUBLIC INTERFACE

    Rotator rotator;

    void Awake() {
      rotator = GetComponent<Rotator>();
    }

    IEnumerator Start() {
      // Init.
      spawnersNeeded.Clear();

      // We place the allowed card columns on the card column spinner...
      int startingIndex = 0;
      int index = 0;
      // Walks every enum value below Total, so this depends on the order of CardColumnType.
      for (CardColumnType columnIt = CardColumnType.Discover; columnIt < CardColumnType.Total; ++columnIt) {

        bool columnTypeAllowedInMenu = (columnIt == CardColumnType.Discover ||
                                        columnIt == CardColumnType.Offers ||
                                        columnIt == CardColumnType.Favorites);

				// A column gets a spawner only if it is one of the three menu types and the card
				// manager has it.
				if (columnTypeAllowedInMenu == false || CardManager.HasCardColumn(columnIt) == false) {
          continue;
        }

        if (startingCardColumn == columnIt) {
          startingIndex = index;
        }

        // The index prefix keeps root names unique and in carousel order, e.g. "0 Spawner
        // Discover".
        string rootName = string.Format ("{0} Spawner {1}", index, columnIt.ToString());
        // index only advances for columns that get a spawner, so indices stay contiguous.
        spawnersNeeded.Add (new SpawnerData (columnIt, index++, rootName));
      }

      // Trigger spawners to start...
      int spawnersCount = spawnersNeeded.Count;
      for (int spawnerIt = 0; spawnerIt<spawnersCount; ++spawnerIt) {
        SpawnerData sData = spawnersNeeded[spawnerIt];
        SetBranchElements(sData.rootName, new string[]{cardColumnPath}, null);
      }

      // Wait for any pending spawners to finish with their intro...
      while (ASpawnerIsStillPlayingIntro()) {
        // Polled once per frame; a spawner whose finishedIntro is never set keeps this coroutine
        // waiting forever.
        yield return new WaitForEndOfFrame();
      }

      // Fix our rotator index.
      rotator.SwitchToIndex(startingIndex);
    }

    /// <summary>
    /// True while any spawner hasn't reported finishedIntro.
    /// </summary>
    bool ASpawnerIsStillPlayingIntro() {
      SpawnerData spawnerPlayingIntro = spawnersNeeded.Find(sData => sData.finishedIntro == false);
      bool found = (spawnerPlayingIntro != null);
      return found;
    }

    public class SpawnerData {
      public readonly CardColumnType columnType;
      public readonly int index;
      public readonly string rootName;

      public bool isAppliedToSpawner = false;
      public bool finishedIntro = false;

      public SpawnerData(CardColumnType columnType, int index, string rootName) {
        this.columnType = columnType;

        // Only logs a bad column type; the object is still built.
        switch (this.columnType) {
          case CardColumnType.Discover:
          case CardColumnType.Offers:
          case CardColumnType.Favorites:
            // All good...
            break;
          default:
						Log.Error("CarouselMenu: SpawnerData: SpawnerData_constructor: Invalid column type.");
            break;
        }

        this.index = index;
        this.rootName = rootName;
      }
    }
  }
}
