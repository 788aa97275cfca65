/*
 * Drives a new game through the first level's pickup row south of the start and the trader stall
 * to the west, checking inventory, lives, money, clips and the messages shown after each WalkTo.
 * Each test starts with Island.NewGame and a walk to (0, -4), so the later positions assume that
 * first step. Fall is the shared way to lose health before a heal is measured. Every test ends by
 * requiring that the engine recorded no exceptions.
 */
using System;
using UnityEngine;
using Xunit;

// The pickups of the first level's row south of the start, the player's inventory, and the trader west of it.
public class PickupsAndShopTests
{
	// A bad fall: 60 hit points, which armor does not soften.
	static Player Fall()
	{
		// The damage is sent to the player as a message, and two frames let it apply before hit
		// points are read.
		LevelStatus.player.SendMessage("ApplyDamage", new DamageInfo(60, Vector3.zero, DamageType.Fall, false));
		Engine.RunFrames(2);
		return LevelStatus.player;
	}

	[Fact]
	public void PickupsGiveWhatTheirKindSaysWhenThePlayerCanTakeItAndHealthComesBackAfterItsTime()
	{
		Island.NewGame();
		Player player = LevelStatus.player;
		Island.WalkTo(0, -4);
		Island.WalkTo(4, -4);
		// The pack is found before the walk past it, so this same handle can later be checked as
		// destroyed once the pack is taken.
		GameObject health = GameObject.Find("HealthPack(Clone)");
		Assert.NotNull(health);
		Island.WalkTo(7, -4);
		Assert.NotNull(GameObject.Find("Armor"));
		// Lives are read before the extra life at x = 10, so the next assert can expect exactly
		// one more.
		int lives = player.playerHealth.lives;

		Island.WalkTo(10, -4);
		Assert.Equal(lives + 1, player.playerHealth.lives);
		Assert.True(Island.Shows("GUIText: Lives + 1") && Island.Played("LifePickup"));
		Island.WalkTo(13, -4);
		Assert.Equal(50, GameStatus.levelScore);
		Assert.True(Island.Shows("GUIText: Money + 50"));
		Island.WalkTo(22, -4);
		Assert.True(Island.Shows("GUIText: Medkit found"));
		// Slot 0 is the first item the inventory lists and by x = 22 it holds two, while canned
		// food and painkillers are looked up by name through PickupsBuilder.Slot.
		Assert.Equal(new[] { 2, 1, 1 }, new[] { player.inventory[0].amount, player.inventory[PickupsBuilder.Slot("Canned food", 0, 0, 0)].amount, player.inventory[PickupsBuilder.Slot("Painkillers", 0, 0, 0)].amount });
		Island.WalkTo(25, -4);
		Assert.Equal(5, player.weapons[0].weapon.clips);
		Assert.True(Island.Shows("GUIText: 1 M4 clips"));
		Island.WalkTo(28, -4);
		Assert.Equal(4, player.weapons[1].weapon.clips);
		Assert.NotNull(GameObject.Find("Pistol"));

		// Back at x = 6, short of the health pack at x = 4, so the fall comes before the pack is
		// reached.
		Island.WalkTo(6, -4);
		float hit = Fall().playerHealth.hitPoints;
		Island.WalkTo(4, -4);
		Assert.True(Island.Shows("GUIText: Health + 25"));
		// The lower bound is the pack's 25 points, and the upper bound allows up to 3 more between
		// the pickup and the read.
		Assert.InRange(player.playerHealth.hitPoints, hit + 25, hit + 28);
		// Unity's overloaded == makes a destroyed object compare equal to null, which is how the
		// taken pack is detected.
		Assert.True(health == null);
		// Waits up to 1200 frames for a new HealthPack clone to appear.
		Assert.True(Island.Until(() => GameObject.Find("HealthPack(Clone)") != null, 1200));
		Assert.True(Island.Played("PickupRespawn"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void InventoryItemsAreSelectedWithNextAndPreviousAndUsed()
	{
		Island.NewGame();
		Player player = LevelStatus.player;
		Island.WalkTo(0, -4);
		Island.WalkTo(19, -4);
		Input.Press("ShowInventory");
		Engine.RunFrames(2);
		Assert.True(Island.Shows("GUIText: Medkit"));
		Input.Press("NextItem");
		Engine.RunFrames(2);
		Assert.True(Island.Shows("GUIText: Canned food"));
		Input.Press("NextItem");
		Engine.RunFrames(2);
		Assert.True(Island.Shows("GUIText: Painkillers"));
		Input.Press("PreviousItem");
		Engine.RunFrames(2);
		Input.Press("PreviousItem");
		Engine.RunFrames(2);
		Assert.True(Island.Shows("GUIText: Medkit"));

		float hit = Fall().playerHealth.hitPoints;
		Input.Press("UseInventory");
		Engine.RunFrames(2);
		Assert.InRange(player.playerHealth.hitPoints, hit + 50, hit + 51);
		Assert.True(Island.Shows("GUIText: Health + 50"));
		Assert.Equal(0, player.inventory[0].amount);

		Input.Press("NextItem");
		Engine.RunFrames(2);
		Input.Press("NextItem");
		Engine.RunFrames(2);
		Input.Press("UseInventory");
		Engine.RunFrames(5);
		Assert.True(Island.Shows("GUIText: Painkillers used"));
		Assert.True(Island.Until(() => Time.timeScale < 0.3f));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheTraderSellsForTheMoneyRefusesWhatItCannotPayAndBuysBack()
	{
		Island.NewGame();
		Player player = LevelStatus.player;
		Island.WalkTo(0, -4);
		Island.WalkTo(13, -4);
		Island.WalkTo(13, 0);
		// North of the stall, once the counter shows (within a second), Action at it opens the shop: the ray passes
		// the stall's trigger zone.
		Island.WalkTo(-10, 2.3f);
		// Fifty frames give the counter time to show before Action is pressed.
		Engine.RunFrames(50);
		Input.Press("Action");
		Engine.RunFrames(2);
		// The 50 is the money picked up at x = 13 on the way here.
		Assert.True(Island.Shows("Label: Money: 50"));
		Island.Click("Buy Goods");
		Island.Click("Other");
		Island.Click("armorIcon");
		Engine.RunFrames(2);
		Assert.True(Island.Shows("Label: Not enough money!"));
		Island.Click("Canned_foodIcon");
		Island.Click("Buy");
		Engine.RunFrames(2);
		// Canned food costs 20: money goes from 50 to 30.
		Assert.Equal(30, GameStatus.levelScore);
		Assert.Equal(1, player.inventory[PickupsBuilder.Slot("Canned food", 0, 0, 0)].amount);
		Assert.True(Island.Shows("Label: Money: 30") && Island.Played("Purchase"));

		Island.Click("Sell Goods");
		Island.Click("Weapon");
		Island.Click("PistolIcon");
		Island.Click("Sell");
		Engine.RunFrames(2);
		Assert.False(player.weapons[1].hasWeapon);
		// Selling the pistol adds 210, taking money from 30 to 240, and empties weapon slot 1.
		Assert.Equal(240, GameStatus.levelScore);
		Island.Click("Exit");
		Assert.False(LevelStatus.pauseMenu.showShop);
		Assert.Empty(Engine.exceptions);
	}
}
