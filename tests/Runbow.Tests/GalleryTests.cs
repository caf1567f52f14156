using UnityEngine;
using Xunit;

// The gallery ("MenuGallery") as the scene holds it: a row of thumbnails whose galleryItem names an unlock, each opening
// the one MenuObjectGallery viewer, reached from the main menu's gallery button.
public class GalleryTests
{
	MenuObjectRunbow galleryButton;
	MenuObject firstArt, video, animatic, character, secondArt;
	MenuObjectGallery viewer;

	/// <summary>The main menu: its gallery button, selected.</summary>
	void MainMenuScene()
	{
		galleryButton = new GameObject("Gallery").AddComponent<MenuObjectRunbow>();
		galleryButton.activateWithMenuNext = true;
		// The gallery button's playList value is what the menu uses to load MenuGallery.
		galleryButton.playList = new[] { -14 };
		galleryButton.selected = true;
	}

	/// <summary>Thumbnails left to right (the first selected), each with the viewer as next; the viewer's children as it uses them.</summary>
	void GalleryScene()
	{
		viewer = new GameObject("Viewer").AddComponent<MenuObjectGallery>();
		Transform v = viewer.transform;
		viewer.mySprite = Child<SpriteRenderer>("Picture", v);
		viewer.spriteBackground = Child<SpriteRenderer>("PictureBackground", v);
		viewer.myVideo = Child<MeshRenderer>("Video", v);
		viewer.myVideo.gameObject.AddComponent<AudioSource>();
		viewer.descriptionText = Child<LocalizedText>("Description", v).gameObject;
		viewer.myHue = Boot.Skeleton("Hue", v, false, false);
		viewer.myVal = Boot.Skeleton("Val", v, true, false);
		viewer.characterName = Child<LocalizedText>("CharacterName", v);
		viewer.gameName = new[] { Child<LocalizedText>("GameName1", v), Child<LocalizedText>("GameName2", v), Child<LocalizedText>("GameName3", v) };
		viewer.characterBackgrounds = new[] { Child<SpriteRenderer>("CharacterBackground", v), Child<SpriteRenderer>("CharacterFrame", v) };
		viewer.characterStates = new[] { Child<SpriteRenderer>("GenderRow", v), Child<SpriteRenderer>("ColourRow", v), Child<SpriteRenderer>("AnimationRow", v) };

		firstArt = Thumbnail("ART_001 Run GMP Gallery");
		video = Thumbnail("VID_Trailer");
		animatic = Thumbnail("ANIM_AdventureStart");
		secondArt = Thumbnail("ART_002 King of the Hill GMP Gallery");
		character = Thumbnail("CHAR_GTLM");
		MenuObject[] row = { firstArt, video, animatic, secondArt, character };
		for (int i = 0; i < row.Length; i++)
		{
			// The first thumbnail has no left neighbour and the last no right.
			row[i].left = i > 0 ? row[i - 1].gameObject : null;
			row[i].right = i < row.Length - 1 ? row[i + 1].gameObject : null;
		}
		firstArt.selected = true;
		// Only the first picture has a zoom; the zoom test uses it.
		firstArt.galleryZoom = 2;
	}

	MenuObject Thumbnail(string item)
	{
		GameObject go = new GameObject(item);
		go.AddComponent<SpriteRenderer>();
		MenuObject thumbnail = go.AddComponent<MenuObject>();
		thumbnail.galleryItem = item;
		thumbnail.galleryGameName = new string[0];	// an inspector array: empty, not null
		thumbnail.next = viewer.gameObject;
		return thumbnail;
	}

