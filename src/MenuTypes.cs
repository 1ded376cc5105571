/*
 * Declares the enumerations MainMenuScreen uses to build and route menus: which action an entry
 * triggers, which menu is showing, how an entry responds to selection, and whether the screen is
 * transitioning, visible or disabled.
 */
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyGame
{
    public enum MenuEntryType
    {
        Unlock,
        Unpause,
        New,
        Options,
        AboutMusic,
        EndGame,
        Exit,
        SfxVol,
        MusicVol,
        StartNew,
        ChapterSelect,
        Extras,
        Practice1,
        Practice2,
        LostLevels,
        Chapter1,
        Chapter2,
        Chapter3,
        Chapter4,
        SubChapter1,
        SubChapter2,
        SubChapter3,
        SubChapter4
    }

    public enum MenuType
    {
        Main,
        Options,
        NewGame,
        Extras,
        NewOldGame,
        NewChap
    }

    /// <summary>
    /// Slider entries carry a Value; chapters not yet reached are added as Disabled rather than
    /// left out.
    /// </summary>
    public enum MenuSelectType
    {
        Animate,
        Immediate,
        Slider,
        Disabled
    }

    /// <summary>
    /// MainMenuScreen sets TransitionOn when showing a menu and Disabled when closing it.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Visible,
        Disabled
    }
}
