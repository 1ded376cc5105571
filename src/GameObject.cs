/*
 * Declares shared enumerations for attack, bonus, facing direction, game sequence, spawning and
 * special kinds; none hold logic.
 */
using Microsoft.Xna.Framework;

namespace MyGame
{
    public enum AttackMode
    {
        None,
        Unbreakable,
        PopEasy,
        Popup,
        Full
    }

    public enum BonusMode
    {
        None,
        Timer,
        ChainJump,
        ShakeKill,
        StarCollect,
        Protect,
        Win
    }

    public enum Direction
    {
        None = 0,
        Left = 1,
        Right = 2
    }

    /// <summary>
    /// MainMenuScreen sets AboutMusic1 when the Music Credits entry is chosen.
    /// </summary>
    public enum SequenceState
    {
        Idle,
        ClownsLeft,
        GameIntro,
        ChapterIntro,
        Intro,
        FadeIn,
        Playing,
        Goal,
        Goal4,
        TooBad,
        GameOver,
        AboutMusic1,
        TotalVictory
    }

    public enum SpawnMode
    {
        None = 0,
        /// <summary>
        /// Ground (1) and Air (2) are separate bits, so GroundAndAir (3) is their bitwise OR.
        /// </summary>
        Ground = 1,
        Air = 2,
        GroundAndAir = 3
    }

    public enum SpecialType
    {
        None,
        Unbreakable,
        Star,
        Thief,
        Spy,
        King
    }

}
