/*
 * Covers the menu and settings scripts: the intro background animation, the control-mode,
 * sensitivity and sound buttons, saving settings to PlayerPrefs and reading them back on a fresh
 * start, and the touch buttons that feed Inputs. Game holds the settings and Menu.introPlayed the
 * intro flag, both static, so each test sets the values it relies on and sets back those that
 * others read. NextStart loads the game's assemblies again in a separate context to see what a new
 * start would read from the saved file.
 */
using System;
using System.IO;
using System.Runtime.Loader;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : EngineTest
{
	static IntroBackgroundTransition BuildIntro()
	{
		IntroBackgroundTransition intro = Add<IntroBackgroundTransition>("Background");
		intro.gameObject.AddComponent<RawImage>();
		// The curve runs straight from 0 to 1 with slope 1, so the animation's progress follows
		// elapsed time directly.
		intro.curve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
		intro.button = new GameObject("Play", typeof(Image)).GetComponent<Image>();
		intro.logo = (RectTransform)new GameObject("Logo", typeof(RectTransform)).transform;
		Activate(intro);
		return intro;
	}

	[Fact]
	public void IntroPlaysOnTheFirstVisitAndIsSkippedOnALaterOne()
	{
		// Cleared so that this first build counts as a first visit.
		Menu.introPlayed = false;
		IntroBackgroundTransition intro = BuildIntro();
		RawImage background = intro.GetComponent<RawImage>();
		// After the first frame the background is black, the scale is 2, and the logo waits hidden
		// a quarter of the screen width to the left.
		Engine.Frame(0.1f);
		Assert.Equal(Color.black, background.color);
		Assert.Equal(Vector3.one * 2f, intro.transform.localScale);
		Assert.Equal(new Vector3(-Screen.width / 4f, 0f, 0f), intro.logo.position);
		Assert.False(intro.logo.gameObject.activeSelf);

		// After 1.3 s the animation is roughly half done, color near 0.5 and scale near 1.5, with
		// the logo still hidden; after 5.3 s everything has reached its end state.
		Engine.Frames(12, 0.1f);
		Assert.InRange(background.color.r, 0.3f, 0.7f);
		Assert.InRange(intro.transform.localScale.x, 1.3f, 1.7f);
		Assert.False(intro.logo.gameObject.activeSelf);
		Engine.Frames(40, 0.1f);
		Assert.Equal(Color.white, background.color);
		Assert.Equal(Vector3.one, intro.transform.localScale);
		Assert.Equal(Vector3.zero, intro.logo.position);
		Assert.Equal(Color.white, intro.button.color);

		// The second build is a later visit: within 1 s it already shows the end state that the
		// first one took 5.3 s to reach.
		Engine.Reset();
		intro = BuildIntro();
		Engine.Frames(10, 0.1f);
		Assert.Equal(Vector3.one, intro.transform.localScale);
		Assert.Equal(Color.white, intro.GetComponent<RawImage>().color);
		Assert.Equal(Color.white, intro.button.color);
	}

	[Fact]
	public void ControlButtonsSetAndSaveTheModeAndTheOptionsLockTiltControlsInTouchMode()
	{
		SetControlsButton touch = Add<SetControlsButton>("Touch");
		SetControlsButton tilt = Add<SetControlsButton>("Tilt");
		tilt.isTilt = true;
		touch.markedColor = tilt.markedColor = Color.red;
		OptionsUI options = Add<OptionsUI>();
		options.touchTick = new GameObject("TouchTick");
		options.tiltTick = new GameObject("TiltTick");
		Image control = new GameObject("SensitivityUp", typeof(Image), typeof(Button)).GetComponent<Image>();
		options.tiltControls = new Image[] { control };
		options.tiltTexts = new Text[] { new GameObject("Label", typeof(Text)).GetComponent<Text>() };
		touch.gameObject.AddComponent<Image>();
		tilt.gameObject.AddComponent<Image>();
		Activate(touch, tilt, options);

		// Clicking Tilt saves useTilt as 1, marks Tilt red and Touch white, shows only the tilt
		// tick, and leaves the tilt controls opaque and usable.
		tilt.Click();
		Engine.Frame(0.02f);
		Assert.Equal(1, PlayerPrefs.GetInt("useTilt", 0));
		Assert.Equal(Color.red, tilt.GetComponent<Image>().color);
		Assert.Equal(Color.white, touch.GetComponent<Image>().color);
		Assert.True(options.tiltTick.activeSelf && !options.touchTick.activeSelf);
		Assert.Equal(Color.white, control.color);
		Assert.True(control.GetComponent<Button>().enabled);

		touch.Click();
		Engine.Frame(0.02f);
		// The default of 1 here means the 0 read back must have been written.
		Assert.Equal(0, PlayerPrefs.GetInt("useTilt", 1));
		Assert.Equal(Color.red, touch.GetComponent<Image>().color);
		Assert.True(options.touchTick.activeSelf && !options.tiltTick.activeSelf);
		// In touch mode the tilt controls and their labels are dimmed to alpha 0.3 and their
		// buttons disabled.
		Assert.Equal(0.3f, control.color.a);
		Assert.Equal(0.3f, options.tiltTexts[0].color.a);
		Assert.False(control.GetComponent<Button>().enabled);
	}

	[Fact]
	public void SensitivityStepsWrapWithinOneToTenAndAreSavedAndShown()
	{
		SetSensitivityButton up = Add<SetSensitivityButton>();
		SetSensitivityButton down = Add<SetSensitivityButton>();
		down.direction = -1;
		Text label = Add<Text>();
		label.gameObject.AddComponent<SensitivityText>();
		Activate(up, down, label);

		// Stepping up from 10 wraps to 1; two steps down go 1 to 10 to 9, which is saved and shown
		// by the label after a frame.
		Game.tiltSensitivity = 10;
		up.Click();
		Assert.Equal(1, Game.tiltSensitivity);
		down.Click();
		down.Click();
		Assert.Equal(9, PlayerPrefs.GetInt("tiltSensitivity", 0));
		Engine.Frame(0.02f);
		Assert.Equal("9", label.text);
	}

	[Fact]
	public void SoundButtonTogglesAndSavesTheSoundShowsItsSpriteAndMutesTheGame()
	{
		SoundButton button = Add<SoundButton>();
		Image image = button.gameObject.AddComponent<Image>();
		button.soundOn = new Sprite();
		button.soundOff = new Sprite();
		Activate(button);
		Game.soundEnabled = true;

		// The first click turns sound off and the second back on; the default of -1 in GetInt
		// shows a value was written each time, and the listener volume follows as 0 or 1.
		foreach(bool on in new bool[] { false, true })
		{
			button.Click();
			Engine.Frame(0.02f);
			Assert.Equal(on, Game.soundEnabled);
			Assert.Equal(on ? 1 : 0, PlayerPrefs.GetInt("soundEnabled", -1));
			Assert.Same(on ? button.soundOn : button.soundOff, image.sprite);
			Assert.Equal(on ? 1f : 0f, AudioListener.volume);
		}
	}

	/// <summary>
	/// The game's settings as the next start reads them: the game's scripts and the engine loaded
	/// afresh, beside this run's.
	/// </summary>
	static object[] NextStart()
	{
		// The context is collectible and loads both assemblies from the test output folder, so
		// Game's statics start over from their initializers as on a new start, apart from this
		// run's Game.
		AssemblyLoadContext start = new AssemblyLoadContext("next start", true);
		start.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "UnityEngine.dll"));
		Type game = start.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Assembly-CSharp.dll")).GetType("Game");
		return new object[] { game.GetField("useTilt").GetValue(null), game.GetField("tiltSensitivity").GetValue(null), game.GetProperty("soundEnabled").GetValue(null) };
	}

	[Fact]
	public void SettingsSavedByOneStartAreReadByTheNext()
	{
		// With the saved file deleted, a new start reads the defaults: touch controls, sensitivity
		// 5 and sound on.
		File.Delete(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
		Assert.Equal(new object[] { false, 5, true }, NextStart());

		Game.useTilt = true;
		Game.tiltSensitivity = 3;
		Game.soundEnabled = false;
		Game.SaveGame();
		// Changing this run's values after SaveGame does not reach the next start, which reads the
		// saved true, 3 and false.
		Game.useTilt = false;
		Game.soundEnabled = true;
		Assert.Equal(new object[] { true, 3, false }, NextStart());
	}

	[Fact]
	public void HeldButtonsRampTheDrivingInputAndTiltModeSteersFromTheAccelerometer()
	{
		ThrottleButton gas = Add<ThrottleButton>();
		gas.idealThrottle = 1f;
		ThrottleButton brake = Add<ThrottleButton>();
		brake.idealThrottle = -1f;
		SteerButton right = Add<SteerButton>();
		right.idealSteer = new Vector2(1f, 0f);
		Activate(gas, brake, right);
		Game.useTilt = false;
		Inputs.touchThrottle = 0f;
		Inputs.touchSteer = Vector2.zero;

		gas.OnPointerDown(null);
		right.OnPointerDown(null);
		// Five 0.05 s frames (0.25 s) of holding bring throttle and steer to 0.5 each.
		Engine.Frames(5, 0.05f);
		Assert.Equal(0.5f, Inputs.throttle, 3);
		Assert.Equal(0.5f, Inputs.steer.x, 3);
		gas.OnPointerUp(null);
		right.OnPointerUp(null);
		Engine.Frame(0.05f);
		// One 0.05 s frame after release takes the throttle from 0.5 to 0.4 but the steer from 0.5
		// to 0.1, so steer returns faster.
		Assert.Equal(0.4f, Inputs.throttle, 3);
		Assert.Equal(0.1f, Inputs.steer.x, 3);

		Game.useTilt = true;
		Game.tiltSensitivity = 4;
		Input.acceleration = new Vector3(0.1f, 0f, 0f);
		// In tilt mode the steer comes from the accelerometer: x 0.1 times sensitivity 4 gives
		// 0.4.
		Assert.Equal(0.4f, Inputs.steer.x, 3);
		// useTilt is static and shared with other tests, so it is set back to touch mode.
		Game.useTilt = false;
	}
}
