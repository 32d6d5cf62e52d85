using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The shop: boosts and lives for coins; coin packs, infinite lives and no ads through the store.
public class ShopTests
{
	// Starts the game with those coins and lives saved and opens the shop from the options' shop icon.
	static GameRun OpenShop(int coins, int lives)
	{
		GameRun game = new GameRun();
		PlayerPrefs.Reload();
		PlayerPrefs.SetInt("coins", coins);
		PlayerPrefs.SetInt("lives", lives);
		PlayerPrefs.Save();
		game.Start();
		game.Run("wait 2", "click Options Button", "click Grid/Marketplace", "wait 3");
		return game;
	}

	static string Text(string path)
	{
		return Host.Find(path).GetComponent<UILabel>().text;
	}

	static bool CanBuy()
	{
		return Host.Find("Container/Purchase").GetComponent<UIButton>().isEnabled;
	}

	static List<string> Packs(string screen)
	{
		return Host.Find(screen).transform.Cast<Transform>().Select(t => t.name).ToList();
	}

	[Fact]
	public void TheShopOpensFromTheOptionsWithItsTabsAndClosesBack()
	{
		using(GameRun game = OpenShop(20, 5))
		{
			string screen = game.Run("show Anchor - Center");
			Assert.Contains("Marketplace", screen);
			Assert.DoesNotContain("Main Menu", screen);
			Assert.Equal("CURRENT COINS: 20", Text("Current Coins"));
			Assert.Equal("CURRENT LIVES: 5", Text("Current Lives"));

			// Boosts open first, the daily deal before the packs; 20 coins buy the 20-coin hard hat, not the 25-coin multi.
			List<string> boosts = Packs("Boost Packs");
			Assert.EndsWith("Daily Deal", boosts[1]);
			Assert.Equal(new[] { "tnt", "pickaxe", "shovel", "hardhat", "multi", "Footer" }, boosts.Skip(2));
			game.Run("click Boost Packs/hardhat");
			Assert.True(CanBuy());
			game.Run("click Boost Packs/multi");
			Assert.False(CanBuy());

			// Lives: the store's infinite pack is centred first, then the day's drawn deal; a single life is not sold with five lives.
			game.Run("click Tabs/Lives/Button", "wait 1");
			Assert.Equal(new[] { "Header", "Pack Infinite", "Lives2 Daily Deal", "Pack 1", "Pack 2", "Footer" }, Packs("Life Packs"));
			Assert.Equal("PURCHASE / RESTORE", Text("Purchase/Label"));
			Assert.True(CanBuy());
			game.Run("click Life Packs/Pack 1");
			Assert.False(CanBuy());
			Assert.Null(Host.Find("Boost Packs"));

			// Coins: the store's packs with their titles and prices, no ads first.
			game.Run("click Tabs/Coins/Button", "wait 1");
			Assert.Equal(new[] { "Header", "No Ads", "Daily Coin Deal", "Pouch of Coins", "Sack of Coins", "Chest of Coins", "Footer" }, Packs("Coin Packs"));
			Assert.Equal("$2.99", Text("Sack of Coins/Cost/Label"));
			Assert.Equal("+150", Text("Sack of Coins/Amount/Label"));

			game.Run("click Marketplace/Close", "wait 3");
			screen = game.Run("show Anchor - Center");
			Assert.Contains("Main Menu", screen);
			Assert.DoesNotContain("Marketplace", screen);
		}
	}

	[Fact]
	public void OverLevelSelectTheShopOpensAboveItAndClosingGivesBackTheLevelIcons()
	{
		using(GameRun game = new GameRun().Start())
		{
			game.Run("wait 2", "click Play", "wait 3", "click Options Button", "click Grid/Marketplace", "wait 3");
			MenuManager menus = game.Get<MenuManager>("MenuManager");
			Assert.Equal("Level Select", menus.currentMenu.name);
			Assert.Equal("Marketplace", menus.secondaryMenu.name);
			Assert.NotNull(Host.Find("Boost Packs"));
			Assert.False(Host.Find("Level Icons/Level 1").GetComponent<BoxCollider>().enabled);

			game.Run("click Marketplace/Close", "wait 3");
			Assert.Null(Host.Find("Anchor - Center/Marketplace"));
			Assert.Equal("Level Select", menus.currentMenu.name);
			Assert.True(Host.Find("Level Icons/Level 1").GetComponent<BoxCollider>().enabled);
		}
	}

