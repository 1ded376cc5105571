/*
 * Runs the in-level game screen for a 2D side-scroller with 48-pixel tiles. Update advances a
 * state machine kept in Sequence and SequenceCount, and Draw reads the same state to render
 * overlays, fades and text. HandleInput turns pad input into clown velocity and a one-shot confirm
 * flag. NewMap sets per-level spawning, bonus and special-balloon rules, then InitToons resets the
 * object pools; ContinueMap respawns after a lost life. NewGame and AttractMode are the entry
 * points. Balloon slot 0 is the escorted pink balloon whose loss ends an attempt, and slot 26 is
 * reused for a second escorted, thief or king balloon.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyGame
{
	/// <summary>
	/// Owns the player, balloon pool, floaters and effect objects, and drives them each tick from
	/// Update; other screens read its public fields (for example the tile screen's view is combined
	/// with positions here, and the menu screen is shown from HandleInput and Update).
	/// </summary>
	public class MainScreen : GameScreen
	{
		/// <summary>
		/// Placement of the small framed box at the top left that shows the bonus timer or the
		/// three bonus icons; the text positions below are offsets from BonusX and BonusY.
		/// </summary>
		const int BonusX		= 97;
		const int BonusY   		= 73;
		const int BonusW 		= 95;
		const int BonusH 		= 60;
		
		/// <summary>
		/// Placement of the wider blinking box shown in BonusMode.Win; it shares the top-left
		/// corner with the bonus box but is 150 pixels wide so two longer lines fit.
		/// </summary>
		const int WinX			= 97;
		const int WinY 			= 73;
		const int WinW 			= 150;
		const int WinH 			= 60;

		#region Declarations

		/// <summary>
		/// Derived once from the constants: with BonusX 97 and BonusY 73 the header text sits at
		/// (104, 72) and the timer text at (101, 100), inside the 95 by 60 frame.
		/// </summary>
		private Rectangle rectBonus = new Rectangle(BonusX, BonusY, BonusW, BonusH);
		private Vector2 posBonus = new Vector2(BonusX + 7, BonusY - 1);
		private Vector2 posTimer = new Vector2(BonusX + 4, BonusY + 27);
		
		private Rectangle rectWin = new Rectangle(WinX, WinY, WinW, WinH);
		private Vector2 posWin1 = new Vector2(WinX + 20, WinY - 1);
		private Vector2 posWin2 = new Vector2(WinX + 4, WinY + 27);

		/// <summary>
		/// Chapter titles, indexed by the chapter index computed in Draw's ChapterIntro case:
		/// (World - 1) * 4 + Subworld - 1 for story levels, 10 + Subworld for the two practice
		/// levels, and 14 for the epilogue. The entry count must match ch_start and ch_count.
		/// </summary>
		public static readonly string[] ch_titletext = {
			"The Royal Balloon Guard",
			"A Thorny Situation",
			"The Night of 1000 Balloons",
			"Attack at Dawn!",
			"Doppelganger!",
			"Unbreakable Resolve",
			"A Cry in the Night",
			"Agents Strike Back",
			"Winter Wonderland",
			"An Arctic Gale",
			"A Cry in the Storm",
			"Arctic Attack!",
			"Race to the Palace",
			"The Throne Room",
			"Total Victory",
			"Balloon Practice Field",
			"Clown Practice Field"
		};
		
		/// <summary>
		/// Alternate titles used in place of ch_titletext whenever OldWorld is set; indices line up
		/// entry for entry with ch_titletext.
		/// </summary>
		public static readonly string[] och_titletext = {
			"The Royal Balloon Guard",
			"It Seems Too Easy",
			"The Night of 1000 Balloons",
			"Attack at Dawn!",
			"Doppelganger!",
			"Unbreakable Resolve",
			"A Cry in the Night",
			"Agents Strike Back",
			"Winter Wonderland",
			"An Arctic Gale",
			"A Cry in the Storm",
			"Arctic Attack!",
			"Race to the Palace",
			"The Throne Room",
			"Rage Mode Victory!",
			"Balloon Practice Field",
			"Clown Practice Field"
		};

		/// <summary>
		/// Credit lines drawn by the AboutMusic1 state; Draw loops over exactly nine entries, so
		/// adding or removing lines here requires changing that loop bound. Empty strings are
		/// spacer lines that advance the layout by 15 pixels instead of 30.
		/// </summary>
		public static readonly string[] music1_text = {
			"I wish to thank Carlson Scientific for providing the musical scores",
			"used in Balloon Guard. The compositions were transcribed directly",
			"from the early 20th century band organ paper rolls on which they",
			"were originally recorded.",
			"",
			"- 'Entry Of The Gladiators'  Julius Fucik ;  April 13, 1911",
			"- 'The Skaters'  Emile Walteuful ;  December 1892",
			"- 'On The Beautiful Blue Danube'  J. Strauss Jr ;  1867",
			"- 'The Rainbow March'  Louis Maurice ;  November 14, 1917"
		};

		/// <summary>
		/// All chapter briefing lines flattened into one array; each chapter's block starts at
		/// ch_start[i] and spans ch_count[i] lines, so a block that grows or shrinks shifts every
		/// later chapter unless both tables are updated. Empty strings render as half-height gaps.
		/// </summary>
		public static readonly string[] ch_text = {
			"The Balloon Princess needs your help. An evil lord has exiled her from the",
			"Balloon Kingdom and has sent the sinister Balloon Agents to stop her return.",
			"Help her avoid Balloon Agents and return her safely to the Balloon Kingdom!",
			"",
			"- Move with the left thumb stick and jump with the A button.",
			"- Get the Balloon Princess safely to the far side of the fairgrounds.",
			"- You and the Princess must travel together. Don't leave her behind!",
			"- You cannot harm the Princess, but can pop other balloons by stomping them.",
			"",
			"Bonus: Complete your task in the assigned time to earn an extra life!",

			"You completed the first stage of your journey. Day ends and dusk settles in",
			"as you press on in your quest, but where did all these thorns come from?",		
			"",
			"- Watch out for thorns growing on the ground or around blocks. They will",
			"  pop the Balloon Princess if she touches them!",
			"- Other balloons will pop if they hit the Balloon Princess's pointy crown.",
			"- You can 'chain pop' balloons by bouncing from one balloon to the next",
			"  without touching the ground in between.",
			"",
			"Bonus: Chain pop 3 balloons or three sets of 2 balloons for an extra life.",

			"Night falls, and the stars come out to light your way. What is happening?",
			"It is raining balloons! And these are not ordinary balloons, but sinister",
			"Balloon Agents that have come to stop the Balloon Princess's return!",
			"",
			"- Balloon Agents look like normal balloons until they fully open their eyes.",
			"- Active agents must charge up their powers and will shake before attacking.",
			"- Hitting an active agent will cause an immediate attack, unless you pop it!",
			"- The agents on this level do not use very powerful attacks.",
			"",
			"Bonus: Complete your task in the assigned time to earn an extra life!",

			"A new day dawns and the end of the fairgrounds is in sight, but the sinister",
			"Balloon Agents are launching a devastating assault! You can't protect the",
			"Balloon Princess for long, so it is best to keep moving. If you can reach",
			"the end of the fairgrounds, the quest may get a bit easier for a time...",
			"",
			"- Balloon Agents will use a dangerous spike attack once active.",
			"- Spikes will pop the Balloon Princess as well as any other balloon.",
			"- You can not be harmed by the Balloon Agent's spike attack.",
			"",
			"Repeatable Bonus: Pop three Balloon Agents while in their fully awake state.",

			"You made it past the fairgrounds and are well on your way to the Balloon",
			"Kingdom, but the Balloon Princess is not safe yet. There are no Balloon",
			"Agents here, but wait, something is wrong! There are two Balloon Princesses!",
			"One of them must be an evil Doppelganger, but how can you tell them apart?",
			"",
			"- You can't tell the real Princess from the fake, so you must save them both!",
			"- Since one is a ghost, the two Princesses will not collide with each other.",
			"- Try to keep them both in the air and watch out for thorns towards the end.",
			"",
			"Bonus: Complete your task in the assigned time to earn an extra life!",

			"The evil Doppelganger fades away with the setting sun. To reach the Balloon",
			"Kingdom you must follow the lake shore to the snowy climbs beyond. There",
			"are still no Balloon Agents in sight, but there a lot of other balloons here and",
			"there's really something strange about them ... they're springy!",
			"",
			"- Watch out for Gold Balloons. These balloons can not be kicked or popped!",
			"- All of the balloons on this level are too springy to be popped by stomping.",
			"- Hold the jump button down when landing on a springy balloon for more bounce.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"As night settles in, you decide to get some rest, but just as you fall asleep",
			"there is a cry in the night. Balloon Agents have been covertly following you",
			"all day. They creeped into the camp at night and captured the Balloon Princess!",
			"Your only hope of saving the Princess is to follow her captor.",
			"",
			"- Keep the Princess in sight. She can only be off-screen for a short time.",
			"- Watch out for Gold Balloons. These balloons can not be kicked or popped!",
			"- Hold the jump button down when landing on a springy balloon for more bounce.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"Furious that their attempts at sneaking and trickery have failed, the Balloon",
			"Agents launch a full onslaught to destroy the Balloon Princess. They are coming",
			"in full force and are using their deadly spike attack, but the far side of the",
			"lake is in sight and you have almost reached the snowy climbs beyond.",
			"",
			"- Balloon Agents will use a dangerous spike attack once active.",
			"- Spikes will pop the Balloon Princess as well as any other balloon.",
			"- You can not be harmed by the Balloon Agent's spike attack.",
			"",
			"Repeatable Bonus: Pop three Balloon Agents while in their fully awake state.",

			"You leave the lake behind as you and the Balloon Princess slip into the",
			"mountain pass. The Balloon Kingdom is close now, nestled deep in the heart",
			"of the mountain range. It is colder here, and everything is coated with a layer",
			"snow or ice. An occasional wind blows down on you from the slopes above.",
			"",
			"- Ice is slippery. It won't affect your top speed, but you'll have less traction!",
			"- Be alert for the sound of wind. Wind can significantly affect balloon flight.",
			"- Wind will affect you while in the air, when not pressing a directional control.",
			"",
			"Bonus: Complete your task in the assigned time to earn an extra life!",

			"The sun begins to set as you trek on through the mountains. The winds are",
			"increasing and it will take all your skill to keep the Balloon Princess from",
			"blowing away. Balloon Agents are attempting to drop in, but they seem to",
			"be having as much trouble with the wind as you are.",
			"",
			"- When the wind is against you, it is usually better to keep the Princess low.",
			"- When the wind is at your back, a high hit can quickly cover a lot of ground.",
			"- Watch for changes in the snow direction to know when the wind has passed.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"The winds increase as night settles in. It's far too windy to travel with the",
			"Princess, so you dig in for the night. Suddenly there is a cry in the storm.",
			"Balloon Agents have captured the Balloon Princess again! You know the drill",
			"by now. You're only hope of saving her is to follow her captor.",
			"",
			"- Keep the Princess in sight. She can only be off-screen for a short time.",
			"- The wind will not affect the Balloon Princess while she is captured.",
			"- Wind will only affect you in the air, when not pressing a directional control.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"You can see the towers of the Balloon Palace over the horizon. You and the",
			"Balloon Princess have almost reached your goal! The Balloon Agents have",
			"launched a desperate attack to stop you from reaching the palace. They are",
			"pulling out all the stops on this one. Be ready for a tough fight.",
			"",
			"- Balloon Agents will use their deadly spike attack once active.",
			"- The wind is your friend now. Use it to make quick steady progress.",
			"- You can earn multiple extra lives, perhaps as fast as you lose them.",
			"",
			"Repeatable Bonus: Pop three Balloon Agents while in their fully awake state.",

			"Congratulations, you and the Balloon Princess have arrived at the Balloon",
			"Kingdom! But your work is not yet done. Several spies of the evil lord have",
			"spotted the Princess and are now speeding to the Balloon Palace to warn their",
			"master. If they reach the palace, all is lost.",
			"",
			"- The only way to pop the Balloon Agents on this level is to stomp them.",
			"- You must pop all 5 Balloon Agent spies before they reach the palace.",
			"- Don't worry about the Balloon Princess. She can fly inside the Kingdom.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"You have made your way into the Balloon Palace and have entered the",
			"Royal Throne Room. The evil lord has sent the last of his Balloon Agents to",
			"try to defeat the Balloon Princess. The evil lord himself is coming to ensure",
			"the deed is done.",
			"",
			"- The evil lord will arrive in 60 seconds.",
			"- You must protect the Princess until the evil lord arrives.",
			"- Pop the evil lord once he arrives in the Throne Room.",
			"",
			"Bonus: Keep the Princess alive for 60 seconds to earn an extra life!",
	
			"You have done it! You have defeated the evil lord and restored the Balloon",
			"Princess to her throne. Soon the coronation will begin and the Princess",
			"will be crowned Queen over all the Balloon Kingdom.",
			"",
			"But what other sinister forces hide in the darkest recesses of the Balloon",
			"Kingdom? Will you once again be called upon to join the Royal Balloon Guard?",
			"No, you're pretty much done.",
			"",
			"Congratulations on completing the game. Thanks for playing. Now you can try",
			"your skill with the original Balloon Guard release levels in 'Rage Mode'!",

			"Welcome to the Balloon Playgound! This is an open level designed to help",
			"you practice all the balloon moves you'll need to use in Balloon Guard to",
			"save the Balloon Princess. Neither you nor the Princess can be harmed on",
			"this level, so feel free to go all out!",
			"",
			"- Be sure to give the Princess a good stomp. You can't injure her directly!",
			"- Try bumping the Princess while moving at different speeds. Experiment!",
			"- Try to keep the Princess in view at all times.",
			"- Observe how the Sinister Agent balloons \"wake up\" and spring into action!",
			"- Try popping the Sinister Agent balloons by stomping on them!",

			"Welcome to the Clown Playgound! This is an open level designed to help",
			"you practice all the difficult jumps you'll need to use in Balloon Guard to",
			"save the Balloon Princess. The Balloon Princess is taking a nap and won't be",
			"joining you on the field, so concentrate on your jumps!",
			"",
			"- All the balloons on this level are too springy to be popped by stomping.",
			"- Watch out for Gold Balloons. These balloons can not be kicked or popped!",
			"- Hold the jump button down when landing on a gold balloon for more bounce.",
			"- Try to stay on the red blocks for the entire level without falling.",
			"- Have fun!"
		};

		/// <summary>
		/// Briefing text used when OldWorld is set; it must keep the same block layout as ch_text
		/// because both are addressed through the same ch_start and ch_count tables.
		/// </summary>
		public static readonly string[] och_text = {
			"The Balloon Princess needs your help. An evil lord has exiled her from the",
			"Balloon Kingdom and has sent the sinister Balloon Agents to stop her return.",
			"Help her avoid Balloon Agents and return her safely to the Balloon Kingdom!",
			"",
			"- Move with the left thumb stick and jump with the A button.",
			"- Get the Balloon Princess safely to the far side of the fairgrounds.",
			"- You and the Princess must travel together. Don't leave her behind!",
			"- You can not injure the Princess directly, but watch out for thorns!",
			"",
			"Bonus: Complete your task in the assigned time to earn an extra life!",

			"Congratulations! You completed the first stage of your journey and learned",
			"how to effectively move the Balloon Princess. Day ends and dusk settles",
			"in as you press on in your quest. But where did all these balloons come from?",			
			"",
			"- Continue moving the Balloon Princess safely across the fairgrounds.",
			"- You can pop other balloons by stomping on them.",
			"- You can 'chain pop' balloons by bouncing from one balloon to the next",
			"  without touching the ground in between.",
			"",
			"Bonus: Chain pop 3 balloons or three sets of 2 balloons for an extra life.",

			"Night falls, and the stars come out to light your way. What is happening?",
			"It is raining balloons! And these are not ordinary balloons, but sinister",
			"Balloon Agents that have come to stop the Balloon Princess's return!",
			"",
			"- Balloon Agents look like normal balloons until they fully open their eyes.",
			"- Active agents must charge up their powers and will shake before attacking.",
			"- Hitting an active agent will cause an immediate attack, unless you pop it!",
			"- The agents on this level do not use very powerful attacks.",
			"",
			"Bonus: Complete your task in the assigned time to earn an extra life!",

			"A new day dawns and the end of the fairgrounds is in sight, but the sinister",
			"Balloon Agents are launching a devastating assault! You can't protect the",
			"Balloon Princess for long, so it is best to keep moving. If you can reach",
			"the end of the fairgrounds, the quest may get a bit easier for a time...",
			"",
			"- Balloon Agents will use a dangerous spike attack once active.",
			"- Spikes will pop the Balloon Princess as well as any other balloon.",
			"- You can not be harmed by the Balloon Agent's spike attack.",
			"",
			"Repeatable Bonus: Pop three Balloon Agents while in their fully awake state.",

			"You made it past the fairgrounds and are well on your way to the Balloon",
			"Kingdom, but the Balloon Princess is not safe yet. There are no Balloon",
			"Agents here, but wait, something is wrong! There are two Balloon Princesses!",
			"One of them must be an evil Doppelganger, but how can you tell them apart?",
			"",
			"- You can't tell the real Princess from the fake, so you must save them both!",
			"- Since one is a ghost, the two Princesses will not collide with each other.",
			"- Try to keep them both in the air and watch out for thorns towards the end.",
			"",
			"Bonus: Complete your task in the assigned time to earn an extra life!",

			"The evil Doppelganger fades away with the setting sun. To reach the Balloon",
			"Kingdom you must follow the lake shore to the snowy climbs beyond. There",
			"are still no Balloon Agents in sight, but there a lot of other balloons here and",
			"there's really something strange about them ... they're springy!",
			"",
			"- Watch out for Gold Balloons. These balloons can not be kicked or popped!",
			"- All of the balloons on this level are too springy to be popped by stomping.",
			"- Hold the jump button down when landing on a springy balloon for more bounce.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"As night settles in, you decide to get some rest, but just as you fall asleep",
			"there is a cry in the night. Balloon Agents have been covertly following you",
			"all day. They creeped into the camp at night and captured the Balloon Princess!",
			"Your only hope of saving the Princess is to follow her captor.",
			"",
			"- Keep the Princess in sight. She can only be off-screen for a short time.",
			"- Watch out for Gold Balloons. These balloons can not be kicked or popped!",
			"- Hold the jump button down when landing on a springy balloon for more bounce.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"Furious that their attempts at sneaking and trickery have failed, the Balloon",
			"Agents launch a full onslaught to destroy the Balloon Princess. They are coming",
			"in full force and are using their deadly spike attack, but the far side of the",
			"lake is in sight and you have almost reached the snowy climbs beyond.",
			"",
			"- Balloon Agents will use a dangerous spike attack once active.",
			"- Spikes will pop the Balloon Princess as well as any other balloon.",
			"- You can not be harmed by the Balloon Agent's spike attack.",
			"",
			"Repeatable Bonus: Pop three Balloon Agents while in their fully awake state.",

			"You leave the lake behind as you and the Balloon Princess slip into the",
			"mountain pass. The Balloon Kingdom is close now, nestled deep in the heart",
			"of the mountain range. It is colder here, and everything is coated with a layer",
			"snow or ice. An occasional wind blows down on you from the slopes above.",
			"",
			"- Ice is slippery. It won't affect your top speed, but you'll have less traction!",
			"- Be alert for the sound of wind. Wind can significantly affect balloon flight.",
			"- Wind will affect you while in the air, when not pressing a directional control.",
			"",
			"Bonus: Complete your task in the assigned time to earn an extra life!",

			"The sun begins to set as you trek on through the mountains. The winds are",
			"increasing and it will take all your skill to keep the Balloon Princess from",
			"blowing away. Balloon Agents are attempting to drop in, but they seem to",
			"be having as much trouble with the wind as you are.",
			"",
			"- When the wind is against you, it is usually better to keep the Princess low.",
			"- When the wind is at your back, a high hit can quickly cover a lot of ground.",
			"- Watch for changes in the snow direction to know when the wind has passed.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"The winds increase as night settles in. It's far too windy to travel with the",
			"Princess, so you dig in for the night. Suddenly there is a cry in the storm.",
			"Balloon Agents have captured the Balloon Princess again! You know the drill",
			"by now. You're only hope of saving her is to follow her captor.",
			"",
			"- Keep the Princess in sight. She can only be off-screen for a short time.",
			"- The wind will not affect the Balloon Princess while she is captured.",
			"- Wind will only affect you in the air, when not pressing a directional control.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"You can see the towers of the Balloon Palace over the horizon. You and the",
			"Balloon Princess have almost reached your goal! The Balloon Agents have",
			"launched a desperate attack to stop you from reaching the palace. They are",
			"pulling out all the stops on this one. Be ready for a tough fight.",
			"",
			"- Balloon Agents will use their deadly spike attack once active.",
			"- The wind is your friend now. Use it to make quick steady progress.",
			"- You can earn multiple extra lives, perhaps as fast as you lose them.",
			"",
			"Repeatable Bonus: Pop three Balloon Agents while in their fully awake state.",

			"Congratulations, you and the Balloon Princess have arrived at the Balloon",
			"Kingdom! But your work is not yet done. Several spies of the evil lord have",
			"spotted the Princess and are now speeding to the Balloon Palace to warn their",
			"master. If they reach the palace, all is lost.",
			"",
			"- The only way to pop the Balloon Agents on this level is to stomp them.",
			"- You must pop all 5 Balloon Agent spies before they reach the palace.",
			"- Don't worry about the Balloon Princess. She can fly inside the Kingdom.",
			"",
			"Bonus: Touch 3 special balloons marked with a star to earn an extra life!",

			"You have made your way into the Balloon Palace and have entered the",
			"Royal Throne Room. The evil lord has sent the last of his Balloon Agents to",
			"try to defeat the Balloon Princess. The evil lord himself is coming to ensure",
			"the deed is done.",
			"",
			"- The evil lord will arrive in 60 seconds.",
			"- You must protect the Princess until the evil lord arrives.",
			"- Pop the evil lord once he arrives in the Throne Room.",
			"",
			"Bonus: Keep the Princess alive for 60 seconds to earn an extra life!",
	
			"You have done it! You have defeated the evil lord and restored the Balloon",
			"Princess to her throne. Soon the coronation will begin and the Princess",
			"will be crowned Queen over all the Balloon Kingdom.",
			"",
			"But what other sinister forces hide in the darkest recesses of the Balloon",
			"Kingdom? Will you once again be called upon to join the Royal Balloon Guard?",
			"No, you're pretty much done.",
			"",
			"Congratulations on completing the game in Rage Mode!!! Thanks for playing.",
			"I hope you enjoyed being part of the Royal Balloon Guard ...",

			"Welcome to the Balloon Playgound! This is an open level designed to help",
			"you practice all the balloon moves you'll need to use in Balloon Guard to",
			"save the Balloon Princess. Neither you nor the Princess can be harmed on",
			"this level, so feel free to go all out!",
			"",
			"- Be sure to give the Princess a good stomp. You can't injure her directly!",
			"- Try bumping the Princess while moving at different speeds. Experiment!",
			"- Try to keep the Princess in view at all times.",
			"- Observe how the Sinister Agent balloons \"wake up\" and spring into action!",
			"- Try popping the Sinister Agent balloons by stomping on them!",

			"Welcome to the Clown Playgound! This is an open level designed to help",
			"you practice all the difficult jumps you'll need to use in Balloon Guard to",
			"save the Balloon Princess. The Balloon Princess is taking a nap and won't be",
			"joining you on the field, so concentrate on your jumps!",
			"",
			"- All the balloons on this level are too springy to be popped by stomping.",
			"- Watch out for Gold Balloons. These balloons can not be kicked or popped!",
			"- Hold the jump button down when landing on a gold balloon for more bounce.",
			"- Try to stay on the red blocks for the entire level without falling.",
			"- Have fun!"
		};

		/// <summary>
		/// Incremented once per Draw call; only used to time the blinking of the BonusMode.Win box,
		/// so it keeps counting even while the game is paused.
		/// </summary>
		private int myCounter = 0;

		public Random random;
		public int DayCode;
		/// <summary>
		/// Backing store for the Sequence property; code should assign through Sequence so that the
		/// counters and A_Armed are reset on a state change.
		/// </summary>
		public SequenceState sequence;
		/// <summary>
		/// State to enter when the ClownsLeft screen finishes; TooBad sets it to GameOver or
		/// FadeIn, ChapterIntro sets it to Intro, and ContinueMap can overwrite it for the world 4
		/// levels.
		/// </summary>
		public SequenceState nextSequence;
		public SpawnMode BalloonSpawn;
		public AttackMode BalloonAttack;

		/// <summary>
		/// Step within a multi-phase state; Goal uses 0 for walking left and 1 for walking right.
		/// The Sequence setter resets it to 0.
		/// </summary>
		public int SubSequence;
		/// <summary>
		/// Tick counter for the current Sequence, reset to 0 by the Sequence setter; Update
		/// increments it and Draw derives fade levels and timed events from it, for example an
		/// alpha of 255 - count * 255 / 90 during FadeIn.
		/// </summary>
		public int SequenceCount;
		/// <summary>
		/// GameStarted separates a real game (true after NewGame) from the self-running attract
		/// loop (false after AttractMode). GameEnabled and GameMenu together gate whether Update
		/// runs the state machine.
		/// </summary>
		public bool GameStarted;
		public bool GameEnabled;
		public bool GameMenu;
		/// <summary>
		/// Confirm flag consumed by ChapterIntro, AboutMusic1 and TotalVictory. It is true on
		/// frames where jump is held and A_Armed is set; A_Armed only becomes true after jump is
		/// released, and every Sequence change clears it, so a held button cannot skip the next
		/// screen.
		/// </summary>
		public bool A_Pressed;
		public bool A_Armed;	// do not confuse with JumpArmed
		/// <summary>
		/// When set, balloon slot 26 is a second pink balloon that must also survive and stay on
		/// screen; on reaching the goal it is cleared and slot 26 is marked Evil.
		/// </summary>
		public bool Doppelganger;
		/// <summary>
		/// When set, balloon 0 starts Captured and non-colliding and slot 26 holds a Thief balloon;
		/// the left-of-screen warning floater is suppressed while balloon 0 is captured.
		/// </summary>
		public bool Kidnapper;
		public bool Snowing;
		public bool ShowArrow;
		/// <summary>
		/// Which bonus rule is active. BonusCount is milliseconds remaining for Timer and Protect,
		/// and a count of earned icons (0 to 3) for ChainJump, ShakeKill and StarCollect.
		/// </summary>
		public BonusMode bonusMode;
		public int BonusCount;

		public Clown player;
		/// <summary>
		/// Fixed pools sized by Cfg. Slot 0 is the escorted balloon, slots 1 up to
		/// Cfg.MaxSpawnBalloons - 1 take random spawns and spies, and CheckSpecial places special
		/// balloons in the slots from Cfg.MaxSpawnBalloons upward.
		/// </summary>
		public Balloon[] balloon;
		public Floater[] floater;
		public BalloonPop balloonPop;
		public CrownToss crownToss;
		
		/// <summary>
		/// OldWorld selects the alternate title and text tables and a few rule differences; the
		/// Best values record the furthest world reached for each table.
		/// </summary>
		public bool OldWorld;
		public int BestOldWorld;
		public int BestWorld;
		/// <summary>
		/// Furthest story subworld reached per world, indexed World - 1; NewMap only records
		/// subworlds 1 to 4.
		/// </summary>
		public int[] BestSubWorld;

		/// <summary>
		/// Colors cycled by IntroBalloons on the attract screen, chosen with k % 4.
		/// </summary>
		public static readonly Color[] BalColors =	{	Color.Red, Color.White, Color.Blue, Color.Yellow };
		/// <summary>
		/// Palette for randomly spawned balloons; spawn code calls random.Next(4), so only the
		/// first four entries are picked there.
		/// </summary>
		public static readonly Color[] balloonColors = {Color.Red, Color.RoyalBlue, Color.DarkViolet, Color.Yellow, Color.DarkOrange };

		/// <summary>
		/// One value per attract-screen balloon, passed to IntroBalloons with the same index k (0
		/// to 11).
		/// </summary>
		public static readonly int[] BalIdx =		{ 0, 1, 2, 2, 3, 3, 4, 5, 6, 1, 7, 8 };

		public static readonly int[] ch_start = { 	0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160 };
		public static readonly int[]	ch_count = {	10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 };

		/// <summary>
		/// Song per level, indexed by Subworld - 1 in NewMap, so the six entries cover subworlds 1
		/// to 6 in every world.
		/// </summary>
		public static readonly string[] musicPaths = {
			"Audio\\Waves\\bigtop",
			"Audio\\Waves\\skaters",
			"Audio\\Waves\\blue",
			"Audio\\Waves\\rainbow",
			"Audio\\Waves\\skaters",
			"Audio\\Waves\\rainbow"
		};

		private int balloonDistanceMark;			// ViewX at last spawn
		private int balloonDistanceNext;			// spawn distance to next balloon
		/// <summary>
		/// Nominal scroll distance between ground spawns; each spawn picks the next distance as
		/// this base plus a random offset between -192 and +96 pixels.
		/// </summary>
		private int balloonDistanceBase;

		private int balloonTime;					// ticks since last balloon spwan
		private int balloonTimeThresh;				// ticks until next balloon spawn
		private int balloonInitialTimeThresh;		// initial ticks until next balloon spawn
		/// <summary>
		/// Floor for balloonTimeThresh, which shrinks with every air spawn.
		/// </summary>
		private int balloonThreshMin;				// reduce spawn threshold to this value

		/// <summary>
		/// Set from outside HandleInput for one frame at a time; HandleInput clears it at the end
		/// of each playing frame after it has had the chance to start a fresh jump.
		/// </summary>
		public bool SpecialJumpEnabled;

		/// <summary>
		/// True once jump has been released; a ground jump needs it, so holding the button after
		/// landing does not start another jump.
		/// </summary>
		private bool JumpArmed;
		/// <summary>
		/// Frames of extra lift left while jump is held; 20 for a normal jump, 16 for a special
		/// jump, cleared to 0 on release.
		/// </summary>
		private int Jumping;
		/// <summary>
		/// Stomp pops since the player last touched the ground; reset in HandleInput whenever
		/// player.OnGround is true, and read by StompPop for the chain bonus.
		/// </summary>
		private int JumpPops;
		/// <summary>
		/// Current wind strength, positive toward the right; Update eases it toward a per-position
		/// target in world 3 and snow drift subtracts it.
		/// </summary>
		public float Wind;
		public Color MyLinen;

		/// <summary>
		/// Lives drops in TooBad and rises in ExtraLife; reaching 0 sends the game to the attract
		/// loop.
		/// </summary>
		int Lives;
		int World;
		int Subworld;
		/// <summary>
		/// LastViewX holds the view from the previous Update so DeltaViewX can give the scroll for
		/// this tick; snow uses the scroll so flakes appear to stay put while the view moves.
		/// </summary>
		int LastViewX;
		int DeltaViewX;
		/// <summary>
		/// Checkpoint flag set once all escorted balloons and the player pass x 6144 outside world
		/// 4; ContinueMap restarts from the midpoint while it is set.
		/// </summary>
		bool Halfway;
		/// <summary>
		/// Consecutive ticks an escorted balloon has been outside the 1280-pixel view; at 900 the
		/// balloon is popped, except on practice levels.
		/// </summary>
		int OutOfRange;
		/// <summary>
		/// Timer value reloaded into BonusCount by InitToons in Timer mode; NewMap sets it to the
		/// full time and reaching Halfway overwrites it with the time left, so a respawn after the
		/// checkpoint does not restore the full clock.
		/// </summary>
		int TimerLoadCount;

		/// <summary>
		/// Set by AttractMode; when true the GameIntro splash ends on its first update instead of
		/// after 250 ticks.
		/// </summary>
		private bool SkipSplash;

		/// <summary>
		/// Foreground and background flake sets, both sized Cfg.Snowflakes; they are created by
		/// InitSnow only on snowy levels and must exist before DrawSnowFG runs.
		/// </summary>
		private SnowFlake[] snowFG = new SnowFlake[Cfg.Snowflakes];
		private SnowFlake[] snowBG = new SnowFlake[Cfg.Snowflakes];

		/// <summary>
		/// Number of valid entries in Specials for the current level; NewMap resets it to 0 and
		/// replaces the array when a level has specials, so entries past specialCnt are ignored.
		/// </summary>
		int specialCnt;
		SpecialBalloon[] Specials;

		public Texture2D textureClowns;
		Texture2D textureBalloons;
		Texture2D textureFlap;
		Texture2D textureBQ;
		Texture2D textureOval;

		#endregion

		//---------------------------------------------------
		// AddFloater - add some floating text
		//---------------------------------------------------
		public void InitFloater(int x, int y, int vel, int life, Color color, Rectangle src, Texture2D texture) {
			// Takes the first free floater; when all Cfg.MaxFloaters are alive the request is
			// dropped without notice.
			for (int i = 0; i < Cfg.MaxFloaters; i++) {
				if (!floater[i].Alive) {
					floater[i].InitFloater(game, x, y, vel, life, color, src, texture);
					return;
				}
			}
		}

		//---------------------------------------------------
		// DrawCString - center a string in the game window (2d)
		//---------------------------------------------------
		public void DrawCString(SpriteBatch spriteBatch, SpriteFont font, string str, float x, float y, float scale, Color clr) {
			// Measures the scaled width first; an x of 0 means centered, so x = 0 cannot be used
			// for left-aligned text. For example a 300-pixel-wide string in a 1280-wide viewport
			// is placed at x 490.
			Vector2 pos = font.MeasureString(str) * scale;
			pos.Y = y;
			if (x == 0) {
				pos.X = (ScreenManager.GraphicsDevice.Viewport.Width - pos.X) / 2;
			}
			else {
				pos.X = x;
			}
			spriteBatch.DrawString(font, str, pos, clr, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
		}

		//---------------------------------------------------
		// DrawSString - shadow string in the game window (2d)
		//---------------------------------------------------
		public void DrawSString(SpriteBatch spriteBatch, SpriteFont font, string str, float x, float y, float scale, Color clr) {
			Vector2 pos = font.MeasureString(str) * scale;
			pos.Y = y;
			if (x == 0) {
				pos.X = (ScreenManager.GraphicsDevice.Viewport.Width - pos.X) / 2;
			}
			else {
				pos.X = x;
			}
			// Four black copies offset by one pixel left, right, up and down form an outline
			// behind the colored copy drawn last, keeping text readable on any background.
			spriteBatch.DrawString(font, str, new Vector2(pos.X - 1, pos.Y), Color.Black, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
			spriteBatch.DrawString(font, str, new Vector2(pos.X + 1, pos.Y), Color.Black, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
			spriteBatch.DrawString(font, str, new Vector2(pos.X, pos.Y - 1), Color.Black, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
			spriteBatch.DrawString(font, str, new Vector2(pos.X, pos.Y + 1), Color.Black, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
			spriteBatch.DrawString(font, str, pos, clr, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
		}

		/// <summary>
		/// Same placement rules as DrawCString, including x = 0 meaning centered, with no outline.
		/// </summary>
		public void DrawSString2(SpriteBatch spriteBatch, SpriteFont font, string str, float x, float y, float scale, Color clr) {
			Vector2 pos = font.MeasureString(str) * scale;
			pos.Y = y;
			if (x == 0) {
				pos.X = (ScreenManager.GraphicsDevice.Viewport.Width - pos.X) / 2;
			}
			else {
				pos.X = x;
			}
			spriteBatch.DrawString(font, str, pos, clr, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
		}

		//---------------------------------------------------
		// Draw Screen
		//---------------------------------------------------
		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
			Rectangle r, r2;

			// Counted per Draw call rather than per Update, so the Win box blinks at the frame
			// rate even when updates stop.
			myCounter++;

			int i, k;

			// In world 4 subworld 1 a 96 by 96 sprite is drawn at world x 11856; subtracting ViewX
			// converts world to screen position, so it scrolls with the map.
			if ((World == 4) && (Subworld == 1)) {
				if (Sequence == SequenceState.Playing || Sequence == SequenceState.TooBad) {	// I'm alive
					spriteBatch.Draw(
						textureFlap, 
						new Rectangle(11856 - game.tileScreen.ViewX, 528, 96, 96), 
						new Rectangle(288, 0, 96, 96), 
						Color.White); 
				}

				// For the first 96 ticks of Goal4 the sprite is drawn as two 48-wide halves that
				// move apart by SequenceCount / 2 pixels each (up to 47), with two further 96-wide
				// tiles on either side.
				if (Sequence == SequenceState.Goal4 && SequenceCount < 96) {
					k = SequenceCount / 2;
					spriteBatch.Draw(
						textureFlap, 
						new Rectangle(11856 - game.tileScreen.ViewX - k, 528, 48, 96), 
						new Rectangle(288, 0, 48, 96), 
						Color.White); 
					spriteBatch.Draw(
						textureFlap, 
						new Rectangle(11904 - game.tileScreen.ViewX + k, 528, 48, 96), 
						new Rectangle(336, 0, 48, 96), 
						Color.White); 
					spriteBatch.Draw(
						textureFlap, 
						new Rectangle(11808 - game.tileScreen.ViewX, 528, 96, 96), 
						new Rectangle(384, 0, 96, 96), 
						Color.White); 
					spriteBatch.Draw(
						textureFlap, 
						new Rectangle(11904 - game.tileScreen.ViewX, 528, 96, 96), 
						new Rectangle(480, 0, 96, 96), 
						Color.White); 
				}

			}


			// Effects and balloons are drawn first so the player sprite, the bonus boxes, the snow
			// and the state overlays below all appear on top of them.
			balloonPop.Draw(spriteBatch);
			crownToss.Draw(spriteBatch);

			for (i = 0; i < Cfg.MaxBalloons; i++) {
				balloon[i].Draw(spriteBatch);
			}

			for (i = 0; i < Cfg.MaxFloaters; i++) {
				floater[i].Draw(spriteBatch);
			}

			player.Draw(spriteBatch);
	
			String st, si;
			int h, m;

			// Protect always shows its clock; Timer hides the box once BonusCount reaches 0.
			// BonusCount is milliseconds: m is whole minutes, h whole seconds within the minute
			// and k tenths.
			if (bonusMode == BonusMode.Protect || (bonusMode == BonusMode.Timer && BonusCount != 0)) {
				m = BonusCount / 60000;
				h = (BonusCount % 60000) / 1000;
				k = (BonusCount % 1000) / 100;
				ScreenManager.DrawFrameRectangle(
					spriteBatch,
					rectBonus,
					Color.White,
					Color.Black);
				if (bonusMode != BonusMode.Protect) {
					spriteBatch.DrawString(ScreenManager.menuFont, "BONUS", posBonus, Color.LightBlue);
				}
				else {
					spriteBatch.DrawString(ScreenManager.menuFont, " Time:", posBonus, Color.LightBlue);
				}
				// For example BonusCount 105000 gives m 1, h 45, k 0 and the text 01:45.0; 59983
				// gives 00:59.9.
				st = String.Format("{0:d2}:{1:d2}.{2:d1}", m, h, k);
				spriteBatch.DrawString(ScreenManager.menuFont, st, posTimer, Color.Orange);
			}

			if (bonusMode == BonusMode.Win) {
				// Visible for 24 frames and hidden for 24, since myCounter / 24 alternates parity.
				if ((myCounter / 24) % 2 == 1) {
					ScreenManager.DrawFrameRectangle(
						spriteBatch,
						rectWin,
						Color.White,
						Color.Black);
					spriteBatch.DrawString(ScreenManager.menuFont, "POP THE", posWin1, Color.Orange);
					spriteBatch.DrawString(ScreenManager.menuFont, "EVIL LORD!", posWin2, Color.Orange);
					// On frames when the box is drawn the air spawn interval is reset to 120
					// ticks, undoing the shrinking from earlier spawns while this mode lasts.
					balloonTimeThresh = 120;
				}
			}

			// Count-based bonuses show three 24 by 24 icons instead of a clock.
			if (bonusMode == BonusMode.ChainJump || bonusMode == BonusMode.ShakeKill || bonusMode == BonusMode.StarCollect) {
				r = new Rectangle(816, 48, 24, 24);
				r2 = new Rectangle(0, 103, 24, 24);
				ScreenManager.DrawFrameRectangle(
					spriteBatch,
					rectBonus,
					Color.White,
					Color.Black);
				spriteBatch.DrawString(ScreenManager.menuFont, "BONUS", posBonus, Color.LightBlue);
				// Icons go at screen x 101, 133 and 165; the first BonusCount icons use the source
				// at x 840 and the rest the source at x 816, so each earned step changes one icon.
				for (i = 0; i < 3; i++) {
					if (i < BonusCount) {
						r.X = 840;
					}
					else {
						r.X = 816;
					}
					r2.X = 101 + (32 * i);
					spriteBatch.Draw(textureClowns, r2, r, Color.White); 
				}
			}
			
			if (Snowing) {
				// Intro and Goal draw the snow inside their own cases, after their own sprites, so
				// it is skipped here to keep it on top of those sprites.
				if (Sequence != SequenceState.Intro && Sequence != SequenceState.Goal) {
					DrawSnowFG(spriteBatch);
				}
			}

			switch (Sequence) {
				case SequenceState.Intro:
					if (World != 4) {
						spriteBatch.Draw(
							textureFlap, 
							new Rectangle(240, 528, 96, 96), 
							new Rectangle((World - 1) * 96, 0, 96, 96), 
							Color.White); 
					}
					else {
						if (Subworld == 1) {
							spriteBatch.Draw(
								textureFlap, 
								new Rectangle(240, 528, 96, 96), 
								new Rectangle(0, 0, 96, 96), 
								Color.White); 
						}
					}
					if (Snowing) {
						DrawSnowFG(spriteBatch);
					}
					// Fades in from black over 90 ticks: count 0 gives full black (255), count 45
					// gives 128.
					if (SequenceCount < 90) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, 255 - (SequenceCount * 255) / 90);
					}
					// Spawns a floater at ticks 40 and 130 of the intro, with a second one beside
					// it when two escorted balloons are in play; Draw runs once per frame, so each
					// fires once per count value.
					if (SequenceCount == 40 || SequenceCount == 130) {
						InitFloater(360, 560, -1, 60, Color.White, new Rectangle(864, 0, 48, 48), textureClowns);
						if (Doppelganger) {
							InitFloater(408, 560, -1, 60, Color.White, new Rectangle(864, 0, 48, 48), textureClowns);
						}
					}
					break;

				case SequenceState.FadeIn:
					ScreenManager.FadeBackBufferToBlack(spriteBatch, 255 - (SequenceCount * 255) / 90);
					break;

				// The first 100 ticks after a loss show the scene unchanged, then it darkens over
				// 50 ticks: count 125 gives an alpha of 127, and from 150 it stays fully black
				// until Update switches state.
				case SequenceState.TooBad:
					if (SequenceCount < 100) {

					}
					else if (SequenceCount < 150) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, ((SequenceCount - 100) * 255) / 50);
					}
					else if (SequenceCount >= 150) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, 255);
					}
					break;

				case SequenceState.ClownsLeft:
					ScreenManager.FadeBackBufferToBlack(spriteBatch, 255);
					// Practice subworlds (above 4) show a fixed caption; otherwise a zero life
					// count shows game over, and any other count shows the chapter number and
					// lives left.
					if (Subworld > 4) {
						DrawCString(spriteBatch, ScreenManager.menuFont, "Play Time!", 0, 300, 2, Color.Red);
					}
					else if (Lives == 0) {
						DrawCString(spriteBatch, ScreenManager.menuFont, "Game Over", 0, 300, 2, Color.Red);
					}
					else {
						DrawCString(spriteBatch, ScreenManager.menuFont, "Chapter " + World.ToString() + "-" + Subworld.ToString(), 0, 250, 1.75f, Color.Red);
						spriteBatch.Draw(textureClowns, new Rectangle(548, 320, 96, 96), new Rectangle(0, 0, 96, 96), Color.White);
						DrawCString(spriteBatch, ScreenManager.menuFont, "x " + Lives.ToString(), 631, 340, 2, Color.MediumTurquoise);
					}
					// A 150-tick card: fade in over ticks 0 to 49, hold for 50 to 99, fade out
					// over 100 to 149, matching the 150 ticks Update waits before leaving
					// ClownsLeft.
					if (SequenceCount < 50) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, 255 - (SequenceCount * 255) / 50);
					}
					else if (SequenceCount < 100) {
					}
					else if (SequenceCount < 150) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, ((SequenceCount - 100) * 255) / 50);
					}
					else if (SequenceCount >= 150) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, 255);
					}
					break;

				case SequenceState.Goal:
					if (World != 4) {
						if (SubSequence > 0) {
							spriteBatch.Draw(
								textureFlap, 
								new Rectangle(11952 - game.tileScreen.ViewX, 528, 96, 96), 
								new Rectangle((World - 1) * 96, 0, 96, 96), 
								Color.White); 
						}
					}
					if (Snowing) {
						DrawSnowFG(spriteBatch);
					}

					// Sound cues fire on the ticks the inflate phases begin, 1 and 200.
					if (SequenceCount == 1 || SequenceCount == 200) {
						ScreenManager.SoundBank.PlayCue("inflate");
					}

					if (SequenceCount < 240) {
						r = new Rectangle(0, 0, 48, 48);
						Vector2 p = new Vector2(0, 0);
						Vector2 ctr = new Vector2(24, 24);
						// Scale grows from 0 to 1.5 over the first 40 ticks and holds; from tick
						// 200 it grows again by 1/60 per tick with a cap of 2.25, so tick 230
						// gives 2.0.
						float sz = 1.5f * SequenceCount / 40;
						if (SequenceCount >= 200) {
							sz = 1.5f + (SequenceCount - 200f) / 60f;
							if (sz > 2.25f) {
								sz = 2.25f;
							}
						}
						else {
							if (sz > 1.5f) {
								sz = 1.5f;
							}
						}
						// Five balloons 96 pixels apart starting at screen x 480, each drawn with
						// a sprite from textureClowns over it, both scaled around the 24,24 center
						// of their 48 by 48 sources.
						for (i = 0; i < 5; i++) {
							r.X = 0;
							p.X = 480+i * 96;
							p.Y = 320;
							spriteBatch.Draw(textureBalloons, p, r, Color.Gold, 0, ctr, sz, SpriteEffects.None, 0);
							r.X = (i + 10) * 48;
							spriteBatch.Draw(textureClowns, p, r, Color.White, 0, ctr, sz, SpriteEffects.None, 0);
						}
					}
					// At tick 240 the balloons stop being drawn and two pop effects per balloon
					// are started; adding ViewX turns the screen positions into world positions
					// for the effect system.
					if (SequenceCount == 240) {
						game.screenManager.SoundBank.PlayCue("pop");
						for (i = 0; i < 5; i++) {
							game.mainScreen.balloonPop.StartEffect(465+i * 96 +game.tileScreen.ViewX, 305, Color.Gold);
							game.mainScreen.balloonPop.StartEffect(495+i * 96 +game.tileScreen.ViewX, 335, Color.Gold);
						}
					}
					// After the pop the screen darkens over 60 ticks and stays black until Update
					// moves to the next map after tick 300.
					if (SequenceCount > 240) {
						if (SequenceCount < 300) {
							ScreenManager.FadeBackBufferToBlack(spriteBatch, ((SequenceCount - 240) * 255) / 60);
						}
						else {
							ScreenManager.FadeBackBufferToBlack(spriteBatch, 255);
						}
					}
					break;

				// Same celebration as Goal, used for the world 4 finishes reached from the level
				// exit or from the king being popped.
				case SequenceState.Goal4:
					if (World != 4) {
						if (SubSequence > 0) {
							spriteBatch.Draw(
								textureFlap, 
								new Rectangle(11952 - game.tileScreen.ViewX, 528, 96, 96), 
								new Rectangle((World - 1) * 96, 0, 96, 96), 
								Color.White); 
						}
					}
					if (Snowing) {
						DrawSnowFG(spriteBatch);
					}
					if (SequenceCount == 1 || SequenceCount == 200) {
						ScreenManager.SoundBank.PlayCue("inflate");
					}

					if (SequenceCount < 240) {
						r = new Rectangle(0, 0, 48, 48);
						Vector2 p = new Vector2(0, 0);
						Vector2 ctr = new Vector2(24, 24);
						float sz = 1.5f * SequenceCount / 40;
						if (SequenceCount >= 200) {
							sz = 1.5f + (SequenceCount - 200f) / 60f;
							if (sz > 2.25f) {
								sz = 2.25f;
							}
						}
						else {
							if (sz > 1.5f) {
								sz = 1.5f;
							}
						}
						for (i = 0; i < 5; i++) {
							r.X = 0;
							p.X = 480+i * 96;
							p.Y = 320;
							spriteBatch.Draw(textureBalloons, p, r, Color.Gold, 0, ctr, sz, SpriteEffects.None, 0);
							r.X = (i + 10) * 48;
							spriteBatch.Draw(textureClowns, p, r, Color.White, 0, ctr, sz, SpriteEffects.None, 0);
						}
					}
					if (SequenceCount == 240) {
						game.screenManager.SoundBank.PlayCue("pop");
						for (i = 0; i < 5; i++) {
							game.mainScreen.balloonPop.StartEffect(465+i * 96 +game.tileScreen.ViewX, 305, Color.Gold);
							game.mainScreen.balloonPop.StartEffect(495+i * 96 +game.tileScreen.ViewX, 335, Color.Gold);
						}
					}
					if (SequenceCount > 240) {
						if (SequenceCount < 300) {
							ScreenManager.FadeBackBufferToBlack(spriteBatch, ((SequenceCount - 240) * 255) / 60);
						}
						else {
							ScreenManager.FadeBackBufferToBlack(spriteBatch, 255);
						}
					}
					break;

				case SequenceState.GameIntro:
					ScreenManager.FadeBackBufferToBlack(spriteBatch, 255);
					DrawCString(spriteBatch, ScreenManager.menuFont, "Once upon a time, a circus clown", 0, 280, 2, Color.MediumTurquoise);
					DrawCString(spriteBatch, ScreenManager.menuFont, "joined the Royal Balloon Guard ...", 0, 340, 2, Color.MediumTurquoise);

					// The splash text fades in over 100 ticks, holds until 150, then fades out; at
					// tick 250, where Update ends the splash, the alpha has reached 255.
					if (SequenceCount < 100) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, 255 - (SequenceCount * 255) / 100);
					}
					else if (SequenceCount >= 150) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, ((SequenceCount - 150) * 255) / 100);
					}
					// If the menu is opened during the splash, the state jumps straight to the
					// attract GameOver state.
					if (GameMenu) {
						Sequence = SequenceState.GameOver;
					}
					break;

				case SequenceState.ChapterIntro:
					ScreenManager.DrawRectangle(spriteBatch, new Rectangle(0, 0, 1280, 720), MyLinen);
					spriteBatch.Draw(
						textureOval, 
						new Rectangle(160, 80, 256, 200), 
						Color.White);
					// Story levels map to chapter index (World - 1) * 4 + Subworld - 1, so world 2
					// subworld 3 gives index 6; practice subworlds 5 and 6 map to 15 and 16.
					if (Subworld <= 4) {
						DrawSString(
							spriteBatch,
							ScreenManager.menuFont, 
							"Balloon Guard Chapter " + World + "-" + Subworld, 
							440, 115, 2, Color.Blue);
						i = (World - 1) * 4 + Subworld - 1;
					}
					else {
						DrawSString(
							spriteBatch,
							ScreenManager.menuFont, 
							"Balloon Guard Practice", 
							440, 115, 2, Color.Blue);
						i = 10 + Subworld;
					}
					if (OldWorld) {
						DrawSString(spriteBatch, ScreenManager.menuFont, och_titletext[i],
							440, 175, 2, Color.Red);
					}
					else {
						DrawSString(spriteBatch, ScreenManager.menuFont, ch_titletext[i],
							440, 175, 2, Color.Red);
					}
					st = "Press";
					si = "to Continue";

					h = 280;
					// Lines start at y 280 and advance 30 pixels per text line or 15 per empty
					// line; a block of eight text lines and two blanks ends at y 550.
					int st1 = ch_start[i];
					int en = ch_count[i];
					for (k = 0; k < en; k++) {
						if (OldWorld) {
							DrawSString(spriteBatch, ScreenManager.menuFont, och_text[st1 + k],
								160, h, 1, Color.LightGreen);
							if (och_text[st1 + k] == "") {
								h += 15;
							}
							else {
								h += 30;
							}
						}
						else {
							DrawSString(spriteBatch, ScreenManager.menuFont, ch_text[st1 + k],
								160, h, 1, Color.LightGreen);
							if (ch_text[st1 + k] == "") {
								h += 15;
							}
							else {
								h += 30;
							}

						}

					}
					// A half-line gap before the prompt, which blinks with a period of 96 ticks
					// from SequenceCount.
					h += 15;

					// Reads SequenceCount through game.mainScreen; the prompt shows on ticks 48 to
					// 95, 144 to 191 and so on.
					if (game.mainScreen.SequenceCount / 48 % 2 == 1) {
						DrawSString(spriteBatch, ScreenManager.menuFont, st, 160, h, 1, Color.Yellow);
						r = new Rectangle(864, 48, 48, 48);
						r2 = new Rectangle(238, h, 32, 32);
						spriteBatch.Draw(textureClowns, r2, r, Color.White); 
						DrawSString(spriteBatch, ScreenManager.menuFont, si, 280, h, 1, Color.Yellow);
					}
					if (SequenceCount < 60) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, 255 - (SequenceCount * 255) / 60);
					}
					break;

				case SequenceState.TotalVictory:
					ScreenManager.DrawRectangle(spriteBatch, new Rectangle(0, 0, 1280, 720), MyLinen);
					spriteBatch.Draw(
						textureOval, 
						new Rectangle(160, 80, 256, 200), 
						Color.White);
					DrawSString(
						spriteBatch,
						ScreenManager.menuFont, 
						"Balloon Guard Epilogue", 
						440, 115, 2, Color.Blue);
					DrawSString(spriteBatch, ScreenManager.menuFont, "Total Victory!",
						440, 175, 2, Color.Red);
					h = 280;
					// The epilogue always uses block 14, the same index ChapterIntro would compute
					// for world 4 subworld 3; NewMap sends that case here instead.
					st1 = ch_start[14];
					en = ch_count[14];
					for (k = 0; k < en; k++) {
						if (OldWorld) {
							DrawSString(spriteBatch, ScreenManager.menuFont, och_text[st1 + k],
								160, h, 1, Color.LightGreen);
							if (ch_text[st1 + k] == "") {
								h += 15;
							}
							else {
								h += 30;
							}
						}
						else {
							DrawSString(spriteBatch, ScreenManager.menuFont, ch_text[st1 + k],
								160, h, 1, Color.LightGreen);
							if (ch_text[st1 + k] == "") {
								h += 15;
							}
							else {
								h += 30;
							}
						}
					}
					h += 15;

					if (game.mainScreen.SequenceCount / 48 % 2 == 1) {
						DrawSString(spriteBatch, ScreenManager.menuFont, "Press", 160, h, 1, Color.Yellow);
						r = new Rectangle(864, 48, 48, 48);
						r2 = new Rectangle(238, h, 32, 32);
						spriteBatch.Draw(textureClowns, r2, r, Color.White); 
						DrawSString(spriteBatch, ScreenManager.menuFont, "to Continue", 280, h, 1, Color.Yellow);
					}
					if (SequenceCount < 60) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, 255 - (SequenceCount * 255) / 60);
					}
					break;

				case SequenceState.AboutMusic1:
					ScreenManager.DrawRectangle(spriteBatch, new Rectangle(0, 0, 1280, 720), MyLinen);
					spriteBatch.Draw(
						textureOval, 
						new Rectangle(160, 80, 256, 200), 
						Color.White);
					DrawSString(
						spriteBatch,
						ScreenManager.menuFont, 
						"Balloon Guard Credits", 
						440, 115, 2, Color.Blue);
					DrawSString(spriteBatch, ScreenManager.menuFont, "About the Music . . .",
						440, 175, 2, Color.Red);
					h = 280;
					// Fixed nine-line loop over music1_text with the same 30/15 pixel spacing as
					// the chapter text.
					for (k = 0; k < 9; k++) {
						DrawSString(spriteBatch, ScreenManager.menuFont, music1_text[k],
							160, h, 1, Color.LightGreen);
						if (music1_text[k] == "") {
							h += 15;
						}
						else {
							h += 30;
						}
					}
					h += 15;

					if (game.mainScreen.SequenceCount / 48 % 2 == 1) {
						DrawSString(spriteBatch, ScreenManager.menuFont, "Press", 160, h, 1, Color.Yellow);
						r = new Rectangle(864, 48, 48, 48);
						r2 = new Rectangle(238, h, 32, 32);
						spriteBatch.Draw(textureClowns, r2, r, Color.White); 
						DrawSString(spriteBatch, ScreenManager.menuFont, "or Start to Continue", 280, h, 1, Color.Yellow);
					}
					if (SequenceCount < 60) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, 255 - (SequenceCount * 255) / 60);
					}
					break;

				case SequenceState.GameOver:
					// Until tick 1152 the twelve attract balloons are rebuilt every frame at
					// columns 70 pixels apart from x 200, with an extra 40 pixels after the
					// seventh, each starting 25 pixels higher than the previous; nothing is drawn
					// yet.
					if (SequenceCount < 1152) {
						// Setup 12 Balloons of random color for Balloon Queen 2nd Coming
						int col = 200;
						for (k = 0; k < 12; k++) {
							bqBalloons[k] = new IntroBalloons(col, -160 - (k * 25), 5, BalColors[k%4], BalIdx[k], textureBQ);
							col += 70;
							if (k == 6) {
								col += 40;
							}
						}
					}

					// Between ticks 1152 and 1488, which is 168 Update calls since the counter
					// steps by 2, the balloons advance one step per frame and are drawn.
					if (SequenceCount >= 1152 && SequenceCount < 1488) {
						for (k = 0; k < 12; k++) {
							// just update, dont move horizontally
							bqBalloons[k].Update();
							bqBalloons[k].Draw(spriteBatch);
						}
						
					}
				
					// With the menu up the balloons are advanced 192 steps in one frame and drawn
					// at once rather than shown animating.
					if (GameMenu) {
						for (k = 0; k < 12; k++) {
							// just update, dont move horizontally
							for (int i2 = 0; i2 < 384; i2 += 2) {
								bqBalloons[k].Update();
							}
							bqBalloons[k].Draw(spriteBatch);
						}
						DrawSString(spriteBatch, ScreenManager.menuFont, "Copyright 2009 - 2012 by Jordan Ashby", 0, 360, 1, Color.LightGreen);
					}


					// After the arrival phase the balloons stay in place and the start prompt
					// blinks every 48 ticks.
					if (!GameMenu && SequenceCount >= 1488) {
						for (k = 0; k < 12; k++) {
							bqBalloons[k].Draw(spriteBatch);
						}
						if ((SequenceCount / 48) % 2 == 1) {
							DrawSString(spriteBatch, ScreenManager.menuFont, usageText, 0, 484, 1, Color.White);
						}
						DrawSString(spriteBatch, ScreenManager.menuFont, "Copyright 2009 - 2012 by Jordan Ashby", 0, 360, 1, Color.LightGreen);
					}
					// The last 160 ticks before Update restarts the attract loop at 12160 fade to
					// black: count 12080 gives an alpha of 127.
					if (SequenceCount > (12160 - 160)) {
						ScreenManager.FadeBackBufferToBlack(spriteBatch, ((SequenceCount - (12160 - 160)) * 255) / 160);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Prompt shown on the attract screen once the title balloons have arrived.
		/// </summary>
		private const string usageText =	"Press Start";



		/// <summary>
		/// Adds one life and shows a floater 96 pixels above the player; every bonus rule awards
		/// lives through here.
		/// </summary>
		public void ExtraLife()
		{
			Lives++;
			InitFloater(player.X - 24, player.Y - 96, -1, 60, Color.White, new Rectangle(912, 0, 48, 48), textureClowns);
			game.screenManager.SoundBank.PlayCue("extralife");
		}

		/// <summary>
		/// JumpPops counts pops in one airborne chain. The second pop of a chain earns an icon, and
		/// the third such pair awards a life; a third pop in the same chain awards a life at once.
		/// Either way the bonus then ends.
		/// </summary>
		public void StompPop()
		{
			if (bonusMode != BonusMode.ChainJump) {
				return;
			}
			JumpPops++;
			// Example: chains of 2, 2 and 2 pops give BonusCount 1, then 2, then a life on the
			// third pair; a single chain of 3 pops gives an icon at pop 2 and a life at pop 3.
			if (JumpPops == 2) {
				if (BonusCount != 2) {
					InitFloater(player.X - 24, player.Y - 96, -1, 60, Color.White, new Rectangle(816, 0, 48, 48), textureClowns);
					BonusCount++;
				}
				else {
					ExtraLife();
					bonusMode = BonusMode.None;
				}
			}
			else if (JumpPops == 3) {
				ExtraLife();
				bonusMode = BonusMode.None;
			}
		}

		/// <summary>
		/// Every third kill in ShakeKill mode awards a life and resets the count to 0 rather than
		/// ending the mode, so the bonus can repeat.
		/// </summary>
		public void ShakePop()
		{
			if (bonusMode != BonusMode.ShakeKill) {
				return;
			}
			BonusCount++;
			if (BonusCount != 3) {
				InitFloater(player.X - 24, player.Y - 96, -1, 60, Color.White, new Rectangle(816, 0, 48, 48), textureClowns);
			}
			else {
				ExtraLife();
				BonusCount = 0;
			}
		}

		/// <summary>
		/// Finds the first star special in the given tile column and marks it used, so touching the
		/// same star again does nothing. It only counts toward the bonus in StarCollect mode, where
		/// the third star awards a life and ends the mode.
		/// </summary>
		public void StarPop(int col)
		{
			for (int i = 0; i < specialCnt; i++) {
				if (Specials[i].Type == SpecialType.Star && Specials[i].X == col) {
					if (!Specials[i].Kicked) {
						Specials[i].Kicked = true;
						if (bonusMode == BonusMode.StarCollect) {
							BonusCount++;
							if (BonusCount != 3) {
								InitFloater(player.X - 24, player.Y - 96, -1, 60, Color.White, new Rectangle(816, 0, 48, 48), textureClowns);
							}
							else {
								ExtraLife();
								bonusMode = BonusMode.None;
							}
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Called for the tile columns just outside each edge of the view. An unused special in
		/// that column gets a balloon in a free high slot unless a live balloon of the same type
		/// already sits in that column, which prevents stacking duplicates while the column stays
		/// at the edge.
		/// </summary>
		public void CheckSpecial(int col)
		{
			for (int i = 0; i < specialCnt; i++) {
				if (Specials[i].X == col && !Specials[i].Kicked) {
					int r = 0;
					// r holds the first free slot from Cfg.MaxSpawnBalloons upward; slot numbers
					// there are above 0, so r == 0 means no slot or a duplicate was found.
					for (int j = Cfg.MaxSpawnBalloons; j < Cfg.MaxBalloons; j++) {
						if (!balloon[j].Alive) {
							if (r == 0) {
								r = j;
							}
						}
						else {			// there is an active balloon in this slot, is it special?
							if (balloon[j].Type == Specials[i].Type) {
								if ((balloon[j].X / 48) == col) {
									r = 0;
									break;
								}
							}
						}
					}
					// Specials store tile coordinates; the balloon goes at the column's center,
					// col * 48 + 24, and row * 48 + 23 vertically. Unbreakable specials are
					// orange, the rest red stars.
					if (r != 0) {
						if (Specials[i].Type == SpecialType.Unbreakable) {
							balloon[r].Init(col * 48 + 24, Specials[i].Y * 48 + 23, 0f, 0f, Color.DarkOrange, true, SpecialType.Unbreakable);
						} 
						else {
							balloon[r].Init(col * 48 + 24, Specials[i].Y * 48 + 23, 0f, 0f, Color.Red, true, SpecialType.Star);
						}
					}
				}
			}
		}


		//---------------------------------------------------
		// Handle Input 
		//---------------------------------------------------
		public override void HandleInput(InputState input)
		{
			// Per-frame velocity changes for ice, ground and air, the walking speed cap, the jump
			// launch speed and the extra upward push per held frame beyond launch speed.
			const float AccelVel = 0.5f;
			const float AccelAir = 0.2f;
			const float AccelIce = 0.1f;
			const float MaxVelWalk = 5.0f;
			const float MaxVelJump = 7.5f;
			const float MaxHoverLoft = 0.8f;

			// Movement is read only while playing with no system guide shown; in every other case
			// the jump button feeds the A_Pressed and A_Armed confirm logic instead.
			if (GameEnabled && !GameMenu) {
				if (!Guide.IsVisible && Sequence == SequenceState.Playing) {
					// Acceleration depends on footing, checked in order ice, ground, air; with no
					// direction held no change is made here.
					if (input.GoLeft) {
						player.DirectionPressed = Direction.Left;
						if (player.OnIce) {
							player.VelX -= AccelIce;
						}
						else if (player.OnGround) {
							player.VelX -= AccelVel;
						}
						else {
							player.VelX -= AccelAir;
						}
					}
					else if (input.GoRight) {
						player.DirectionPressed = Direction.Right;
						if (player.OnIce) {
							player.VelX += AccelIce;
						}
						else if (player.OnGround) {
							player.VelX += AccelVel;
						}
						else {
							player.VelX += AccelAir;
						}
					}
					else {
						player.DirectionPressed = Direction.None;
					}
	
					// Caps horizontal speed at 5 in both directions, so ice only slows how fast
					// top speed is reached.
					if (player.VelX < -MaxVelWalk) {
						player.VelX = -MaxVelWalk;
					}
					else if (player.VelX > MaxVelWalk) {
						player.VelX = MaxVelWalk;
					}

					// A jump starts only on a fresh press while on the ground, setting the upward
					// speed to 7.5 and granting 20 frames of held lift.
					if (input.GoJump) {
						if (JumpArmed && player.OnGround) {
							ScreenManager.SoundBank.PlayCue("jump");
							player.VelY = -MaxVelJump;
							player.AnimationState = Animation.Jumping;
							Jumping = 20;			// MaxJumpFrames;
							player.LastDirectionPressed = player.DirectionPressed;
						}
						else if (SpecialJumpEnabled) {
							ScreenManager.SoundBank.PlayCue("jump");
							player.AnimationState = Animation.Jumping;
							Jumping = 16;			// RomanJumpFrames;
							player.LastDirectionPressed = player.DirectionPressed;
						}
						else if (Jumping > 0) {
							Jumping--;
							if (player.VelY > -MaxVelJump) {
								player.VelY = -MaxVelJump;
							}
							else {
								player.VelY -= MaxHoverLoft;
							}
							player.AnimationState = Animation.Jumping;
						}
						// Any frame with jump held disarms, so a new jump needs a release.
						JumpArmed = false;
					}
					else {
						JumpArmed = true;
						Jumping = 0;
					}
					// Cleared after use so the outside caller has to set it again for each frame
					// it should apply.
					SpecialJumpEnabled = false;
				}
				else {
					// A_Pressed stays true every frame the button is held while A_Armed is set;
					// consumers change Sequence, and the Sequence setter clears A_Armed, which
					// makes the press act once.
					player.DirectionPressed = Direction.None;
					if (input.GoJump && A_Armed) {
						A_Pressed = true;
					}
					else {
						A_Pressed = false;
						if (!input.GoJump) {
							A_Armed = true;
						}
					}
				} 
			}
			else {
				player.DirectionPressed = Direction.None;
				if (input.GoJump && A_Armed) {
					A_Pressed = true;
				}
				else {
					A_Pressed = false;
					if (!input.GoJump) {
						A_Armed = true;
					}
				}
			}

			// Landing ends an airborne chain, so StompPop's count starts again from the next jump.
			if (player.OnGround) {
				JumpPops = 0;
			}		

			//--------------------------------------------------------------------------------------
			// Handle [START]
			//--------------------------------------------------------------------------------------
			if (input.MenuStart) {
				// Start leaves the music credits back to the attract loop; from any other state it
				// opens the main menu.
				if (Sequence == SequenceState.AboutMusic1) {
					AttractMode(true);
				}
				else {
					game.mainMenuScreen.DisplayMenu(MenuType.Main);
				}
			}
		}

		//------------------------------------------------------
		// Main Update Function Called From Framework
		//------------------------------------------------------

		public override void Update(GameTime gameTime, bool otherScreenHasFocus) {
			bool playingUpdate = true;
			bool gameplayUpdate = false;
			int i, j;

			// skip the intro animation when the menu is up
            if (GameMenu && !GameStarted && Sequence == SequenceState.FadeIn) {
                Sequence = SequenceState.GameOver;
            }
			
			// World 3 picks a target wind from the player's x position in bands per subworld;
			// positions past the last band leave the target at 0.
			if (World == 3) {
				float nextWind = 0;
				if (Subworld == 1) {
					if (player.X < 2640) {
						nextWind = 0;		// no wind
					}
					else if (player.X < 4272)
					{
						nextWind = -1.7f;	// cold left wind
					}
					else if (player.X < 6720)
					{
						nextWind = 0;		// no wind
					}
					else if (player.X < 11520)
					{
						nextWind = 1.7f;	// warm right wind
					}
				}
				else if (Subworld == 2) {
					if (player.X < 1344) {
						nextWind = 0;		// no wind
					}
					else if (player.X < 3504)
					{
						nextWind = -2.5f;	// cold left wind
					}
					else if (player.X < 4320)
					{
						nextWind = 0;		// no wind
					}
					else if (player.X < 6096) 
					{
						nextWind = -8;	// tornado
					}
					else if (player.X < 6720)
					{
						nextWind = 0;
					}
					else if (player.X < 8832)
					{
						nextWind = 3;		// warm right wind
					}
					else if (player.X < 9744)
					{
						nextWind = 0;		// no wind
					}
					else if (player.X < 10656)
					{
						nextWind = 8;
					}
					else if (!OldWorld && player.X < 10848) {
						nextWind = 8;
					}
				}
				else if (Subworld == 3) {
					if (player.X < 480) {
						nextWind = 0;		// no wind
					}
					else if (player.X < 6144)
					{
						nextWind = 8;		// tornado
					}
					else if (player.X < 6720)
					{
						nextWind = 0;
					}
					else if (player.X < 11136)
					{
						nextWind = -8;	// tornado
					}
				}
				else if (Subworld == 4) {
					if (player.X < 480) {
						nextWind = 0;		// no wind
					}
					else if (player.X < 6144)
					{
						nextWind = 2.2f;	// warm right wind
					}
					else if (player.X < 6720)
					{
						nextWind = 0;
					}
					else if (player.X < 11136)
					{
						nextWind = 2.2f;
					}
				}
				// Wind moves in steps of 0.1, so it leaves exactly 0 on the same tick; the cue
				// therefore plays once each time wind rises from calm, and not in attract mode.
				if (Wind == 0 && nextWind != 0 && GameStarted) {
					//	Wind sound - just the first time
					game.screenManager.SoundBank.PlayCue("wind");
				}				
				// Wind eases toward the target by 0.1 per tick and snaps when within 0.1; going
				// from 0 to 1.7 takes 17 ticks, and from -8 to 8 takes 160.
				if (nextWind > Wind) {
					if ((nextWind - Wind) < 0.1f) {
						Wind = nextWind;
					}
					else {
						Wind += 0.1f;
					}	
				}
				else if (nextWind < Wind) {
					if ((Wind - nextWind) < 0.1f) {
						Wind = nextWind;
					}
					else {
						Wind -= 0.1f;
					}	
				}
			}

			// The state machine only runs while a game or the attract loop is enabled and the menu
			// is closed; otherwise the song is muted if a game is in progress.
			if (GameEnabled && !GameMenu) {	// ignore this while computer is in control
				// The splash, fade and attract states keep running even when the guide reports
				// visible; playing states pause with the song muted.
				if (!Guide.IsVisible || Sequence == SequenceState.GameIntro || 
						Sequence == SequenceState.FadeIn || Sequence == SequenceState.GameOver) {		// but there seems to be a problem with guide visibility on phone platform & guide is never covering the mainscreen

					game.screenManager.MuteSong(false);

					ShowArrow = false;
					switch (Sequence) {
						case SequenceState.Playing:
							// The direction arrow is shown on every level except subworld 6.
							if (Subworld != 6) {
								ShowArrow = true;
							}
							// In trial mode, reaching any world past 1 returns to the main menu
							// with a message; the return also skips the snow delta update and
							// base.Update for that tick.
							if (Guide.IsTrialMode) {
								if (World > 1) {
	                       			game.mainMenuScreen.DisplayMenu(MenuType.Main);
									game.HaveActiveIndex = false;
									game.messageBoxScreen.NewMessage("Thank you for playing Balloon Guard! Unlock the full game\n  to play all four chapters and save the Balloon Princess!");
									return;
								}
							}
							// Balloon 0 offscreen - you've lost
							if (balloon[0].Alive) {
								// On subworld 6 balloon 0 is kept at the player's x and 1000
								// pixels above the map, so it always counts as in view and is kept
								// away from play.
								if (Subworld == 6) {
									// special level no pops (endless bonus level mode)
									// keep balloon 0 on top of free toon
									balloon[0].X = player.X;
									balloon[0].Y = -1000;
								}
								// The view spans ViewX to ViewX + 1280. While an escorted balloon
								// is outside it OutOfRange counts up, and a warning floater
								// appears on ticks 1, 121, 241 and so on; the left warning is not
								// shown while balloon 0 is captured.
								if (balloon[0].X < game.tileScreen.ViewX || (Doppelganger && balloon[26].X < game.tileScreen.ViewX)) {
									OutOfRange++;
									if ((OutOfRange % 120 == 1) && !balloon[0].Captured) {
										InitFloater(player.X - 24, player.Y - 96, -1, 90, Color.White, new Rectangle(768, 0, 48, 48), textureClowns);
									}
								}
								else if (balloon[0].X > (game.tileScreen.ViewX + 1280) || (Doppelganger && balloon[26].X > (game.tileScreen.ViewX + 1280))) {
									OutOfRange++;
									if (OutOfRange % 120 == 1) {
										InitFloater(player.X - 24, player.Y - 96, -1, 90, Color.White, new Rectangle(768, 48, 48, 48), textureClowns);
									}
								}
								else {
									OutOfRange = 0;
								}
								// Practice levels (subworld above 4) wrap the counter back to 1 at
								// 900 ticks, so the balloons are never popped for being off screen
								// there.
								if (OutOfRange >= 900 && Subworld > 4)	// Bonus Levels
								{
									OutOfRange = 1;
								}
								// After 900 consecutive off-screen ticks, 15 seconds at 60 ticks
								// per second, the escorted balloons are popped, which the check
								// below turns into a lost life.
								if (OutOfRange >= 900) {
									InitFloater(player.X - 24, player.Y - 96, -1, 90, Color.White, new Rectangle(672, 0, 48, 48), textureClowns);
									balloon[0].Pop();
									if (Doppelganger) {
										balloon[26].Pop();
									}
								}
							}

							// Bonus Timer and Evil Lord stuff
							if (bonusMode == BonusMode.Timer || bonusMode == BonusMode.Protect) {
								// Subtracting 17 each tick approximates 1000 / 60 milliseconds;
								// 60000 lasts about 3530 ticks. When Protect runs out, the king
								// balloon appears in slot 26, a life is awarded and the mode
								// becomes Win.
								BonusCount -= 17;		// real time tick because 60 ticks / second
								if (BonusCount <= 0) {
									BonusCount = 0;
									if (bonusMode == BonusMode.Protect) {
										balloon[26].Init(1656, -24, 0f, 0f, Color.Purple, true, SpecialType.King);
										ExtraLife();
										bonusMode = BonusMode.Win;
									}
								}
							}
							   
							// Losing the player or any escorted balloon takes priority; in Win
							// mode the level ends successfully once the king in slot 26 has been
							// popped.
							if (!balloon[0].Alive || !player.Alive || (Doppelganger && !balloon[26].Alive)) {
								Sequence = SequenceState.TooBad;
							}
							else if (bonusMode == BonusMode.Win && !balloon[26].Alive) {
								Sequence = SequenceState.Goal4;
								bonusMode = BonusMode.None;
							}
							else {
								// Halfway
								if (!Halfway) {
									// The checkpoint needs balloon 0, the player and any second
									// escorted balloon all at x 6144 or beyond, and is never set
									// in world 4.
									if (balloon[0].X >= 6144 && player.X >= 6144) {
										if (!Doppelganger || (balloon[26].X >= 6144)) {
											if (World != 4) {
												Halfway = true;
												InitFloater(player.X - 24, player.Y - 96, -1, 60, Color.White, new Rectangle(912, 48, 48, 48), textureClowns);
												game.screenManager.SoundBank.PlayCue("halfway");
												if (bonusMode == BonusMode.Timer) {
													TimerLoadCount = BonusCount;
												}
											}
										}
									}
								}

								// level goal endgame
								if (balloon[0].X >= 11760 && player.X >= 11760 && player.OnGround) {
									// The exit needs every escorted balloon and the player at x
									// 11760 or beyond, with the player standing.
									if (!Doppelganger || (balloon[26].X >= 11760)) {
										// In world 4 subworld 1, any spy in slots 1 to 5 still
										// alive past x 11664 loses the attempt; the level
										// completes only when all five spies are popped, detected
										// by the loop running to i == 6.
										if (World == 4 && Subworld == 1) {
											for (i = 1; i < 6; i++) {
												if (balloon[i].Alive) {
													if (balloon[i].X > 11664) {
														Sequence = SequenceState.TooBad;
														game.screenManager.SoundBank.PlayCue("aww");
														break;
													}
												}
											}
											for (i = 1; i < 6; i++) {
												if (balloon[i].Alive) {
													break;
												}
											}
											if (i == 6) {
												Sequence = SequenceState.Goal4;
											}
										}
										else {
											// On a normal finish the second escorted balloon stops
											// being required and its slot is marked Evil.
											Sequence = SequenceState.Goal;
											if (Doppelganger) {
												Doppelganger = false;
												balloon[26].Evil = true;
											}
										}
									}
								}
							}
							gameplayUpdate = true;
							break;

						case SequenceState.TooBad:
							// Waits 150 ticks to match Draw's fade to black, then costs a life;
							// with lives left, ContinueMap rebuilds the level while the ClownsLeft
							// card covers the screen.
							if (SequenceCount < 150) {
								SequenceCount++;
							}
							else {
								Sequence = SequenceState.ClownsLeft;
								Lives--;
								if (Lives == 0) {
									nextSequence = SequenceState.GameOver;
								}
								else {
									nextSequence = SequenceState.FadeIn;
									ContinueMap();
								}
							}
							break;

						case SequenceState.ClownsLeft:
							playingUpdate = false;
							// After the 150-tick card, a finished game restarts the attract loop
							// with the splash skipped; otherwise the stored next state begins.
							if (SequenceCount < 150) {
								SequenceCount++;
							}
							else {
								if (nextSequence == SequenceState.GameOver) {
									AttractMode(true);
								}
								else {
									Sequence = nextSequence;
								}
							}
							break;

						case SequenceState.FadeIn:
							playingUpdate = false;
							// After 90 ticks of fading in, a real game starts playing and the
							// attract loop goes to its title state.
							if (SequenceCount < 90) {
								SequenceCount++;
							}
							else {
								if (GameStarted) {
									Sequence = SequenceState.Playing;
								}
								else {
									Sequence = SequenceState.GameOver;
								}
							}
							break;

						case SequenceState.GameIntro:
							playingUpdate = false;
							// SkipSplash ends the splash on the first tick; otherwise it runs 250
							// ticks, matching the end of Draw's fade-out.
							if (SequenceCount < 250 && !SkipSplash) {
								SequenceCount++;
							}
							else {
								Sequence = SequenceState.FadeIn;
							}
							break;

						case SequenceState.ChapterIntro:
							playingUpdate = false;
							SequenceCount++;
							// The counter only drives the blinking prompt; pressing A shows the
							// lives card, which then leads into the level intro.
							if (A_Pressed) {
								Sequence = SequenceState.ClownsLeft;
								nextSequence = SequenceState.Intro;
							}
							break;

						case SequenceState.AboutMusic1:
							playingUpdate = false;
							SequenceCount++;
							if (A_Pressed) {
								AttractMode(true);
							}
							break;

						case SequenceState.TotalVictory:
							playingUpdate = false;
							SequenceCount++;
							if (A_Pressed) {
								AttractMode(false);
							}
							break;

						case SequenceState.Intro:
							// The view is held at the left edge during the intro. Practice levels
							// skip the intro; other levels wait 240 ticks, walk the player left at
							// speed 5 until x is below 192, then hold until tick 320 before play
							// starts.
							game.tileScreen.SetView(0, 0);
							if (Subworld > 4) {
								Sequence = SequenceState.Playing;
							}
							else if (SequenceCount < 240) {
								SequenceCount++;
							}
							else {
								// World 4 subworld 2 starts the player at x 502 and skips the
								// walk, only waiting for tick 320.
								if (player.X < 192 || (World == 4 && Subworld == 2)) {
									if (SequenceCount >= 320) {
										Sequence = SequenceState.Playing;
									} else {
										SequenceCount++;
									}
									player.VelX = 0;
									player.DirectionPressed = Direction.None;
								}
								else {
									player.VelX = -5;
									player.DirectionPressed = Direction.Left;
								}
							}
							break;

						case SequenceState.Goal:
							// On the first Goal tick every other balloon is popped, and a Timer
							// bonus with time left awards a life.
							if (SequenceCount == 0) {
								for (i = 1; i < Cfg.MaxBalloons; i++) {
									if (balloon[i].Alive) {
										balloon[i].Pop();
									}
								}

								if (bonusMode == BonusMode.Timer) {
									if (BonusCount > 0) {
										ExtraLife();
									}
								}
								game.screenManager.SoundBank.PlayCue("halfway");
							}
							SequenceCount++;

							// Balloon 0 is forced upward at 4 pixels per tick for the whole
							// celebration.
							balloon[0].VelX = 0;
							balloon[0].VelY = -4;

							// From tick 120 the player walks left to x 11856 or less, then right
							// to x 12000 or more; once there and past tick 300 the next level is
							// loaded.
							if (SequenceCount >= 120) {
								if (SubSequence == 0) {
									if (player.X > 11856) {
										player.VelX = -5;
										player.DirectionPressed = Direction.Left;
									}
									else {
										SubSequence = 1;
									}
								} 
								else if (SubSequence == 1) {
									if (player.X < 12000) {
										player.VelX = 5;
										player.DirectionPressed = Direction.Right;
									}
									else {
										player.VelX = 0;
										if (SequenceCount > 300) {
											// Subworld 4 rolls over to subworld 1 of the next
											// world, and world 5 wraps to world 1. Only practice
											// progress passes subworld 5: from subworld 6 the next
											// value is 7, which returns to the attract loop.
											Subworld++;
											if (Subworld == 5) {
												World++;
												Subworld = 1;
												if (World == 5) {
													World = 1;
												}
											}
											if (Subworld > 5) {
												AttractMode(true);
											}
											else {
												NewMap();
											}
										}
									}
								}
							}
							break;

						case SequenceState.Goal4:
							if (SequenceCount == 0) {
								// Goal4 pops only the random-spawn slots 1 to Cfg.MaxSpawnBalloons
								// - 1, leaving higher slots alone, then after 300 ticks loads the
								// next map with the same world and subworld rollover as Goal.
								for (i = 1; i < Cfg.MaxSpawnBalloons; i++) {
									if (balloon[i].Alive) {
										balloon[i].Pop();
									}
								}
								game.screenManager.SoundBank.PlayCue("halfway");
							}
							SequenceCount++;

							player.VelX = 0;
							if (SequenceCount > 300) {
								Subworld++;
								if (Subworld == 5) {
									World++;
									Subworld = 1;
									if (World == 5) {
										World = 1;
									}
								}
								NewMap();
							}
							break;

						case SequenceState.GameOver:
							gameplayUpdate = true;
							// The attract run starts the counter at 768 and steps it by 2, parking
							// balloon 0 and the player far above the map at x = SequenceCount. It
							// reaches 12160 exactly after 5696 ticks and then restarts the attract
							// loop with the splash.
							if (SequenceCount < 768) {
								SequenceCount = 768;
							}
							SequenceCount += 2;
							balloon[0].X = SequenceCount;
							balloon[0].Y = -2000;
							player.X = SequenceCount;
							player.Y = -1000;
							if (SequenceCount == 12160) {
								AttractMode(false);
							}
							break;
					}

					// Balloon Spawn when tile screen is updated
					if (gameplayUpdate) {
						balloonTime++;
						// Air spawning fires when balloonTime exceeds the threshold; subtracting
						// keeps any remainder, so with a threshold of 120 a spawn happens on tick
						// 121 and the count drops to 1. Because ground spawning is the else
						// branch, GroundAndAir spawns on the ground only on ticks with no air
						// spawn.
						if ((BalloonSpawn == SpawnMode.Air || BalloonSpawn == SpawnMode.GroundAndAir) && balloonTime > balloonTimeThresh) {
							// A spawn uses the first free slot from 1 up; if none is free the
							// timer is still consumed and the threshold is not reduced.
							balloonTime -= balloonTimeThresh;
							for (i = 1; i < Cfg.MaxSpawnBalloons; i++) {		// gets 4 of 6 balloons in the heights region
								if (!balloon[i].Alive) {
									if (BalloonAttack == AttackMode.Full) {
										// Full attack in world 4 subworld 2 drops balloons at
										// fixed world columns 6 to 35 at tile centers (x 312 to
										// 1704) and shortens the interval by 5. Elsewhere balloons
										// fall at speed 3 anywhere across the view plus 240
										// pixels, with half the player's horizontal speed, and the
										// interval shortens by 10.
										if (World == 4 && Subworld == 2) {
											balloon[i].Init( (random.Next(30) + 6) * 48 + 24, -24, 0, 3, balloonColors[random.Next(4)], true, SpecialType.None);
											balloonTimeThresh -= 5;
										}
										else {
											balloon[i].Init(random.Next(1520) + game.tileScreen.ViewX, -24, player.VelX * 0.5f, 3, balloonColors[random.Next(4)], true, SpecialType.None);
											balloonTimeThresh -= 10;
										}
									}
									else {
										balloon[i].Init(random.Next(1520) + game.tileScreen.ViewX, -24, 0, 0, balloonColors[random.Next(4)], true, SpecialType.None);
										balloonTimeThresh -= 10;
									}
									break;
								}
							}
							// With an initial threshold of 120 and a minimum of 60, six spawns at
							// 10 each reach the floor.
							if (balloonTimeThresh < balloonThreshMin) {
								balloonTimeThresh = balloonThreshMin;
							}
						}
						else if (BalloonSpawn == SpawnMode.Ground || BalloonSpawn == SpawnMode.GroundAndAir) {
							// j is the scroll since the last ground spawn; once it exceeds
							// balloonDistanceNext in either direction a balloon is placed just off
							// the edge the view is moving toward.
							j = game.tileScreen.ViewX - balloonDistanceMark;

							// Moving left uses the column about 240 pixels left of the view;
							// moving right uses the column 288 pixels past the right edge, out of
							// sight in both cases.
							if (j < -balloonDistanceNext || j > balloonDistanceNext) {
								int c;

								if (j < -balloonDistanceNext) {
									c = game.tileScreen.ViewX - 240;
								}
								else {
									c = game.tileScreen.ViewX + 1280 + 288;
								}
								// Pixel x is turned into a tile column by dividing by 48, the tile
								// size set in NewMap.
								c = c / 48;

								// look for a free space
								for (i = 1; i < 14; i++) {	
									int tilA = game.tileScreen.GetTile(c * 48, i * 48);
									int tilB = game.tileScreen.GetTile(c * 48, (i + 1) * 48);

									// Searches rows 1 to 13 for a tile below Cfg.Solid resting on
									// a tile in the Cfg.Solid to Cfg.Thorns range; if no row
									// qualifies, i ends at 14 and nothing spawns, so the check
									// repeats on the next tick.
									if (tilA < Cfg.Solid && tilB >= Cfg.Solid && tilB < Cfg.Thorns) {
										break;
									}
								}

								if (i < 14) {
									for (j = 1; j < Cfg.MaxSpawnBalloons; j++) {
										if (!balloon[j].Alive) {
											balloon[j].Init(c * 48 + 24, i * 48 - 24, 0, 0, balloonColors[random.Next(4)], true, SpecialType.None);

											// set up for next spawn relative to view
											balloonDistanceMark = game.tileScreen.ViewX;
											// random.Next(7) - 4 gives -4 to 2, so the next gap is
											// the base plus -192 to +96 pixels: with a base of 240
											// the gap is 48 to 336. The mark only moves when a
											// balloon was placed.
											balloonDistanceNext = balloonDistanceBase + ((random.Next(7) - 4) * 48);
											break;
										}
									}
								}
							}
						}
						// Special balloons are checked one column beyond each side of the view:
						// with ViewX 4800 that is columns 99 and 128.
						CheckSpecial((game.tileScreen.ViewX / 48) - 1);
						CheckSpecial((game.tileScreen.ViewX + 1280) / 48 + 1);

					}
						
					if (playingUpdate) {	
						// Balloon-Balloon interactions
						for (i = 0; i < Cfg.MaxBalloons; i++) {
							// Every live balloon is tested against the player; balloon 0 is also
							// tested against the others.
							if (balloon[i].Alive) {
								int x, y;

								if (balloon[i].BoundingRectangle.Intersects(player.BoundingRectangle)) {
									balloon[i].Collide(player);
								}
	
								// Outside OldWorld and world 4 subworld 1, balloon 0 calls
								// CrownCollide on any live balloon centered within 12 pixels
								// horizontally and 33 to 47 pixels above it, since a positive y
								// means the other balloon has the smaller screen Y.
								if (i == 0 && !OldWorld) {
									if (World != 4 || Subworld != 1) {
										for (j = 1; j < Cfg.MaxBalloons; j++) {
											if (balloon[j].Alive) {
												x = balloon[i].X - balloon[j].X;
												y = balloon[i].Y - balloon[j].Y;

												if (x >= -12 && x <= 12 && y >= 33 && y <= 47) {
													balloon[i].CrownCollide(balloon[j]);
												}
											}
										}
									}
								}

								// Starting j at i + 1 tests each pair once, always calling Collide
								// on the lower-numbered balloon.
								for (j = i + 1; j < Cfg.MaxBalloons; j++) {
									if (balloon[j].Alive) {
										if (balloon[i].BoundingRectangle.Intersects(balloon[j].BoundingRectangle)) {
											balloon[i].Collide(balloon[j]);
										}
									}
								}
							}
						}

						// Update toons
						player.Update(gameTime);
						// Objects are updated after all collisions for this tick are resolved, so
						// collision handling sees positions from the previous step.
						for (i = 0; i < Cfg.MaxBalloons; i++) {
							balloon[i].Update(gameTime);
						}
						balloonPop.Update(gameTime);
						crownToss.Update(gameTime);
						for (i = 0; i < Cfg.MaxFloaters; i++) {
							floater[i].Update();
						}
					}
				}
				else {
					// The guide is showing during play, so updates stop and the song is muted
					// until it closes.
					if (GameStarted) {	// guide is active due to sign-in, etc.
						game.screenManager.MuteSong(true);
					}
				}
			}
			else {
				if (GameStarted) {
					game.screenManager.MuteSong(true);
				}
			}

			// adjust wind effect on snow
			DeltaViewX = game.tileScreen.ViewX - LastViewX;
			// A change of more than one tile per tick is treated as a view jump, such as a
			// respawn, and gives snow no drift.
			if (DeltaViewX > 48 || DeltaViewX < -48) {	// this is just a screen switch
				DeltaViewX = 0;
			}
			LastViewX = game.tileScreen.ViewX;

			// Call Base Class Update to Process Transitions
			base.Update(gameTime, otherScreenHasFocus);
		}

		/// <summary>
		/// Changing the state resets SequenceCount and SubSequence and disarms A_Pressed; assigning
		/// the current state again does nothing. Callers needing a fresh start of the same state
		/// first assign Idle.
		/// </summary>
		public SequenceState Sequence
		{
			get { return sequence; }
			set
			{
				// The equality guard is why NewMap, NewGame and AttractMode set Idle before their
				// target state.
				if (sequence != value) {
					sequence = value;
					A_Armed = false;
					SequenceCount = 0;
					SubSequence = 0;
				}
			}
		}


		//---------------------------------------------------
		// Load Graphics
		//---------------------------------------------------
		public override void LoadContent() {
			// Loads every texture and builds the player, pools and effects once; all must exist
			// before NewMap, InitToons or InitSnow run, as they use these objects.
			textureBQ = ScreenManager.Content.Load<Texture2D>(@"Textures\bg");
			textureOval = ScreenManager.Content.Load<Texture2D>(@"Textures\Oval");
			textureFlap = ScreenManager.Content.Load<Texture2D>(@"Textures\Flap");
			textureClowns = ScreenManager.Content.Load<Texture2D>(@"Textures\Clowns");
			player = new Clown(game, textureClowns);

			textureBalloons = ScreenManager.Content.Load<Texture2D>(@"Textures\Balloons");
			crownToss = new CrownToss(game, textureBalloons, new Rectangle(480, 48, 48, 48));

			// Create 32 balloons
			balloon = new Balloon[Cfg.MaxBalloons];
			int i;
			
			for (i = 0; i < Cfg.MaxBalloons; i++) {
				balloon[i] = new Balloon(game, textureBalloons);
			}

			// Create 3 floaters
			floater = new Floater[Cfg.MaxFloaters];
			for (i = 0; i < Cfg.MaxFloaters; i++) {
				floater[i] = new Floater();
			}

			Texture2D balTex = ScreenManager.Content.Load<Texture2D>(@"Textures\balbit");
			// The pop effect is created with 10 and the balbit texture; StartEffect calls from
			// Draw and elsewhere use it.
			balloonPop = new BalloonPop(game, 10, balTex);

			MyLinen = new Color(236, 228, 200, 255);
			BestOldWorld = 1;
			BestWorld = 1;
			OldWorld = false;

			// Progress starts at world 1 subworld 1 in every world and only increases through
			// NewMap.
			BestSubWorld = new int[4];
			BestSubWorld[0] = 1;
			BestSubWorld[1] = 1;
			BestSubWorld[2] = 1;
			BestSubWorld[3] = 1;
		}

		//---------------------------------------------------
		// InitToons - called when world is created
		//---------------------------------------------------
		private void InitToons() {
			// A fixed seed means each attempt at a level gets the same random spawn sequence and
			// snow layout.
			random = new Random(12346);

			// Snow is created after seeding so it uses the same deterministic sequence; InitSnow
			// needs textureClowns loaded.
			if (Snowing) {
				InitSnow();
			}

			// Timer levels restart the clock from TimerLoadCount, which is the full time before
			// the checkpoint and the remaining time at the checkpoint after it.
			if (bonusMode == BonusMode.Timer) {
				BonusCount = TimerLoadCount;
			}

			// World 4 subworld 2 starts the player at x 502, where the intro does not walk left;
			// other levels start at 310 and walk left during the intro.
			if (World == 4 && Subworld == 2) {
				player.X = 502;
			}
			else {
				player.X = 310;
			}
			player.Y = 575;
			player.VelX = 0;
			player.VelY = 0;
			player.AnimationState = Animation.Idle;
			player.Alive = true;

			for (int i = 0; i < Cfg.MaxBalloons; i++) {
				balloon[i].Alive = false;
			}

			for (int i = 0; i < Cfg.MaxFloaters; i++) {
				floater[i].Alive = false;
			}

			balloonPop.Reset();
			crownToss.Reset();

			// The spawn timers, distance counter and wind go back to the level's starting values
			// set by NewMap; balloonInitialTimeThresh and balloonDistanceBase must be assigned
			// before this runs.
			balloonTime = 0;
			balloonTimeThresh = balloonInitialTimeThresh;

			balloonDistanceMark = 0;
			balloonDistanceNext = balloonDistanceBase;

			Wind = 0;
			game.tileScreen.SetView(0, 0);
			OutOfRange = 0;
		}

		public void NewMap() {
			// Records progress, sets up the next level and starts its opening sequence; it is the
			// common path from NewGame, AttractMode, Goal and Goal4.
			if (World > BestWorld) {
				BestWorld = World;
			}

			if (OldWorld && (World > BestOldWorld)) 
				BestOldWorld = World;
				
			// Only story subworlds are recorded, and World must be 1 to 4 here because it indexes
			// a four-entry array.
			if (Subworld < 5) {
				if (Subworld > BestSubWorld[World - 1]) {
					BestSubWorld[World - 1] = Subworld;
				}
			}

			// World 4 subworld 3 is redirected to 4, and the check below turns that into the
			// epilogue screen instead of loading a map.
			if (World == 4 && Subworld == 3) {
				Subworld = 4;
			}
			// Music is chosen before the epilogue check, so the epilogue plays the song for
			// subworld 4.
			ScreenManager.PlaySong(musicPaths[Subworld - 1]);
			if (World == 4 && Subworld == 4) {
				Sequence = SequenceState.TotalVictory;
			}
			else {
				// The old maps are closed before the new tile sets and maps load; subworlds 3 and
				// 4 use the background set with the BN suffix.
				game.tileScreen.CloseLevel();
				game.backgroundScreen.CloseLevel();

				game.tileScreen.NewTileSet("Textures\\TTWorld" + World + "F", 48, 48);
				if (Subworld == 3 || Subworld == 4) {
					game.backgroundScreen.NewTileSet("Textures\\TTWorld" + World + "BN", 48, 48);
				}
				else {
					game.backgroundScreen.NewTileSet("Textures\\TTWorld" + World + "B", 48, 48);
				}

				// For Full Difficulty & Colors
				DayCode = Subworld - 1;

				// DayCode, equal to Subworld - 1, goes to the tile map and to both background
				// layers.
				game.tileScreen.LoadMap(World, Subworld, DayCode);
				game.backgroundScreen.LoadMap(1, World, Subworld, DayCode);
				game.backgroundScreen.LoadMap(2, World, Subworld, DayCode);

				Halfway = false;
				bonusMode = BonusMode.None;
				Doppelganger = false;
				Kidnapper = false;
				Snowing = false;

				// Defaults for every level; the branches below override only what differs.
				// specialCnt 0 means no specials unless a branch installs an array.
				specialCnt = 0;
				balloonInitialTimeThresh = 120;
				balloonThreshMin = 60;
				balloonDistanceBase = 240;

				// World 1 subworld 1 has no spawns and a 90000 ms (01:30.0) timer in OldWorld;
				// otherwise ground spawns with a 384-pixel base spacing and 120000 ms (02:00.0).
				if (World == 1 && Subworld == 1) {
					if (OldWorld) {
						BalloonSpawn = SpawnMode.None;
						BalloonAttack = AttackMode.None;
						bonusMode = BonusMode.Timer;
						// TimerLoadCount is not applied here; InitToons copies it into BonusCount
						// below.
						TimerLoadCount = 90000;
					}
					else {
						BalloonSpawn = SpawnMode.Ground;
						BalloonAttack = AttackMode.PopEasy;
						balloonThreshMin = 60;
						balloonDistanceBase = 384;
						bonusMode = BonusMode.Timer;
						TimerLoadCount = 120000;
					}
				}
				else if (World == 1 && Subworld == 2) {
					if (OldWorld) {
						BalloonSpawn = SpawnMode.Ground;
						BalloonAttack = AttackMode.None;
						bonusMode = BonusMode.ChainJump;
						BonusCount = 0;
					}
					else {
						BalloonSpawn = SpawnMode.Ground;
						BalloonAttack = AttackMode.PopEasy;
						bonusMode = BonusMode.ChainJump;
						BonusCount = 0;
					}

				}
				else if (World == 1 && Subworld == 3) {
					BalloonSpawn = SpawnMode.Air;
					BalloonAttack = AttackMode.Popup;
					balloonThreshMin= 40;
					bonusMode = BonusMode.Timer;
					TimerLoadCount = 105000;
				}
				else if (World == 1 && Subworld == 4) {
					BalloonSpawn = SpawnMode.Air;
					BalloonAttack = AttackMode.Full;
					balloonInitialTimeThresh = 150;
					bonusMode = BonusMode.ShakeKill;
					BonusCount = 0;
				}
				else if (World == 1 && Subworld == 5) {
					BalloonSpawn = SpawnMode.Air;
					BalloonAttack = AttackMode.Popup;
					balloonThreshMin = 120;
					bonusMode = BonusMode.None;
				}
				else if (World == 1 && Subworld == 6) {
					BalloonSpawn = SpawnMode.Air;
					BalloonAttack = AttackMode.Unbreakable;
					balloonThreshMin = 80;
					bonusMode = BonusMode.None;
					// Specials are (tile column, tile row, type); CheckSpecial spawns each one
					// when its column reaches the edge of the view.
					specialCnt = 10;
					Specials = new SpecialBalloon[specialCnt];

					Specials[0] = new SpecialBalloon(44, 11, SpecialType.Unbreakable);
					Specials[1] = new SpecialBalloon(59, 11, SpecialType.Unbreakable);
					Specials[2] = new SpecialBalloon(66, 10, SpecialType.Unbreakable);
					Specials[3] = new SpecialBalloon(162, 11, SpecialType.Unbreakable);
					Specials[4] = new SpecialBalloon(176, 11, SpecialType.Unbreakable);
					Specials[5] = new SpecialBalloon(185, 11, SpecialType.Unbreakable);
					Specials[6] = new SpecialBalloon(216, 12, SpecialType.Unbreakable);
					Specials[7] = new SpecialBalloon(217, 7, SpecialType.Unbreakable);
					Specials[8] = new SpecialBalloon(221, 7, SpecialType.Unbreakable);
					Specials[9] = new SpecialBalloon(222, 12, SpecialType.Unbreakable);
				}
				else if (World == 2 && Subworld == 1) {
					BalloonSpawn = SpawnMode.None;
					BalloonAttack = AttackMode.None;
					bonusMode = BonusMode.Timer;
					TimerLoadCount = 105000;
					// Two escorted balloons must be guided; NewMap fills slot 26 after InitToons.
					Doppelganger = true;
				}
				else if (World == 2 && Subworld == 2) {
					BalloonSpawn = SpawnMode.Air;
					BalloonAttack = AttackMode.Unbreakable;
					balloonThreshMin = 30;
					bonusMode = BonusMode.StarCollect;
					BonusCount = 0;
					specialCnt = 10;
					Specials = new SpecialBalloon[specialCnt];
					Specials[0] = new SpecialBalloon(37, 3, SpecialType.Star);
					Specials[1] = new SpecialBalloon(37, 12, SpecialType.Unbreakable);
					Specials[2] = new SpecialBalloon(65, 12, SpecialType.Unbreakable);
					Specials[3] = new SpecialBalloon(81, 12, SpecialType.Unbreakable);
					Specials[4] = new SpecialBalloon(99, 12, SpecialType.Unbreakable);
					Specials[5] = new SpecialBalloon(151, 8, SpecialType.Star);
					Specials[6] = new SpecialBalloon(151, 12, SpecialType.Unbreakable);
					Specials[7] = new SpecialBalloon(176, 11, SpecialType.Unbreakable);
					Specials[8] = new SpecialBalloon(222, 12, SpecialType.Unbreakable);
					Specials[9] = new SpecialBalloon(228, 3, SpecialType.Star);
				}
				else if (World == 2 && Subworld == 3) {
					BalloonSpawn = SpawnMode.None;
					BalloonAttack = AttackMode.None;
					// Balloon 0 starts captured by a thief in slot 26 and no random spawns occur.
					Kidnapper = true;
					bonusMode = BonusMode.StarCollect;
					BonusCount = 0;
					specialCnt = 11;
					Specials = new SpecialBalloon[specialCnt];
					Specials[0] = new SpecialBalloon(65, 12, SpecialType.Unbreakable);
					Specials[1] = new SpecialBalloon(78, 12, SpecialType.Unbreakable);
					Specials[2] = new SpecialBalloon(94, 12, SpecialType.Unbreakable);
					Specials[3] = new SpecialBalloon(103, 12, SpecialType.Unbreakable);
					Specials[4] = new SpecialBalloon(179, 12, SpecialType.Unbreakable);
					Specials[5] = new SpecialBalloon(182, 12, SpecialType.Unbreakable);
					Specials[6] = new SpecialBalloon(191, 12, SpecialType.Unbreakable);
					Specials[7] = new SpecialBalloon(156, 12, SpecialType.Unbreakable);
					Specials[8] = new SpecialBalloon(78, 3, SpecialType.Star);
					Specials[9] = new SpecialBalloon(161, 12, SpecialType.Star);
					Specials[10] = new SpecialBalloon(206, 2, SpecialType.Star);
				}
				else if (World == 2 && Subworld == 4) {
					BalloonSpawn = SpawnMode.Air;
					BalloonAttack = AttackMode.Full;
					balloonInitialTimeThresh = 190;
					bonusMode = BonusMode.ShakeKill;
					BonusCount = 0;
					specialCnt = 7;
					Specials = new SpecialBalloon[specialCnt];
					Specials[0] = new SpecialBalloon(63, 12, SpecialType.Unbreakable);
					Specials[1] = new SpecialBalloon(191, 12, SpecialType.Unbreakable);
					Specials[2] = new SpecialBalloon(195, 12, SpecialType.Unbreakable);
					Specials[3] = new SpecialBalloon(203, 12, SpecialType.Unbreakable);
					Specials[4] = new SpecialBalloon(207, 12, SpecialType.Unbreakable);
					Specials[5] = new SpecialBalloon(215, 12, SpecialType.Unbreakable);
					Specials[6] = new SpecialBalloon(219, 12, SpecialType.Unbreakable);
				}
				else if (World == 3 && Subworld == 1) {
					Snowing = true;
					BalloonSpawn = SpawnMode.None;
					BalloonAttack = AttackMode.None;
					bonusMode = BonusMode.Timer;
					TimerLoadCount = 95000;
				}
				else if (World == 3 && Subworld == 2) {
					Snowing = true;
					BalloonSpawn = SpawnMode.Air;
					BalloonAttack = AttackMode.Popup;
					balloonThreshMin= 40;
					bonusMode = BonusMode.StarCollect;
					BonusCount = 0;
					specialCnt = 5;
					Specials = new SpecialBalloon[specialCnt];
					Specials[0] = new SpecialBalloon(106, 8, SpecialType.Star);
					Specials[1] = new SpecialBalloon(171, 4, SpecialType.Star);
					Specials[2] = new SpecialBalloon(214, 1, SpecialType.Star);
					Specials[3] = new SpecialBalloon(219, 12, SpecialType.Unbreakable);
					Specials[4] = new SpecialBalloon(220, 12, SpecialType.Unbreakable);
				}
				else if (World == 3 && Subworld == 3) {
					Snowing = true;
					BalloonSpawn = SpawnMode.None;
					BalloonAttack = AttackMode.None;
					Kidnapper = true;
					bonusMode = BonusMode.StarCollect;
					BonusCount = 0;
					specialCnt = 9;
					Specials = new SpecialBalloon[specialCnt];
					Specials[0] = new SpecialBalloon(27, 4, SpecialType.Star);
					Specials[1] = new SpecialBalloon(107, 1, SpecialType.Star);
					Specials[2] = new SpecialBalloon(224, 4, SpecialType.Star);
					Specials[3] = new SpecialBalloon(27, 12, SpecialType.Unbreakable);
					Specials[4] = new SpecialBalloon(62, 12, SpecialType.Unbreakable);
					Specials[5] = new SpecialBalloon(68, 7, SpecialType.Unbreakable);
					Specials[6] = new SpecialBalloon(159, 12, SpecialType.Unbreakable);
					Specials[7] = new SpecialBalloon(194, 12, SpecialType.Unbreakable);
					Specials[8] = new SpecialBalloon(200, 7, SpecialType.Unbreakable);
				}
				else if (World == 3 && Subworld == 4) {
					Snowing = true;
					BalloonSpawn = SpawnMode.GroundAndAir;
					BalloonAttack = AttackMode.Full;
					balloonInitialTimeThresh = 160;
					// Ground spawns are spaced on a 960-pixel base here, so they are much sparser
					// than the 240 default.
					balloonDistanceBase = 960;
					bonusMode = BonusMode.ShakeKill;
					BonusCount = 0;
					specialCnt = 1;
					Specials = new SpecialBalloon[specialCnt];
					Specials[0] = new SpecialBalloon(163, 11, SpecialType.Unbreakable);
				}
				else if (World == 4 && Subworld == 1) {
					BalloonSpawn = SpawnMode.None;
					BalloonAttack = AttackMode.None;
					bonusMode = BonusMode.StarCollect;
					BonusCount = 0;
					specialCnt = 10;
					Specials = new SpecialBalloon[specialCnt];
					Specials[0] = new SpecialBalloon(37, 12, SpecialType.Unbreakable);
					Specials[1] = new SpecialBalloon(52, 12, SpecialType.Unbreakable);
					Specials[2] = new SpecialBalloon(59, 12, SpecialType.Unbreakable);
					Specials[3] = new SpecialBalloon(70, 12, SpecialType.Unbreakable);
					Specials[4] = new SpecialBalloon(80, 12, SpecialType.Unbreakable);
					Specials[5] = new SpecialBalloon(213, 12, SpecialType.Unbreakable);
					Specials[6] = new SpecialBalloon(221, 12, SpecialType.Unbreakable);
					Specials[7] = new SpecialBalloon(107, 9, SpecialType.Star);
					Specials[8] = new SpecialBalloon(190, 12, SpecialType.Star);
					Specials[9] = new SpecialBalloon(221, 4, SpecialType.Star);
				}
				else if (World == 4 && Subworld == 2) {
					BalloonSpawn = SpawnMode.Air;
					BalloonAttack = AttackMode.Full;
					balloonThreshMin = 10;
					balloonInitialTimeThresh = 120;
					bonusMode = BonusMode.Protect;
					// Protect mode counts down 60000 ms, after which the king appears and Win mode
					// starts.
					BonusCount = 60000;
				}
				else {
					// Any world and subworld without its own branch gets mixed ground and air
					// spawns at full attack.
					BalloonSpawn = SpawnMode.GroundAndAir;
					BalloonAttack = AttackMode.Full;
					balloonThreshMin= 30;
				}

				// InitToons must follow the per-level settings because it reads Snowing,
				// bonusMode, TimerLoadCount and the spawn defaults set above.
				InitToons();
				if (GameStarted) {
					// player is popable
					balloon[0].Init(406, 599, 0f, 0f, Color.LightPink, false, SpecialType.None);

					// The second escorted balloon starts 48 pixels right of balloon 0; in
					// kidnapper levels slot 26 is filled with the thief instead.
					if (Doppelganger) {
						balloon[26].Init(454, 599, 0f, 0f, Color.LightPink, false, SpecialType.None);
					}
					// Captured and DontCollide are set after Init on balloon 0, since Init runs
					// first for it.
					if (Kidnapper) {
						balloon[0].Captured = true;
						balloon[0].DontCollide = true;
						balloon[26].Init(406, 535, 0f, 0f, Color.Yellow, true, SpecialType.Thief);
					}
					// Balloon 0 follows instead of being pushed, and five spies start on a
					// diagonal, each 96 pixels further right and 96 pixels higher than the last.
					if (World == 4 && Subworld == 1) {
						// player is NOT popable
						balloon[0].Follow = true;

						// spies!
						balloon[1].Init(454, 528, 0f, 0f, Color.Red, true, SpecialType.Spy);
						balloon[2].Init(550, 432, 0f, 0f, Color.RoyalBlue, true, SpecialType.Spy);
						balloon[3].Init(646, 336, 0f, 0f, Color.DarkViolet, true, SpecialType.Spy);
						balloon[4].Init(742, 240, 0f, 0f, Color.Yellow, true, SpecialType.Spy);
						balloon[5].Init(838, 144, 0f, 0f, Color.DarkOrange, true, SpecialType.Spy);
					}

					// Setting Idle first forces the ChapterIntro assignment to reset the counters
					// even if it was already the current state.
					Sequence = SequenceState.Idle;
					Sequence = SequenceState.ChapterIntro;
				}
				else {
					bonusMode = BonusMode.None;
					// player is not popable - player has lost at title screen
					balloon[0].Init(0, -2000, 0f, 0f, Color.LightPink, false, SpecialType.None);
					
					// offscreen - do not display
					player.X = 0;
					player.Y = -1000;

					// Balloon Spawn Stuff
					BalloonSpawn = SpawnMode.GroundAndAir;
					BalloonAttack = AttackMode.Full;
					// The attract run spawns every 30 ticks from the start, and with balloonTime
					// at 30 the first spawn happens on the first gameplay tick, when the count
					// reaches 31.
					balloonTimeThresh = 30;
					balloonThreshMin = 30;
					balloonTime = 30;

					Sequence = SequenceState.Idle;
					Sequence = SequenceState.GameIntro;
				}
			}
		}

		/// <summary>
		/// Rebuilds a level after a lost life without reloading the map or changing its rules;
		/// TooBad calls it after setting nextSequence to FadeIn.
		/// </summary>
		public void ContinueMap() {
			InitToons();

			if (World == 4 && Subworld == 1) {
				// player is popable
				balloon[0].Init(406, 599, 0f, 0f, Color.LightPink, false, SpecialType.None);
				
				// player is NOT popable
				balloon[0].Follow = true;

				// spies!
				balloon[1].Init(454, 528, 0f, 0f, Color.Red, true, SpecialType.Spy);
				balloon[2].Init(550, 432, 0f, 0f, Color.RoyalBlue, true, SpecialType.Spy);
				balloon[3].Init(646, 336, 0f, 0f, Color.DarkViolet, true, SpecialType.Spy);
				balloon[4].Init(742, 240, 0f, 0f, Color.Yellow, true, SpecialType.Spy);
				balloon[5].Init(838, 144, 0f, 0f, Color.DarkOrange, true, SpecialType.Spy);

				// The world 4 levels restart from their own starting layout and replace FadeIn
				// with the full Intro walk.
				nextSequence = SequenceState.Intro;
				return;
			}
			// The Protect clock and mode are restored to the full 60000 ms on every retry.
			if (World == 4 && Subworld == 2) {
				// player is popable
				balloon[0].Init(406, 599, 0f, 0f, Color.LightPink, false, SpecialType.None);
				
				// no special objects

				// special bonus
				bonusMode = BonusMode.Protect;
				BonusCount = 60000;

				nextSequence = SequenceState.Intro;
				return;
			}
			// Before the checkpoint the escorted balloons drop in from above at x 310 with a
			// rightward speed of 2, and the view returns to the left edge.
			if (!Halfway) {
				// player is popable
				balloon[0].Init(310, -48, 2f, 0f, Color.LightPink, false, SpecialType.None);
				if (Doppelganger) {
					balloon[26].Init(358, -48, 2f, 0f, Color.LightPink, false, SpecialType.None);
				}
				if (Kidnapper) {
					balloon[0].Captured = true;
					balloon[0].DontCollide = true;
					balloon[26].Init(-48, 72, 0f, 0f, Color.Yellow, true, SpecialType.Thief);
				}				
				game.tileScreen.SetView(0, 0);
				LastViewX = game.tileScreen.ViewX;
			}
			else {
				// After the checkpoint the player restarts at x 6407 with the view at 5952; the
				// thief starts 48 pixels left of the view so it enters from off screen.
				player.X = 6407;
				balloon[0].Init(6406, -48, 2f, 0f, Color.LightPink, false, SpecialType.None);
				if (Doppelganger) {
					balloon[26].Init(6454, -48, 2f, 0f, Color.LightPink, false, SpecialType.None);
				}
				if (Kidnapper) {
					balloon[0].Captured = true;
					balloon[0].DontCollide = true;
					balloon[26].Init(5904, 72, 0f, 0f, Color.Yellow, true, SpecialType.Thief);
				}				
				game.tileScreen.SetView(5952, 0);
				// Moving the ground spawn mark with the view stops the 5952-pixel jump from
				// counting as scroll distance and placing a ground balloon at once; LastViewX is
				// set so snow sees no jump either.
				balloonDistanceMark = 5952;
				LastViewX = game.tileScreen.ViewX;
			}
		}


		/// <summary>
		/// Starts a real game at the given level with five lives; NewMap then shows that chapter's
		/// briefing.
		/// </summary>
		public void NewGame(int StartingWorld, int StartingSubworld, bool StartingOldworld){
			World = StartingWorld;
			Subworld = StartingSubworld;
			OldWorld = StartingOldworld;
			
			Lives = 5;
			GameEnabled = true;
			GameStarted = true;
			Sequence = SequenceState.Idle;
			NewMap();
		}

		/// <summary>
		/// Returns to world 1 subworld 1 with GameStarted false, so NewMap builds the self-running
		/// title level; skip = true jumps past the splash text.
		/// </summary>
		public void AttractMode(bool skip) {
			World = 1;
			Subworld = 1;

			GameEnabled = true;
			GameStarted = false;
			game.HaveActiveIndex = false;
			Sequence = SequenceState.Idle;
			SkipSplash = skip;
			NewMap();
		}

		/// <summary>
		/// Twelve title-screen balloons, recreated by Draw during the early GameOver ticks and
		/// animated afterwards.
		/// </summary>
		public IntroBalloons[] bqBalloons = new IntroBalloons[12];

		/// <summary>
		/// Flakes are spaced evenly by Cfg.FlakeSpacing, the background set offset by 5 pixels,
		/// with random y from -24 to 743; the last argument is random in the range -2π to just
		/// under 2π.
		/// </summary>
		public void InitSnow() {
			for (int i = 0; i < Cfg.Snowflakes; i++) {
				snowFG[i] = new SnowFlake(
					textureClowns,
					i * Cfg.FlakeSpacing, random.Next(768) - 24,
					0.85f, 0.05f,
					random.Next(800) * 3.1416f/200f - 6.2832f);
				snowBG[i] = new SnowFlake(
					textureClowns,
					i * Cfg.FlakeSpacing + 5, random.Next(768) - 24,
					0.55f, 0.05f,
					random.Next(800) * 3.1416f/200f - 6.2832f);
			}
		}

		/// <summary>
		/// Drift is the view scroll minus the wind, so scrolling right by 5 with a wind of 1.7
		/// gives 3.3. The flakes advance as they are drawn, so each call moves them once.
		/// </summary>
		public void DrawSnowFG(SpriteBatch spriteBatch) {
			int i;
			float MyWind = DeltaViewX - Wind;
			for (i = 0; i < Cfg.Snowflakes; i++) {
				snowFG[i].Update(MyWind);
				snowFG[i].Draw(spriteBatch, 1);
			}
		}
		
		/// <summary>
		/// The background layer gets half the drift and a 0.67 scale, so it moves more slowly than
		/// the foreground layer.
		/// </summary>
		public void DrawSnowBG(SpriteBatch spriteBatch) {
			int i;
			float MyWind = (DeltaViewX - Wind)/2;
			for (i = 0; i < Cfg.Snowflakes; i++) {
				snowBG[i].Update(MyWind);
				snowBG[i].Draw(spriteBatch, 0.67f);
			}
		}
		
	}
}
