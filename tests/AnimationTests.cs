/*
 * Exercises the game's animation helpers by building GameObjects directly and advancing time with
 * PlayerLoop.Frame or PlayerLoop.Seconds, then reading the resulting colours, positions or
 * renderer flags. It covers easing curves, the menu fade, colour animations that loop or pause,
 * the rect and colour utilities, one gradient colour animation taking over from another, vertical
 * oscillation, and screen borders reacting to camera viewport changes. Nested helper classes reach
 * protected animation fields and fill in the entity and state types that the oscillation needs.
 */
using UnityEngine;
using Xunit;

public class AnimationTests : PlayerTest
{
	[Fact]
	public void EasingStartsAtFromEndsExactlyAtToAndFollowsItsCurve()
	{
		foreach (EasingType type in System.Enum.GetValues(typeof(EasingType)))
			foreach (EasingDirection direction in System.Enum.GetValues(typeof(EasingDirection)))
			{
				// The start is compared to four decimal places because some curves round slightly
				// at zero, while the end must equal 7 exactly for every direction and type.
				Assert.Equal(3f, tk2dEasing.Ease(direction, type, 3f, 7f, 0f), 4);
				Assert.Equal(7f, tk2dEasing.Ease(direction, type, 3f, 7f, 1f));
			}
		// Quadratic in at half time gives 0.5 × 0.5 = 0.25, and out mirrors it, giving 1 − (1 −
		// 0.5)² = 0.75.
		Assert.Equal(0.25f, tk2dEasing.Ease(EasingDirection.In, EasingType.Quadratic, 0f, 1f, 0.5f), 4);
		Assert.Equal(0.75f, tk2dEasing.Ease(EasingDirection.Out, EasingType.Quadratic, 0f, 1f, 0.5f), 4);
	}

	[Fact]
	public void MenuElementFadesToItsEndColourAndBackOnStop()
	{
		GameObject go = new GameObject("Highlight");
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		MenuAnimations fade = go.AddComponent<MenuAnimations>();
		// A fade from full alpha down to an alpha of 0.2 over half a second.
		fade.animationType = MenuAnimationType.Fade;
		fade.totalAnimationDuration = 0.5f;
		fade.colToEnd = 0.2f;

		fade.ManualStart();
		PlayerLoop.Seconds(0.25f);
		// Halfway through, the alpha must lie strictly between the start and end values, so the
		// fade is under way and has not jumped.
		Assert.InRange(sprite.color.a, 0.21f, 0.99f);
		float lowest = 1f;
		// The lowest alpha seen over the following frames must be exactly 0.2, so the fade lands
		// on its end colour rather than only approaching it.
		for (int i = 0; i < 30; i++) { PlayerLoop.Frame(); lowest = Mathf.Min(lowest, sprite.color.a); }
		Assert.Equal(0.2f, lowest);
		fade.ManualStop();
		// Stopping restores full alpha at once, with no further frames run.
		Assert.Equal(1f, sprite.color.a);

		// A duration of zero has nothing to ease: the frame ends and the element keeps its colour
		fade.totalAnimationDuration = 0f;
		// This runs on a worker task with a five-second limit, so a zero-duration start that never
		// returns fails the test instead of hanging the run.
		Assert.True(System.Threading.Tasks.Task.Run(() => { fade.ManualStart(); PlayerLoop.Frame(); }).Wait(5000));
		Assert.Equal(1f, sprite.color.a);
	}

	// Sets the animation values, which have no setter.
	class ColourAnim : tk2dAnimColour
	{
		/// <summary>
		/// Red to blue over half a second; a one-second pause on the given trigger is added only
		/// when the trigger is not None.
		/// </summary>
		public void Set(LoopType loop, TriggerEvent pause)
		{
			m_FromColour = Color.red; m_ToColour = Color.blue; m_Duration = 0.5f; m_LoopType = loop;
			if (pause != TriggerEvent.None) m_Pauses.Add(new tk2dPause { triggerEvent = pause, pauseDuration = 1f });
		}
	}
	static tk2dSprite Colour(LoopType loop, TriggerEvent pause)
	{
		GameObject go = new GameObject("Colour");
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		// The sprite is returned so the test can read the colour the animation writes onto the
		// same object.
		go.AddComponent<ColourAnim>().Set(loop, pause);
		return sprite;
	}

	[Fact]
	public void ColourAnimationKeepsItsColoursWhenItLoopsAndPausesOnItsOwnStep()
	{
		tk2dSprite looping = Colour(LoopType.Reset, TriggerEvent.None);
		tk2dSprite framePause = Colour(LoopType.Once, TriggerEvent.Update);
		tk2dSprite fixedPause = Colour(LoopType.Once, TriggerEvent.FixedUpdate);
		// With Reset looping, the red-to-blue run restarts at 0.5 s, so at 0.75 s it is about a
		// quarter second into its second pass and blue sits mid-range. The Update-triggered pause
		// keeps its sprite near red, and the FixedUpdate-triggered one is expected to have
		// finished on pure blue.
		PlayerLoop.Seconds(0.75f);
		Assert.InRange(looping.color.b, 0.2f, 0.8f);
		Assert.InRange(framePause.color.b, 0f, 0.2f);
		Assert.Equal(Color.blue, fixedPause.color);
	}

