using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void NewGameStartsInTownWith500Gold()
    {
        Load(1);
        Assert.Equal(500, PrimaryData._gold.toDouble());
        Assert.Equal("500", Texts("Gold/Text")[0]);
        Assert.NotNull(Object.FindObjectsOfType<TownScript>()[0]);
    }

    [Fact]
    public void HiredHeroFightsInTheForestByItself()
    {
        PrimaryData battle = BattleWithHero("Forest");
        Assert.StartsWith("Forest, Lvl 1.", Texts("TextLocationName")[0]);
        battle.AutoButtonClick();
        EngineHost.Run(20);
        Assert.True(Stats.TotalKills > 0);
    }
}