	[Fact]
	public void BuyingABoostTakesItsCostAddsOneAndSaves()
	{
		using(GameRun game = OpenShop(20, 5))
		{
			game.Run("click Boost Packs/tnt", "click Container/Purchase");
			Assert.Equal("CURRENT COINS: 5", Text("Current Coins"));
			Assert.Equal("2", Text("Boost Packs/tnt/Current/Label"));
			Assert.Equal(2, PlayerPrefs.GetInt("boostTNT"));
			Assert.Equal(5, PlayerPrefs.GetInt("coins"));
			// Five coins left buy no 15-coin TNT.
			Assert.False(CanBuy());
		}
	}

	[Fact]
	public void TheDailyBoostDealGivesTwoAndStaysTheSameAllDay()
	{
		Dictionary<string, Func<PlayerData, int>> stock = new Dictionary<string, Func<PlayerData, int>>
		{
			{ "TNT Daily Deal", p => p.boostTNT }, { "Pickaxe Daily Deal", p => p.boostPickaxe }, { "Shovel Daily Deal", p => p.boostShovel },
			{ "HardHat Daily Deal", p => p.boostHardHat }, { "Multi Daily Deal", p => p.boostMulti }
		};
		using(GameRun game = OpenShop(100, 5))
		{
			PlayerData player = game.Get<PlayerData>("GameManager");
			string deal = Packs("Boost Packs")[1];
			int cost = int.Parse(Text("Boost Packs/" + deal + "/Cost/Label").Replace(" COINS", ""));
			int before = stock[deal](player);

			// The deal is centred first.
			game.Run("click Container/Purchase");
			Assert.Equal(before + 2, stock[deal](player));
			Assert.Equal(100 - cost, player.coins);

			// Back on the tab, and in the shop opened again that day: the same single deal.
			game.Run("click Tabs/Lives/Button", "wait 1", "click Tabs/Boosts/Button", "wait 1");
			Assert.Single(Packs("Boost Packs"), n => n.EndsWith("Daily Deal"));
			game.Run("click Marketplace/Close", "wait 3", "click Grid/Marketplace", "wait 3");
			Assert.Equal(deal, Packs("Boost Packs")[1]);
			Assert.Single(Packs("Boost Packs"), n => n.EndsWith("Daily Deal"));
		}
	}

	[Fact]
	public void LeavingTheLivesTabBeforeItShowsAddsItsDailyDealOnce()
	{
		using(GameRun game = OpenShop(20, 5))
		{
			// Lives, then Boosts, pressed before the lives tab shows, as while it waits for the store.
			Menu_Marketplace shop = Host.Find("Marketplace").GetComponent<Menu_Marketplace>();
			shop.TabClick(Host.Find("Tabs/Lives"));
			shop.TabClick(Host.Find("Tabs/Boosts"));
			game.Run("wait 1", "click Tabs/Lives/Button", "wait 1");
			Assert.Single(Packs("Life Packs"), n => n.EndsWith("Daily Deal"));
		}
	}

	[Fact]
	public void LivesForCoinsAreSingleBelowFiveAndARefillOnlyAtNone()
	{
		using(GameRun game = OpenShop(100, 3))
		{
			game.Run("click Tabs/Lives/Button", "wait 1", "click Life Packs/Pack 2");
			Assert.False(CanBuy());
			game.Run("click Life Packs/Pack 1", "click Container/Purchase");
			Assert.Equal("CURRENT LIVES: 4", Text("Current Lives"));
			Assert.Equal("CURRENT COINS: 90", Text("Current Coins"));
			game.Run("click Container/Purchase");
			Assert.Equal("CURRENT LIVES: 5", Text("Current Lives"));
			Assert.False(CanBuy());
		}
		using(GameRun game = OpenShop(40, 0))
		{
			game.Run("click Tabs/Lives/Button", "wait 1", "click Life Packs/Pack 2");
			Assert.True(CanBuy());
			game.Run("click Container/Purchase");
			Assert.Equal("CURRENT LIVES: 5", Text("Current Lives"));
			Assert.Equal("CURRENT COINS: 0", Text("Current Coins"));
		}
	}

