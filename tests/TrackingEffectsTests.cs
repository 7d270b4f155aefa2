/*
 * Each test switches the running app into AR, marks the poster and flyer found or lost on the
 * Vuforia host, and then watches over frames the tracking effect objects that the app creates in
 * response. Effects are told apart by their parent (the camera or a target) and by their Phase.
 * Private state is read by reflection using field names as strings: the chapter indicator's
 * effect, a target's handler field and a logo's fade states. Renaming any of those fields breaks
 * these tests.
 */
using System;
using System.Linq;
using System.Reflection;
using TrackingEffects;
using UnityEngine;
using Xunit;

// Tracking effects in AR: scanning, loading and the chapter change indicator, driven by the host's found/lost.
public class TrackingEffectsTests : PlayerTest
{
	/// <summary>
	/// The found state is set through a static host call and outlives a single test. Both targets
	/// are therefore marked lost before the base teardown, so a found poster cannot start the next
	/// test with an effect already on it.
	/// </summary>
	public override void Dispose()
	{
		foreach (string name in new[] { "poster", "flyer" }) Vuforia.VuforiaHost.SetFound(name, false);
		base.Dispose();
	}

	static void StartAR()
	{
		ContentServer.Ensure();
		StartApp();
		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
		// The targets exist as named objects only once AR content is up, and every test relies on
		// them before it touches the host.
		Assert.True(FramesUntil(() => GameObject.Find("poster") != null && GameObject.Find("flyer") != null));
	}

	// The effects in the scene (not the loaded prefab, which has no parent).
	static BasicTrackingEffect[] Effects() { return UnityEngine.Object.FindObjectsOfType<BasicTrackingEffect>().Where(e => e.transform.parent != null).ToArray(); }

	static T Behaviour<T>(BasicTrackingEffect effect) where T : Component { return effect.GetComponentInChildren<T>(); }

	static UIPanel Indicator()
	{
		// ChapterChangingIndicator keeps its effect in a private static field. The UIPanel on that
		// effect carries the alpha and the active flag that the tests check.
		var effect = (TrackingEffects.EffectBehaviors.EffectBehaviorBase)typeof(ChapterChangingIndicator).GetField("effect", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		return effect.GetComponent<UIPanel>();
	}

	[Fact]
	public void ScanningEffectInFrontOfTheCameraMovesOntoTheFoundTargetAndComesBackWhenLost()
	{
		StartAR();
		Assert.True(FramesUntil(() => Effects().Length == 1));
		BasicTrackingEffect scanning = Effects()[0];
		// Before any target is found, the only effect in the scene is the scanning one, and it
		// sits under the object camera.
		Assert.Same(ApplicationManager.ObjectCamera.transform, scanning.transform.parent);
		Assert.True(Behaviour<TrackingEffects.EffectBehaviors.LogoEffect>(scanning).IsActivated);

		Vuforia.VuforiaHost.SetFound("poster", true);
		// Finding the poster moves that same effect onto the poster and then destroys it. The null
		// checks rely on Unity's equality for destroyed objects.
		Assert.True(FramesUntil(() => scanning != null && scanning.transform.parent.name == "poster"));
		Assert.True(FramesUntil(() => scanning == null));

		Vuforia.VuforiaHost.SetFound("poster", false);
		// Another effect may still be around after the loss, so this only asks that some effect
		// sits under the camera again.
		Assert.True(FramesUntil(() => Effects().Any(e => e.transform.parent == ApplicationManager.ObjectCamera.transform)));
	}

	[Fact]
	public void LoadingEffectGoesThroughDownloadAndDecompressWithTheIndicatorUntilTheChapterShows()
	{
		StartAR();
		Vuforia.VuforiaHost.SetFound("poster", true);
		Assert.True(FramesUntil(() => Effects().Any(e => e.Phase == TrackingEffects.TrackingPhase.Download)));
		BasicTrackingEffect loading = Effects().First(e => e.Phase == TrackingEffects.TrackingPhase.Download);
		Assert.True(Behaviour<ParticleSystem>(loading).isPlaying);

		Assert.True(FramesUntil(() => loading != null && loading.Phase == TrackingEffects.TrackingPhase.Decompress));
		Assert.Null(Behaviour<ParticleSystem>(loading));
		UIPanel indicator = Indicator();
		Assert.True(indicator.gameObject.activeSelf);
		// The loading effect may already have finished within these three frames, so its end also
		// passes. While it lasts, the indicator only has to start fading in.
		Assert.True(FramesUntil(() => indicator.alpha > 0.1f, 3) || loading == null);

		Assert.True(FramesUntil(() => loading == null));
		Assert.False(indicator.gameObject.activeSelf);
	}
	[Fact]
	public void ChapterChangeShowsTheIndicatorAfterItsDelayAndHidesItAfter()
	{
		StartAR();
		Assert.True(FramesUntil(() => GameObject.Find("poster").GetComponent<CoreTrackableEventHandler>() != null));
		Target poster = (Target)typeof(CoreTrackableEventHandler).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameObject.Find("poster").GetComponent<CoreTrackableEventHandler>());
		Vuforia.VuforiaHost.SetFound("poster", true);
		// The larger frame allowance gives the chapter's content time to load. The indicator must
		// still be hidden once the cube transition shows.
		Assert.True(FramesUntil(() => Effects().Length == 0 && poster.Experiences["cube"].transitionGameObject.activeInHierarchy, 900));
		UIPanel indicator = Indicator();
		Assert.False(indicator.gameObject.activeSelf);

		// Frames as slow as the delay: the change is still preparing when the delayed call comes.
		poster.ChangeChapterIndex(1);
		// Each frame sleeps the full delay, so the delayed show comes due while the chapter change
		// is still preparing.
		Assert.True(FramesUntil(() => { System.Threading.Thread.Sleep(ChapterChangingIndicator.MilliSecondDelay); return indicator.gameObject.activeSelf; }, 5));
		Assert.True(FramesUntil(() => poster.Experiences["sphere"].transitionGameObject != null && poster.Experiences["sphere"].transitionGameObject.activeInHierarchy));
		// Ten frames after the sphere transition shows, the indicator must be hidden again.
		Frames(10);
		Assert.False(indicator.gameObject.activeSelf);
	}