	static T Child<T>(string name, Transform parent) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		// A LocalizedText gets a TextMesh on its object, added before it.
		if (typeof(T) == typeof(LocalizedText))
			child.AddComponent<TextMesh>();
		return child.AddComponent<T>();
	}

	static void Press(WiiUGamePadButton button)
	{
		WiiUInput.Press(button);
		Engine.Step();
		WiiUInput.Release(button);
		// 0.2 s released after each press before the next input.
		Engine.StepSeconds(0.2f);
	}

	static void Stick(Vector2 direction, int frames = 2)
	{
		WiiUInput.SetGamePadStick(direction);
		Engine.Step(frames);
		// The stick is held for the given frames, then centred; the default two frames move one
		// item.
		WiiUInput.SetGamePadStick(Vector2.zero);
		Engine.StepSeconds(0.2f);
	}

	[Fact]
	public void AnUnlockedPictureOpensZoomsPansAndClosesAndTheViewerSkipsLockedItems()
	{
		World.ToMainMenu(buildMenu: MainMenuScene);
		Engine.RegisterScene(Boot.Gallery, "MenuGallery", GalleryScene);
		UnlockTracker.SetUnlocked("ART_001 Run GMP Gallery");	// as achievements' unlocks do; VID_ and ANIM_ stay locked
		UnlockTracker.SetUnlocked("ART_002 King of the Hill GMP Gallery");
		WiiUInput.ConnectGamePad();
		Press(WiiUGamePadButton.A);	// joins
		Press(WiiUGamePadButton.A);	// the gallery button
		World.FinishTransition();
		Assert.Equal("MenuGallery", Application.loadedLevelName);

		Press(WiiUGamePadButton.A);
		Assert.True(viewer.selected);
		Assert.True(viewer.mySprite.enabled);
		// The sprite's name is the galleryItem without its "ART_" prefix: "ART_001 Run GMP
		// Gallery" gives "001 Run GMP Gallery".
		Assert.Equal("001 Run GMP Gallery", viewer.mySprite.sprite.name);
		Assert.Equal(new Vector3(0.5f, 0.5f, 1), viewer.mySprite.transform.localScale);	// gallerySize

		Press(WiiUGamePadButton.A);	// zoom: galleryZoom × 2
		Assert.Equal(new Vector3(2, 2, 4), viewer.mySprite.transform.localScale);
		Stick(new Vector2(1, 0), 10);	// pans left 0.2 a frame, and stays on this picture
		Assert.Equal("001 Run GMP Gallery", viewer.mySprite.sprite.name);
		// Ten frames at 0.2 a frame: x = -2.
		Assert.InRange(viewer.mySprite.transform.localPosition.x, -2.01f, -1.99f);
		Press(WiiUGamePadButton.A);	// back to the whole picture
		Assert.Equal(new Vector3(0, 0, -6), viewer.mySprite.transform.localPosition);

		Stick(new Vector2(1, 0));	// the video and the animatic are locked: the next picture
		Assert.Equal("002 King of the Hill GMP Gallery", viewer.mySprite.sprite.name);
		Assert.False(viewer.myVideo.enabled);

		Press(WiiUGamePadButton.B);
		Assert.True(secondArt.selected);
		Assert.False(viewer.selected);
		Assert.False(viewer.mySprite.enabled);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MovingOnFromAPlayingVideoStopsItsSound()
	{
		World.ToMainMenu(buildMenu: MainMenuScene);
		Engine.RegisterScene(Boot.Gallery, "MenuGallery", GalleryScene);
		// The video for "VID_Trailer" is looked up as "Gallery/Trailer"; its clip is 60 s long.
		MovieTexture trailer = new MovieTexture { audioClip = new AudioClip { length = 60 } };
		Resources.Register("Gallery/Trailer", trailer);
		foreach (string item in new[] { "ART_001 Run GMP Gallery", "VID_Trailer", "ART_002 King of the Hill GMP Gallery" })
			UnlockTracker.SetUnlocked(item);
		WiiUInput.ConnectGamePad();
		Press(WiiUGamePadButton.A);	// joins
		Press(WiiUGamePadButton.A);	// the gallery button
		World.FinishTransition();
		Press(WiiUGamePadButton.A);	// the first picture

		Stick(new Vector2(1, 0));	// the video, with its sound
		Assert.True(trailer.isPlaying && viewer.myVideo.audio.isPlaying);
		Stick(new Vector2(1, 0));	// past the locked animatic: the next picture
		Assert.Equal("002 King of the Hill GMP Gallery", viewer.mySprite.sprite.name);
		Assert.False(trailer.isPlaying || viewer.myVideo.audio.isPlaying);
		Assert.Empty(Engine.Errors);
	}
}
