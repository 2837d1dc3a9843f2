/*
 * Drives whole game sessions through Play and Host and checks battle rules on the game's
 * singletons, such as the progress manager, player, spell book, quest manager and monster manual.
 * A typical test starts a session, often creates a hero, steps frames until a condition holds,
 * then asserts. Two tests see the board only through the text Program.Show prints, as a user
 * would. They find a chain in that text and cast it with Program.Drag. Other tests set fields on a
 * monster, glyphs or effects directly, so that damage, spell parsing, wave order, spawning and
 * effect timing can be pinned to exact numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	[Fact]
	public void TutorialQuestIsWonByDraggingOverGlyphs()
	{
		Play.Start();
		Play.NewHero(0, "Tess");
		Play.Battle();
		Play.Until(() => Host.SceneName == "Results Screen");
		// The tutorial waves are one rat, two rats, then a goblin, as the wave test checks, so 1 +
		// 2 + 1 gives four kills.
		Assert.Equal(4, cProgressManager.Instance.mKills);
		Assert.True(cPlayer.Instance.IsMonsterDiscovered(cMonsterManual.eMonsterType.goblin));
		Assert.True(cPlayer.Instance.IsMonsterDiscovered(cMonsterManual.eMonsterType.rat));
		Assert.True(cPlayer.Instance.IsSpellDiscovered(0) || cPlayer.Instance.IsSpellDiscovered(1));
		Assert.True(cPlayer.Instance.mQuestXP > 0);
		Play.NoExceptions();
	}

	/// <summary>What the host's show command prints.</summary>
	static string[] Shown()
	{
		StringWriter w = new StringWriter();
		TextWriter lOut = Console.Out;
		// Console.Out is restored in finally, so a throwing Show cannot leave later output
		// captured. Trimming '\r' makes lines compare alike under either line ending.
		Console.SetOut(w);
		try { Program.Show(); } finally { Console.SetOut(lOut); }
		return w.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
	}

	/// <summary>The longest chain of three or fewer linked glyphs of one element, read from show's lines as a user reads them.</summary>
	static string[] ReadChain(string[] zShown)
	{
		// Only castable glyph lines are read. Split on spaces, word 1 is the glyph's name, word 2
		// its element and word 5 its comma-separated neighbours, stored as [element, neighbour,
		// ...]. A repeated name makes ToDictionary throw.
		Dictionary<string, string[]> lGlyph = zShown.Where(l => l.StartsWith("glyph: ") && !l.Contains("can't cast")).Select(l => l.Split(' '))
			.ToDictionary(w => w[1], w => new[] { w[2] }.Concat(w[5].Split(',')).ToArray());
		List<string> lBest = new List<string>();
		// Depth-first search that keeps a copy of the longest path seen, stopping at three glyphs.
		void Extend(List<string> zPath)
		{
			if (zPath.Count > lBest.Count) lBest = new List<string>(zPath);
			if (zPath.Count == 3) return;
			// A neighbour is followed only if it is castable, not already on the path and of the
			// first glyph's element. For example, sun A links sun B, which links sun C, giving
			// A,B,C.
			foreach (string n in lGlyph[zPath[^1]].Skip(1))
				if (lGlyph.ContainsKey(n) && !zPath.Contains(n) && lGlyph[n][0] == lGlyph[zPath[0]][0]) { zPath.Add(n); Extend(zPath); zPath.RemoveAt(zPath.Count - 1); }
		}
		// Every glyph is tried as a start. Because the comparison is strictly greater, the first
		// longest path found wins, and no castable glyph gives an empty array.
		foreach (string g in lGlyph.Keys) Extend(new List<string> { g });
		return lBest.ToArray();
	}

	[Fact]
	public void ShowListsTheBoardAndHealthSoAReaderWinsAndClosedPanelsDoNotPrint()
	{
		Play.Start();
		Play.NewHero(0, "Eye");
		cGame g = cGame.Instance;
		// At most 30 turns are played, ending early once the scene leaves Game.
		for (int t = 0; t < 30 && Host.SceneName == "Game"; t++)
		{
			// The wait ends on a scene change, on an open dialogue, or when the player may act on
			// a settled board, with a limit of 6000.
			Play.Until(() => Host.SceneName != "Game" || cMessageDisplay.Instance.mbDialogue || (g.mPhase == cGame.ePhase.playerInput && !cMessageDisplay.Instance.mbBlockInput && g.AllClear()), 6000);
			if (Host.SceneName != "Game") break;
			// While a dialogue is open, every glyph line up to " next" must be marked as not
			// castable, so nothing is offered to drag. The dialogue is then closed and the turn is
			// waited on again.
			if (cMessageDisplay.Instance.mbDialogue) { Assert.All(Shown().Where(l => l.StartsWith("glyph: ")), l => Assert.EndsWith("can't cast)", l.Split(" next")[0])); Play.CloseDialogues(); continue; }
			string[] lShown = Shown();
			Assert.Equal(37, lShown.Count(l => l.StartsWith("glyph: ")));
			// Health is printed rounded up, so 7.2 of 10 reads "8/10".
			Assert.Contains("health: Player(Clone) " + Mathf.CeilToInt(cPlayer.Instance.mDude.mHealth) + "/10", lShown);
			// On the first turn only, the rat's full health, the hidden flee text and the options
			// panel's text appearing and vanishing are checked.
			if (t == 0)
			{
				Assert.Contains("health: rat0 3/3", lShown);
				Assert.DoesNotContain("text: " + cText.Instance.Translate("uiFlee"), lShown);
				Play.Press("cOptionsScreen.Toggle");
				Assert.Contains("text: " + cText.Instance.Translate("uiOptions"), Shown());
				Play.Press("cOptionsScreen.Toggle");
				Assert.DoesNotContain("text: " + cText.Instance.Translate("uiOptions"), Shown());
				cGlyph lStunned = Host.FindAll<cGlyph>().Find(x => x.name == "Glyph20");
				// Glyph20 is made uncastable, and the refreshed lines keep ReadChain from picking
				// it.
				lStunned.Invalidate(1);
				Play.Frames(30);
				Assert.Contains(Shown(), l => l.StartsWith("glyph: Glyph20 ") && l.Contains("(greyed: can't cast)"));
				lShown = Shown();
			}
			// Drag must accept the chain read from the text, and the phase must then leave player
			// input within 600.
			Assert.True(Program.Drag(ReadChain(lShown)));
			Play.Until(() => Host.SceneName != "Game" || g.mPhase != cGame.ePhase.playerInput, 600);
		}
		Play.Until(() => Host.SceneName == "Results Screen");
		Play.NoExceptions();
	}

	[Fact]
	public void TutorialWavesAreOneRatTwoRatsThenTheGoblin()
	{
		Play.Start();
		Play.NewHero(1, "Wave");
		List<string> lWaves = new List<string>();
		cQuestManager q = cQuestManager.Instance;
		Play.Until(() => q.mWave == 1 && !q.mbSpawning);
		for (int w = 1; w <= 3; w++)
		{
			// A wave is recorded only once its spawning is over and all its monsters are ready.
			// Its types are joined by commas, and "!" is added if it is the final wave.
			Play.Until(() => q.mWave == w && !q.mbSpawning && cMonsterManual.Instance.AllMonstersReady());
			lWaves.Add(string.Join(",", cMonsterManual.Instance.mMonsterList.ConvertAll(d => d.mMonsterType.ToString())) + (q.mbFinalWave ? "!" : ""));
			Play.Battle(1);
			// For the first two waves, the test waits until the scene leaves, the wave advances,
			// or monsters stand ready for player input. It then battles on while the wave number
			// is unchanged.
			if (w < 3) Play.Until(() => Host.SceneName != "Game" || q.mWave > w || cMonsterManual.Instance.mMonsterList.Count > 0 && cGame.Instance.mPhase == cGame.ePhase.playerInput);
			while (Host.SceneName == "Game" && q.mWave == w) Play.Battle(1);
		}
		Assert.Equal(new[] { "rat", "rat,rat", "goblin!" }, lWaves);
		// After the final wave, no further wave spawns.
		Assert.False(q.SpawnWave());
	}

	static List<cGlyph> Glyphs(params cGlyph.eType[] zTypes)
	{
		// The types of the first glyphs in board order are overwritten, one per argument, so more
		// types than glyphs throws.
		List<cGlyph> lBoard = Host.FindAll<cGlyph>(), l = new List<cGlyph>();
		for (int i = 0; i < zTypes.Length; i++) { lBoard[i].mType = zTypes[i]; l.Add(lBoard[i]); }
		return l;
	}

	[Fact]
	public void SpellsParseFromRunsAndCombosThenChainReverseAndOppositesBackfire()
	{
		Play.Start();
		Play.NewHero(0, "Spells");
		Play.Frames(120);
		cSpellBook b = cSpellBook.Instance;
		b.StartGame();
		const cGlyph.eType sun = cGlyph.eType.sun, air = cGlyph.eType.air, moon = cGlyph.eType.moon;
		// A run of three suns followed by a different glyph still parses as the three-sun spell,
		// with the extra glyph counted as aftertouch.
		Assert.Equal("spellSun3", b.ParseSpell(Glyphs(sun, sun, sun, air)).name);
		Assert.Equal(1, b.mAftertouch);
		// A second sun spell in a row raises the chain to 1 and the multiplier to 1 +
		// ChainDamageMultiplierBase.
		Assert.Equal("spellSun2", b.ParseSpell(Glyphs(sun, sun)).name);
		Assert.Equal(1, b.mChain);
		Assert.Equal(1 + cConstants.ChainDamageMultiplierBase, b.mMultiplier, 3);
		// Moon after sun is a reversal. It multiplies the carried multiplier by
		// ReversalDamageMultiplierBase and resets the chain.
		Assert.Equal("spellMoon2", b.ParseSpell(Glyphs(moon, moon)).name);
		Assert.Equal((1 + cConstants.ChainDamageMultiplierBase) * cConstants.ReversalDamageMultiplierBase, b.mMultiplier, 3);
		Assert.Equal(0, b.mChain);
		// Three different elements in a row give no spell and set backfire.
		Assert.Null(b.ParseSpell(Glyphs(sun, air, moon)));
		Assert.True(b.mbBackfire);
		cPlayer.Instance.mbComboSpells = true;
		// With combo spells on, alternating air and sun parses as the combined spell.
		Assert.Equal("spellSunAir", b.ParseSpell(Glyphs(air, sun, air, sun)).name);
		Assert.Null(b.ParseSpell(Glyphs(sun)));
	}

	[Fact]
	public void DamageFollowsStrengthsWeaknessesAndProtectionAndStatusEffectsLandUnlessResisted()
	{
		Play.Start();
		Play.NewHero(0, "Damage");
		Play.Until(() => cMonsterManual.Instance.mMonsterList.Count > 0 && cMonsterManual.Instance.AllMonstersReady());
		cDude d = cMonsterManual.Instance.mMonsterList[0];
		d.mStrong = new List<cDamage.eType> { cDamage.eType.fire };
		d.mWeak = new List<cDamage.eType> { cDamage.eType.water };
		d.mMaxHealth = d.mHealth = 100;
		d.Damage(new cDamage(cDamage.eType.fire, 4));
		// Fire against a fire-strong monster loses 4 * ElementalResistance.
		Assert.Equal(100 - 4 * cConstants.ElementalResistance, d.mHealth, 3);
		d.Damage(new cDamage(cDamage.eType.water, 4));
		// This expectation starts from 99, which matches the line above only when 4 *
		// ElementalResistance is 1.
		Assert.Equal(99 - 4 * cConstants.ElementalWeakness, d.mHealth, 3);
		// The protection slot is set directly, with a duration of 1.
		d.mStatusEffects[(int)cStatusEffect.eType.protection] = 1;
		d.Damage(new cDamage(cDamage.eType.sun, 10));
		Assert.Equal(91 - 10 * (1 - cConstants.DamageProtection), d.mHealth, 3);
		d.AddStatusEffect(new cStatusEffect { mType = cStatusEffect.eType.burn, mDuration = 2 });
		Assert.Equal(2, d.GetStatusDuration(cStatusEffect.eType.burn));
		// A resisted stun of equal strength is not applied, so its duration reads 0.
		d.mStatusResist = new List<cStatusEffect> { new cStatusEffect { mType = cStatusEffect.eType.stun, mStrength = 999 } };
		d.AddStatusEffect(new cStatusEffect { mType = cStatusEffect.eType.stun, mDuration = 1, mStrength = 999 });
		Assert.Equal(0, d.GetStatusDuration(cStatusEffect.eType.stun));
		float lHealth = d.mHealth;
		Assert.False(cStatusEffect.Process(cStatusEffect.eType.burn, d));
		// The expected loss scales DamageBurn by 2, by the protection still in place and by the
		// monster's fire resistance.
		Assert.Equal(lHealth - 2 * cConstants.DamageBurn * (1 - cConstants.DamageProtection) * cConstants.ElementalResistance, d.mHealth, 3);
		// A long protection, as a default one of 999 turns, blocks the hit but never heals.
		d.mStatusEffects[(int)cStatusEffect.eType.protection] = 999;
		lHealth = d.mHealth;
		d.Damage(new cDamage(cDamage.eType.sun, 10));
		Assert.Equal(lHealth, d.mHealth, 3);
	}

	[Fact]
	public void RandomDrawsNeverComeUpEmptyAndEachUniqueStillAppearsOnce()
	{
		Play.Start();
		cMonsterManual m = cMonsterManual.Instance;
		m.StartGame();
		for (int i = 0; i < 100; i++) Assert.NotNull(m.GetRandomMonster(20, cMonsterManual.eMonsterEnvironment.test));
		// The second StartGame resets the draws, so the unique count covers only the crypt draws.
		m.StartGame();
		List<cDude> lDrawn = new List<cDude>();
		for (int i = 0; i < 200; i++) lDrawn.Add(m.GetRandomMonster(40, cMonsterManual.eMonsterEnvironment.crypt));
		// The crypt at level 40 holds four uniques among sixteen monsters.
		Assert.Equal(4, lDrawn.Count(d => d.mbUnique));
		// Distinct compares cDude references, so the four uniques must be four different objects.
		Assert.Equal(4, lDrawn.Where(d => d.mbUnique).Distinct().Count());
	}

	/// <summary>
	/// Starts a session with a new hero and returns the first monster once every monster is ready.
	/// </summary>
	static cDude FirstMonster(string zName)
	{
		Play.Start();
		Play.NewHero(0, zName);
		Play.Until(() => cMonsterManual.Instance.mMonsterList.Count > 0 && cMonsterManual.Instance.AllMonstersReady());
		return cMonsterManual.Instance.mMonsterList[0];
	}

	[Fact]
	public void AGlyphFlippedAsTheTurnStartsCanBeCast()
	{
		FirstMonster("Flip");
		cGame g = cGame.Instance;
		Func<bool> lReady = () => g.mPhase == cGame.ePhase.playerInput && !cMessageDisplay.Instance.mbBlockInput && g.AllClear();
		// Dialogues are closed until the player may act with none open, since a dialogue blocks
		// the drag.
		while (!lReady()) { Play.Until(() => cMessageDisplay.Instance.mbDialogue || lReady(), 6000); Play.CloseDialogues(); }
		// As a monster's board influence or a flip still running does, two linked glyphs flip.
		List<cGlyph> l = Host.FindAll<cGlyph>().GetRange(0, 2);
		// Both glyphs are given the first glyph's type, so they form a castable pair while they
		// flip.
		foreach (cGlyph x in l) x.SetType(l[0].mType);
		Play.Until(() => cBoard.Instance.IsBoardReady());
		// A shorter hint sequence set while a longer one has moved on starts from its first glyph.
		g.HighlightGlyphs(Host.FindAll<cGlyph>().GetRange(0, 3), true);
		Play.Frames(70);
		g.HighlightGlyphs(l.GetRange(0, 1), true);
		Play.Frames(70);
		Play.NoExceptions();
		Play.Drag(l.ToArray());
		// The phase leaving player input within 600 shows the drag was accepted.
		Play.Until(() => g.mPhase != cGame.ePhase.playerInput, 600);
	}

	[Fact]
	public void AProjectileArrivingAsItTimesOutHitsOnce()
	{
		cDude d = FirstMonster("Bolt");
		// Empty strength and weakness lists leave the hit unscaled by element.
		d.mStrong = new List<cDamage.eType>();
		d.mWeak = new List<cDamage.eType>();
		d.mMaxHealth = d.mHealth = 100;
		cAttack a = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Attacks/Spells/Sun2")).GetComponent<cAttack>();
		a.AddDefender(d);
		cEffect e = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Effects/Bolt")).GetComponent<cEffect>();
		// A speed and timeout of 1 make arrival and timeout fall together.
		e.mSpeed = e.mTimeout = 1;
		e.mAttack = a;
		e.SetTarget(d.gameObject, d);
		Play.Frames(120);
		// One hit of 2.5 gives 97.5, whereas a double hit would give 95.
		Assert.Equal(97.5f, d.mHealth, 3);
	}

	[Fact]
	public void AnArcAwayFromTheOriginPutsItsEndEffectAtItsEnd()
	{
		cDude d = FirstMonster("Arc");
		// The arc is placed at (2, 1, 0), so an end effect left at the arc's own offset would miss
		// the monster.
		cArc a = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Effects/Arc"), new Vector3(2, 1, 0), Quaternion.identity).GetComponent<cArc>();
		a.mStart = cPlayer.Instance.mDude.transform;
		a.mEnd = d.transform;
		a.mEndEffectObj = Resources.Load<GameObject>("Effects/Hit");
		a.GenerateMesh();
		Play.Frames(2);
		Assert.True((a.mEndEffectObj.transform.position - d.transform.position).magnitude < 0.01f);
	}

	[Fact]
	public void AQuestIsLostWhenThePlayersHealthRunsOutAndTheHubShowsTheDefeat()
	{
		Play.Veteran("Loser");
		Play.Press("cObvitix.ToMap");
		Play.Reach("Map");
		// The first adventure is chosen, its dialogue is closed, then the first quest is pressed
		// twice.
		Play.Press("cMapScreen.SelectAdventure", 0);
		Play.CloseDialogues();
		Play.Press("cMapScreen.SelectQuest", 0);
		Play.Press("cMapScreen.SelectQuest", 0);
		Play.Until(() => Host.SceneName == "Game" && cGame.Instance.mPhase == cGame.ePhase.playerInput);
		while (Host.SceneName == "Game" && cGame.Instance.mPhase != cGame.ePhase.defeat)
		{
			// Health is set to 0.01 before each turn, so any hit leads toward defeat.
			cPlayer.Instance.mDude.mHealth = 0.01f;
			Play.Battle(1);
		}
		Play.Reach("Obvitix");
		Assert.Equal(cPlayer.eDeathType.damage, cPlayer.Instance.mLastDeathType);
		Assert.Equal(1, cProgressManager.Instance.mQuestsFailed);
		// A lost quest leaves the quest XP at 0.
		Assert.Equal(0, cPlayer.Instance.mQuestXP);
		Assert.Equal(cText.Instance.Translate("tutorialDefeat"), cMessageDisplay.Instance.mDialogueText.text);
	}

	[Fact]
	public void AMonsterThatSpawnsOnDeathLeavesItsSpawnOnTheBoard()
	{
		Play.Start();
		Play.NewHero(0, "Slimes");
		Play.Until(() => cMonsterManual.Instance.mMonsterList.Count == 1 && cMonsterManual.Instance.AllMonstersReady());
		cMonsterManual.Instance.SpawnMonster(cMonsterManual.eMonsterType.darkSlime, 7, 20, true);
		Play.Until(() => cMonsterManual.Instance.AllMonstersReady());
		cDude lSlime = cMonsterManual.Instance.mMonsterList.Find(d => d.mMonsterType == cMonsterManual.eMonsterType.darkSlime);
		// Pure damage of 9999 kills the dark slime whatever its health.
		lSlime.Damage(new cDamage(cDamage.eType.pure, 9999));
		// Two are asked for, before the slime's own ground is freed: one fits beside the rat.
		Play.Until(() => cMonsterManual.Instance.mMonsterList.FindAll(d => d.mMonsterType == cMonsterManual.eMonsterType.glowSlime).Count == 1);
		// Every glow slime present must be flagged as spawned on death.
		Assert.True(cMonsterManual.Instance.mMonsterList.TrueForAll(d => d.mMonsterType != cMonsterManual.eMonsterType.glowSlime || d.mbSpawningOnDeath));
		Assert.DoesNotContain(lSlime, cMonsterManual.Instance.mMonsterList);
	}
}
