// The Training Grounds: two heroes there gain XP with time.
public class TrainingScript
{
    public static HeroData hero1;
    public static HeroData hero2;

    /// <summary>
    /// On town load: a trainee who has since joined the party or left every hero building is
    /// no longer training.
    /// </summary>
    public static void Init()
    {
        hero1 = StillTraining(hero1);
        hero2 = StillTraining(hero2);
    }

    static HeroData StillTraining(HeroData hero)
    {
        if (hero == null || TownScript.HeroesInParty().Contains(hero) || !PrimaryData.AllHeroesList().Contains(hero))
            return null;
        return hero;
    }

    /// <summary>
    /// Each trainee gains TrainingLevel XP a second; timeline 11 (no XP) stops training.
    /// </summary>
    public static void UpdateTime(float seconds)
    {
        if (AlternateTimeline.HasTimeline(11))
            return;
        Train(hero1, seconds);
        Train(hero2, seconds);
    }

    static void Train(HeroData hero, float seconds)
    {
        if (hero != null && seconds > 0)
            hero.AddXP(new IdleNumber(seconds * BuilderScript.TrainingLevel));
    }
}