	[Fact]
	public void RectsOverlapInACrossAndWithTheSameSidesAndRedKeepsItsHue()
	{
		// In a cross, each rect spans the other's full width or height, and no corner of either
		// lies inside the other. In the second pair, the left and right sides are identical and y
		// overlaps from 2 to 4.
		Assert.True(tk2dUtils.RectIntersectsRect(new Rect(0, 4, 10, 2), new Rect(4, 0, 2, 10)));
		Assert.True(tk2dUtils.RectIntersectsRect(new Rect(0, 0, 10, 4), new Rect(0, 2, 10, 4)));
		float h, s, l;
		tk2dUtils.RGB2HSL(Color.red, out h, out s, out l);
		// Red must round-trip through HSL exactly, including its hue of zero.
		Assert.Equal(Color.red, tk2dUtils.HSL2RGB(h, s, l));
	}

	[Fact]
	public void NewColourAnimationTakesOverFromTheRunningOne()
	{
		FourVertexGradient quad = new GameObject("Quad").AddComponent<FourVertexGradient>();
		quad.PlayColourAnimation(1, 0, 0, 1, 1, 0, 0, 1, 0.5f, true);
		PlayerLoop.Seconds(0.25f);
		// The first animation lasts 0.5 s and would end during the next wait, but the quad must
		// stay shown and still animating under the newer 1 s animation.
		quad.PlayColourAnimation(0, 0, 1, 1, 0, 0, 1, 1, 1f);
		PlayerLoop.Seconds(0.5f);
		Assert.True(quad.renderer.enabled);
		Assert.True(quad.isAnimatingColour);
	}

	/// <summary>
	/// An entity whose overridden members do nothing, so only the oscillation code moves it.
	/// </summary>
	class Bobber : BaseEntity
	{
		public override void Reset() { }
		public override Vector3 TrySpawn() { return Vector3.zero; }
		public override Bounds GetBounds() { return new Bounds(); }
		public override Bounds GetSpawnBounds() { return new Bounds(); }
		public override void SetIdle() { }
		public override bool Available() { return true; }
		public override bool ShouldOverlap() { return true; }
		public override System.Type ObjectType() { return GetType(); }
		public override void SetShot() { }
		public override void FadeOutOver(float duration) { }
	}
	/// <summary>
	/// A state with empty hooks; only the inherited oscillation methods are exercised.
	/// </summary>
	class Bob : OscillatingState<Bobber>
	{
		public override void Enter(Bobber b) { }
		public override void Execute(Bobber b) { }
		public override void FixedExecute(Bobber b) { }
		public override void Exit(Bobber b) { }
	}

	[Fact]
	public void OscillationStartingDownBobsOneUnitEachWay()
	{
		Bobber bobber = new GameObject("Bobber").AddComponent<Bobber>();
		Bob bob = new Bob();
		// The starting direction can differ between calls, so the restart is repeated until it
		// begins moving down.
		do bob.RestartOscillation(bobber); while (bobber.oscillatingMoveUp);
		float low = 0f, high = 0f;
		for (int i = 0; i < 300; i++)
		{
			PlayerLoop.Frame();
			bob.Oscillation(bobber);
			low = Mathf.Min(low, bobber.transform.position.y);
			high = Mathf.Max(high, bobber.transform.position.y);
		}
		// Starting from y 0, the object must reach about −1 and +1 without passing ±1.001.
		Assert.InRange(low, -1.001f, -0.9f);
		Assert.InRange(high, 0.9f, 1.001f);
	}

	[Fact]
	public void ScreenBordersHideWhenTheWindowNarrowsAndShowWhenItWidens()
	{
		Camera camera = new GameObject("Camera").AddComponent<Camera>();
		GameObject borders = Scene.Make(camera.transform, "Borders");
		FourVertexGradient[] bars = new FourVertexGradient[4];
		string[] names = { "BorderLeft", "BorderRight", "BorderBottom", "BorderTop" };
		// Four bars are added under the Borders child of the camera, one named for each side,
		// before ScreenBorders is added.
		for (int i = 0; i < 4; i++) bars[i] = Scene.Add<FourVertexGradient>(borders.transform, names[i]);
		borders.AddComponent<ScreenBorders>();
		PlayerLoop.Frame();
		// Halving the viewport width is expected to hide every bar; halving the height instead is
		// expected to show them all again.
		camera.rect = new Rect(0, 0, 0.5f, 1);
		PlayerLoop.Frame();
		foreach (FourVertexGradient bar in bars) Assert.False(bar.renderer.enabled);
		camera.rect = new Rect(0, 0, 1, 0.5f);
		PlayerLoop.Frame();
		foreach (FourVertexGradient bar in bars) Assert.True(bar.renderer.enabled);
	}
}
