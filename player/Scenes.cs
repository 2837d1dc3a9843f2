// The host's scene table: for each scene the game loads, the objects at its root and the scripts on
// them. The values a scene held come from src/Resources/Scene/{object name}.json.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Canvas is a property, not a field, so each read builds a fresh SceneObject for its scene;
	/// lOptions, lStatus and lBack below are each one instance, handed to several scenes.
	/// </summary>
	static SceneObject Canvas { get { return new SceneObject("Canvas", "Canvas", typeof(RectTransform)); } }
	/// <summary>
	/// UnityEngine.Camera always comes first and the extra types follow in the order given. For
	/// example, Camera(typeof(cCamera)) gives {Camera, cCamera}, and Camera() gives {Camera} alone;
	/// both objects are named "Main Camera".
	/// </summary>
	static SceneObject Camera(params Type[] zExtra)
	{
		Type[] l = new Type[zExtra.Length + 1];
		l[0] = typeof(UnityEngine.Camera);
		zExtra.CopyTo(l, 1);
		return new SceneObject("Main Camera", "MainCamera", l);
	}
	/// <summary>
	/// The object takes the name of its first type, so Root(typeof(cInventory), typeof(Animator))
	/// gives an object called "cInventory" that carries both scripts. At least one type is
	/// required, because zTypes[0] on an empty array throws.
	/// </summary>
	static SceneObject Root(params Type[] zTypes) { return new SceneObject(zTypes[0].Name, null, zTypes); }

	public static void Register()
	{
		// Program.Main boots this scene first. All of these scripts share the single "Logic"
		// object rather than each having a root of its own.
		Host.RegisterScene("_Bootstrap", new SceneObject("Logic", "Logic",
			typeof(cText), typeof(cOptions), typeof(cAudio), typeof(cSpellBook), typeof(cItemManager), typeof(cGearManager),
			typeof(cMonsterManual), typeof(cAvatarManager), typeof(cGlyphManager), typeof(cFamiliarManager), typeof(cNPCManager),
			typeof(cStatusEffectManager), typeof(cPlayer), typeof(cProgressManager), typeof(cTutorial), typeof(cTransitionManager),
			typeof(cMessageManager), typeof(cServerManager), typeof(cReminder), typeof(cAdManager), typeof(cTouch), typeof(cCloudStatus),
			typeof(cQuestManager), typeof(cQuestName), typeof(Purchaser), typeof(cBootstrap)));
		// Each of these is built once and the same instance is passed to every scene that lists
		// it. A root that carries an Animator can hide its panel, and Program.Show then skips the
		// text inside it.
		SceneObject lOptions = Root(typeof(cOptionsScreen), typeof(Animator));
		SceneObject lStatus = Root(typeof(cStatusPanel));
		SceneObject lBack = Root(typeof(cObvitixButton), typeof(Animator));
		Host.RegisterScene("Title", Canvas, Camera(), Root(typeof(cTitleScreen)), lOptions);
		Host.RegisterScene("Character Select", Canvas, Camera(), Root(typeof(cCharSelect)), Root(typeof(cCharSelectInfo), typeof(Animator)));
		Host.RegisterScene("Obvitix", Canvas, Camera(), Root(typeof(cObvitix)), lOptions, lStatus, Root(typeof(cOrientationManager)));
		Host.RegisterScene("Map", Canvas, Camera(), Root(typeof(cMapScreen)), Root(typeof(cLeaderboard), typeof(Animator)), lStatus, lBack, lOptions);
		// Only the Game scene's camera gets cCamera; every other scene uses the plain Camera().
		Host.RegisterScene("Game", Canvas, Camera(typeof(cCamera)), Root(typeof(cGame)), Root(typeof(cBoard)), Root(typeof(cInventory), typeof(Animator)),
			Root(typeof(cAttackManager)), Root(typeof(cEffectManager)), Root(typeof(cLeaderboard), typeof(Animator)), lOptions, Root(typeof(cOrientationManager)));
		Host.RegisterScene("Results Screen", Canvas, Camera(), Root(typeof(cResultsScreen)));
		// One array is registered under two names, so "Store" and "Shop" set up the same roots,
		// including the shared lStatus and lBack.
		SceneObject[] lStore = { Canvas, Camera(), Root(typeof(cStore)), Root(typeof(cBagOfHolding), typeof(Animator)), Root(typeof(cInventory), typeof(Animator)), lStatus, lBack };
		Host.RegisterScene("Store", lStore);
		Host.RegisterScene("Shop", lStore);
		Host.RegisterScene("Workshop", Canvas, Camera(), Root(typeof(cWorkshop)), lStatus, lBack);
		Host.RegisterScene("Menagerie", Canvas, Camera(), Root(typeof(cMenagerie)), lStatus, lBack);
		Host.RegisterScene("SpellScreen", Canvas, Camera(), Root(typeof(cSpellScreen)), lStatus, lBack);
		// These are the same roots as SpellScreen; Pedia below likewise repeats Bestiary.
		Host.RegisterScene("SpellBook", Canvas, Camera(), Root(typeof(cSpellScreen)), lStatus, lBack);
		Host.RegisterScene("Bestiary", Canvas, Camera(), Root(typeof(cBestiary)), Root(typeof(cMonsterInfo)), lBack);
		Host.RegisterScene("Pedia", Canvas, Camera(), Root(typeof(cBestiary)), Root(typeof(cMonsterInfo)), lBack);
		Host.RegisterScene("Player Screen", Canvas, Camera(), Root(typeof(cPlayerScreen)), lStatus, lBack);
		Host.RegisterScene("Achievements", Canvas, Camera(), Root(typeof(cAcheivementScreen)), lStatus, lBack);
		// Scenes only debug and test tools open.
		Host.RegisterScene("Debug Select", Canvas, Camera(), Root(typeof(cDebugSelect)));
		Host.RegisterScene("Level Up Screen", Canvas, Camera(), Root(typeof(cLevelUpScreen)));
		Host.RegisterScene("Skunkworks", Canvas, Camera(), Root(typeof(cSkunkworks)));
		Host.RegisterScene("Info", Canvas, Camera(), Root(typeof(cInfo)));
		Host.RegisterScene("Gacha", Canvas, Camera(), Root(typeof(cGacha)));
		Host.RegisterScene("Familiar Demo", Canvas, Camera(), Root(typeof(cFamiliarDemo)));
		Host.RegisterScene("Gear Upgrade Demo", Canvas, Camera(), Root(typeof(cGearUpgradeDemo)));
		Host.RegisterScene("Monster Info", Canvas, Camera(), Root(typeof(cMonsterDropDown)), Root(typeof(cMonsterFileName)));
		Host.RegisterScene("FPS", Canvas, Camera(), Root(typeof(cFPS)));
		Host.RegisterScene("Server Debug", Canvas, Camera(), Root(typeof(cServerManager)));
		// Each example menu becomes its own root, named after its type, such as "AccessTokenMenu".
		Host.RegisterScene("Facebook Example", Canvas, Camera(), Root(typeof(Facebook.Unity.Example.AccessTokenMenu)),
			Root(typeof(Facebook.Unity.Example.AppEvents)), Root(typeof(Facebook.Unity.Example.AppLinks)));
	}
}
