/*
 * Exercises the in-app purchase and game-center bindings, with PlayStore holding the products and
 * approvals that each test sets up. The tests cover formatted prices, purchase approvals used
 * once, failure answers from the game-center binding, single-instance bindings recreated after
 * loss, and achievement progress clamped to 0..1.
 */
using System;
using Alpha.Bindings;
using Alpha.Bindings.InAppPurchase;
using Billing;
using UnityEngine;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// The flag is set only if the store answers inside PurchaseProduct before it returns. A null
    /// result means no answer arrived in time.
    /// </summary>
    private static bool? Buy(InAppProduct product)
    {
        bool? paid = null;
        InAppPurchase.Instance.PurchaseProduct(product, (succeeded, bought) => paid = succeeded);
        return paid;
    }

    [Fact]
    public void TheStoreGivesItsPricesAndAnswersUnpaid()
    {
        Game.Start();
        AssemblySettings settings = AssemblySettings.Instance;
        PlayStore.AddProduct(settings.IAP_Money.ProductId, "$0.99");
        InAppPurchase.Instance.Init();
        Assert.True(InAppPurchase.Instance.IsInited);
        Assert.Equal("InAppPurchaseWrapper", InAppPurchase.Instance.name);
        // Only the product added to PlayStore gets a formatted price, and the advisor stays null.
        // Buying without an approval answers false.
        InAppPurchase.Instance.RequestProductInfo(new InAppProduct[] { settings.IAP_Advisor, settings.IAP_Money }, (succeeded, products) => Assert.True(succeeded));
        Assert.Equal("$0.99", settings.IAP_Money.FormattedPrice);
        Assert.Null(settings.IAP_Advisor.FormattedPrice);
        Assert.False(Buy(settings.IAP_Money));
    }

    [Fact]
    public void APurchaseTheTestApprovesIsPaidOnce()
    {
        Game.Start();
        InAppProduct money = AssemblySettings.Instance.IAP_Money;
        PlayStore.AddProduct(money.ProductId, "$0.99");
        InAppPurchase.Instance.Init();
        // One approval pays for exactly one purchase, so the second Buy answers false.
        PlayStore.ApprovePurchase(money.ProductId);
        Assert.True(Buy(money));
        Assert.False(Buy(money));

        // An approval left unused does not reach the next start's purchase
        PlayStore.ApprovePurchase(money.ProductId);
        Game.Restart();
        InAppPurchase.Instance.Init();
        Assert.False(Buy(money));
    }

    [Fact]
    public void GameCenterAnswersFailureHere()
    {
        Game.Start();
        // Here GameCenter.Instance is the NA binding. It answers both calls at once with failure:
        // false for the submit and a null score that overwrites the preset one.
        Assert.IsType<GameCenter_NA>(GameCenter.Instance);
        Assert.Equal("GameCenterWrapper", GameCenter.Instance.name);
        bool? submitted = null;
        GameCenterScore score = new GameCenterScore("board");
        GameCenter.Instance.SubmitPlayerScore("board", 5, succeeded => submitted = succeeded);
        GameCenter.Instance.RequestPlayerScore("board", (succeeded, result) => score = result);
        Assert.False(submitted);
        Assert.Null(score);
    }

    [Fact]
    public void ASecondBindingIsRefusedAndALostOneIsMadeAgain()
    {
        Game.Start();
        InAppPurchase store = InAppPurchase.Instance;
        GameCenter center = GameCenter.Instance;
        // Adding a second binding gives a component that compares equal to null, and Instance
        // keeps the first. Once that first one is destroyed, Instance hands back a new one.
        Assert.True(new GameObject("Another").AddComponent<InAppPurchase_Android>() == null);
        Assert.True(new GameObject("Another").AddComponent<GameCenter_NA>() == null);
        Assert.Same(store, InAppPurchase.Instance);
        Assert.Same(center, GameCenter.Instance);
        UnityEngine.Object.Destroy(store.gameObject);
        UnityEngine.Object.Destroy(center.gameObject);
        Assert.NotSame(store, InAppPurchase.Instance);
        Assert.NotSame(center, GameCenter.Instance);
    }

    [Fact]
    public void AchievementProgressIsClamped()
    {
        GameCenterAchievement achievement = new GameCenterAchievement("id");
        // Progress is clamped: 1.5 becomes 1 and counts as completed, while -0.2 becomes 0.
        achievement.Progress = 1.5f;
        Assert.Equal(1, achievement.Progress);
        Assert.True(achievement.IsCompleted);
        achievement.Progress = -0.2f;
        Assert.Equal(0, achievement.Progress);
    }
}