	[Fact]
	public void LogoFadesInParticlesPlayThenFadeAndTheSpinningMeterFadesInAndOut()
	{
		StartAR();
		Assert.True(FramesUntil(() => Effects().Length == 1));
		var logo = Behaviour<TrackingEffects.EffectBehaviors.LogoEffect>(Effects()[0]);
		// The private states array is read by name. Its element 0 carries the Alpha that starts at
		// 0.5 or less and must reach exactly 1.
		object state = ((Array)typeof(TrackingEffects.EffectBehaviors.LogoEffect).GetField("states", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(logo)).GetValue(0);
		Func<float> alpha = () => (float)state.GetType().GetProperty("Alpha").GetValue(state);
		Assert.InRange(alpha(), 0f, 0.5f);
		Assert.True(FramesUntil(() => alpha() == 1f));

		// A fresh copy of the Effects/Loading resource is activated by hand. It must play, stop by
		// itself, fade its material's _Alpha to strictly between 0 and 1, and then destroy itself.
		var particles = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Effects/Loading"))).GetComponent<TrackingEffects.EffectBehaviors.ParticleEffect>();
		particles.Activate();
		ParticleSystem system = particles.GetComponent<ParticleSystem>();
		Assert.True(system.isPlaying);
		Assert.True(FramesUntil(() => !system.isPlaying));
		Material material = system.renderer.material;
		Assert.True(FramesUntil(() => material.GetFloat("_Alpha") < 1f && material.GetFloat("_Alpha") > 0f));
		Assert.True(FramesUntil(() => particles == null));

		var meter = (TrackingEffects.EffectBehaviors.EffectBehaviorBase)typeof(ChapterChangingIndicator).GetField("effect", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		UIPanel panel = Indicator();
		meter.Activate();
		Assert.True(FramesUntil(() => panel.alpha == 1f));
		Assert.Equal(4, meter.transform.Find("Spin").childCount - 1);
		meter.DeActivate();
		// DeActivate must bring the panel below full alpha, and the meter object must be destroyed
		// afterwards.
		Assert.True(FramesUntil(() => panel.alpha < 1f));
		Assert.True(FramesUntil(() => meter == null));
	}
}
