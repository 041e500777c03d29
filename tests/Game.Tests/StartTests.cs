using UnityEngine;
using Xunit;

// The README's first session (issue 2); the new game's town itself is TownTests' first test.
public class StartTests : GameTest
{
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
