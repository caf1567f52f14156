/*
 * Shows one gallery entry at a time, picked by the prefix of the calling menu item's galleryItem
 * string: a sprite, a movie with its sound, an instantiated animatic, or a dressed character
 * skeleton. NewElement hides whatever was shown before and then builds the new entry. The
 * direction handlers do one of two things. In a character view they step it through gender, colour
 * and animation. Otherwise they walk the caller's left, right, up or down links, skip locked
 * items, and call NewElement again. Music volume is saved before a video or animatic and restored
 * on deselect or when moving away, and the hold handlers pan a zoomed sprite within fixed bounds.
 */
using UnityEngine;

public class MenuObjectGallery : MenuObject
{
    /// <summary>
    /// Shown for ART entries. Next scales it to zoom and the hold handlers move it while zoomed.
    /// </summary>
    public SpriteRenderer mySprite;
    public SpriteRenderer spriteBackground;
    public MeshRenderer myVideo;
    public GameObject descriptionText;
    /// <summary>
    /// Two skeleton objects. myVal is used when isFemale is true and myHue otherwise, and only the
    /// chosen one has its renderer and animation enabled.
    /// </summary>
    public GameObject myHue, myVal;
    public LocalizedText characterName;
    /// <summary>
    /// NewElement and OnDeselect erase three entries, so three are needed. SetName writes entry i
    /// for each line of the caller's galleryGameName, so that array must not be longer than this
    /// one.
    /// </summary>
    public LocalizedText[] gameName;
    /// <summary>
    /// Two entries, both enabled for a character view. Entry 0 is also tinted with the palette
    /// colour by ChangeColor.
    /// </summary>
    public SpriteRenderer[] characterBackgrounds;
    /// <summary>
    /// One marker per charState value. Only the entry matching the current state is enabled.
    /// </summary>
    public SpriteRenderer[] characterStates;

    CostumesManager costumesManager;

    MenuObject myCaller;
    /// <summary>
    /// True while an ART sprite is enlarged by Next. It blocks moving to other entries and lets the
    /// hold handlers pan.
    /// </summary>
    bool zoomedIn;

    GameObject animatic;
    MovieTexture movTexture;
    /// <summary>
    /// Music volumes read before an animatic or a video starts. preVideoMusicVolume is zeroed after
    /// OnDeselect restores it, so it is put back only once.
    /// </summary>
    float preAnimaticVol = 1, preVideoMusicVolume;

    /// <summary>
    /// skelColor indexes the costume palette and cycles 0..8 in colour state; OnDeselect resets it
    /// to 0. skelAnimation cycles through the values 0, 1 and 21.
    /// </summary>
    int skelColor, skelAnimation;
    bool isFemale;

    string costumeCode;

    bool showingACharacter;
    /// <summary>
    /// Selects what Left and Right change in a character view: 0 switches gender, 1 the palette
    /// colour, 2 the animation. Up and Down move between these states.
    /// </summary>
    int charState;

    static System.Collections.Generic.Dictionary<string, int> cc, cd;

    protected override void OnSelect(MenuObject caller)
    {
        // All setup lives in NewElement so the direction handlers can show a neighbour without
        // going through selection again.
        NewElement(caller);
    }

