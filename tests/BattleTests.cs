using System.Collections.Generic;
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
		Assert.Equal(4, cProgressManager.Instance.mKills);
		Assert.True(cPlayer.Instance.IsMonsterDiscovered(cMonsterManual.eMonsterType.goblin));
		Assert.True(cPlayer.Instance.IsMonsterDiscovered(cMonsterManual.eMonsterType.rat));
		Assert.True(cPlayer.Instance.IsSpellDiscovered(0) || cPlayer.Instance.IsSpellDiscovered(1));
		Assert.True(cPlayer.Instance.mQuestXP > 0);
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
			Play.Until(() => q.mWave == w && !q.mbSpawning && cMonsterManual.Instance.AllMonstersReady());
			lWaves.Add(string.Join(",", cMonsterManual.Instance.mMonsterList.ConvertAll(d => d.mMonsterType.ToString())) + (q.mbFinalWave ? "!" : ""));
			Play.Battle(1);
			if (w < 3) Play.Until(() => Host.SceneName != "Game" || q.mWave > w || cMonsterManual.Instance.mMonsterList.Count > 0 && cGame.Instance.mPhase == cGame.ePhase.playerInput);
			while (Host.SceneName == "Game" && q.mWave == w) Play.Battle(1);
		}
		Assert.Equal(new[] { "rat", "rat,rat", "goblin!" }, lWaves);
		Assert.False(q.SpawnWave());
	}
}
