using UnityEngine;

namespace Experience.SlideShow
{
	public partial class SlideshowExperienceFactory
	{
		#region Sizing

		/// <summary>
		/// The frame size in the slideshow's own (UI pixel) units: the region's share of the target,
		/// narrowed to the slideshow's aspect ratio when one is set (width / height), divided by the
		/// slideshow's world scale (0.01 times the target's). E.g. a 2x1 target, region width and
		/// height 0.5, aspect ratio 1 and a unit target scale give 50x50.
		/// </summary>
		private bool GetSize(out Vector2 size)
		{
			size = Vector2.zero;
			if(transform == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: GetSize: Transform was null.");
				return false;
			}

			float width = data.targetSize.x * data.region.z;
			float height = data.targetSize.y * data.region.w;
			if(width <= 0 || height <= 0)
			{
				Utilities.Log.Error(string.Format("SlideshowExperienceFactory: GetSize: The region gives an invalid size of ({0},{1}).", width.ToString(), height.ToString()));
				return false;
			}

			if(data.aspectRatio > 0)
			{
				if(width / height > data.aspectRatio)
				{
					width = height * data.aspectRatio;
				}
				else
				{
					height = width / data.aspectRatio;
				}
			}

			Vector3 scale = transform.lossyScale;
			if(scale.x == 0 || scale.y == 0)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: GetSize: The slideshow has a zero scale.");
				return false;
			}
			size = new Vector2(width / scale.x, height / scale.y);
			return true;
		}

		#endregion
	}
}
