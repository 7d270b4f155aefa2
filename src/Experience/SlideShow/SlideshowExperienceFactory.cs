/*
 * Builds a slide show GameObject asynchronously. CreateExperience checks the URLs, and the
 * constructor seeds one null texture slot per distinct URL, then starts the download. Each
 * finished download requests a texture per distinct URL, and once no slot is null
 * GenerateSlideShow runs. That method loads the prefab, parents and sizes it, builds one slide per
 * URL (plus a copy of the first under Replay), initializes the behavior and passes the GameObject
 * to creationFinished. Each failing step reports null. The first download or texture error sets a
 * flag that makes later callbacks no-ops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Experience.SlideShow
{
	public partial class SlideshowExperienceFactory : ExperienceFactory 
	{
		#region Constants

		/// <summary>
		/// Loaded with Resources.Load, so it is a path inside a Resources folder.
		/// </summary>
		private const string SLIDE_SHOW_PREFAB_PATH = "_SlideShow/SlideShow";
		/// <summary>
		/// Shader.Find only finds shaders included in the build.
		/// </summary>
		private const string SLIDE_SHADER_NAME = "Unlit/Transparent Colored";

		private static readonly Vector3 DEFAULT_POSITION = Vector3.zero;
		/// <summary>
		/// Rotates the slide show 90 degrees about the x axis relative to its parent.
		/// </summary>
		private static readonly Vector3 DEFAULT_ROTATION = Vector3.right * 90;
		/// <summary>
		/// Maps NGUI pixel sizes to parent units: a width of 100 becomes 1 local unit.
		/// </summary>
		private static readonly Vector3 DEFAULT_SCALE = Vector3.one * 0.01f;
		private static readonly int MAX_TEXTURE_DIMENSION = 2048;

		#endregion

		#region Private Member Variables

		private readonly SlideshowData data;
		/// <summary>
		/// Keeps creationFinished(null) from being raised more than once by download callbacks.
		/// </summary>
		private bool receivedErrorRetrievingImages = false;
		/// <summary>
		/// One key per distinct URL; a null value means that texture has not arrived yet.
		/// </summary>
		private readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
		
		#region Cached Values

		private Transform transform;
		/// <summary>
		/// Static, so all factories share one lookup. A failed Find leaves it null, so the next
		/// access searches again.
		/// </summary>
		private static Shader _slideShader = null;
		private SlideShowBehavior slideshowBehavior;

		#endregion

		#endregion

		#region Private Properties

		#region Cached Values

		private static Shader slideShader
		{
			get
			{
				if(_slideShader == null)
				{
					_slideShader = Shader.Find(SLIDE_SHADER_NAME);
				}
				return _slideShader;
			}
		}

		#endregion

		#endregion
		
		private SlideshowExperienceFactory(SlideshowData data, Action<GameObject> creationFinished) : base(data.targetGameObject, GeneratePositionFromRegion(data.targetSize, data.region, data.targetGameObject.transform.lossyScale), null, null, creationFinished)
		{
			this.data = data;
			// Duplicate URLs collapse into one key. Seeding before the download starts is what
			// stops the completeness check from passing after only the first texture.
			foreach(string url in this.data.imageURLs)
			{
				if(!textures.ContainsKey(url))
				{
					textures.Add(url, null);
				}
			}
			IOManager.Download(this.data.imageURLs, DownloadRequestComplete);
		}

		public static void CreateExperience(SlideshowData data, Action<GameObject> creationFinished)
		{
			// A null or empty list returns without calling creationFinished.
			if(data.imageURLs == null || data.imageURLs.Length < 1)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: CreateExperience: The image urls where not defined.");
				return;
			}
			if(Array.FindIndex(data.imageURLs, (string s)=>{return string.IsNullOrEmpty(s);}) != -1)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: CreateExperience: The image urls had a value that was null or empty.");
				return;
			}
			new SlideshowExperienceFactory(data, creationFinished);
		}

		#region Image Retrieval

		private void DownloadRequestComplete(string[] requestedURLs, string error)
		{
			if(receivedErrorRetrievingImages)
			{
				return;
			}
			if(!string.IsNullOrEmpty(error))
			{
				Utilities.Log.Error(string.Format("SlideshowExperienceFactory: DownloadRequestComplete: The image urls download failed, error=\"{0}\".", error));
				receivedErrorRetrievingImages = true;
				creationFinished(null);
				return;
			}

			// The HashSet requests each distinct URL only once, even if it is listed several
			// times.
			foreach(string url in new HashSet<string>(requestedURLs))
			{
				IOManager.GetTexture(url, TextureRetrieved, MAX_TEXTURE_DIMENSION);
			}
		}

		private void TextureRetrieved(Texture2D textureData, string url, string error)
		{
			if(receivedErrorRetrievingImages)
			{
				return;
			}
			if(!string.IsNullOrEmpty(error))
			{
				Utilities.Log.Error(string.Format("SlideshowExperienceFactory: TextureRetrieved: Image retrieval failed for image with url of \"{0}\", error=\"{1}\".", url, error));
				receivedErrorRetrievingImages = true;
				creationFinished(null);
				return;
			}
			// Example: URLs a,b,a give keys a and b. After a arrives b is still null, so
			// generation waits for b.
			textures[url] = textureData;

			// Determine if we have retrieved all the images to begin processing the search volume.
			if(!textures.ContainsValue(null))
			{
				GenerateSlideShow();
			}
		}

		#endregion

		#region Generate SlideShow

		/// <summary>
		/// The order matters: later steps use the transform and behavior cached by
		/// InstatiateSlideShow, and ApplySizeAndColor checks the grid before SetupSlides uses it.
		/// </summary>
		private void GenerateSlideShow()
		{
			GameObject gameObject = null;
			if(!InstatiateSlideShow(out gameObject)) 
			{ 
				creationFinished(null);
				return;
			}
			if(!ParentSlideShow()) { creationFinished(null);return; }
			Vector2 size;
			if(!GetSize(out size)) { creationFinished(null);return; }
			if(!ApplySizeAndColor(size)) { creationFinished(null);return; }
			List<Transform> slides = null;
			if(!SetupSlides(size, ref slides)) { creationFinished(null);return; }

			// Finally apply all the forced values for position
			ApplyTransformations(transform);

			// Left inactive, and setting enabled below does not call OnEnable. The delay therefore
			// starts only when the receiver activates the object.
			gameObject.SetActive(false);

			slideshowBehavior.Initialize(this.data, slides);
			slideshowBehavior.enabled = true;

			// Send the completed gameobject back.
			creationFinished(gameObject);
		}

		private bool InstatiateSlideShow(out GameObject gameObject)
		{
			GameObject prefab = Resources.Load<GameObject>(SLIDE_SHOW_PREFAB_PATH);
			if(prefab == null)
			{
				gameObject = null;
				Utilities.Log.Error(string.Format("SlideshowExperienceFactory: InstatiateSlideShow: Failed to load the prefab at the resource path \"{0}\"", SLIDE_SHOW_PREFAB_PATH));
				return false;
			}
			gameObject = GameObject.Instantiate(prefab);
			transform = gameObject.transform;
			// May be null; ApplySizeAndColor checks it before anything else uses it.
			slideshowBehavior = gameObject.GetComponent<SlideShowBehavior>();
			return true;
		}

		private bool ParentSlideShow()
		{
			if(transform == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: ParentSlideShow: Transform was null.");
				return false;
			}
			transform.parent = parent;
			// The parent comes from the base class.
			transform.localPosition = DEFAULT_POSITION;// Use the same settings each time for re-usability and consistency Offset them afterwards.
			transform.localEulerAngles = DEFAULT_ROTATION;
			transform.localScale = DEFAULT_SCALE;
			return true;
		}

		private bool ApplySizeAndColor(Vector2 size)
		{
			if(slideshowBehavior == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: SetClipRegion: slideshowBehavior was null.");
				return false;
			}
			if(slideshowBehavior.Background == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: SetClipRegion: slideshowBehavior.Background was null.");
				return false;
			}
			if(slideshowBehavior.PanelForClipping == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: SetClipRegion: slideshowBehavior.PanelForScrollView was null.");
				return false;
			}
			if(slideshowBehavior.GridForSlides == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: SetupTable: slideshowBehavior.GridForSlides was null.");
				return false;
			}

			// Rounds up so the background covers fractional sizes: 100.4 becomes 101.
			slideshowBehavior.Background.width = Mathf.CeilToInt(size.x);
			slideshowBehavior.Background.height = Mathf.CeilToInt(size.y);
			slideshowBehavior.Background.color = data.backgroundColor;

			// The clip region and grid cells use the same size, so exactly one slide fills the
			// view.
			slideshowBehavior.PanelForClipping.baseClipRegion = new Vector4(0, 0, size.x, size.y);

			slideshowBehavior.GridForSlides.cellWidth = size.x;
			slideshowBehavior.GridForSlides.cellHeight = size.y;
		
			return true;
		}

		private bool SetupSlides(Vector2 size, ref List<Transform> slides)
		{
			if(data == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: SetupSlides: Data was null.");
				return false;
			}
			if(data.imageURLs == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: SetupSlides: Data.imageURLs was null.");
				return false;
			}
			if(slideshowBehavior.GridForSlides == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: SetupSlides: slideshowBehavior.GridForSlides was null.");
				return false;
			}
			if(slideShader == null)
			{
				Utilities.Log.Error(string.Format("SlideshowExperienceFactory: SetupSlides: Could not locate the shader to use for the slides named \"{0}\".", SLIDE_SHADER_NAME));
				return false;
			}

			// Generate the slides.
			slides = new List<Transform>();
			foreach(string urlOfImage in data.imageURLs)
			{
				Transform newSlide = InstatiateSlide(urlOfImage, size);
				if(newSlide != null)
				{
					slides.Add(newSlide);
				}
			}

			// Handle creating a copy for allowing infinite looping at the end.
			if(data.endOptions.option == SlideshowExperience.EndOptions.Option.Replay && data.imageURLs.Length > 0)
			{
				Transform newSlide = InstatiateSlide(data.imageURLs[0], size);
				if(newSlide != null)
				{
					slides.Add(newSlide);
				}
			}

			return true;
		}

		private Transform InstatiateSlide(string urlOfImage, Vector2 size)
		{
			// Each slide is named after its URL and put on the grid's layer.
			GameObject newSlideSettingsGO = new GameObject(urlOfImage);
			newSlideSettingsGO.layer = slideshowBehavior.GridForSlides.gameObject.layer;
			Transform newSlideSettingsTransform = newSlideSettingsGO.transform;
			newSlideSettingsTransform.parent = slideshowBehavior.GridForSlides.transform;
			newSlideSettingsTransform.MakeLocalIdentity();

			UITexture uiTexture = newSlideSettingsGO.AddComponent<UITexture>();
			uiTexture.shader = slideShader;

			if(data.allowSwipe)
			{
				AddTouchFeatures(newSlideSettingsGO);
				uiTexture.autoResizeBoxCollider = true;// HACK since col sizes are wrong
			}

			// When this check fails, the slide object has already been created and parented, but
			// it is not returned.
			if(!textures.ContainsKey(urlOfImage))
			{
				Utilities.Log.Error(string.Format("SlideshowExperienceFactory: InstatiateSlide: The texture of {0} was not saved.", urlOfImage));
				return null;
			}
			SetUVToFit(uiTexture, textures[urlOfImage], size);

			// Lastly add it to the slide show.
			slideshowBehavior.GridForSlides.AddChild(newSlideSettingsTransform);
			slideshowBehavior.PanelForClipping.AddWidget(uiTexture);

			return newSlideSettingsTransform;
		}

		private void AddTouchFeatures(GameObject slideGo)
		{
			// A trigger collider lets NGUI hit the slide. UIDragScrollView passes drags to the
			// scroll view, and press and release go to the behavior's pause and wrap handlers.
			BoxCollider boxCollider = slideGo.AddComponent<BoxCollider>();
			boxCollider.isTrigger = true;
			slideGo.AddComponent<UIDragScrollView>();
			UIEventTrigger eventTrigger = slideGo.AddComponent<UIEventTrigger>();
			eventTrigger.onPress.Add(new EventDelegate(slideshowBehavior.DoOnPress));
			eventTrigger.onRelease.Add(new EventDelegate(slideshowBehavior.DoOnRelease));
		}

		#endregion

		#region Filling

		private bool SetUVToFit(UITexture uiTexture, Texture2D texture, Vector2 size)
		{
			if(uiTexture == null)
			{
				Utilities.Log.Warning("SlideshowExperienceFactory: SetUVToFit: uiTexture was not set.");
				return false;
			}
			if(texture == null)
			{
				Utilities.Log.Error("SlideshowExperienceFactory: SetUVToFit: The texture was null.");
				return false;
			}
			if(texture.width == 0 || texture.height == 0)
			{
				Utilities.Log.Error(string.Format("SlideshowExperienceFactory: SetUVToFit: The texture has an invalid size of ({0},{1}).", texture.width.ToString(), texture.height.ToString()));
				return false;
			}
			// Flooring can reach zero: a size of 0.9 is rejected.
			int width = Mathf.FloorToInt(size.x);
			int height = Mathf.FloorToInt(size.y);
			if(width == 0 || height == 0)
			{
				Utilities.Log.Error(string.Format("SlideshowExperienceFactory: SetUVToFit: The size has an invalid size of ({0},{1}).", width.ToString(), height.ToString()));
				return false;
			}

			uiTexture.mainTexture = texture;
			// Retain the correct aspect ratio and fit the image into the container.
			uiTexture.aspectRatio = texture.width / (float)texture.height;
			float aspectRatio = width / (float)height;
			// Fits the image inside the cell and keeps its aspect ratio. Example: cell 400x300
			// (1.33) with a texture of 800x400 (2.0) gives 400x200. A texture of 300x600 (0.5)
			// gives 150x300.
			if(aspectRatio < uiTexture.aspectRatio)
			{
				uiTexture.width = width;
				uiTexture.height = (int)(width / uiTexture.aspectRatio);
			}
			else if(aspectRatio > uiTexture.aspectRatio)
			{
				uiTexture.width = (int)(height * uiTexture.aspectRatio);
				uiTexture.height = height;
			}
			else
			{
				uiTexture.width = width;
				uiTexture.height = height;
			}
			return true;
		}

		#endregion
	}
}
