/*
 * Declares the shared enumerations for game state, game and round modes, kill causes,
 * colour-master functions, layout snapping, powerups and effects. It also declares a serializable
 * Costume record holding a name, a code, a colour palette and a locked flag. The file holds only
 * type declarations, with no behaviour of its own.
 */
using System;

#region General classifications

public enum GameState
{
    Normal,
    Edit,
    Play
}


public enum KillType
{
    Player,
    Power,
    Pit,
    Letter
}
public enum GameMode
{
    Start,
    Play,
    Movie,
    Pause,
}
public enum RoundMode
{
    selectLetter,
    pickMelt,
    eliminateLetter,
    update,
}
public enum MasterFunctions
{
    /// <summary>
    /// Because nothing is pinned to -1, megaphone starts at 0 and each later member counts up by
    /// one, so reverseControls is 10.
    /// </summary>
    nothing = -1,
    megaphone,
    noMegaphone,
    bomb,
    grayMan,
    paintBrush,
    rock,
    paper,
    scissors,
    lightning,
    blackWhite,
    reverseControls
}
public enum ColorString
{
    N,
    O,
    C,
    I,
    L
}
public enum Fill
{
    None,
    Horizontal,
    Vertical
};


public enum SnapOptions
{
    Top,
    Bottom,
    Left,
    Right,
    Center,
    OverTop,
    OverBottom,
    OverLeft,
    OverRight,
    WaterTop

}
public enum PowerupTriggerType
{
    never,
    collide,
    letter,
    wall
}
public enum PowerupTypes
{
    speedBoost,
    superPunch,
    lightning,
    timeSlow,
    placeSwap,
    /// <summary>
    /// Explicit values leave gaps in this enum. speedBoost to placeSwap are 0 to 4, grayScale is 7,
    /// mimicry 10, shakeControls 11 and cameraInverse 13, then nothing is 14, none is 15, and each
    /// member after that counts up by one. Inserting or reordering a member shifts the numbers of
    /// every member that follows it.
    /// </summary>
    grayScale = 7,
    mimicry = 10,
    shakeControls,
    cameraInverse = 13,
    nothing,
    none,
    grabMarble,
    dontCachePoison,
    gravity,
    color,
    velocity,
    stayPuffed,
    dodgeball,
    snake,
    trail,
    electric,
    paint,
    unstable,
    colourful,
    bounce,
    blind,
    meat,
    spawn,
    throwProduct,
    lowAlbumValue,
    lavaf,
    firee,
    shuffle,
    ink,
    mimic,
    reveal,
    fast,
    blizzard,
    ice,
    tesla,
    minecart,
    choppy,
    fading,
    rupert,
    breakable,
    obesity,
    peanut,
    airPoison,
    glitter,
    flies,
    grease,
    skeleton,
    painter,
    snow,
    paintGun,
    tablecloth,
    grain,
    fog,
    thinIce,
    haste,
    nonAbsorption,
    bowling,
    mist,
    ants,
    brickEater,
    headless,
    oil,
    mold,
    bubble,
    cheeseburger,
    crazy,
    blackhole,
    chocolateFountain,
    brain,
    whale
}
public enum forceZoneTypes
{
    one,
    two,
    three,
    /// <summary>
    /// Count is 3, the number of members above it, since members start at 0.
    /// </summary>
    Count
}
public enum effectType
{
    color,
    entropy,
    countDown,
    faces,
    slowDown,
    sizeUp,
    dizzy
}

#endregion

#region Colourmaster

/// <summary>
/// Serializable lets Unity save these fields and show them in the inspector, for example as an
/// array field.
/// </summary>
[Serializable]
public class Costume
{
    public bool character;
    public bool femaleSkeleton; //only relevant to characters
    public string name;
    public string code;
    public UnityEngine.Color[] palette;
    public bool locked;
}

#endregion

#region Ambiance

public enum AmbianceState
{
    A,
    B,
    C
}

#endregion