    void NewElement(MenuObject caller)
    {
        // Stop any movie and its sound left over from the previous entry before the renderers are
        // reused.
        if (movTexture)
            if (movTexture.isPlaying)
                movTexture.Stop();
        if (myVideo.audio.isPlaying)
            myVideo.audio.Stop();

        // Reset every display part to hidden or empty. Only the branch chosen below turns its own
        // parts back on.
        characterName.Erase();
        for (int i = 0; i < 3; i++)
            gameName[i].Erase();
        showingACharacter = false;
        mySprite.enabled = false;
        myVideo.enabled = false;
        spriteBackground.enabled = false;

        for (int i = 0; i < 2; i++)
            characterBackgrounds[i].enabled = false;
        for (int i = 0; i < 3; i++)
            characterStates[i].enabled = false;
        myHue.GetComponent<SkeletonAnimation>().enabled = false;
        myVal.GetComponent<SkeletonAnimation>().enabled = false;
        myHue.GetComponent<MeshRenderer>().enabled = false;
        myVal.GetComponent<MeshRenderer>().enabled = false;
        // Kept so the direction handlers, Next, Back and SetName read the links and gallery
        // settings of the entry now shown.
        myCaller = caller;

        // The description is written only when longer than one character. An empty or
        // one-character string hides the text.
        if (myCaller.galleryDescription.Length > 1)
        {
            descriptionText.GetComponent<LocalizedText>().Write(myCaller.galleryDescription);
            descriptionText.renderer.enabled = true;
        }
        else
            descriptionText.renderer.enabled = false;

        // galleryItem is a prefix and a resource name joined by '_', e.g. "ART_Map" loads
        // Gallery/Map as a sprite. The known prefixes read the second part, so it must be present;
        // an unknown prefix leaves everything hidden.
        string[] parseInput = caller.galleryItem.Split('_');
        switch (parseInput[0])
        {
            case "ART":
                zoomedIn = false;
                // ART opens unzoomed, at the caller's gallerySize on x and y, centred at z -6.
                mySprite.transform.localScale = new Vector3(myCaller.gallerySize, myCaller.gallerySize, 1);
                mySprite.transform.localPosition = new Vector3(0, 0, -6);
                mySprite.enabled = true;
                mySprite.sprite = Resources.Load<Sprite>("Gallery/" + parseInput[1]);
                spriteBackground.enabled = true;
                break;
            case "VID":
                // The volume is saved so OnDeselect can restore it. The movie's own sound clip
                // plays through myVideo's AudioSource alongside the texture.
                preVideoMusicVolume = MusicManager.GetVolume();
                myVideo.enabled = true;
                movTexture = Resources.Load<MovieTexture>("Gallery/" + parseInput[1]);
                myVideo.material.mainTexture = movTexture;
                if (!audio)
                    gameObject.AddComponent<AudioSource>();
                myVideo.audio.clip = movTexture.audioClip;
                movTexture.Play();
                myVideo.audio.Play();
                spriteBackground.enabled = true;
                break;
            case "ANIM":
                // The animatic prefab is spawned from Gallery/Animatics/<name> at y -100. Music is
                // muted while it plays and restored from preAnimaticVol when the animatic is
                // destroyed.
                animatic = (GameObject)Instantiate(Resources.Load<GameObject>("Gallery/Animatics/" + parseInput[1]), new Vector3(0, -100, -6.5f), Quaternion.identity);
                preAnimaticVol = MusicManager.GetVolume();
                MusicManager.SetVolume(0);

                // galleryTime is set for each listed animatic name. A name not listed leaves
                // galleryTime as it was.
                switch (parseInput[1])
                {
                    case "AdventureStart":
                        galleryTime = 40; break;
                    case "AdventureEnd":
                        galleryTime = 58; break;
                    case "BowhemothStart":
                        galleryTime = 13; break;
                    case "BowhemothEnd":
                        galleryTime = 4.25f; break;
                    case "SpaceStartAnim":
                        galleryTime = 90; break;
                    case "SpaceEndAnim":
                        galleryTime = 90; break;
                }
                break;
            case "CHAR":
                showingACharacter = true;
                costumeCode = parseInput[1];

                // Costumes flagged character start in state 2 (animation), all others in state 0
                // (gender).
                Costume myCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode);
                charState = myCostume.character? 2 : 0;
                
                isFemale = myCostume.femaleSkeleton;

                SetName(myCostume);

                // Only the skeleton matching the costume's gender is shown. The other one stays
                // hidden from the reset above.
                MeshRenderer mr = isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
                mr.enabled = true;
                SkeletonAnimation tempAnim = mr.GetComponent<SkeletonAnimation>();

                ChangeColor(myCostume, tempAnim);

                characterBackgrounds[0].enabled = true;
                characterBackgrounds[1].enabled = true;

                characterStates[0].enabled = charState == 0;
                characterStates[1].enabled = charState == 1;
                characterStates[2].enabled = charState == 2;



                // Both skeletons are reset to animation 0. The shown one is then dressed in the
                // costume, given costumeCode as its override, set to animation 0 and
                // force-updated.
                skelAnimation = 0;
                AnimationSetter tempAnimSetter = myHue.GetComponent<AnimationSetter>();
                tempAnimSetter.ChangeCurrentAnimation(skelAnimation);
                tempAnimSetter = myVal.GetComponent<AnimationSetter>();
                tempAnimSetter.ChangeCurrentAnimation(skelAnimation);
                tempAnimSetter = mr.GetComponent<AnimationSetter>();

                tempAnimSetter.DressUpAll(myCostume, false, false);

                tempAnimSetter.costumeOverride = costumeCode;
                tempAnimSetter.ChangeCurrentAnimation(0);

                tempAnimSetter.ForceUpdate();
                break;
        }
    }

    protected override void OnDeselect()
    {
        // Undo everything NewElement may have turned on: stop the video, restore saved volumes,
        // destroy any animatic, and hide the skeletons and names.
        mySprite.enabled = false;
        if (movTexture)
            if (movTexture.isPlaying)
               movTexture.Stop();
        if (myVideo.audio.isPlaying)
            myVideo.audio.Stop();
        // A saved volume of exactly 0 is never restored. Zeroing it afterwards stops a later
        // deselect from restoring it again.
        if (preVideoMusicVolume > 0)
        {
            MusicManager.SetVolume(preVideoMusicVolume);
            preVideoMusicVolume = 0;
        }
        if (animatic)
        {
            MusicManager.SetVolume(preAnimaticVol);
            Destroy(animatic);
        }
        myVideo.enabled = false;
        myHue.GetComponent<SkeletonAnimation>().enabled = false;
        myVal.GetComponent<SkeletonAnimation>().enabled = false;
        myHue.GetComponent<MeshRenderer>().enabled = false;
        myVal.GetComponent<MeshRenderer>().enabled = false;
        characterName.Erase();
        for (int i = 0; i < 3; i++)
            gameName[i].Erase();
        // The next character shown starts on palette entry 0.
        skelColor = 0;
    }

    protected override void Left()
    {
        // In a character view Left acts only on the current state and never moves to another
        // entry.
        if (showingACharacter)
        {
            if (charState == 0)
                ChangeGender();
            if (charState == 1)
            {
                // Wraps 0 to 8, so colours run over the nine palette entries 0..8.
                skelColor--;
                if (skelColor == -1)
                    skelColor = 8;

                MeshRenderer mr = isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
                Costume myCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode, isFemale);
                SkeletonAnimation tempAnim = mr.GetComponent<SkeletonAnimation>();
                ChangeColor(myCostume, tempAnim);
            }
            if (charState == 2)
            {
                // Backward cycle 0 -> 21 -> 1 -> 0. Any other value is left as it is.
                if (skelAnimation == 0)
                    skelAnimation = 21;
                else if (skelAnimation == 1)
                    skelAnimation = 0;
                else if (skelAnimation == 21)
                    skelAnimation = 1;

                MeshRenderer mr = isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
                AnimationSetter tempAnimSetter = mr.GetComponent<AnimationSetter>();
                tempAnimSetter.costumeOverride = costumeCode;
                tempAnimSetter.ChangeCurrentAnimation(skelAnimation);
            }
            return;
        }
        // While zoomed, the arrows only pan through the hold handlers, so moving to a neighbour is
        // blocked.
        if (zoomedIn)
            return;

        bool success = false;
        bool endOfCycle = false;

        // Follow the left links until an unlocked item is found. A missing link ends the search
        // and leaves the current entry shown.
        GameObject newMenuObject = myCaller.left;

        while (!success && !endOfCycle)
        {
            if (newMenuObject)
            {
                if (UnlockTracker.GetUnlocked(newMenuObject.GetComponent<MenuObject>().galleryItem))
                    success = true;
                else
                    newMenuObject = newMenuObject.GetComponent<MenuObject>().left;
            }
            else
                endOfCycle = true;
        }
        if (success)
        {
            // NewElement does not remove an animatic, so it is destroyed here and the muted music
            // volume is restored first.
            if (animatic)
            {
                MusicManager.SetVolume(preAnimaticVol);
                Destroy(animatic);
            }
            NewElement(newMenuObject.GetComponent<MenuObject>());
        }
    }

    protected override void Right()
    {

        // Same as Left but forward: the colour goes up and the animation cycle runs the other way.
        if (showingACharacter)
        {
            if (charState == 0)
                ChangeGender();
            if (charState == 1)
            {
                skelColor++;
                // Wraps 8 back to 0.
                if (skelColor == 9)
                    skelColor = 0;

                MeshRenderer mr = isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
                Costume myCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode, isFemale);
                SkeletonAnimation tempAnim = mr.GetComponent<SkeletonAnimation>();
                ChangeColor(myCostume, tempAnim);

                SetName(myCostume);
            }
            if (charState == 2)
            {
                // Forward cycle 0 -> 1 -> 21 -> 0, the reverse of Left.
                if (skelAnimation == 21)
                    skelAnimation = 0;
                else if (skelAnimation == 1)
                    skelAnimation = 21;
                else if (skelAnimation == 0)
                    skelAnimation = 1;

                MeshRenderer mr = isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
                AnimationSetter tempAnimSetter = mr.GetComponent<AnimationSetter>();
                tempAnimSetter.costumeOverride = costumeCode;
                tempAnimSetter.ChangeCurrentAnimation(skelAnimation);
            }
            return;
        }
        if (zoomedIn)
            return;

        bool success = false;
        bool endOfCycle = false;

        // Same search as Left, following the right links instead.
        GameObject newMenuObject = myCaller.right;

        while (!success && !endOfCycle)
        {
            if (newMenuObject)
            {
                if (UnlockTracker.GetUnlocked(newMenuObject.GetComponent<MenuObject>().galleryItem))
                    success = true;
                else
                    newMenuObject = newMenuObject.GetComponent<MenuObject>().right;
            }
            else
                endOfCycle = true;
        }
        if (success)
        {
            if (animatic)
            {
                MusicManager.SetVolume(preAnimaticVol);
                Destroy(animatic);
            }
            NewElement(newMenuObject.GetComponent<MenuObject>());
        }
    }

    protected override void Up()
    {
        if (showingACharacter)
        {
            // Moves one state back toward 0, except for costumes flagged character. Those start at
            // 2 and Down cannot go past 2, so they stay in the animation state.
            if (charState != 0 && !GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode).character)
            {
                charState--;

                characterStates[0].enabled = charState == 0;
                characterStates[1].enabled = charState == 1;
                characterStates[2].enabled = charState == 2;
            }
            return;
        }
        if (zoomedIn)
            return;

        bool success = false;
        bool endOfCycle = false;

        // Same search as Left, following the up links.
        GameObject newMenuObject = myCaller.up;

        while (!success && !endOfCycle)
        {
            if (newMenuObject)
            {
                if (UnlockTracker.GetUnlocked(newMenuObject.GetComponent<MenuObject>().galleryItem))
                    success = true;
                else
                    newMenuObject = newMenuObject.GetComponent<MenuObject>().up;
            }
            else
                endOfCycle = true;
        }
        if (success)
        {
            if (animatic)
            {
                MusicManager.SetVolume(preAnimaticVol);
                Destroy(animatic);
            }
            NewElement(newMenuObject.GetComponent<MenuObject>());
            return;
        }
    }

    protected override void Down()
    {
        if (showingACharacter)
        {
            // Moves one state forward, stopping at 2.
            if (charState != 2)
            {
                charState++;

                characterStates[0].enabled = charState == 0;
                characterStates[1].enabled = charState == 1;
                characterStates[2].enabled = charState == 2;
            }
            return;
        }
        if (zoomedIn)
            return;

        bool success = false;
        bool endOfCycle = false;

        // Same search as Left, following the down links.
        GameObject newMenuObject = myCaller.down;

        while (!success && !endOfCycle)
        {
            if (newMenuObject)
            {
                if (UnlockTracker.GetUnlocked(newMenuObject.GetComponent<MenuObject>().galleryItem))
                    success = true;
                else
                    newMenuObject = newMenuObject.GetComponent<MenuObject>().down;
            }
            else
                endOfCycle = true;
        }
        if (success)
        {
            if (animatic)
            {
                MusicManager.SetVolume(preAnimaticVol);
                Destroy(animatic);
            }
            NewElement(newMenuObject.GetComponent<MenuObject>());
        }
    }

    protected override void Next()
    {
        // The first press zooms an ART sprite when the caller's galleryZoom is above 0. It
        // multiplies every scale axis by galleryZoom * 2, e.g. size 1 with zoom 1.5 gives scale 3.
        // The next press restores the size and centres the sprite.
        if (!zoomedIn && mySprite.enabled && myCaller.galleryZoom > 0)
        {
            mySprite.transform.localScale *= myCaller.galleryZoom * 2;
            zoomedIn = true;
            return;
        }
        else if (zoomedIn)
        {
            zoomedIn = false;
            mySprite.transform.localScale = new Vector3(myCaller.gallerySize, myCaller.gallerySize, 1);
            mySprite.transform.localPosition = new Vector3(0, 0, -6);
        }
    }

    protected override void Back()
    {
        // Returns to the menu item that opened this entry.
        Jump(myCaller.gameObject, directions.back);
    }

    protected override void LeftHold()
    {
        // Each call moves the sprite 0.2 opposite to the held direction. The bound is checked
        // before the step, so x can pass ±15.95 (y ±25.95 for up and down) by up to 0.2.
        if (zoomedIn)
            if (mySprite.transform.localPosition.x < 15.95f)
                mySprite.transform.localPosition += new Vector3(0.2f, 0, 0);
    }

    protected override void RightHold()
    {
        if (zoomedIn)
            if (mySprite.transform.localPosition.x > -15.95f)
                mySprite.transform.localPosition += new Vector3(-0.2f, 0, 0);
    }

    protected override void UpHold()
    {
        if (zoomedIn)
            if (mySprite.transform.localPosition.y > -25.95f)
                mySprite.transform.localPosition += new Vector3(0, -0.2f, 0);
    }

    protected override void DownHold()
    {
        if (zoomedIn)
            if (mySprite.transform.localPosition.y < 25.95f)
                mySprite.transform.localPosition += new Vector3(0, 0.2f, 0);
    }

    /// <summary>
    /// Same clean-up as moving to another entry, then leaves the way Back does.
    /// </summary>
    protected override void AnimaticEnd()
    {
        if (animatic)
        {
            MusicManager.SetVolume(preAnimaticVol);
            Destroy(animatic);
        }
        Back();
    }

    /// <summary>
    /// Enables the given skeleton and tints it with palette[skelColor], so skelColor must be a
    /// valid palette index. For costume code "CLON" the skeleton stays white (1,1,1,1), while the
    /// background and texts still take the palette colour. SetName then rewrites the names.
    /// </summary>
    void ChangeColor(Costume tempCostume, SkeletonAnimation tempAnimation)
    {
        tempAnimation.enabled = true;
        Color myC = tempCostume.palette[skelColor];
        if (tempCostume.code != "CLON")
        {
            tempAnimation.skeleton.R = myC.r;
            tempAnimation.skeleton.G = myC.g;
            tempAnimation.skeleton.B = myC.b;
            tempAnimation.skeleton.A = myC.a;
        }
        else
        {
            tempAnimation.skeleton.R = 1;
            tempAnimation.skeleton.G = 1;
            tempAnimation.skeleton.B = 1;
            tempAnimation.skeleton.A = 1;
        }

        characterBackgrounds[0].color = myC;
        characterName.GetComponent<TextMesh>().color = myC;
        for (int i = 0; i < 3; i++)
            gameName[i].GetComponent<TextMesh>().color = myC;
        SetName(tempCostume);
    }

    /// <summary>
    /// Flips gender and loads the costume for that gender. Both skeletons are hidden, then only the
    /// matching one is shown, tinted with the current skelColor, dressed, and set to animation 0.
    /// </summary>
    void ChangeGender()
    {
        isFemale = !isFemale;

        Costume myCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode, isFemale);

        myHue.GetComponent<SkeletonAnimation>().enabled = false;
        myVal.GetComponent<SkeletonAnimation>().enabled = false;
        myHue.GetComponent<MeshRenderer>().enabled = false;
        myVal.GetComponent<MeshRenderer>().enabled = false;

        MeshRenderer mr = isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
        mr.enabled = true;
        SkeletonAnimation tempAnim = mr.GetComponent<SkeletonAnimation>();

        ChangeColor(myCostume, tempAnim);

        AnimationSetter tempAnimSetter = mr.GetComponent<AnimationSetter>();

        tempAnimSetter.DressUpAll(myCostume, false, false);

        tempAnimSetter.costumeOverride = costumeCode;
        tempAnimSetter.ChangeCurrentAnimation(0);

        tempAnimSetter.ForceUpdate();

        SetName(myCostume);
    }

    /// <summary>
    /// costumesManager is found on first use. A costume flagged character shows its own name. Any
    /// other shows the colour name for skelColor plus "val" or "hue" by gender, e.g. skelColor 3 on
    /// the male skeleton gives colour 3's name followed by " hue".
    /// </summary>
    void SetName(Costume tempCostume)
    {
        if (!costumesManager)
            costumesManager = FindObjectOfType<CostumesManager>();

        string tempName = string.Empty;
        if (tempCostume.character)
            tempName = tempCostume.name;
        else
            tempName = costumesManager.GetColorNameByNum(skelColor) + " " + (isFemale? "val" : "hue");
        characterName.Write(tempName);

        if (myCaller.galleryGameName.Length > 0)
            for (int i = 0; i < myCaller.galleryGameName.Length; i++)
                gameName[i].Write(myCaller.galleryGameName[i]);
    }
}
