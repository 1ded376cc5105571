/*
 * Drives the game's menus with one screen that rebuilds its entry list for each MenuType and maps
 * each choice to a game action. DisplayMenu records the type, calls BuildMenu to refill
 * MenuEntries, plays the inflate cue, flags the main screen's GameMenu and starts the screen
 * transition; moving between submenus is just another DisplayMenu call. The overrides receive
 * selections, slider moves, OK and cancel, and either open another menu, start play through
 * NewGame(world, subworld, flag), or clear GameMenu and disable the screen. The Options menu saves
 * the volumes when built so cancel can put them back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MyGame
{
    public class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Sixteen labels in four groups of four; the NewChap list for world w reads indices
        /// (w-1)*4 onward, e.g. world 3 uses indices 8 to 11.
        /// </summary>
        public static readonly string[] chapter_text = new string[]
        {
            "Chapter 1-1", "Chapter 1-2", "Chapter 1-3", "Chapter 1-4",
            "Chapter 2-1", "Chapter 2-2", "Chapter 2-3", "Chapter 2-4",
            "Chapter 3-1", "Chapter 3-2", "Chapter 3-3", "Chapter 3-4",
            "Chapter 4-1", "Chapter 4-2", "Chapter 4-3", "Chapter 4-4"
        };

        /// <summary>
        /// Trial state seen by the last BuildMenu; Update compares it with the live value to know
        /// when to rebuild.
        /// </summary>
        bool WasTrialMode;
        MenuType menuType;
        /// <summary>
        /// Volumes captured when the Options menu is built; OnCancel writes them back to discard
        /// slider changes.
        /// </summary>
        float localSongVol;
        float localSoundVol;
        /// <summary>
        /// Two-step handshake for the sample pop: the sound slider sets StillNeedSound, the next
        /// Update turns it into NeedSoundSample, and the cue plays on a later Update; a fresh
        /// slider move in between re-arms the first step and postpones the pop.
        /// </summary>
        bool NeedSoundSample;
        bool StillNeedSound;

        /// <summary>
        /// World 1 to 4 chosen in the new-game list; NewChap builds from it and the SubChapter
        /// entries pass it to NewGame.
        /// </summary>
        int MenuWorld;
        /// <summary>
        /// True while the chapter list comes from the Rage Mode menu; Chapter entries then start
        /// play directly with the flag set instead of opening a sub-chapter list.
        /// </summary>
        bool MenuOldWorld;

        /// <summary>
        /// Starts disabled; nothing shows until DisplayMenu is called.
        /// </summary>
        public MainMenuScreen()
        {
            ScreenState = ScreenState.Disabled;
        }

        /// <summary>
        /// Every menu change goes through here, so each switch rebuilds the entries, resets
        /// selection and replays the inflate cue.
        /// </summary>
        public void DisplayMenu(MenuType type)
        {
            menuType = type;
            BuildMenu();
            ScreenManager.SoundBank.PlayCue("inflate");
            game.mainScreen.GameMenu = true;

            ScreenState = ScreenState.TransitionOn;
        }

        /// <summary>
        /// Clearing the sound flags drops any pop queued from the volume sliders so it cannot play
        /// after leaving Options.
        /// </summary>
        public void BuildMenu()
        {
            NeedSoundSample = false;
            StillNeedSound = false;

            MenuEntries.Clear();
            // Selection returns to the first entry on every rebuild, including one caused by a
            // trial-state change.
            selectedEntry = 0;

            WasTrialMode = Guide.IsTrialMode;
            if (menuType == MenuType.Main)
            {
                // The Main list depends on whether a game is running: Return to Game leads, Music
                // Credits is left out, and the last entry ends the game instead of exiting.
                if (game.mainScreen.GameStarted)
                    MenuEntries.Add(new MenuItem("Return to Game", MenuSelectType.Animate, MenuEntryType.Unpause, 0.0f));
                MenuEntries.Add(new MenuItem("Start New Game", MenuSelectType.Immediate, MenuEntryType.New, 0.0f));
                MenuEntries.Add(new MenuItem("Game Options", MenuSelectType.Immediate, MenuEntryType.Options, 0.0f));
                if (!game.mainScreen.GameStarted)
                    MenuEntries.Add(new MenuItem("Music Credits", MenuSelectType.Animate, MenuEntryType.AboutMusic, 0.0f));
                if (WasTrialMode)
                    MenuEntries.Add(new MenuItem("Unlock Full Game", MenuSelectType.Animate, MenuEntryType.Unlock, 0.0f));

                if (!game.mainScreen.GameStarted)
                    MenuEntries.Add(new MenuItem("Exit Balloon Guard", MenuSelectType.Animate, MenuEntryType.Exit, 0.0f));
                else
                    MenuEntries.Add(new MenuItem("End Current Game", MenuSelectType.Animate, MenuEntryType.EndGame, 0.0f));
            }
            else if (menuType == MenuType.Options)
            {
                // The sliders start at the current volumes, and the same values are kept for
                // restore on cancel.
                localSongVol = ScreenManager.GetSongVolume();
                localSoundVol = ScreenManager.GetSoundVolume();

                MenuEntries.Add(new MenuItem("Sound Volume", MenuSelectType.Slider, MenuEntryType.SfxVol, localSoundVol));
                MenuEntries.Add(new MenuItem("Music Volume", MenuSelectType.Slider, MenuEntryType.MusicVol, localSongVol));
            }
            else if (menuType == MenuType.NewGame)
            {
                MenuOldWorld = false;
                MenuEntries.Add(new MenuItem("Chapter 1", MenuSelectType.Immediate, MenuEntryType.Chapter1, 0.0f));
                // A chapter is selectable only once BestWorld reaches its number; e.g. BestWorld 3
                // enables Chapters 2 and 3 and adds Chapter 4 as Disabled.
                if (game.mainScreen.BestWorld < 2)
                    MenuEntries.Add(new MenuItem("Chapter 2", MenuSelectType.Disabled, MenuEntryType.Chapter2, 0.0f));
                else
                    MenuEntries.Add(new MenuItem("Chapter 2", MenuSelectType.Immediate, MenuEntryType.Chapter2, 0.0f));

                if (game.mainScreen.BestWorld < 3)
                    MenuEntries.Add(new MenuItem("Chapter 3", MenuSelectType.Disabled, MenuEntryType.Chapter3, 0.0f));
                else
                    MenuEntries.Add(new MenuItem("Chapter 3", MenuSelectType.Immediate, MenuEntryType.Chapter3, 0.0f));

                if (game.mainScreen.BestWorld < 4)
                    MenuEntries.Add(new MenuItem("Chapter 4", MenuSelectType.Disabled, MenuEntryType.Chapter4, 0.0f));
                else
                    MenuEntries.Add(new MenuItem("Chapter 4", MenuSelectType.Immediate, MenuEntryType.Chapter4, 0.0f));
                // Extras has no lock here; the trial check happens when its items are chosen.
                MenuEntries.Add(new MenuItem("Extras...", MenuSelectType.Immediate, MenuEntryType.Extras, 0.0f));
            }
            else if (menuType == MenuType.NewOldGame)
            {
                MenuOldWorld = true;
                // Same gating as the new-game list but against BestOldWorld; these Chapter entries
                // start play directly when chosen.
                MenuEntries.Add(new MenuItem("Chapter 1", MenuSelectType.Animate, MenuEntryType.Chapter1, 0.0f));
                if (game.mainScreen.BestOldWorld < 2)
                    MenuEntries.Add(new MenuItem("Chapter 2", MenuSelectType.Disabled, MenuEntryType.Chapter2, 0.0f));
                else
                    MenuEntries.Add(new MenuItem("Chapter 2", MenuSelectType.Animate, MenuEntryType.Chapter2, 0.0f));

                if (game.mainScreen.BestOldWorld < 3)
                    MenuEntries.Add(new MenuItem("Chapter 3", MenuSelectType.Disabled, MenuEntryType.Chapter3, 0.0f));
                else
                    MenuEntries.Add(new MenuItem("Chapter 3", MenuSelectType.Animate, MenuEntryType.Chapter3, 0.0f));

                if (game.mainScreen.BestOldWorld < 4)
                    MenuEntries.Add(new MenuItem("Chapter 4", MenuSelectType.Disabled, MenuEntryType.Chapter4, 0.0f));
                else
                    MenuEntries.Add(new MenuItem("Chapter 4", MenuSelectType.Animate, MenuEntryType.Chapter4, 0.0f));
            }
            else if (menuType == MenuType.Extras)
            {
                MenuEntries.Add(new MenuItem("Balloon Practice Field", MenuSelectType.Animate, MenuEntryType.Practice1, 0.0f));
                MenuEntries.Add(new MenuItem("Clown Practice Field", MenuSelectType.Animate, MenuEntryType.Practice2, 0.0f));
                MenuEntries.Add(new MenuItem("'Rage Mode' (Original Game Release)", MenuSelectType.Immediate, MenuEntryType.LostLevels, 0.0f));
            }
            else if (menuType == MenuType.NewChap)
            {
                // MenuWorld is 1-based; i selects the group in chapter_text and the slot in
                // BestSubWorld.
                int i = MenuWorld - 1;
                MenuEntries.Add(new MenuItem(chapter_text[i*4], MenuSelectType.Animate, MenuEntryType.SubChapter1, 0.0f));
                // Sub-chapter 1 is always open; sub-chapter n needs BestSubWorld[i] of at least n.
                if (game.mainScreen.BestSubWorld[i] < 2)
                    MenuEntries.Add(new MenuItem(chapter_text[i * 4 + 1], MenuSelectType.Disabled, MenuEntryType.SubChapter2, 0.0f));
                else
                    MenuEntries.Add(new MenuItem(chapter_text[i * 4 + 1], MenuSelectType.Animate, MenuEntryType.SubChapter2, 0.0f));

                // Only worlds 1 to 3 list sub-chapters 3 and 4, so the world-4 list holds two
                // entries and labels 14 and 15 are never shown.
                if (i < 3)
                {
                    if (game.mainScreen.BestSubWorld[i] < 3)
                        MenuEntries.Add(new MenuItem(chapter_text[i * 4 + 2], MenuSelectType.Disabled, MenuEntryType.SubChapter3, 0.0f));
                    else
                        MenuEntries.Add(new MenuItem(chapter_text[i * 4 + 2], MenuSelectType.Animate, MenuEntryType.SubChapter3, 0.0f));

                    if (game.mainScreen.BestSubWorld[i] < 4)
                        MenuEntries.Add(new MenuItem(chapter_text[i * 4 + 3], MenuSelectType.Disabled, MenuEntryType.SubChapter4, 0.0f));
                    else
                        MenuEntries.Add(new MenuItem(chapter_text[i * 4 + 3], MenuSelectType.Animate, MenuEntryType.SubChapter4, 0.0f));
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus)
        {
            // A purchase can end trial mode while the menu is open; rebuilding adds or drops the
            // Unlock entry.
            if (WasTrialMode != Guide.IsTrialMode)
                BuildMenu();

            // A pending slider change is promoted first; the pop plays only on a later Update with
            // no new change.
            if (StillNeedSound)
            {
                NeedSoundSample = true;
                StillNeedSound = false;
            }
            else if (NeedSoundSample)
            {
                NeedSoundSample = false;
                ScreenManager.SoundBank.PlayCue("pop");
            }

            base.Update(gameTime, otherScreenHasFocus);
        }

        /// <summary>
        /// Volume is applied live while sliding; only the sound slider queues a sample pop.
        /// </summary>
        protected override void OnChangeSliderValue(int entryIndex)
        {
            switch (MenuEntries[entryIndex].EntryType)
            {
                case MenuEntryType.SfxVol:
                    ScreenManager.SetSoundVolume(MenuEntries[entryIndex].Value);
                    StillNeedSound = true;
                    break;
                case MenuEntryType.MusicVol:
                    ScreenManager.SetSongVolume(MenuEntries[entryIndex].Value);
                    break;
            }
        }

        /// <summary>
        /// Each case either opens another menu through DisplayMenu, or starts or leaves play and
        /// then clears GameMenu and disables the screen; Exit quits the game.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            switch (MenuEntries[entryIndex].EntryType)
            {
                case MenuEntryType.Unlock:
                    // Without an active controller index there is no gamer to check, so the choice
                    // does nothing.
                    if (!game.HaveActiveIndex)
                        break;

                    // The marketplace opens only for the gamer on the active controller who is on
                    // Live and may purchase; OnCancel then closes the Main menu.
                    foreach (SignedInGamer s in SignedInGamer.SignedInGamers)
                    {
                        if (s.IsSignedInToLive && s.PlayerIndex == game.ActiveIndex &&
                            s.Privileges.AllowPurchaseContent == true)
                        {
                            Guide.ShowMarketplace(game.ActiveIndex);

                            OnCancel();

                            return;
                        }
                    }
                    // No qualifying gamer: the active index is cleared and a message asks the
                    // player to sign in or press Start.
                    game.HaveActiveIndex = false;
                    game.messageBoxScreen.NewMessage("You must sign into Xbox Live to unlock the full game\n  (Or press Start on your Xbox Live controller now)");
                    break;
                case MenuEntryType.Practice1:
                    // Practice fields and Rage Mode are refused in trial mode with the same
                    // message and a cleared active index.
                    if (Guide.IsTrialMode)
                    {
                        game.HaveActiveIndex = false;
                        game.messageBoxScreen.NewMessage("You must unlock the full game to access extra content.\n     Please try your skill at the standard game instead!");
                    }
                    else
                    {
                        // Practice fields are world 1 with sub-worlds 5 and 6, started with the
                        // flag off.
                        game.mainScreen.NewGame(1, 5, false);
                        game.mainScreen.GameMenu = false;
                        ScreenState = ScreenState.Disabled;
                    }
                    break;

                case MenuEntryType.Practice2:
                    if (Guide.IsTrialMode)
                    {
                        game.HaveActiveIndex = false;
                        game.messageBoxScreen.NewMessage("You must unlock the full game to access extra content.\n     Please try your skill at the standard game instead!");
                    }
                    else
                    {
                        game.mainScreen.NewGame(1, 6, false);
                        game.mainScreen.GameMenu = false;
                        ScreenState = ScreenState.Disabled;
                    }
                    break;

                case MenuEntryType.Options:
                    DisplayMenu(MenuType.Options);
                    break;

                case MenuEntryType.Unpause:
                    game.mainScreen.GameMenu = false;
                    ScreenState = ScreenState.Disabled;
                    break;

                case MenuEntryType.New:
                    DisplayMenu(MenuType.NewGame);
                    break;

                case MenuEntryType.LostLevels:
                    if (Guide.IsTrialMode)
                    {
                        game.HaveActiveIndex = false;
                        game.messageBoxScreen.NewMessage("You must unlock the full game to access extra content.\n     Please try your skill at the standard game instead!");
                    }
                    else
                        DisplayMenu(MenuType.NewOldGame);
                    break;

                case MenuEntryType.Extras:
                    DisplayMenu(MenuType.Extras);
                    break;

                case MenuEntryType.Chapter1:
                    // In the Rage Mode list a chapter starts its first stage at once; otherwise it
                    // records the world and opens the sub-chapter list.
                    if (MenuOldWorld)
                    {
                        game.mainScreen.NewGame(1, 1, true);
                        game.mainScreen.GameMenu = false;
                        ScreenState = ScreenState.Disabled;
                    }
                    else
                    {
                        MenuWorld = 1;
                        DisplayMenu(MenuType.NewChap);
                    }
                    break;

                case MenuEntryType.Chapter2:
                    if (MenuOldWorld)
                    {
                        game.mainScreen.NewGame(2, 1, true);
                        game.mainScreen.GameMenu = false;
                        ScreenState = ScreenState.Disabled;
                    }
                    else
                    {
                        MenuWorld = 2;
                        DisplayMenu(MenuType.NewChap);
                    }
                    break;

                case MenuEntryType.Chapter3:
                    if (MenuOldWorld)
                    {
                        game.mainScreen.NewGame(3, 1, true);
                        game.mainScreen.GameMenu = false;
                        ScreenState = ScreenState.Disabled;
                    }
                    else
                    {
                        MenuWorld = 3;
                        DisplayMenu(MenuType.NewChap);
                    }
                    break;

                case MenuEntryType.Chapter4:
                    if (MenuOldWorld)
                    {
                        game.mainScreen.NewGame(4, 1, true);
                        game.mainScreen.GameMenu = false;
                        ScreenState = ScreenState.Disabled;
                    }
                    else
                    {
                        MenuWorld = 4;
                        DisplayMenu(MenuType.NewChap);
                    }
                    break;

                case MenuEntryType.SubChapter1:
                    // Sub-chapter entries rely on MenuWorld set by the chapter choice that opened
                    // this list.
                    game.mainScreen.NewGame(MenuWorld, 1, false);
                    game.mainScreen.GameMenu = false;
                    ScreenState = ScreenState.Disabled;
                    break;

                case MenuEntryType.SubChapter2:
                    game.mainScreen.NewGame(MenuWorld, 2, false);
                    game.mainScreen.GameMenu = false;
                    ScreenState = ScreenState.Disabled;
                    break;

                case MenuEntryType.SubChapter3:
                    game.mainScreen.NewGame(MenuWorld, 3, false);
                    game.mainScreen.GameMenu = false;
                    ScreenState = ScreenState.Disabled;
                    break;

                case MenuEntryType.SubChapter4:
                    game.mainScreen.NewGame(MenuWorld, 4, false);
                    game.mainScreen.GameMenu = false;
                    ScreenState = ScreenState.Disabled;
                    break;

                case MenuEntryType.AboutMusic:
                    // Credits run as a main-screen sequence, so the menu hands over and hides.
                    game.mainScreen.Sequence = SequenceState.AboutMusic1;
                    game.mainScreen.GameMenu = false;
                    ScreenState = ScreenState.Disabled;
                    break;

                case MenuEntryType.EndGame:
                    // Calls AttractMode(true) on the main screen instead of starting a new game.
                    game.mainScreen.AttractMode(true);
                    game.mainScreen.GameMenu = false;
                    ScreenState = ScreenState.Disabled;
                    break;

                case MenuEntryType.Exit:
                    game.Exit();
                    break;
            }
        }

        /// <summary>
        /// OK on Options keeps the new volumes and returns to Main; in any other menu it acts like
        /// cancel.
        /// </summary>
        protected override void OnOk()
        {
            if (menuType == MenuType.Options)
                DisplayMenu(MenuType.Main);
            else
                OnCancel();
        }

        /// <summary>
        /// Back walks up the menu tree: Options and NewGame go to Main, NewChap and Extras to
        /// NewGame, NewOldGame to Extras; from Main the menu hides.
        /// </summary>
        protected override void OnCancel()
        {
            if (menuType == MenuType.Options)
            {
                // Restores the volumes saved by BuildMenu, undoing any slider changes.
                ScreenManager.SetSoundVolume(localSoundVol);
                ScreenManager.SetSongVolume(localSongVol);
                DisplayMenu(MenuType.Main);
            }
            else if (menuType == MenuType.NewGame)
                DisplayMenu(MenuType.Main);
            else if (menuType == MenuType.NewChap)
                DisplayMenu(MenuType.NewGame);
            else if (menuType == MenuType.NewOldGame)
                DisplayMenu(MenuType.Extras);
            else if (menuType == MenuType.Extras)
                DisplayMenu(MenuType.NewGame);
            else
            {
                game.mainScreen.GameMenu = false;
                ScreenState = ScreenState.Disabled;
                // If no game has started yet, the controller binding is dropped too.
                if (!game.mainScreen.GameStarted)
                    game.HaveActiveIndex = false;
            }
        }
    }

    /// <summary>
    /// One menu row: its label, how selection behaves, which action it triggers, and a value used
    /// by slider entries.
    /// </summary>
    public class MenuItem
    {
        public string Name;
        public MenuSelectType SelectType;
        public MenuEntryType EntryType;
        /// <summary>
        /// Slider position for volume entries, seeded from the current volume; 0 for every other
        /// entry.
        /// </summary>
        public float Value;

        public MenuItem(string Name, MenuSelectType SelectType, MenuEntryType EntryType, float Value)
        {
            this.Name = Name;
            this.SelectType = SelectType;
            this.EntryType = EntryType;
            this.Value = Value;
        }
    }
}