	[Fact]
	public void AnUnpaidStorePurchaseShowsTheErrorAndGivesNothing()
	{
		using(GameRun game = OpenShop(20, 5))
		{
			game.Run("click Tabs/Coins/Button", "wait 1", "click Coin Packs/Pouch of Coins", "click Container/Purchase", "wait 1");
			string screen = game.Run("show Container");
			Assert.Contains("Error", screen);
			Assert.DoesNotContain("Loading", screen);
			Assert.DoesNotContain("Coin Packs", screen);
			Assert.Equal(20, game.Get<PlayerData>("GameManager").coins);

			// The tabs take clicks again.
			game.Run("click Tabs/Boosts/Button", "wait 1");
			Assert.NotNull(Host.Find("Boost Packs"));
			Assert.Null(Host.Find("Container/Error"));
		}
	}

	[Fact]
	public void APaidCoinPackAddsItsCoinsAndTheShopReturnsToItsTab()
	{
		using(GameRun game = OpenShop(20, 5))
		{
			game.Run("click Tabs/Coins/Button", "wait 1", "click Coin Packs/Pouch of Coins");
			AndroidInAppPurchaseManager.MarkNextPurchasePaid();
			game.Run("click Container/Purchase", "wait 1");
			Assert.Equal("CURRENT COINS: 70", Text("Current Coins"));
			Assert.Equal(70, PlayerPrefs.GetInt("coins"));
			Assert.Single(Packs("Coin Packs"), n => n == "Pouch of Coins");
			// A consumed pack is bought again, not restored.
			Assert.False(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased("com.miner.miner.coins_small"));
		}
	}

	[Fact]
	public void PaidInfiniteLivesRefillAndAddCoins()
	{
		using(GameRun game = OpenShop(20, 2))
		{
			game.Run("click Tabs/Lives/Button", "wait 1");
			AndroidInAppPurchaseManager.MarkNextPurchasePaid();
			game.Run("click Container/Purchase", "wait 1");
			PlayerData player = game.Get<PlayerData>("GameManager");
			Assert.True(player.infiniteLives);
			Assert.Equal(5, player.lives);
			Assert.Equal(220, player.coins);
			Assert.Equal("CURRENT LIVES: INFINITE", Text("Current Lives"));
			Assert.False(CanBuy());
		}
	}

	[Fact]
	public void NoAdsFromTheOptionsNeedsPaymentThenTurnsAdsOffAndIsRestoredWithinTheRun()
	{
		using(GameRun game = new GameRun())
		{
			// A purchase written by hand into the services folder is no purchase.
			Directory.CreateDirectory(Path.Combine(ServiceFolder.Path, "billing"));
			File.WriteAllText(Path.Combine(ServiceFolder.Path, "billing", "purchases.json"), "[{\"SKU\":\"com.miner.miner.noads\"}]");
			game.Start().Run("wait 2", "click Options Button", "click Grid/No Ads", "wait 1");
			Assert.True(game.Get<PlayerData>("GameManager").showAds);
			Assert.NotNull(Host.Find("Options/Grid/No Ads"));

			AndroidInAppPurchaseManager.MarkNextPurchasePaid();
			game.Run("click Grid/No Ads", "wait 1");
			Assert.False(game.Get<PlayerData>("GameManager").showAds);
			Assert.Null(Host.Find("Options/Grid/No Ads"));
			Assert.Equal("false", PlayerPrefs.GetString("showAds"));
			Assert.Equal(560f, game.Get<Menu_Options>("Options").showPosY);

			// The store keeps the purchase for the run: with the saved flag lost, asking again, unpaid, restores it.
			game.Get<PlayerData>("GameManager").showAds = true;
			game.Run("send Options ToggleShowAdsOption", "click Grid/No Ads", "wait 1");
			Assert.False(game.Get<PlayerData>("GameManager").showAds);

			// The shop's no ads pack is then not for sale.
			game.Run("click Grid/Marketplace", "wait 3", "click Tabs/Coins/Button", "wait 1");
			Assert.Equal("No Ads", Packs("Coin Packs")[1]);
			Assert.False(CanBuy());
		}
	}
}
