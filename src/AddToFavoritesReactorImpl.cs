using UnityEngine;

/// <summary>
/// Asks the experience handler to add its experience to the favourites, and only logs when there
/// is no handler.
/// </summary>
public abstract class AddToFavoritesReactorImpl : FireReactorBase {
	public override void Fire()
	{
		if (this.handler != null) {
			this.handler.AddToFavorites();
		} else {
			Debug.LogError ("Null experience handler in add to favorites");
		}
	}
}
