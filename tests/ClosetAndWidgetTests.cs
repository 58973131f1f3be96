/*
 * Drives the closet, camera rigs, model controls and UI widgets through an AppRun session: each
 * test starts the app, sends typed commands with Do, and then inspects the live scene through
 * Engine.Objects. Started gives every test the same fast clock, Go resolves a name or parent/name
 * path to a scene object, State reads an animator's base-layer state, and InPhase compares two
 * animators' positions in their loops. Tests that check damped or timed motion lower
 * Time.timeScale first and wait with Eventually or Until, because the frames a command runs
 * advance game time by the current scale.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static AppRun;

// Jobs 12, 14 and 15: the virtual closet, the camera rigs and model controls, the UI widgets, driven
// through the host's scene builder with the commands a person types.
public class ClosetAndWidgetTests
{
	/// <summary>
	/// Returns a started session that the caller owns and disposes with using; every test in this
	/// class begins from it.
	/// </summary>
	static AppRun Started()
	{
		// The start's requests at time scale 5, where the app's 10 s watch on a reply is still 2 s of real time.
		var app = new AppRun("--timescale", "5");
		app.Start();
		// Raised only after the start, so the start itself runs at 5 and the tests' own steps run
		// at 10; tests that must catch motion midway set it back down.
		app.Do("set Time.timeScale 10");
		return app;
	}

	// "Parent/Name" or "Name": a live object of the scene.
	static GameObject Go(string path)
	{
		// The last segment must match the object's name and, when a parent is given, only the
		// direct parent's name is checked, so "A/B/C" tests just B and C; First throws when
		// nothing matches, and among duplicates the first in Engine.Objects wins.
		string[] p = path.Split('/');
		return Engine.Objects.First(g => g.name == p[p.Length - 1]
			&& (p.Length == 1 || g.transform.parent != null && g.transform.parent.name == p[p.Length - 2]));
	}

	/// <summary>
	/// Reads layer 0 only, and the path is resolved again on every call, so each result is a
	/// snapshot taken at that moment.
	/// </summary>
	static AnimatorStateInfo State(string path) => Go(path).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);

	// Two animators in the same phase of their loops.
	static void InPhase(string a, string b)
	{
		// The integer part of normalizedTime counts whole loops, so the absolute difference modulo
		// 1 is the phase gap, and Min(d, 1 - d) treats gaps just under 1 as small: for 3.9995 and
		// 5.0 the gap is 1.0005 % 1 = 0.0005, and Min(0.0005, 0.9995) passes.
		float d = Math.Abs(State(a).normalizedTime - State(b).normalizedTime) % 1;
		Assert.True(Math.Min(d, 1 - d) < 0.001f, a + " and " + b + " out of phase");
	}

	// ---------------- job 12: the closet ----------------

	[Fact]
	public void ClosetDressesThePickedUsersAvatarFromItsCards()
	{
		using var app = Started();
		// The first name matches a user and the second matches none; the label then reports the
		// name typed last while the current user stays the first match.
		app.Do("call UserManager test \"jill smith\"", "call UserManager test nobody");
		Assert.Equal("test_Jill", UserManager.Instance.m_user.Uid);   // no match keeps the user
		Assert.Equal("User UID = 哈哈哈\nUser name = nobody", UserManager.Instance.m_Test.text);

		// The closet is opened the way the UI does it, shown and then both in-animation steps,
		// before any card is clicked.
		app.Do("call GameObject@Closets_UI SetActive true", "call UI_ClothesPaneAC InAnimeStep1", "call UI_ClothesPaneAC InAnimeStep2",
			"call UI_ClothesUnit@Top02 Clicked");
		Assert.True(Go("Jill_Model/Top02").activeSelf);
		Assert.True(Go("Jill_Model/Pants04").activeSelf);   // a top alone brings its paired pants
		app.Eventually(() => Assert.True(State("Jill_Model").normalizedTime > 10));   // the avatar plays on, so that the restart below shows
		// Taken once the avatar has looped more than ten times, so a restart to a lower value
		// cannot be mistaken for ordinary progress.
		float before = State("Jill_Model").normalizedTime;
		app.Do("call UI_ClothesUnit@Bottom01 Clicked");
		// Adding a bottom restarts the avatar and every worn garment on the idle state together,
		// so each part's normalized time equals the avatar's within 0.001.
		foreach (var part in new[] { "Jill_Model", "Jill_Model/Top02", "Jill_Model/Bottom01" })
		{
			Assert.True(State(part).IsName("idle"));
			Near(State("Jill_Model").normalizedTime, State(part).normalizedTime, 0.001f);
		}
		Assert.True(State("Jill_Model").normalizedTime < before);   // restarted together
		// In show's output a button labelled "1" marks a worn card and a bare button an unworn
		// one.
		string screen = app.Do("show");
		Assert.Contains("Tops/Top02: [button \"1\"]", screen);
		Assert.Contains("Bottoms/Bottom01: [button \"1\"]", screen);

		// A dress clears both categories: the worn top and bottom come off and lose their marks,
		// while the dress is marked under Tops.
		app.Do("call UI_ClothesUnit@Dress01 Clicked");
		Assert.True(Go("Jill_Model/Dress01").activeSelf);
		Assert.False(Go("Jill_Model/Top02").activeSelf || Go("Jill_Model/Bottom01").activeSelf);
		Assert.False(Go("Jill_Model/Pants04").activeSelf);   // nor the pants that came with the top
		screen = app.Do("show");
		Assert.Contains("Tops/Dress01: [button \"1\"]", screen);
		Assert.Contains("Tops/Top02: [button]", screen);
		Assert.Contains("Bottoms/Bottom01: [button]", screen);

		// Dress01 is already worn, so this checks that picking the same dress a second time still
		// takes off a top and bottom chosen in between.
		app.Do("call UI_ClothesUnit@Top03 Clicked", "call UI_ClothesUnit@Bottom03 Clicked", "call UI_ClothesUnit@Dress01 Clicked");
		Assert.False(Go("Jill_Model/Top03").activeSelf || Go("Jill_Model/Bottom03").activeSelf);   // the dress covers the third ones too
	}

	[Fact]
	public void HardCodedOutfitsHideTheLegsForTrousersAndResourceClothesReplaceEachOther()
	{
		using var app = Started();
		// Outfits 01 and 02 dresses, 03 a top, 04 trousers in two materials (indices 2 and 3).
		app.Do("call ClothesManager HardCodeChangeClothes 0 Outfit01 ONE_PIECE_DRESS",
			"call ClothesManager HardCodeChangeClothes 2 Outfit04 DOWN_CLOTHES");
		// Trousers put on after the dress take the dress off and hide both legs.
		Assert.False(Go("Outfit01").activeSelf);
		Assert.False(Go("LeftLeg").activeSelf || Go("RightLeg").activeSelf);
		// Index 2 gives material Pants01 and, further down, index 3 gives Pants02.
		Assert.Equal("Pants01", Go("Outfit04").GetComponent<MeshRenderer>().sharedMaterial.name);
		// The trousers that were just shown start their walk animation in step with the avatar's.
		Assert.True(State("Outfit04").IsName("mixamo_walk_001"));
		InPhase("Jill_Model", "Outfit04");

		// A top next to trousers leaves the trousers on; switching to index 3 changes only their
		// material, and the legs stay hidden.
		app.Do("call ClothesManager HardCodeChangeClothes 1 Outfit03 UP_CLOTHES", "call ClothesManager HardCodeChangeClothes 3 Outfit04 DOWN_CLOTHES");
		Assert.True(Go("Outfit03").activeSelf && Go("Outfit04").activeSelf);
		Assert.False(Go("LeftLeg").activeSelf);
		Assert.Equal("Pants02", Go("Outfit04").GetComponent<MeshRenderer>().sharedMaterial.name);

		// A second dress removes both the top and the trousers, and the legs are shown again.
		app.Do("call ClothesManager HardCodeChangeClothes 1 Outfit02 ONE_PIECE_DRESS");
		Assert.True(Go("Outfit02").activeSelf);
		Assert.False(Go("Outfit03").activeSelf || Go("Outfit04").activeSelf);
		Assert.True(Go("LeftLeg").activeSelf && Go("RightLeg").activeSelf);

		// ChangeClothes loads a resource by path and instantiates it, hence the "(Clone)" name
		// Unity gives instantiated objects; the next call removes the previous copy instead of
		// stacking them.
		app.Do("call ClothesManager ChangeClothes Clothes/Shirt01");
		Assert.True(Go("Shirt01(Clone)").activeInHierarchy);
		app.Do("call ClothesManager ChangeClothes Clothes/Skirt02");
		Assert.DoesNotContain(Engine.Objects, g => g.name == "Shirt01(Clone)");
		Assert.True(Go("Skirt02(Clone)").activeInHierarchy);
	}

	[Fact]
	public void PhysicsSwitchesEveryRegisteredClothAndTheAvatarStopsRestartsAndGetsAPartner()
	{
		using var app = Started();
		var physics = PhysicsControl.Instance;
		Assert.Equal("Physics Off", physics.m_switchText.text);
		// The top and bottom are worn before the switch is pressed, and their Cloth components are
		// collected only afterwards, together with the hair's.
		app.Do("call UI_ClothesUnit@Top01 Clicked", "call UI_ClothesUnit@Bottom01 Clicked", "call PhysicsControl SwitchPhysics");
		Assert.Equal("Physics On", physics.m_switchText.text);
		var cloths = new[] { "Hair", "Jill_Model/Top01", "Jill_Model/Bottom01" }.Select(p => Go(p).GetComponent<Cloth>()).ToArray();
		// Off and then on again: every collected Cloth follows the switch both ways.
		app.Do("call PhysicsControl SwitchPhysics");
		Assert.Equal("Physics Off", physics.m_switchText.text);
		Assert.All(cloths, c => Assert.False(c.enabled));
		app.Do("call PhysicsControl SwitchPhysics");
		Assert.All(cloths, c => Assert.True(c.enabled));

		// After the stop the avatar's normalized time is compared exactly half a second later, so
		// any drift at all fails.
		app.Do("call ModelManager StopModelAnimation");
		float stopped = State("Jill_Model").normalizedTime;
		app.Do("wait 0.5");
		Assert.Equal(stopped, State("Jill_Model").normalizedTime);
		// Restart resumes from the frozen point, and AddNewModel shows a second avatar playing
		// swingLeg in the same phase as the first.
		app.Do("call ModelManager RestartAnimation", "call ModelManager AddNewModel");
		Assert.True(State("Jill_Model").normalizedTime > stopped);
		Assert.True(Go("Avatar2").activeSelf);
		Assert.True(State("Avatar2").IsName("swingLeg"));
		InPhase("Jill_Model", "Avatar2");
	}

	[Fact]
	public void ClosetClosesInStepsItsViewButtonsSwapPanelsAndDemoDataIsSavedAndRead()
	{
		using var app = Started();
		// ScenesTool closed the closet at the start.
		Assert.False(Go("Closets_UI").activeSelf);
		Assert.True(Go("BtnOpenCloset").activeSelf);
		Assert.False(Go("BtnBackHome").activeSelf || Go("FakeAnimeBtn").activeSelf);

		// The Bottoms group's CanvasGroup alpha reaching 1 marks the in-animation finished before
		// any view button is pressed.
		app.Do("call GameObject@Closets_UI SetActive true", "call UI_ClothesPaneAC InAnimeStep1", "call UI_ClothesPaneAC InAnimeStep2");
		app.Eventually(() => Assert.Equal(1, Go("Bottoms").GetComponent<CanvasGroup>().alpha));   // the panels are in
		// The bottoms button sets the panel to index 1, points the scroll view's content at the
		// Bottoms list, plays the close animation on Tops and moves the enabled icon to its own
		// button.
		app.Do("call UI_ViewBtn@BtnViewBottoms Clicked");
		var panel = Go("ClothesPanel").GetComponent<UI_ClothesPanel>();
		Assert.Equal(1, panel.m_currIndex);
		Assert.Same(Go("Bottoms").transform, panel.m_ScrollRect_01.content);
		Assert.True(State("Tops").IsName("Sub_ClosePanel"));
		Assert.False(Go("BtnViewTops/enableIcon").GetComponent<UnityEngine.UI.Image>().enabled);
		Assert.True(Go("BtnViewBottoms/enableIcon").GetComponent<UnityEngine.UI.Image>().enabled);
		// The tops button restores index 0 and the Tops content.
		app.Do("call UI_ViewBtn@BtnViewTops Clicked");
		Assert.Equal(0, panel.m_currIndex);
		Assert.Same(Go("Tops").transform, panel.m_ScrollRect_01.content);

		// At time scale 1 a command's frames stay well short of the two 0.5 s slides, also on a busy machine.
		app.Do("set Time.timeScale 1", "call UI_Manager CloseClothsetUI_Step1");
		Assert.True(Go("FakeAnimeBtn").activeSelf);   // input blocked while the panels slide out
		// Both slides must finish before the closet and its input blocker disappear, so Eventually
		// polls until they have.
		app.Eventually(() => Assert.False(Go("Closets_UI").activeSelf || Go("FakeAnimeBtn").activeSelf || Go("BtnBackHome").activeSelf));
		Assert.True(Go("BtnOpenCloset").activeSelf);
		// After closing, Tops is left transparent at x -1080, the place the panels slide out to.
		Assert.Equal(0, Go("Tops").GetComponent<CanvasGroup>().alpha);
		Near(-1080, Go("Tops").transform.localPosition.x);

		var jill = Go("Jill").GetComponent<User>();
		// Before any save there is no file, and ReadUserData puts its fixed missing-file text on
		// the label.
		app.Do("call User@Jill ReadUserData");
		Assert.Equal("沒這檔案啦", jill.m_UserData.text);
		app.Do("call User@Jill SaveUserData", "call User@Jill ReadUserData");
		// The file is read straight from the session's data folder, so the save is checked on disk
		// and not only through the label, which shows one field per line after the read.
		Assert.Contains("\"gender\":1", File.ReadAllText(Path.Combine(app.Data, "User.data")));
		Assert.Equal("email: demo@mail.example\ngender: 1\nheight: 170\nweight: 65", jill.m_UserData.text);
	}

	// ---------------- job 14: cameras and model controls ----------------

	[Fact]
	public void CameraRigsFollowLookAtAndOrbitTheAvatar()
	{
		using var app = Started();
		var avatar = Go("Jill_Model").transform;
		// At time scale 1 a command's frames move the damped rigs only part of the way, also on a busy machine.
		app.Do("set Time.timeScale 1", "call GameObject@FollowCamera SetActive true", "call GameObject@DungeonCamera SetActive true",
			"call GameObject@LookAtCamera SetActive true", "call Transform@Jill_Model Rotate 0,90,0");
		// After a 90 degree turn the follow rig's goal lies 10 units behind the avatar, at x -10,
		// so an x between -9.9 and -0.1 shows it has moved but not yet arrived.
		var follow = Go("FollowCamera").transform;
		Assert.InRange(follow.position.x, -9.9f, -0.1f);   // damped: on its way round
		app.Do("set Transform@Jill_Model.position 4,0,0");
		// Moving the avatar to x 4 moves the dungeon rig's goal to x 4; a value strictly between
		// 0.1 and 3.9 shows it follows with a lag.
		var dungeon = Go("DungeonCamera").transform;
		Assert.InRange(dungeon.position.x, 0.1f, 3.9f);
		// The follow goal is the avatar's x 4 minus 10 along its turned forward, giving -6; the
		// dungeon goal is (4, 0, 0) plus the offset (0, 2, -10).
		app.Eventually(() =>
		{
			Near(new Vector3(-6, 2, 0), follow.position);   // behind the turned avatar, 10 away
			Near(new Vector3(4, 2, -10), dungeon.position);   // the start offset kept
		});
		// Each rig, the look-at one included, points its forward axis at the avatar to within
		// 0.01.
		foreach (var cam in new[] { follow, dungeon, Go("LookAtCamera").transform })
			Near((avatar.position - cam.position).normalized, cam.rotation * Vector3.forward, 0.01f);

		// The damped rigs are switched off so only the mouse-aim rig moves; 0.2 s of Mouse X input
		// turns the avatar away from its 90 degree heading.
		app.Do("call GameObject@FollowCamera SetActive false", "call GameObject@DungeonCamera SetActive false",
			"call GameObject@MouseAimCamera SetActive true", "call Input SetAxis \"Mouse X\" 1", "wait 0.2", "call Input SetAxis \"Mouse X\" 0");
		var aim = Go("MouseAimCamera").transform;
		Assert.NotEqual(90, avatar.eulerAngles.y, 1);   // the mouse turns the avatar
		// The aim rig sits at the avatar's position minus its yaw applied to (4, -2, 10): at yaw 0
		// that is (-4, 2, -10) from the avatar.
		Near(avatar.position - Quaternion.Euler(0, avatar.eulerAngles.y, 0) * new Vector3(4, -2, 10), aim.position);
	}

	[Fact]
	public void KeyTiltStopsAtMaxXAngleAndSlidersSetAngleAndZoomAndTheShakeCompletes()
	{
		using var app = Started();
		// Holding Vertical at 1 tilts the object until it stops at 30 degrees, the camera anchor
		// follows it, and the UI camera copies the main camera's angles.
		app.Do("call GameObject@ObjectRotation SetActive true", "call GameObject@UI_LookAtCamera SetActive true",
			"call Input SetAxis Vertical 1");
		app.Eventually(() =>
		{
			Near(30, Go("ObjectRotation").transform.eulerAngles.x);
			Near(30, Go("CamAnchor").transform.eulerAngles.x);
			Near(Go("Main Camera").transform.eulerAngles, Go("UI_LookAtCamera").transform.eulerAngles);
		});
		app.Do("call Input SetAxis Vertical -1");
		// Tilting the other way stops at -30, which eulerAngles reports as 330 because Unity
		// returns angles in the 0 to 360 range.
		app.Eventually(() => Near(330, Go("ObjectRotation").transform.eulerAngles.x));
		// The axis is released so the tilt does not keep driving the later steps.
		app.Do("call Input SetAxis Vertical 0");

		// A slider value of 90 gives a y angle of 270, the same as -90 in Unity's 0 to 360 range.
		app.Do("call GameObject@ModelControl SetActive true", "set ModelControl.m_slider 90");
		Near(270, Go("ModelControl").transform.eulerAngles.y);

		// The zoom slider's value becomes the camera anchor's local z, and the debug text prints
		// the position with one decimal.
		app.Do("call GameObject@DebugTool SetActive true", "set Slider@ZoomSlider.value -12");
		Near(new Vector3(0, 0, -12), Go("CamAnchor").transform.localPosition);
		Assert.Contains("\"Cam pos = (0.0, 0.0, -12.0)\"", app.Do("show"));
		// One positive scroll tick narrows the main camera's field of view below 60.
		app.Do("call Input SetAxis \"Mouse ScrollWheel\" 1", "call Input SetAxis \"Mouse ScrollWheel\" 0");
		Assert.True(Go("Main Camera").GetComponent<Camera>().fieldOfView < 60);

		// Activating the shake controller starts its shake; Until waits for the completion line in
		// the log, after which the controller is back at its local origin.
		app.Do("call GameObject@CameraMovControllrt SetActive true");
		app.Until(" ShakeComplete");
		Assert.Equal(Vector3.zero, Go("CameraMovControllrt").transform.localPosition);
	}

	// ---------------- job 15: widgets ----------------

	[Fact]
	public void CarouselsSettleOnTheNearestCard()
	{
		using var app = Started();
		// A 900 pixel drag to the left and its release settle the tofu scroller at the halfway
		// position, compared to 3 decimal places.
		app.Do("call GameObject@DragSnapperTofu SetActive true", "call ScrollRect@DragSnapperTofu OnDrag -900,0", "call DragSnapperTofu OnEndDrag");
		app.Eventually(() => Assert.Equal(0.5f, Go("DragSnapperTofu").GetComponent<UnityEngine.UI.ScrollRect>().horizontalNormalizedPosition, 3));

		// StartDrag and EndDrag bracket the ScrollRect drag, and settling only begins at EndDrag,
		// so after 0.3 s the content still sits where it was dragged.
		app.Do("call GameObject@MainUI SetActive true", "call GameObject@ProfileCardsPanel SetActive true",
			"call DregSnapperTofu2 StartDrag", "call ScrollRect@ProfileCardsPanel OnDrag -500,0", "wait 0.3");
		var cards = (RectTransform)Go("ProfileCardsPanel/Content").transform;
		Near(-500, cards.anchoredPosition.x);   // held while dragging
		app.Do("call DregSnapperTofu2 EndDrag");
		// From -500 the nearest card stop is -700; the card now in front grows to scale 1 while
		// the other shrinks to 0.85.
		app.Eventually(() =>
		{
			Near(-700, cards.anchoredPosition.x, 1);
			Near(1, Go("DownloadCard").transform.localScale.x, 0.01f);
			Near(0.85f, Go("ProfileCard").transform.localScale.x, 0.01f);
		});

		var rooms = (RectTransform)Go("Rooms").transform;
		// Init lays out the room snapper before its first drag; rooms are 700 apart.
		app.Do("call DregSnapperTofu3 Init", "call DregSnapperTofu3 StartDrag", "call ScrollRect@ScanRoomPanel OnDrag -300,0",
			"call DregSnapperTofu3 EndDrag");
		app.Eventually(() => Near(0, rooms.anchoredPosition.x, 1));   // 300 of 700: back to the first room
		// A 400 drag is more than half of the 700 spacing, so this time the snap moves on to the
		// second room.
		app.Do("call DregSnapperTofu3 StartDrag", "call ScrollRect@ScanRoomPanel OnDrag -400,0", "call DregSnapperTofu3 EndDrag");
		app.Eventually(() => Near(-700, rooms.anchoredPosition.x, 1));
		// m_minBtnIndex holds the room now in front, 1 after the snap to -700.
		Assert.Equal(1, Go("ScanRoomPanel").GetComponent<DregSnapperTofu3>().m_minBtnIndex);
	}

	[Fact]
	public void WeightDialShowsTheTickUnderItsCentreAndSnapsToIt()
	{
		using var app = Started();
		// Opening the dial first turns it to the stored weight, here angle 0.
		app.Do("call UI_UserDataSetting WeightClick");
		var dial = Go("WeightDial").GetComponent<UI_WeightSelect>();
		app.Eventually(() => Near(0, dial.m_WeightRoot.transform.localEulerAngles.z, 0.001f));   // turned to the stored value
		// With a 2 degree gap tick n sits at 2n degrees and reads 30 + n: at 21 degrees ticks 10
		// (20) and 11 (22) are equally near, and tick 11 gives 41.
		app.Do("call UI_WeightSelect OnDrag -21,0");
		app.Eventually(() => Assert.Equal("41", dial.m_CenterNum.text));   // 21 degrees: ticks 10 and 11 tie, the later wins
		// Releasing snaps the dial onto the centred tick, 11 × 2 = 22 degrees.
		app.Do("call UI_WeightSelect OnEndDrag 0,0");
		app.Eventually(() => Near(22, dial.m_WeightRoot.transform.localEulerAngles.z));
		app.Do("call UI_WeightSelect OnDrag 30,0");   // would turn below 0: refused
		Near(22, dial.m_WeightRoot.transform.localEulerAngles.z);
		// Confirm copies the centred value onto the weight button.
		app.Do("call UI_UserDataSetting WeightConfirm");
		Assert.Equal("41", Go("BtnWeight/Weight").GetComponent<UnityEngine.UI.Text>().text);

		// Laid out again with a 1.5 degree gap: tick 15 sits at 22.5, and from 22.2 the snap turns up onto it.
		app.Do("call UI_UserDataSetting WeightClick", "set UI_WeightSelect@WeightDial.m_gap 1.5", "call UI_WeightSelect@WeightDial Init",
			"call UI_WeightSelect@WeightDial OnDrag -22.2,0");
		// 22.2 degrees at 1.5 per tick is 14.8, so tick 15 is nearest and reads 30 + 15 = 45.
		app.Eventually(() => Assert.Equal("45", dial.m_CenterNum.text));
		app.Do("call UI_WeightSelect@WeightDial OnEndDrag 0,0");
		app.Eventually(() => Near(22.5f, dial.m_WeightRoot.transform.localEulerAngles.z));
	}

	[Fact]
	public void WaveFadeRestartsFromOpaqueOnResetAndHaltsOnStop()
	{
		using var app = Started();
		var bar = Go("WaveUnitLeft1/WaveBar").GetComponent<UnityEngine.UI.Image>();
		// A wave that also fades (WAVE_XY) over 5 s, at time scale 1: a command's frames take little of the fade.
		app.Do("set Time.timeScale 1", "set UI_WaveEffect@WaveUnitLeft1.m_WaveType WAVE_XY", "set UI_WaveEffect@WaveUnitLeft1.m_duration 5",
			"call UI_WaveEffect@WaveUnitLeft1 Reset");
		// Alpha below one half shows the fade is under way before the second Reset.
		app.Eventually(() => Assert.True(bar.color.a < 0.5f));
		app.Do("call UI_WaveEffect@WaveUnitLeft1 Reset");
		Assert.True(bar.color.a > 0.8f, "alpha " + bar.color.a);   // the fade starts again from opaque
		// Stop freezes the fade where it is, so alpha after 0.3 s is compared exactly.
		app.Do("call UI_WaveEffect@WaveUnitLeft1 Stop");
		float alpha = bar.color.a;
		app.Do("wait 0.3");
		Assert.Equal(alpha, bar.color.a);
	}

	[Fact]
	public void SubtitleLeftInItsFadeBetweenPartsStaysOut()
	{
		using var app = Started();
		var first = Go("Subtitle_01").GetComponent<UI_SubtitleEffect>();
		var next = Go("Subtitle_02").GetComponent<UI_SubtitleEffect>();
		// Line 0's first part fades out over 0.15 s at 2.8 s; at time scale 0.5 a short wait's frames stay well inside that fade.
		app.Do("set Time.timeScale 0.5", "call UI_SubtitleController ShowSubtitle 0");
		// The first part has to be fully in before the loop looks for its fade-out.
		app.Eventually(() => Assert.Equal(1f, first.m_Text.color.a));
		// Steps 0.02 s at a time until alpha leaves 1, which lands inside the 0.15 s fade-out; the
		// 1000 cap bounds the loop if the fade never comes.
		for (int i = 0; i < 1000 && first.m_Text.color.a == 1f; i++) app.Do("wait 0.02");
		Assert.Equal(0, first.m_currIndex);   // in the fade between its parts
		// A new line is shown while the first is still mid-fade; once the new one is fully in, the
		// first must be left at part 0 with alpha 0.
		app.Do("call UI_SubtitleController ShowSubtitle 1");
		app.Eventually(() => Assert.Equal(1f, next.m_Text.color.a));
		Assert.Equal((0, 0f), (first.m_currIndex, first.m_Text.color.a));   // the second part never came in
	}

	[Fact]
	public void LayoutWidgetsSortResizeAndSpreadTheirCopies()
	{
		using var app = Started();
		app.Do("call GameObject@UI_SortChildren SetActive true", "call GameObject@UI_Resize SetActive true", "call GameObject@UI_ResizeByContent SetActive true",
			"call GameObject@MainUI SetActive true");
		var sort = Go("UI_SortChildren").transform;
		Assert.Equal(new[] { "Z3", "Z2", "Z1" }, Enumerable.Range(0, 3).Select(i => sort.GetChild(i).name));   // the nearest drawn last

		var resize = Go("UI_Resize");
		// 1200 is three rows of 400, and the cell width is stretched to the 864 of the container.
		Near(new Vector3(864, 1200, 0), ((RectTransform)resize.transform).sizeDelta, 0.5f);   // one 864-wide column of 400-high cells
		Near(864, resize.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize.x, 0.5f);
		// m_Size holds the measured size of the widget's content, 864 by 900.
		Near(new Vector3(864, 900, 0), Go("UI_ResizeByContent").GetComponent<UI_ResizeByContent>().m_Size, 0.5f);

		// The loading widget copies its hidden template into 12 images, 360 / 12 = 30 degrees
		// apart, so index 3 sits at 90 degrees, and radius -50 puts it at (0, -50).
		var loading = Go("MainUI/LoadingImage").GetComponent<UI_LoadingEffect>();
		Assert.Equal(12, loading.m_imageList.Count);
		Assert.False(loading.m_imageUnit.gameObject.activeSelf);
		Near(new Vector3(0, -50, 0), loading.m_imageList[3].transform.localPosition);   // 90 degrees, radius -50
	}

	[Fact]
	public void EffectsSwitchesDrawerAndPanelFlowStepThroughTheirStates()
	{
		using var app = Started();
		var bar = Go("WaveUnitLeft1/WaveBar").transform;
		// Within 0.05 s the bar's y scale has changed and stays between 1 and 1.3; Stop puts it
		// back at exactly 1.
		float y1 = bar.localScale.y;
		app.Do("wait 0.05");
		Assert.NotEqual(y1, bar.localScale.y);
		Assert.InRange(bar.localScale.y, 1f, 1.3f);
		app.Do("call UI_WaveEffect@WaveUnitLeft1 Stop");
		Assert.Equal(1, bar.localScale.y);

		var text = Go("TextDetect/Text").GetComponent<UnityEngine.UI.Text>();
		app.Do("call TextAnime@TextDetect SetLoadingSubtitle Searching true");
		// StartsWith takes the expected prefix first, so this checks that the shown text is a
		// prefix of the word, as a partly typed word is.
		Assert.StartsWith(text.text, "Searching");   // typed letter by letter
		// Polls at most 60 short waits for the dots to be added after the typed word.
		for (int i = 0; i < 60 && text.text != "Searching..."; i++) app.Do("wait 0.01");
		Assert.Equal("Searching...", text.text);   // then the loading dots

		app.Do("call GameObject@DebugTool SetActive true");
		int last = QualitySettings.names.Length - 1;
		// Each ShadowSwith call moves the quality level up by one; the loop climbs from the
		// current level to the last, and one more call wraps to 0.
		for (int level = QualitySettings.GetQualityLevel(); level < last; level++) app.Do("call ShadowSwitch ShadowSwith");
		Assert.Equal(QualitySettings.names[last], Go("ShadowSwitch/QualityName").GetComponent<UnityEngine.UI.Text>().text);
		app.Do("call ShadowSwitch ShadowSwith");
		Assert.Equal(0, QualitySettings.GetQualityLevel());   // wrapped

		// A drag on the hold detector claims the nav drawer for as long as it lasts, and the end
		// of the drag releases it.
		app.Do("call GameObject@NavHoldDetect SetActive true", "call NavHoldDetect OnBeginDrag 0,0", "call NavHoldDetect OnDrag 400,0");
		var drawer = Go("NavDrawer").GetComponent<MaterialUI.NavDrawerConfig>();
		Assert.True(drawer.m_holdByOtherDetector);
		app.Do("call NavHoldDetect OnEndDrag 0,0");
		Assert.False(drawer.m_holdByOtherDetector);

		// GoTo 1 sends the start page out and makes PhoneCode the current page.
		app.Do("call UI_CUIFlowControl GoTo 1");
		UI_CUI Page(string n) => Go("Pages/" + n).GetComponent<UI_CUI>();
		Assert.Equal(CUI_STATE.OUT, Page("Start").m_currState);
		Assert.True(Page("PhoneCode").m_unitAC.GetCurrentAnimatorStateInfo(0).IsName("CommonPanel_CurrentUse"));
		// GoTo 3 followed by GoBackTo returns the flow to index 1, with Profile unused and
		// PhoneCode current again.
		app.Do("call UI_CUIFlowControl GoTo 3", "call UI_CUIFlowControl GoBackTo");
		Assert.Equal(CUI_STATE.UN_USE, Page("Profile").m_currState);
		Assert.Equal(CUI_STATE.CURRENT_USER, Page("PhoneCode").m_currState);
		Assert.Equal(1, Go("Pages").GetComponent<UI_CUIFlowControl>().m_currIndex);

		// The short wait lets the result UI lay out before the drags; the header's world y then
		// tracks the detail scroll's drag offset.
		app.Do("call GameObject@ScanResultUI SetActive true", "wait 0.1", "call ScrollRect@DetailScroll OnDrag 0,100");
		var header = Go("TitleScroll/TitileScrollPart").transform;
		Near(100, header.position.y);   // follows the measurements' title
		app.Do("call ScrollRect@DetailScroll OnDrag 0,300");
		Near(300, header.position.y);   // and stops at the suggestions' point
	}
}
