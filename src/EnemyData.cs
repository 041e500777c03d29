/*
 * Builds battle enemies from an area, a level and a sub-level. It picks which enemy names appear,
 * spawns prefab instances into the UI panel named EnemyPanel, and fills each EnemyScript with
 * stats, rewards, size and sprites. SetRandomEnemyGroup, SetMiniBoss, SetMajorBoss and SetIdleData
 * only choose names and boss flags, and every one of them ends in SetData. SetData writes base
 * values from a per-name table and then scales them through a fixed chain of multipliers. Sprite
 * pairs are loaded from Resources once per name and kept in a static cache that every call shares.
 * SetRandomEnemyGroup replaces Battle.enemies with a new list before the group builders append to
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A static-only helper: every member is static, so the sprite cache and the prefab reference held
/// in PrimaryData are shared by every battle in the session.
/// </summary>
public class EnemyData
{
    private static Vector2 DefaultEnemySize = new Vector2 (150f, 150f);
    
    /// <summary>
    /// One cache entry. It pairs an enemy name with both of its sprite frames, which are loaded
    /// together so that either getter can answer a later request for the other frame without
    /// reloading.
    /// </summary>
    private class CachedEnemySprite
    {
        public string enemyName = string.Empty;
        public Sprite sprite;
        public Sprite sprite2;

        public CachedEnemySprite(string e, Sprite s, Sprite s2)
        {
            enemyName = e;
            sprite = s;
            sprite2 = s2;
        }
    }

    /// <summary>
    /// The sprite cache, searched linearly by name. It only grows and is never cleared here. Both
    /// getters add an entry only after a failed lookup, so in single-threaded use each name appears
    /// at most once, and lookup cost rises with the number of distinct names seen.
    /// </summary>
    private static List<CachedEnemySprite> enemySprites = new List<CachedEnemySprite>();

    /// <summary>
    /// Returns the first-frame sprite for a name and fills the cache on first use. SetData calls
    /// this before GetEnemySprite2, so the miss and the Resources loads happen here, and the second
    /// getter then finds the entry.
    /// </summary>
    private static Sprite GetEnemySprite(string e)
    {
        // The same Where filter runs twice on a hit, once to test for a match and once to fetch
        // it. The first matching entry wins, and the Resources loads are skipped.
        if (enemySprites.Where(x => x.enemyName == e).Count() > 0)
        {
            return enemySprites.Where(x => x.enemyName == e).First().sprite;
        }

        // On a miss both frames are loaded at once. An unknown name is cached under its own text
        // but holds the Wolf fallback sprites that the two loaders return by default.
        var s = EnemySprite(e);
        var s2 = EnemySprite2(e);
        enemySprites.Add(new CachedEnemySprite(e, s, s2));
        return s;
    }
    
    /// <summary>
    /// The second-frame twin of GetEnemySprite, with the same lookup and fill logic. Whichever
    /// getter misses first creates the entry for the name, and the other getter then reads it.
    /// </summary>
    private static Sprite GetEnemySprite2(string e)
    {
        if (enemySprites.Where(x => x.enemyName == e).Count() > 0)
        {
            return enemySprites.Where(x => x.enemyName == e).First().sprite2;
        }

        var s = EnemySprite(e);
        var s2 = EnemySprite2(e);
        enemySprites.Add(new CachedEnemySprite(e, s, s2));
        return s2;
    }
    
    /// <summary>
    /// Maps a stage number from 1 to 17 to a fixed enemy name and calls SetData with levelnum as
    /// the enemy level and a fixed sub-level of 5. miniBoss chooses between the two tables and is
    /// passed on as the mini-boss flag, while the major-boss flag is always false. A level outside
    /// 1 to 17 matches no case, so e keeps whatever data it already had.
    /// </summary>
    public static void SetIdleData(EnemyScript e, int level, int levelnum, bool miniBoss)
    {
        if (miniBoss == false)
        {
            switch (level)
            {
                // Case order inside a switch has no effect, so listing 17 first changes nothing.
                // Stages 1 to 15 come in blocks of three that share one name.
                case 17:
                SetData (e, "Firehawk", levelnum, 5, false, false);
                break;
                case 1:
                    SetData(e, "Ent", levelnum, 5, false, false);
                    break;
                case 2:
                    SetData(e, "Ent", levelnum, 5, false, false);
                    break;
                case 3:
                    SetData(e, "Ent", levelnum, 5, false, false);
                    break;
                case 4:
                    SetData(e, "Serpent", levelnum, 5, false, false);
                    break;
                case 5:
                    SetData(e, "Serpent", levelnum, 5, false, false);
                    break;
                case 6:
                    SetData(e, "Serpent", levelnum, 5, false, false);
                    break;
                case 7:
                    SetData(e, "Drillbot", levelnum, 5, false, false);
                    break;
                case 9:
                    SetData(e, "Drillbot", levelnum, 5, false, false);
                    break;
                case 8:
                    SetData(e, "Drillbot", levelnum, 5, false, false);
                    break;
                case 10:
                    SetData(e, "Elf", levelnum, 5, false, false);
                    break;
                case 11:
                    SetData(e, "Elf", levelnum, 5, false, false);
                    break;
                case 12:
                    SetData(e, "Elf", levelnum, 5, false, false);
                    break;
                case 13:
                    SetData(e, "Death Beast", levelnum, 5, false, false);
                    break;
                case 14:
                    SetData(e, "Death Beast", levelnum, 5, false, false);
                    break;
                case 15:
                    SetData(e, "Death Beast", levelnum, 5, false, false);
                    break;
                case 16:
                    SetData(e, "Fire Crab", levelnum, 5, false, false);
                    break;
            }

            
        }
        else
        {
            // The mini-boss table uses the same stage blocks. Stages 13 to 15 reuse Death Beast,
            // as the normal table does, and stages 16 and 17 both give Firax Ram.
            switch (level)
            {
                case 17:
                SetData (e, "Firax Ram", levelnum, 5, true, false);
                break;
				case 1:
		            SetData( e, "Bear", levelnum, 5, true, false );
		            break;
		        case 2:
		            SetData( e, "Bear", levelnum, 5, true, false );
		            break;
		        case 3:
		            SetData( e, "Bear", levelnum, 5, true, false );
		            break;
		        case 4:
		            SetData( e, "Lich", levelnum, 5, true, false );
		            break;
		        case 5:
		            SetData( e, "Lich", levelnum, 5, true, false );
		            break;
		        case 6:
		            SetData( e, "Lich", levelnum, 5, true, false );
		            break;
		        case 7:
		            SetData( e, "MK-III", levelnum, 5, true, false );
		            break;
		        case 9:
		            SetData( e, "MK-III", levelnum, 5, true, false );
		            break;
		        case 8:
		            SetData( e, "MK-III", levelnum, 5, true, false );
		            break;
		        case 10:
		            SetData( e, "Mushroom Troll", levelnum, 5, true, false );
		            break;
		        case 11:
		            SetData( e, "Mushroom Troll", levelnum, 5, true, false );
		            break;
		        case 12:
		            SetData( e, "Mushroom Troll", levelnum, 5, true, false );
		            break;
		        case 13:
		            SetData( e, "Death Beast", levelnum, 5, true, false );
		            break;
		        case 14:
		            SetData( e, "Death Beast", levelnum, 5, true, false );
		            break;
		        case 15:
		            SetData( e, "Death Beast", levelnum, 5, true, false );
		            break;
		        case 16:
		            SetData( e, "Firax Ram", levelnum, 5, true, false );
		            break;
            }
        }
    }

    /// <summary>
    /// Maps an enemy name to its first-frame sprite path under Resources/EnemySprites. Every name
    /// that SetData handles has a case here. Resources.Load returns null when no asset exists at
    /// the path, and that null would then be cached and shown.
    /// </summary>
    private static Sprite EnemySprite(string name)
    {
        switch (name)
        {
            case "Wolf":
                return Resources.Load<Sprite>("EnemySprites/Wolf");
            case "Ent":
                return Resources.Load<Sprite>("EnemySprites/Ent");
            case "Troll":
                return Resources.Load<Sprite>("EnemySprites/Troll");
            case "Bear":
                return Resources.Load<Sprite>("EnemySprites/Bear");
            case "Cyclops":
                return Resources.Load<Sprite>("EnemySprites/Cyclops");
            case "Graveyard Troll":
                return Resources.Load<Sprite>("EnemySprites/GraveyardTroll");

            // Serpent and Cave Viper load the same asset, so the two enemies look alike. They are
            // still cached under separate names.
            case "Serpent":
                return Resources.Load<Sprite>("EnemySprites/Snake2");
            case "Skeleton":
                return Resources.Load<Sprite>("EnemySprites/Skeleton");
            case "Lich":
                return Resources.Load<Sprite>("EnemySprites/Lich");

            case "Goblin":
                return Resources.Load<Sprite>("EnemySprites/Goblin");
            case "Death Beast":
                return Resources.Load<Sprite>("EnemySprites/DeathBeast");
            
            case "Cave Viper":
                return Resources.Load<Sprite>("EnemySprites/Snake2");
            case "Cave Bat":
                return Resources.Load<Sprite>("EnemySprites/Bat1");
            
            case "Drillbot":
                return Resources.Load<Sprite>("EnemySprites/Robot1");
            case "MK-III":
                return Resources.Load<Sprite>("EnemySprites/Robot2");
            case "MK-IV":
                return Resources.Load<Sprite>("EnemySprites/Robot3");

            case "Elf":
                return Resources.Load<Sprite>("EnemySprites/Elf");
            case "Mushroom Troll":
                return Resources.Load<Sprite>("EnemySprites/MushroomTroll");
            case "Ogre":
                return Resources.Load<Sprite>("EnemySprites/Ogre");

            case "Firehawk":
                return Resources.Load<Sprite>("EnemySprites/FireHawk");
            case "Firax Ram":
                return Resources.Load<Sprite>("EnemySprites/FiraxRam");
            case "Malus":
                return Resources.Load<Sprite>("EnemySprites/Malus");
            case "Fire Crab":
                return Resources.Load<Sprite>("EnemySprites/FireCrab");

            case "Dragon":
                return Resources.Load<Sprite>("EnemySprites/Dragon");            

            case "Pumpkin":
                return Resources.Load<Sprite>("EnemySprites/PumpkinEnemy1");
            case "Squash":
                return Resources.Load<Sprite>("EnemySprites/squashenemy");           
            case "Santa":
                return Resources.Load<Sprite>("EnemySprites/Santa");
            case "Mrs. Clause":
                return Resources.Load<Sprite>("EnemySprites/MrsClause");

            case "Water Crab":
                return Resources.Load<Sprite>("EnemySprites/WaterCrab");            
            case "Sea Viper":
                return Resources.Load<Sprite>("EnemySprites/WaterSnake");            
            case "Frost Hawk":
                return Resources.Load<Sprite>("EnemySprites/Frost Hawk");            
            case "Sea Drake":
                return Resources.Load<Sprite>("EnemySprites/Water Drake");            
    

        }

        // Any name without a case gets the Wolf art rather than null, so a misspelt name still
        // shows a sprite.
        return Resources.Load<Sprite>("EnemySprites/Wolf");
    }

    /// <summary>
    /// Second-frame paths, which mostly add a _2 suffix to the first-frame path; Pumpkin and Squash
    /// use their own numbering instead. The cases must stay in step with EnemySprite, because both
    /// are loaded into the same cache entry.
    /// </summary>
    private static Sprite EnemySprite2(string name)
    {
        switch (name)
        {
            case "Wolf":
                return Resources.Load<Sprite>("EnemySprites/Wolf_2");
            case "Ent":
                return Resources.Load<Sprite>("EnemySprites/Ent_2");
            case "Troll":
                return Resources.Load<Sprite>("EnemySprites/Troll_2");
            case "Bear":
                return Resources.Load<Sprite>("EnemySprites/Bear_2");
            case "Cyclops":
                return Resources.Load<Sprite>("EnemySprites/Cyclops_2");
            case "Graveyard Troll":
                return Resources.Load<Sprite>("EnemySprites/GraveyardTroll_2");

            case "Serpent":
                return Resources.Load<Sprite>("EnemySprites/Snake2_2");
            case "Skeleton":
                return Resources.Load<Sprite>("EnemySprites/Skeleton_2");
            case "Lich":
                return Resources.Load<Sprite>("EnemySprites/Lich_2");

            case "Goblin":
                return Resources.Load<Sprite>("EnemySprites/Goblin_2");
            case "Death Beast":
                return Resources.Load<Sprite>("EnemySprites/DeathBeast_2");
            
            case "Cave Viper":
                return Resources.Load<Sprite>("EnemySprites/Snake2_2");
            case "Cave Bat":
                return Resources.Load<Sprite>("EnemySprites/Bat1_2");
            
            case "Drillbot":
                return Resources.Load<Sprite>("EnemySprites/Robot1_2");
            case "MK-III":
                return Resources.Load<Sprite>("EnemySprites/Robot2_2");
            case "MK-IV":
                return Resources.Load<Sprite>("EnemySprites/Robot3_2");

            case "Elf":
                return Resources.Load<Sprite>("EnemySprites/Elf_2");
            case "Mushroom Troll":
                return Resources.Load<Sprite>("EnemySprites/MushroomTroll_2");
            case "Ogre":
                return Resources.Load<Sprite>("EnemySprites/Ogre_2");

            case "Firehawk":
                return Resources.Load<Sprite>("EnemySprites/FireHawk_2");
            case "Firax Ram":
                return Resources.Load<Sprite>("EnemySprites/FiraxRam_2");
            case "Malus":
                return Resources.Load<Sprite>("EnemySprites/Malus_2");
            case "Fire Crab":
                return Resources.Load<Sprite>("EnemySprites/FireCrab_2");

            case "Dragon":
                return Resources.Load<Sprite>("EnemySprites/Dragon_2");   

            case "Pumpkin":
                return Resources.Load<Sprite>("EnemySprites/PumpkinEnemy2");
            case "Squash":
                return Resources.Load<Sprite>("EnemySprites/squashenemy2");           
            case "Santa":
                return Resources.Load<Sprite>("EnemySprites/Santa_2");
            case "Mrs. Clause":
                return Resources.Load<Sprite>("EnemySprites/MrsClause_2");

            case "Water Crab":
                return Resources.Load<Sprite>("EnemySprites/WaterCrab_2");            
            case "Sea Viper":
                return Resources.Load<Sprite>("EnemySprites/WaterSnake_2");            
            case "Frost Hawk":
                return Resources.Load<Sprite>("EnemySprites/Frost Hawk_2");            
            case "Sea Drake":
                return Resources.Load<Sprite>("EnemySprites/Water Drake_2");            
                
        }

        // This fallback pairs with the Wolf fallback in EnemySprite, so an unknown name gets a
        // matching pair of frames.
        return Resources.Load<Sprite>("EnemySprites/Wolf_2");
    }
    
    /// <summary>
    /// Picks and configures one mini boss. Seasonal timeline overrides come first, then the area 17
    /// remap, then a per-area table. In most areas the level decides between a fixed hundred-level
    /// boss and a coin flip of two names. An area with no branch, such as 2 or 3, calls SetData
    /// nowhere, so e is left as it was.
    /// </summary>
    public static void SetMiniBoss(EnemyScript e, int area, int level, int subLevel)
    {
        // The timeline overrides are bypassed on Level.level 18, so that stage always uses its
        // area table below.
        if (Level.level != 18)
        {
            // Timeline 1000 is tested before 1001. If both are active, only the first takes effect
            // because of the return.
            if (AlternateTimeline.HasTimeline(1000))
            {
                // About 80% Pumpkin and otherwise Squash. Both keep the caller's level and
                // subLevel unchanged, with no area remap.
                if (PrimaryData.Rand.NextDouble() < 0.8)
                {
                    SetData(e, "Pumpkin", level, subLevel, true, false);
                }
                else
                {
                    SetData(e, "Squash", level, subLevel, true, false);
                }

                // The early return skips the area remap and the tables, so a timeline mini boss
                // never uses an area-specific name.
                return;
            }
            else if (AlternateTimeline.HasTimeline(1001))
            {
                if (PrimaryData.Rand.NextDouble() < 0.8)
                {
                    SetData(e, "Santa", level, subLevel, true, false);
                }
                else
                {
                    SetData(e, "Mrs. Clause", level, subLevel, true, false);
                }
                return;
            }
        }
        
        
        // Area 17 has no names of its own. It borrows one of six areas, chosen from the level, and
        // then triples the level. SetRandomEnemyGroup repeats this same block, so the two copies
        // must be kept in step.
        if (area == 17)
        {
            // Steps through areas every ten levels within a cycle of 60. For level 5: (5+9)%60 =
            // 14, 14/10 = 1, so area 1. For level 50: 59/10 = 5, so area 13. For level 51: 60%60 =
            // 0, so the result is 0. For non-negative levels the formula gives only 0 to 5.
            int randcheck = ((level+9) % 60)/10;
            // Only a result of 0 reaches the random pick for non-negative levels. Area 16, mapped
            // from 6, is therefore reachable only through this fallback.
            if (randcheck < 1 || randcheck  > 6)
            {
                // Adding 1 keeps the pick away from 0. A 0 would fall into the empty default case
                // and leave area at 17, which no branch below handles.
                randcheck = PrimaryData.Rand.Next(6)+1;
            }
            switch (randcheck)
            {
                case 1:
                    area = 1;
                    break;
                case 2:
                    area = 4;
                    break;
                case 3:
                    area = 7;
                    break;
                case 4:
                    area = 10;
                    break;
                case 5:
                    area = 13;
                    break;
                case 6:
                    area = 16;
                    break;
                default:
                    break;
            } 

            // Tripling happens after the remap. Every later test, including the hundred-level
            // check and SetData itself, sees the scaled value; for example, level 40 becomes 120.
            level *= 3;
        }

        // The hundred-level test measures the level from Level.LevelAddition(). With an addition
        // of 0, levels 100, 200 and so on give the Cyclops; any other level flips between Bear and
        // Ent.
        if (area == 1)
        {
            if ((level - Level.LevelAddition()) % 100 == 0)
            {
                SetData(e, "Cyclops", level, subLevel, true, false);
            }
            else
            {
                switch (PrimaryData.Rand.Next(2))
                {
                    case 0:
                        SetData(e, "Bear", level, subLevel, true, false);
                        break;

                    case 1:
                        SetData(e, "Ent", level, subLevel, true, false);
                        break;
                }
            }
        }
        else if (area == 4)
        {
            // Same pattern as area 1, with Death Beast as the hundred-level boss and Lich or
            // Serpent otherwise.
            if ((level - Level.LevelAddition()) % 100 == 0)
            {
                SetData(e, "Death Beast", level, subLevel, true, false);
            }
            else
            {
                switch (PrimaryData.Rand.Next(2))
                {
                    case 0:
                        SetData(e, "Lich", level, subLevel, true, false);
                        break;

                    case 1:
                        SetData(e, "Serpent", level, subLevel, true, false);
                        break;
                }
            }
        }
        else if (area == 7)
        {
            // Same pattern, with MK-IV on hundred levels and MK-III or Cave Bat otherwise.
            if ((level - Level.LevelAddition()) % 100 == 0)
            {
                SetData(e, "MK-IV", level, subLevel, true, false);
            }
            else
            {
                switch (PrimaryData.Rand.Next(2))
                {
                    case 0:
                        SetData(e, "MK-III", level, subLevel, true, false);
                        break;

                    case 1:
                        SetData(e, "Cave Bat", level, subLevel, true, false);
                        break;
                }
            }
        }
        else if (area == 10)
        {
            // Same pattern, with Ogre on hundred levels and Goblin or Mushroom Troll otherwise.
            if ((level - Level.LevelAddition()) % 100 == 0)
            {
                SetData(e, "Ogre", level, subLevel, true, false);
            }
            else
            {
                switch (PrimaryData.Rand.Next(2))
                {
                    case 0:
                        SetData(e, "Goblin", level, subLevel, true, false);
                        break;

                    case 1:
                        SetData(e, "Mushroom Troll", level, subLevel, true, false);
                        break;
                }
            }
        }
        else if (area == 13)
        {
            // Areas 13 and 16 share Malus as the hundred-level boss. Only their two random names
            // differ.
            if ((level - Level.LevelAddition()) % 100 == 0)
            {
                SetData(e, "Malus", level, subLevel, true, false);
            }
            else
            {
                switch (PrimaryData.Rand.Next(2))
                {
                    case 0:
                        SetData(e, "Death Beast", level, subLevel, true, false);
                        break;

                    case 1:
                        SetData(e, "Firax Ram", level, subLevel, true, false);
                        break;
                }
            }
        }
        else if (area == 16)
        {
            if ((level - Level.LevelAddition()) % 100 == 0)
            {
                SetData(e, "Malus", level, subLevel, true, false);
            }
            else
            {
                switch (PrimaryData.Rand.Next(2))
                {
                    case 0:
                        SetData(e, "Fire Crab", level, subLevel, true, false);
                        break;

                    case 1:
                        SetData(e, "Firax Ram", level, subLevel, true, false);
                        break;
                }
            }
        }
        else if (area == 18)
        {
            // Area 18 uses no randomness and no hundred-level boss. The level modulo 3 cycles
            // through three names; for example, level 10 gives 1, which is Sea Viper.
            switch (level % 3)
            {
                case 0:
                    SetData(e, "Water Crab", level, subLevel, true, false);
                    break;

                case 1:
                    SetData(e, "Sea Viper", level, subLevel, true, false);
                    break;

                case 2:
                    SetData(e, "Frost Hawk", level, subLevel, true, false);
                    break;
            }
        }
    }

    /// <summary>
    /// Configures a major boss by area. Areas 1, 4, 7, 10, 13, 16 and 18 pass the caller's
    /// subLevel, while 2, 3, 5, 6, 8, 9, 11, 12, 14 and 15 pass a fixed 10. Each branch sets
    /// isMajorBoss again after SetData. Area 17 and any other unlisted area call SetData nowhere,
    /// but the gem bonus at the end is still checked.
    /// </summary>
    public static void SetMajorBoss(EnemyScript e, int area, int level, int subLevel)
    {
        if (area == 1)
        {
            // The switch has only a case 0 and takes its value from Rand.Next(1), so the single
            // name in the branch is the one that is used.
            switch (PrimaryData.Rand.Next(1))
            {
                case 0:
                    SetData(e, "Cyclops", level, subLevel, false, true);
                    // Setting the flag after SetData matters. SetData clears isMajorBoss on
                    // hundred-level bosses that are not at a totalLevels boundary and turns them
                    // into time-mana rewards; this line restores the flag, while the replaced
                    // timeMana stays.
                    e.isMajorBoss = true;
                    break;
            }
        }
        else if (area == 2)
        {
            SetData(e, "Ent", level, 10, false, true);
            e.isMajorBoss = true;
        }
        else if (area == 3)
        {
            SetData(e, "Troll", level, 10, false, true);
            e.isMajorBoss = true;
        }

        // A separate if chain starts here, but the area values are disjoint, so at most one branch
        // in the whole method runs.
        if (area == 4)
        {
            switch (PrimaryData.Rand.Next(1))
            {
                case 0:
                    SetData(e, "Death Beast", level, subLevel, false, true);
                    e.isMajorBoss = true;
                    break;
            }
        }
        else if (area == 5)
        {
            SetData(e, "Lich", level, 10, false, true);
            e.isMajorBoss = true;
        }
        else if (area == 6)
        {
            SetData(e, "Serpent", level, 10, false, true);
            e.isMajorBoss = true;
        }

        if (area == 7)
        {
            switch (PrimaryData.Rand.Next(1))
            {
                case 0:
                    SetData(e, "MK-IV", level, subLevel, false, true);
                    e.isMajorBoss = true;
                    break;
            }
        }
        else if (area == 8)
        {
            SetData(e, "Drillbot", level, 10, false, true);
            e.isMajorBoss = true;
        }
        else if (area == 9)
        {
            SetData(e, "MK-III", level, 10, false, true);
            e.isMajorBoss = true;
        }

        if (area == 10)
        {
            switch (PrimaryData.Rand.Next(1))
            {
                case 0:
                    SetData(e, "Ogre", level, subLevel, false, true);
                    e.isMajorBoss = true;
                    break;
            }
        }
        else if (area == 11)
        {
            SetData(e, "Elf", level, 10, false, true);
            e.isMajorBoss = true;
        }
        else if (area == 12)
        {
            SetData(e, "Goblin", level, 10, false, true);
            e.isMajorBoss = true;
        }

        if (area == 13)
        {
            switch (PrimaryData.Rand.Next(1))
            {
                case 0:
                    SetData(e, "Malus", level, subLevel, false, true);
                    e.isMajorBoss = true;
                    break;
            }
        }
        else if (area == 14)
        {
            SetData(e, "Firax Ram", level, 10, false, true);
            e.isMajorBoss = true;
        }
        else if (area == 15)
        {
            SetData(e, "Firehawk", level, 10, false, true);
            e.isMajorBoss = true;
        }

        if (area == 16)
        {
            switch (PrimaryData.Rand.Next(1))
            {
                case 0:
                    SetData(e, "Dragon", level, subLevel, false, true);
                    e.isMajorBoss = true;
                    break;
            }
        }
        // Area 18 has one major boss, Sea Drake, which receives the stage's caller-supplied
        // subLevel.
        if (area == 18)
        {
            switch (PrimaryData.Rand.Next(1))
            {
                case 0:
                    SetData(e, "Sea Drake", level, subLevel, false, true);
                    e.isMajorBoss = true;
                    break;
            }
        }
        // Runs only when SetData granted no gems. Names that add gems as major bosses, such as
        // Lich, Elf or Firax Ram, are skipped. Otherwise 1 gem is added, plus a stage bonus from
        // the switch below: Level.level 4 totals 2, 7 totals 3, 10 totals 4, 13 totals 5, 18
        // totals 6, and any other stage totals 1.
        if (AlternateTimeline.HasTimeline(14) && e.gems.IsGreaterThanOrEqualTo(1) == false)
        {
            // AT 14 bosses drop more gems
            e.gems.AddNumber(1);
            switch (Level.level)
            {
                case 4:
                    e.gems.AddNumber(1);
                    break;
                case 7:
                    e.gems.AddNumber(2);
                    break;
                case 10:
                    e.gems.AddNumber(3);
                    break;
                case 13:
                    e.gems.AddNumber(4);
                    break;
                case 18:
                    e.gems.AddNumber(5);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the normal encounter for a battle. It remaps area 17, resets Battle.enemies, turns
    /// subLevel into a tier from 1 to 4, and then picks names by area, level band and tier. Every
    /// pick spawns through a MakeEnemyGroup overload. Areas other than 1, 4, 7, 10, 13 and 16,
    /// after the remap, spawn nothing and leave the list empty.
    /// </summary>
    public static void SetRandomEnemyGroup(int area, int level, int subLevel)
    {
        // This must match the remap in SetMiniBoss: the same formula, the same fallback and the
        // same tripling. Otherwise area 17 battles and mini bosses would be drawn from different
        // areas.
        if (area == 17)
        {
            int randcheck = ((level+9) % 60)/10;
            if (randcheck < 1 || randcheck  > 6)
            {
                randcheck = PrimaryData.Rand.Next(6)+1;
            }
            switch (randcheck)
            {
                case 1:
                    area = 1;
                    break;
                case 2:
                    area = 4;
                    break;
                case 3:
                    area = 7;
                    break;
                case 4:
                    area = 10;
                    break;
                case 5:
                    area = 13;
                    break;
                case 6:
                    area = 16;
                    break;
                default:
                    break;
            } 

            level *= 3;
        }
        
        // A fresh list is created on every call, so the group builders always append to an empty
        // list. Code still holding the old list will not see the new enemies.
        Battle.enemies = new List<EnemyScript>();

        // The tier rises at sub-levels 3, 6 and 9: sub-levels 0 to 2 give 1, 3 to 5 give 2, 6 to 8
        // give 3, and 9 and above give 4. It selects a case and is not the spawn count. For
        // example, tier 1 above level 5 in area 1 spawns two enemies, while tier 4 can spawn a
        // single Bear.
        int numEnemies = 1;
        if (subLevel > 2)
        {
            numEnemies++;
        }

        if (subLevel > 5)
        {
            numEnemies++;
        }

        if (subLevel > 8)
        {
            numEnemies++;
        }

        // Area 1 has level bands below 3, below 6, and 6 and above. With area 17 the tripled level
        // is compared here, so remapped battles land in the later bands sooner.
        if (area == 1)
        {
            if (level < 3)
            {
                switch (numEnemies)
                {
                    case 1:
                        // Tier 1 in the first band has only one option, so no random number is
                        // drawn.
                        MakeEnemyGroup(1, "Troll", level, subLevel);
                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Troll", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Wolf", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Troll", level, subLevel);
                        }
                        else
                        {
                            // The list overload spawns exactly the names given in order, so this
                            // tier-3 pick is a two-enemy Troll and Wolf pair with no level 17
                            // substitution.
                            MakeEnemyGroup(new List<string>() { "Troll", "Wolf" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Troll", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Wolf", level, subLevel);
                        }

                        break;
                }
            }
            else if (level < 6)
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Wolf", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Troll", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Ent", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(2, "Wolf", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Wolf", level, subLevel);
                        }
                        else
                        {
                            // The list holds four names, so this tier-3 pick fills slots 0 to 3 of
                            // the formation.
                            MakeEnemyGroup(new List<string>() { "Troll", "Wolf", "Troll", "Wolf" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Wolf", level, subLevel);
                        }
                        else
                        {
                            // The alternative at the top tier is one Bear instead of four Wolves,
                            // which is why the tier cannot be read as an enemy count.
                            MakeEnemyGroup(1, "Bear", level, subLevel);
                        }

                        break;
                }
            }
            else
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Troll", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(2, "Wolf", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Ent", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Wolf", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Bear", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Ent", level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Ent", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Bear", level, subLevel);
                        }

                        break;
                }
            }
        }
        else if (area == 4)
        {
            // Area 4 bands fall below 13, below 16, and 16 and above. These sit higher than area
            // 1's bands, so the level passed in is not reset per area.
            if (level < 13)
            {
                switch (numEnemies)
                {
                    case 1:
                        MakeEnemyGroup(1, "Skeleton", level, subLevel);
                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Skeleton", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Graveyard Troll", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Serpent", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(new List<string>() { "Skeleton", "Graveyard Troll" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Skeleton", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Graveyard Troll", level, subLevel);
                        }

                        break;
                }
            }
            else if (level < 16)
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Skeleton", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Graveyard Troll", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Skeleton", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(2, "Graveyard Troll", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Graveyard Troll", level, subLevel);
                        }
                        else
                        {
                            // Three enemies with a Serpent in the middle slot, placed at offsets
                            // 0, 158 and -182.
                            MakeEnemyGroup(new List<string>() { "Skeleton", "Serpent", "Skeleton" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Skeleton", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Serpent", level, subLevel);
                        }

                        break;
                }
            }
            else
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Serpent", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Skeleton", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Serpent", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Graveyard Troll", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Lich", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Serpent", level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Skeleton", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Lich", level, subLevel);
                        }

                        break;
                }
            }
        }
        else if (area == 7)
        {
            // Area 7 bands fall below 38, below 43, and 43 and above.
            if (level < 38)
            {
                switch (numEnemies)
                {
                    case 1:
                        MakeEnemyGroup(1, "Drillbot", level, subLevel);
                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Drillbot", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Cave Bat", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Serpent", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(new List<string>() { "Drillbot", "Cave Bat" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Drillbot", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Cave Bat", level, subLevel);
                        }

                        break;
                }
            }
            else if (level < 43)
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Drillbot", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Cave Bat", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Drillbot", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(2, "Cave Bat", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Cave Bat", level, subLevel);
                        }
                        else
                        {
                            // A mixed trio of three different names, which only the list overload
                            // can produce.
                            MakeEnemyGroup(new List<string>() { "Drillbot", "MK-III", "Cave Viper" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Drillbot", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "MK-III", level, subLevel);
                        }

                        break;
                }
            }
            else
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Drillbot", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "MK-III", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Cave Viper", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Cave Bat", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Cave Viper", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "MK-III", level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Drillbot", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Cave Viper", level, subLevel);
                        }

                        break;
                }
            }
        }
        else if (area == 10)
        {
            // Area 10 bands fall below 70, below 77, and 77 and above.
            if (level < 70)
            {
                switch (numEnemies)
                {
                    case 1:
                        MakeEnemyGroup(1, "Goblin", level, subLevel);
                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Goblin", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Elf", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Mushroom Troll", level, subLevel);
                        }
                        else
                        {
                            // Two Elves through the list overload. Unlike a count-based call, this
                            // cannot be swapped to another name on Level.level 17.
                            MakeEnemyGroup(new List<string>() { "Elf", "Elf" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Mushroom Troll", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Goblin", level, subLevel);
                        }

                        break;
                }
            }
            else if (level < 77)
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Goblin", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Mushroom Troll", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Elf", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(2, "Goblin", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Elf", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(new List<string>() { "Goblin", "Mushroom Troll", "Elf" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Elf", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Mushroom Troll", level, subLevel);
                        }

                        break;
                }
            }
            else
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Mushroom Troll", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Elf", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Goblin", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Elf", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Mushroom Troll", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Goblin", level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Goblin", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Elf", level, subLevel);
                        }

                        break;
                }
            }
        }
        else if (area == 13)
        {
            // Area 13 bands fall below 110, below 120, and 120 and above.
            if (level < 110)
            {
                switch (numEnemies)
                {
                    case 1:
                        MakeEnemyGroup(1, "Death Beast", level, subLevel);
                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Death Beast", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Firehawk", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Firax Ram", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(new List<string>() { "Firehawk", "Firehawk" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Firax Ram", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Death Beast", level, subLevel);
                        }

                        break;
                }
            }
            else if (level < 120)
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Death Beast", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Firax Ram", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Firehawk", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(2, "Death Beast", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Firehawk", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(new List<string>() { "Death Beast", "Firax Ram", "Firehawk" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Firehawk", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Firax Ram", level, subLevel);
                        }

                        break;
                }
            }
            else
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Firax Ram", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Firehawk", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Death Beast", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Firehawk", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Firax Ram", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Death Beast", level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Death Beast", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Firehawk", level, subLevel);
                        }

                        break;
                }
            }
        }
        else if (area == 16)
        {
            // Area 16 bands are measured from Level.LevelAddition() rather than fixed values. With
            // an addition of 200, they fall below 210, below 225, and 225 and above.
            if (level < Level.LevelAddition() + 10)
            {
                switch (numEnemies)
                {
                    case 1:
                        MakeEnemyGroup(1, "Firehawk", level, subLevel);
                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Firax Ram", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Firehawk", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Fire Crab", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(new List<string>() { "Firehawk", "Firehawk" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Firax Ram", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Death Beast", level, subLevel);
                        }

                        break;
                }
            }
            else if (level < Level.LevelAddition() + 25)
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(1, "Fire Crab", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(1, "Firax Ram", level, subLevel);
                        }


                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Firehawk", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(2, "Death Beast", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Firehawk", level, subLevel);
                        }
                        else
                        {
                            // A Fire Crab pair around a Death Beast in the centre slot. Fire Crabs
                            // also gain element resistances in SetData.
                            MakeEnemyGroup(new List<string>() { "Fire Crab", "Death Beast", "Fire Crab" }, level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Firehawk", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Firax Ram", level, subLevel);
                        }

                        break;
                }
            }
            else
            {
                switch (numEnemies)
                {
                    case 1:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Firax Ram", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(3, "Firehawk", level, subLevel);
                        }

                        break;

                    case 2:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(3, "Death Beast", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Fire Crab", level, subLevel);
                        }

                        break;

                    case 3:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(2, "Fire Crab", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Death Beast", level, subLevel);
                        }

                        break;

                    case 4:
                        if (PrimaryData.Rand.NextDouble() < 0.5)
                        {
                            MakeEnemyGroup(4, "Fire Crab", level, subLevel);
                        }
                        else
                        {
                            MakeEnemyGroup(4, "Firehawk", level, subLevel);
                        }

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Spawns one enemy per listed name, in list order, and places each in a formation slot by
    /// index. Each instance is configured through SetData as a normal enemy, with both boss flags
    /// false, then added to Battle.enemies and parented under EnemyPanel.
    /// </summary>
    private static void MakeEnemyGroup(List<string> names, int level, int subLevel)
    {
        for (int i = 0; i < names.Count; i++)
        {
            // Formation slots: 0 is the centre, 1 the right, 2 the left, and 3 and 4 a lower row
            // at -61. Any index from 5 up matches no case and keeps the default zero vector,
            // stacking on the centre slot; the calls shown never pass more than four names.
            var enemyOffset = new Vector2();
            switch (i)
            {
                case 0:
                    enemyOffset = new Vector2(0, 0);

                    break;

                case 1:
                    enemyOffset = new Vector2(158f, 0);

                    break;

                case 2:
                    enemyOffset = new Vector2(-182f, 0);

                    break;

                case 3:
                    enemyOffset = new Vector2(-84f, -61f);

                    break;

                case 4:
                    enemyOffset = new Vector2(84f, -61f);

                    break;
            }
            
            // The prefab is loaded on first use and kept in PrimaryData.enemyPrefabObject, so
            // later spawns skip Resources.
            if (PrimaryData.enemyPrefabObject == null)
            {
                PrimaryData.enemyPrefabObject = (GameObject)Resources.Load ("EnemySprites/EnemyPrefabBasic");
            }
            // The offset is given as a world position, but the SetParent call below passes false
            // for worldPositionStays. The same numbers therefore become the local position inside
            // EnemyPanel.
            var enemy = UnityEngine.Object.Instantiate (PrimaryData.enemyPrefabObject, enemyOffset, Quaternion.Euler (0, 0, 0));
            // SetData runs before parenting. It only reaches the prefab's own children (Image,
            // Image2 and TextName) and its RectTransform, so it does not need the panel.
            SetData (enemy.transform.GetComponent<EnemyScript>(), names [i], level, subLevel, false, false);
            // Appends to the list that SetRandomEnemyGroup has just created. Calling this method
            // without that reset would add to whatever list is current.
            Battle.enemies.Add (enemy.transform.GetComponent<EnemyScript>());
            // GameObject.Find runs once per enemy and returns only active objects, so the
            // EnemyPanel object must be active when enemies are spawned.
            enemy.transform.SetParent (GameObject.Find ("EnemyPanel").transform, false);
        }
    }

    /// <summary>
    /// Spawns count copies of one name into the same formation slots as the list overload. On
    /// Level.level 17 the name may first be replaced by one of five dungeon enemies.
    /// </summary>
    private static void MakeEnemyGroup(int count, string name, int level, int subLevel)
    {
        // The roll happens once, before the loop, so every enemy of this call shares the
        // substituted name. The chance is per call rather than per spawned enemy.
        if (Level.level == 17 && PrimaryData.Rand.NextDouble() < 0.2)
        {
            // 20% chance per enemy generated for a random dungeon enemy to phase into this field
            switch (PrimaryData.Rand.Next (5))
            {
            case 0:
                name = "Firehawk";
                break;
            case 1:
                name = "Serpent";
                break;
            case 2:
                name = "Lich";
                break;
            case 3:
                name = "Ent";
                break;
            
            
            case 4:
                name = "Mushroom Troll";
                break;
            }
        }
        // A count of 0 or less spawns nothing. Counts above 5 would stack extra enemies on the
        // centre slot.
        for (int i = 0; i < count; i++)
        {
            var enemyOffset = new Vector2();
            switch (i)
            {
                case 0:
                    enemyOffset = new Vector2(0, 0);

                    break;

                case 1:
                    enemyOffset = new Vector2(158f, 0);

                    break;

                case 2:
                    enemyOffset = new Vector2(-182f, 0);

                    break;

                case 3:
                    enemyOffset = new Vector2(-84f, -61f);

                    break;

                case 4:
                    enemyOffset = new Vector2(84f, -61f);

                    break;
            }

            if (PrimaryData.enemyPrefabObject == null)
            {
                PrimaryData.enemyPrefabObject = (GameObject)Resources.Load("EnemySprites/EnemyPrefabBasic");
            }
            var enemy = UnityEngine.Object.Instantiate (PrimaryData.enemyPrefabObject, enemyOffset, Quaternion.Euler (0, 0, 0));
            SetData(enemy.transform.GetComponent<EnemyScript>(), name, level, subLevel, false, false);
            Battle.enemies.Add(enemy.transform.GetComponent<EnemyScript>());
            enemy.transform.SetParent(GameObject.Find("EnemyPanel").transform, false);
        }
    }

    /// <summary>
    /// Fills e for one name. It resets the reward counters, sets sprites, writes base stats from
    /// the name's case, and then applies fixed scaling in order. The order is: the level curve,
    /// mini or major boss adjustments, dimension warp or the level 17 scaling, the per-stage
    /// multiplier, boss multipliers, the timeline 1 bonus, hero-based reductions, the gold
    /// multiplier, and finally the label, health and element setup with hundred-level boss
    /// conversion. An unlisted name matches no case, so stats keep earlier values while the Wolf
    /// sprites are shown.
    /// </summary>
    public static void SetData(EnemyScript e, string enemyName, int level, int subLevel, bool miniBoss, bool majorBoss)
    {
        // These three counters are rebuilt from zero on each call, so the AddNumber bonuses below
        // never stack on a previous configuration of the same object.
        e.timeMana = new IdleNumber(0);
        e.gems = new IdleNumber(0);
        e.ascensionTokens = new IdleNumber(0);

        // Sprite assignment expects child objects named Image and Image2 under the enemy. The
        // first getter loads and caches both frames, and the second reads from the cache.
        if (e.gameObject != null)
        {
            e.gameObject.transform.Find("Image").transform.GetComponent<Image>().sprite = GetEnemySprite(enemyName);
            e.gameObject.transform.Find("Image2").transform.GetComponent<Image>().sprite = GetEnemySprite2(enemyName);
        }
        
        // Each case sets level, attack range, element, gold, agility, XP and health from linear
        // formulas in level. A boss block then scales the rewards and size. Health and attack here
        // are only bases, because the later multipliers raise them much further.
        switch (enemyName)
        {
            // Worked example for a level 10 Wolf, using integer division: minAttack is 1+10/2 = 6,
            // maxAttack is 1+30/4 = 8, xpReward is 3+40/7 = 8, and maxHealth is 60 before any
            // scaling.
            case "Wolf":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(1 + level / 2);
                e.maxAttack = new IdleNumber(1 + ((level * 3) / 4));
                e.SetElement (7);
                // Gold is 3 times the level plus a random bonus bounded by Rand.Next of
                // (5*level/10)+1, using integer arithmetic. At level 10 the bound is Next(6), on
                // top of a base of 30.
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                // eAgility grows faster than linearly in level, and the rate is a per-name factor.
                // A level 10 Wolf gets about 3.2 × 10.33, or roughly 33.
                e.Agility = eAgility(level, 3.2f);
                e.xpReward = 3 + ((level * 4) / 7);
                e.maxHealth = new IdleNumber (6 * level);

                // Mini and major bosses of this kind get 4 times the XP and gold and a larger
                // sprite. Wolf sets no size for normal enemies, so a normal Wolf keeps its current
                // size.
                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (265f, 265f));
                }
                break;

            // Ent uses fractional coefficients. At level 10 the attack range is 3.5 to 7.6 and
            // health is 110.
            case "Ent":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(1 + (0.25 * level));
                e.maxAttack = new IdleNumber(1 + (0.66 * level));
                e.SetElement (7);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 1.5f);
                e.xpReward = 4 + ((level * 4) / 7);
                e.SetESize(new Vector2 (230f, 230f));
                e.maxHealth = new IdleNumber (11 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));

                    // A major-boss Ent pays 10 gems before the first rebirth and 3 afterwards.
                    // Either way the gems are above zero, so the extra gem block in SetMajorBoss
                    // is skipped.
                    if (majorBoss)
                    {
                        if (PrimaryData.timesRebirthed < 1)
                        {
                            e.gems.AddNumber(10);
                        }
                        else
                        {
                            e.gems.AddNumber(3);
                        }
                    }
                }


                break;

            // Troll bosses also double minAttack. Major Trolls double XP again, for 8 times the
            // base, and add 25 time mana.
            case "Troll":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(1 + (level / 4));
                e.maxAttack = new IdleNumber(1 + ((level * 3) / 4));
                e.SetElement (1);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 2.35f);
                e.xpReward = 2 + (level / 3);
                e.maxHealth = new IdleNumber (6 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));
                    e.minAttack.MultiplyBy(2);
                    if (majorBoss)
                    {
                        e.xpReward *= 2;
                        e.timeMana.AddNumber(25);
                    }
                }

                break;

            // The normal size of 260 is overwritten with 270 for bosses, so only non-boss Bears
            // show the smaller size.
            case "Bear":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(2 + (level * 0.55));
                e.maxAttack = new IdleNumber(2 + ((1.25) * level));
                e.SetElement (7);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 2.45f);
                e.SetESize(new Vector2 (260f, 260f));
                e.xpReward = 4 + ((level * 3) / 5);
                e.maxHealth = new IdleNumber (10 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));
                }

                break;

            // Cyclops bosses get 10 times the XP and gold. A hundred-level Cyclops adds 25 time
            // mana, and a major one adds 75 more, so a major boss on a hundred level starts at 100
            // before later conversion.
            case "Cyclops":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(1.25 * level);
                e.maxAttack = new IdleNumber(2 * level);
                e.SetElement (7);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 2.9f);
                e.SetESize(new Vector2 (210f, 210f));
                e.xpReward = 4 + ((level * 3) / 5);
                e.maxHealth = new IdleNumber (13 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 10;
                    e.gold.MultiplyBy(10);
                    e.SetESize(new Vector2 (270f, 270f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(25);
                    }

                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(75);
                    }
                }

                break;

            // Graveyard Troll mixes integer and fractional terms. level/4 is integer division, so
            // level 10 gives a minAttack of 10+2 = 12, while health of 8.5 × level stays
            // fractional.
            case "Graveyard Troll":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((level) + (level / 4));
                e.maxAttack = new IdleNumber((2 * level) + (level / 4));
                e.SetElement (3);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 2.5f);
                e.xpReward = 3 + ((level * 4) / 7);
                e.maxHealth = new IdleNumber (8.5 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (265f, 265f));
                }
                break;

            // Serpent's minAttack is simply twice the level. Only a major Serpent adds time mana,
            // 100 of it.
            case "Serpent":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(level + level);
                e.maxAttack = new IdleNumber((2.75) * level);
                e.SetElement (7);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 3.4f);
                e.xpReward = 4 + ((level * 4) / 7);
                e.SetESize(new Vector2 (150f, 150f));
                e.maxHealth = new IdleNumber (13 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));
                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(100);
                    }
                }

                break;

            // Like the Troll, a major Skeleton doubles XP again and adds 75 time mana. A mini-boss
            // Skeleton gets only the 4-times reward.
            case "Skeleton":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((1.5) * level);
                e.maxAttack = new IdleNumber((2) * level);
                e.SetElement (3);
                e.SetESize(new Vector2 (170f, 170f));
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 2.3f);
                e.xpReward = 2 + (level / 3);
                e.maxHealth = new IdleNumber (9.25 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));
                    if (majorBoss)
                    {
                        e.xpReward *= 2;
                        e.timeMana.AddNumber(75);
                    }
                }

                break;

            // A major Lich adds 5 gems, which makes the extra gem block in SetMajorBoss skip this
            // boss.
            case "Lich":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(2 * level);
                e.maxAttack = new IdleNumber(3 * level);
                e.SetElement (3);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 2.1f);
                e.SetESize(new Vector2 (260f, 260f));
                e.xpReward = 4 + ((level * 3) / 5);
                e.maxHealth = new IdleNumber (10 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(5);
                    }
                }

                break;

            // Death Beast bosses get 10 times the rewards and a size of 330. Time mana is 35 on
            // hundred levels and 100 for majors, and the two add when both apply.
            case "Death Beast":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(3.5 * level);
                e.maxAttack = new IdleNumber(4.5 * level);
                e.SetElement (3);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 2.9f);
                e.SetESize(new Vector2 (260f, 260f));
                e.xpReward = 4 + ((level * 3) / 5);
                e.maxHealth = new IdleNumber (12 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 10;
                    e.gold.MultiplyBy(10);
                    e.SetESize(new Vector2 (330f, 330f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(35);
                    }

                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(100);
                    }
                }

                break;

            // Because of the 4.5 factor the XP formula is fractional. At level 10 it gives 4 +
            // 45/7, about 10.43, rather than a whole number.
            case "Cave Viper":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((2 * level) + level);
                e.maxAttack = new IdleNumber((3 * level) + level);
                e.SetElement (7);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 3.5f);
                e.xpReward = 4 + ((level * 4.5) / 7);
                e.SetESize(new Vector2 (165f, 165f));
                e.maxHealth = new IdleNumber (14 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(6);
                    }
                }

                break;

            // Cave Bat is the fastest of the early names, with an agility rate of 4.75. Its boss
            // size is not square, at 300 by 290.
            case "Cave Bat":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((2.75) * level);
                e.maxAttack = new IdleNumber((4) * level);
                e.SetElement (6);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 4.75f);
                e.xpReward = 4 + ((level * 4.5) / 7);
                e.SetESize(new Vector2 (165f, 165f));
                e.maxHealth = new IdleNumber (11 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (300f, 290f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(6);
                    }
                }

                break;

            // Drillbot's random gold bound uses 5*level/9 + 3, so even at low levels the bonus
            // range is at least 3 wide.
            case "Drillbot":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((4 * level) + level);
                e.maxAttack = new IdleNumber((5.5) * level + level);
                e.SetElement (4);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 9) + 3));
                e.Agility = eAgility(level, 2.3f);
                e.xpReward = 4 + ((level * 4.1) / 7);
                e.SetESize(new Vector2 (170f, 170f));
                e.maxHealth = new IdleNumber (16 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(6);
                    }
                }

                break;

            // MK-III uses the larger 5*level/7 + 3 gold bound and 6/7 of the level for XP, both in
            // integer arithmetic.
            case "MK-III":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((3.75 * level) + level);
                e.maxAttack = new IdleNumber((5) * level + level);
                e.SetElement (4);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 7) + 3));
                e.Agility = eAgility(level, 2.5f);
                e.xpReward = 4 + ((level * 6) / 7);
                e.SetESize(new Vector2 (170f, 170f));
                e.maxHealth = new IdleNumber (15 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));
                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(100);
                    }
                }

                break;

            // MK-IV gets 50 time mana as a hundred-level boss and 250 as a major boss, for 300
            // when both apply.
            case "MK-IV":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(((5 * level) + level));
                e.maxAttack = new IdleNumber((7.5 * level) + level);
                e.SetElement (4);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 7) + 3));
                e.Agility = eAgility(level, 2.5f);
                e.xpReward = 4 + ((level * 6) / 7);
                e.SetESize(new Vector2 (170f, 170f));
                e.maxHealth = new IdleNumber (17 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (270f, 270f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(50);
                    }
                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(250);
                    }
                }

                break;

            // Goblin is the only name in its area whose major version adds time mana, 300, instead
            // of gems.
            case "Goblin":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((5 * level + level));
                e.maxAttack = new IdleNumber((7) * level + level);
                e.SetElement (2);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 3.5f);
                e.SetESize(new Vector2 (165f, 165f));
                e.xpReward = 4 + ((level * 4.5) / 7);
                e.maxHealth = new IdleNumber (12 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (255f, 255f));
                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(300);
                    }
                }

                break;

            // A major Elf adds 7 gems, so SetMajorBoss's extra gem block does not run for it.
            case "Elf":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((5 * level + level));
                e.maxAttack = new IdleNumber((7.5) * level + level);
                e.SetElement (2);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 4.75f);
                e.SetESize(new Vector2 (190f, 185f));
                e.xpReward = 4 + ((level * 4.5) / 7);
                e.maxHealth = new IdleNumber (15 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (255f, 250f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(7);
                    }
                }

                break;

            // Mushroom Troll's minAttack is 5.5 + 0.8, or 6.3 times the level. Its boss size of
            // 220 is smaller than most.
            case "Mushroom Troll":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((5.5 * level) + ((level) * 0.8));
                e.maxAttack = new IdleNumber((7.5) * level + level);
                e.SetElement (2);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 10) + 1));
                e.Agility = eAgility(level, 4.75f);
                e.xpReward = 4 + ((level * 4.5) / 7);
                e.SetESize(new Vector2 (165f, 165f));
                e.maxHealth = new IdleNumber (14.5 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (220f, 220f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(7);
                    }
                }

                break;

            // Ogre has the highest base health of its area, at 24 times the level. Boss time mana
            // is 75 on hundred levels plus 500 for majors.
            case "Ogre":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((6 * level + level));
                e.maxAttack = new IdleNumber((7.75) * level + level);
                e.SetElement (1);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 7) + 3));
                e.Agility = eAgility(level, 2.5f);
                e.xpReward = 4 + ((level * 6) / 7);
                e.SetESize(new Vector2 (250f, 250f));
                e.maxHealth = new IdleNumber (24 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 10;
                    e.gold.MultiplyBy(10);
                    e.SetESize(new Vector2 (320f, 305f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(75);
                    }
                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(500);
                    }
                }

                break;

            // Firehawk's boss size changes only slightly, to 190 by 205. Major Firehawks add 400
            // time mana.
            case "Firehawk":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((6 * level) + level);
                e.maxAttack = new IdleNumber((7.9) * level + level);
                e.SetElement (2);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 7) + 1));
                e.Agility = eAgility(level, 5.25f);
                e.SetESize(new Vector2 (175f, 175f));
                e.xpReward = 4 + ((level * 6.5) / 7);
                e.maxHealth = new IdleNumber (12 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (190f, 205f));
                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(400);
                    }
                }

                break;

            // The 4.4 XP factor keeps xpReward fractional for bosses. A major Firax Ram adds 8
            // gems.
            case "Firax Ram":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((5.5 * level) + level);
                e.maxAttack = new IdleNumber((7.5) * level + level);
                e.SetElement (6);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 7) + 1));
                e.Agility = eAgility(level, 4.5f);
                e.SetESize(new Vector2 (190f, 190f));
                e.xpReward = 4 + ((level * 6.5) / 7);
                e.maxHealth = new IdleNumber (17 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4.4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (240f, 240f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(8);
                    }
                }

                break;

            // Malus bosses have their health replaced by 3000 times the level before the shared
            // scaling, and their XP and gold are multiplied by 20.
            case "Malus":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber((12 * level) + level);
                e.maxAttack = new IdleNumber((16) * level + level);
                e.SetElement (6);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((5 * level / 7) + 3));
                e.Agility = eAgility(level, 3.5f);
                e.xpReward = 4 + (level);
                e.SetESize(new Vector2 (250f, 250f));
                e.maxHealth = new IdleNumber (40 * level);

                if (miniBoss || majorBoss)
                {
                    e.maxHealth = new IdleNumber(3000 * level);
                    e.xpReward *= 20;
                    e.gold.MultiplyBy(20);
                    e.SetESize(new Vector2 (270f, 270f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(80);
                    }
                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(1000);
                    }
                }

                break;

            // Adds four element ids to resistedElements. The list is not cleared in this method,
            // so running SetData again on the same object adds them again. The division by 1
            // leaves XP at 4 + 8 × level.
            case "Fire Crab":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(5 * level + level);
                e.maxAttack = new IdleNumber(7 * level + level);
                e.SetElement (2);
                e.Agility = eAgility(level, 5f);
                e.gold = new IdleNumber(4 * level + PrimaryData.Rand.Next((6 * level / 7) + 1));
                e.xpReward = 4 + ((level * 8) / 1);
                e.SetESize(new Vector2 (190f, 190f));
                e.maxHealth = new IdleNumber (15 * level);
                e.resistedElements.Add(1);
                e.resistedElements.Add(4);
                e.resistedElements.Add(3);
                e.resistedElements.Add(7);
                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4.4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (260f, 260f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(9);
                    }
                }

                break;

            // Same numbers as Fire Crab but without the resistance list, so any resistances
            // already on e are left unchanged.
            case "Water Crab":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(5 * level + level);
                e.maxAttack = new IdleNumber(7 * level + level);
                e.SetElement (2);
                e.Agility = eAgility(level, 5f);
                e.gold = new IdleNumber(4 * level + PrimaryData.Rand.Next((6 * level / 7) + 1));
                e.xpReward = 4 + ((level * 8) / 1);
                e.SetESize(new Vector2 (190f, 190f));
                e.maxHealth = new IdleNumber (15 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4.4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (260f, 260f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(9);
                    }
                }

                break;

            // Identical stats to Water Crab, differing only in name and sprite.
            case "Sea Viper":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(5 * level + level);
                e.maxAttack = new IdleNumber(7 * level + level);
                e.SetElement (2);
                e.Agility = eAgility(level, 5f);
                e.gold = new IdleNumber(4 * level + PrimaryData.Rand.Next((6 * level / 7) + 1));
                e.xpReward = 4 + ((level * 8) / 1);
                e.SetESize(new Vector2 (190f, 190f));
                e.maxHealth = new IdleNumber (15 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4.4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (260f, 260f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(9);
                    }
                }

                break;
                
            // Agility is computed as if the level were three times higher, which makes Frost Hawk
            // far faster than the other names in its group.
            case "Frost Hawk":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(5 * level + level);
                e.maxAttack = new IdleNumber(7 * level + level);
                e.SetElement (2);
                e.Agility = eAgility(level*3, 5f);
                e.gold = new IdleNumber(4 * level + PrimaryData.Rand.Next((6 * level / 7) + 1));
                e.xpReward = 4 + ((level * 8) / 1);
                e.SetESize(new Vector2 (190f, 190f));
                e.maxHealth = new IdleNumber (15 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 4.4;
                    e.gold.MultiplyBy(4);
                    e.SetESize(new Vector2 (260f, 260f));
                    if (majorBoss)
                    {
                        e.gems.AddNumber(9);
                    }
                }

                break;
                
            // Dragon bosses get 50 times the rewards and a wide size of 700 by 360. A major Dragon
            // also has its health replaced by 7000 times the level.
            case "Dragon":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(16.25 * level + level);
                e.maxAttack = new IdleNumber(22.75 * level + level);
                e.SetElement (2);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((10 * level / 7) + 3));
                e.Agility = eAgility(level, 3.5f);
                e.xpReward = 4 + (level * 15);
                e.SetESize(new Vector2 (350f, 175f));
                e.maxHealth = new IdleNumber (50 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 50;
                    e.gold.MultiplyBy(50);
                    e.SetESize(new Vector2 (700f, 360f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(80);
                    }
                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(1500);
                        e.maxHealth = new IdleNumber(7000 * level);
                    }
                }

                break;

            // Sea Drake mirrors Dragon but uses a different element id and more health: 60 times
            // the level base and 10000 times the level for majors.
            case "Sea Drake":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(16.25 * level + level);
                e.maxAttack = new IdleNumber(22.75 * level + level);
                e.SetElement (8);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((10 * level / 7) + 3));
                e.Agility = eAgility(level, 3.5f);
                e.xpReward = 4 + (level * 15);
                e.SetESize(new Vector2 (350f, 175f));
                e.maxHealth = new IdleNumber (60 * level);

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 50;
                    e.gold.MultiplyBy(50);
                    e.SetESize(new Vector2 (700f, 360f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(80);
                    }
                    if (majorBoss)
                    {
                        e.timeMana.AddNumber(1500);
                        e.maxHealth = new IdleNumber(10000 * level);
                    }
                }

                break;

            // Sets a pumpkin reward of 1, which the per-stage switch later multiplies. Its boss
            // block keeps the same size of 240 and has no major-boss branch.
            case "Pumpkin":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(5.5 * level + level);
                e.maxAttack = new IdleNumber(6.5 * level + level);
                e.SetElement (3);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((10 * level / 7) + 3));
                e.Agility = eAgility(level, 3.5f);
                e.xpReward = 4 + (level * 15);
                e.SetESize(new Vector2 (240f, 240f));
                e.maxHealth = new IdleNumber (40 * level);
                e.pumpkins = 1;

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 50;
                    e.gold.MultiplyBy(50);
                    e.SetESize(new Vector2 (240f, 240f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(80);
                    }
                }

                break;

            // Squash uses an agility rate of 10 and a pumpkin reward of 2.
            case "Squash":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(6.5 * level + level);
                e.maxAttack = new IdleNumber(7.5 * level + level);
                e.SetElement (3);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((10 * level / 7) + 3));
                e.Agility = eAgility(level, 10);
                e.xpReward = 4 + (level * 15);
                e.SetESize(new Vector2 (240f, 240f));
                e.maxHealth = new IdleNumber (45 * level);
                e.pumpkins = 2;

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 50;
                    e.gold.MultiplyBy(50);
                    e.SetESize(new Vector2 (240f, 240f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(80);
                    }
                }

                break;

            // Mrs. Clause shares Pumpkin's attack numbers but uses Squash's health of 45 times the
            // level.
            case "Mrs. Clause":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(5.5 * level + level);
                e.maxAttack = new IdleNumber(6.5 * level + level);
                e.SetElement (3);
                e.gold = new IdleNumber(3 * level + PrimaryData.Rand.Next((10 * level / 7) + 3));
                e.Agility = eAgility(level, 3.5f);
                e.xpReward = 4 + (level * 15);
                e.SetESize(new Vector2 (240f, 240f));
                e.maxHealth = new IdleNumber (45 * level);
                e.pumpkins = 1;

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 50;
                    e.gold.MultiplyBy(50);
                    e.SetESize(new Vector2 (240f, 240f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(80);
                    }
                }

                break;

            // Santa is the only name whose base gold uses a fractional factor, 3.5 times the
            // level.
            case "Santa":
                e.enemyLevel = level;
                e.minAttack = new IdleNumber(7.5 * level + level);
                e.maxAttack = new IdleNumber(9.5 * level + level);
                e.SetElement (3);
                e.gold = new IdleNumber(3.5 * level + PrimaryData.Rand.Next((10 * level / 7) + 3));
                e.Agility = eAgility(level, 10);
                e.xpReward = 4 + (level * 15);
                e.SetESize(new Vector2 (240f, 240f));
                e.maxHealth = new IdleNumber (60 * level);
                e.pumpkins = 2;

                if (miniBoss || majorBoss)
                {
                    e.xpReward *= 50;
                    e.gold.MultiplyBy(50);
                    e.SetESize(new Vector2 (240f, 240f));

                    if ((level - Level.LevelAddition()) % 100 == 0)
                    {
                        e.timeMana.AddNumber(80);
                    }
                }

                break;
        }

        // The flags are written after the switch, so they match the arguments even for an unlisted
        // name. The default branch below may still clear isMajorBoss.
        e.isMajorBoss = majorBoss;
        e.isMiniBoss = miniBoss;


        // Both multipliers equal 1.2^(enemyLevel^0.53). enemyLevel 1 gives 1.2, 10 gives about
        // 1.86, and 100 gives about 8.1. For an unlisted name, enemyLevel is whatever was stored
        // before.
        double healthMultiplier = Math.Pow(1.2, Math.Pow(e.enemyLevel, 0.53));
        double attackMultiplier = Math.Pow(1.2, Math.Pow(e.enemyLevel, 0.53));
        
        // Level 0 and 1 enemies are softened. At level 1 the health factor becomes 0.9 and the
        // attack factor about 0.79, and agility drops by a third.
        if (level < 2)
        {
            healthMultiplier *= 0.75;
            attackMultiplier *= 0.66;
            e.Agility.MultiplyBy(0.66);
        }

        // The scaled values are rebuilt as new IdleNumbers from doubles, so any boss-specific
        // base, such as Malus's 3000 times the level, goes through the same curve.
        e.maxHealth = new IdleNumber(e.maxHealth.toDouble() * healthMultiplier);
        e.minAttack = new IdleNumber(e.minAttack.toDouble() * attackMultiplier);
        e.maxAttack = new IdleNumber(e.maxAttack.toDouble() * attackMultiplier);

        // Mini bosses cap poison at 33% of health. When PrimaryData.isTimeManaMiniBoss() is true
        // they also become time-mana mini bosses.
        if (miniBoss)
        {
            e.MaxPoisonPercent = 0.33f;
            // A time-mana mini boss gains 33% health and attack. Its timeMana is then replaced by
            // a value based on dimension warps, discarding any time mana added in the name case.
            if (PrimaryData.isTimeManaMiniBoss() == true)
            {
                e.maxHealth = new IdleNumber(e.maxHealth.toDouble() + (e.maxHealth.toDouble() * 0.33));
                e.minAttack = new IdleNumber(e.minAttack.toDouble() + (e.minAttack.toDouble() * 0.33));
                e.maxAttack = new IdleNumber(e.maxAttack.toDouble() + (e.maxAttack.toDouble() * 0.33));
                // T starts at the warp count and is scaled by stage. With 5 warps on Level.level
                // 10, timeMana becomes 7.5. With 0 warps it is 0 on any stage.
                double T = PrimaryData.timesDimensionWarped;
                if (Level.level == 4)
                {
                    T *= 1.2;
                }
                else if (Level.level == 7)
                {
                    T *= 1.33;
                }
                else if (Level.level == 10)
                {
                    T *= 1.5;
                }
                else if (Level.level == 13)
                {
                    T *= 1.66;
                }
                e.timeMana = new IdleNumber(T);
                e.SetToTimeManaMiniBoss();
            }
        }
        else if (majorBoss)
        {
            // Major bosses cap poison at 20%. Malus and Sea Drake lower the cap further, and Sea
            // Drake's is 3.3%.
            e.MaxPoisonPercent = 0.2f;
            if (enemyName.Contains("Malus"))
            {
                // Malus is a much stronger major boss
                e.MaxPoisonPercent = 0.1f;
            }
            else if (enemyName.Contains("Sea Drake"))
            {
                e.MaxPoisonPercent = 0.033f;
            }
            // This adds on top of any XP doubling in the name case. A major Troll ends at 4 × 2 ×
            // 2.5, or 20 times its base XP, before stage scaling.
            e.xpReward *= 2.5;
        }

        // With at least one dimension warp and any stage but 17, stats grow exponentially in the
        // warp count, and time mana grows linearly.
        if (PrimaryData.timesDimensionWarped > 0 && Level.level != 17)
        {
            // The multiplier is 2^(1.2W − 0.5) for W warps: 1 warp gives about 1.62 and 2 warps
            // about 3.73.
            double mult =  Math.Pow(2, 0.5+ ((PrimaryData.timesDimensionWarped*1.2) - 1));
            e.maxHealth.MultiplyBy(mult);
            e.minAttack.MultiplyBy(mult);
            e.maxAttack.MultiplyBy(mult);
            
            // Time mana grows by 30% per warp. With 2 warps, 100 becomes 160.
            e.timeMana = new IdleNumber(e.timeMana.toDouble() + (e.timeMana.toDouble() * (PrimaryData.timesDimensionWarped*0.3)));
        }
        else if (Level.level == 17 )
        {
            // On Level.level 17 the enemy level stands in for the warp count. level/100 is integer
            // division on ints, so level 250 gives 2 and a multiplier of about 3.73, while levels
            // below 100 give 0 and a multiplier of about 0.71.
            double chal_level =  level/100;
            double mult =  Math.Pow(2, 0.5+ ((chal_level*1.2) - 1));
            e.maxHealth.MultiplyBy(mult);
            e.minAttack.MultiplyBy(mult);
            e.maxAttack.MultiplyBy(mult);
            
            // level/125 is also integer division before the 0.3 factor. Level 250 adds 60% time
            // mana, and levels below 125 add none.
            e.timeMana = new IdleNumber(e.timeMana.toDouble() + (e.timeMana.toDouble() * (level/125*0.3)));
        }

        // Each listed stage scales rewards and stats and then jumps to default with goto, so the
        // boss, hero and label steps run for every stage. Stages not listed go straight to default
        // with no stage scaling.
        switch (Level.level)
        {
            case 4:
                e.gold = new IdleNumber(e.gold.toDouble() * 1.5);
                e.xpReward *= 1.5;
                e.pumpkins *= 2;
                e.maxHealth = new IdleNumber(e.maxHealth.toDouble() * 1.2);
                e.minAttack = new IdleNumber(e.minAttack.toDouble() * 1.2);
                e.maxAttack = new IdleNumber(e.maxAttack.toDouble() * 1.2);
                // Without the goto, stage 4 would skip all the shared setup below, including
                // SetMaxHealth and the name label.
                goto default;
            case 7:
                e.gold = new IdleNumber(e.gold.toDouble() * 2.25);
                e.xpReward *= 2.25;
                e.pumpkins *= 3;
                e.maxHealth = new IdleNumber(e.maxHealth.toDouble() * 1.5);
                e.minAttack = new IdleNumber(e.minAttack.toDouble() * 1.33);
                e.maxAttack = new IdleNumber(e.maxAttack.toDouble() * 1.33);
                goto default;
            case 10:
                e.gold = new IdleNumber(e.gold.toDouble() * 2.75);
                e.xpReward *= 2.75;
                e.pumpkins *= 4;
                e.maxHealth = new IdleNumber(e.maxHealth.toDouble() * 2);
                e.minAttack = new IdleNumber(e.minAttack.toDouble() * 1.5);
                e.maxAttack = new IdleNumber(e.maxAttack.toDouble() * 1.5);
                goto default;
            case 13:
                e.gold = new IdleNumber(e.gold.toDouble() * 3.5);
                e.xpReward *= 3.5;
                e.pumpkins *= 5;
                e.maxHealth = new IdleNumber(e.maxHealth.toDouble() * 3);
                e.minAttack = new IdleNumber(e.minAttack.toDouble() * 2);
                e.maxAttack = new IdleNumber(e.maxAttack.toDouble() * 2);
                goto default;
            case 16:
                e.gold = new IdleNumber(e.gold.toDouble() * 3.75);
                e.xpReward *= 3.75;
                e.pumpkins *= 6;
                e.maxHealth = new IdleNumber(e.maxHealth.toDouble() * 4);
                e.minAttack = new IdleNumber(e.minAttack.toDouble() * 3);
                e.maxAttack = new IdleNumber(e.maxAttack.toDouble() * 3);
                goto default;
            // Stage 18 zeroes gold, XP and pumpkins while still raising difficulty. The later gold
            // multiplier therefore keeps gold at 0.
            case 18:
                e.gold = new IdleNumber(0);
                e.xpReward = 0;
                e.pumpkins = 0;
                e.maxHealth = new IdleNumber(e.maxHealth.toDouble() * 5);
                e.minAttack = new IdleNumber(e.minAttack.toDouble() * 4);
                e.maxAttack = new IdleNumber(e.maxAttack.toDouble() * 4);
                goto default;

            default:
                // Boss multipliers come after the stage multipliers, so they compound. On stage 7
                // a major boss ends with 150 times and a mini boss with 7.5 times the health they
                // had before the stage step.
                if (majorBoss)
                {
                    e.maxHealth = new IdleNumber(e.maxHealth.toDouble() * 100);
                    e.minAttack = new IdleNumber(e.minAttack.toDouble() * 7.5);
                    e.maxAttack = new IdleNumber(e.maxAttack.toDouble() * 7.5);
                }
                else if (miniBoss)
                {
                    e.maxHealth = new IdleNumber(e.maxHealth.toDouble() * 5);
                    e.minAttack = new IdleNumber(e.minAttack.toDouble() * 2);
                    e.maxAttack = new IdleNumber(e.maxAttack.toDouble() * 2);
                }
                // Timeline 1 enlarges the sprite's RectTransform by 55% after SetESize has run. It
                // adds 50% to attack and 250% to health, so health becomes 3.5 times its value.
                // Stage 17 is excluded.
                if (AlternateTimeline.HasTimeline(1) && Level.level != 17)
                {
                    // sizeDelta is multiplied rather than set, so repeated SetData calls on the
                    // same object keep growing it.
                    e.transform.GetComponent<RectTransform>().sizeDelta *= 1.55f;
                    e.minAttack = new IdleNumber(e.minAttack.toDouble() + (e.minAttack.toDouble() * 0.5));
                    e.maxAttack = new IdleNumber(e.maxAttack.toDouble() + (e.maxAttack.toDouble() * 0.5));
                    e.maxHealth = new IdleNumber(e.maxHealth.toDouble() + (e.maxHealth.toDouble() * 2.5));
                }


                // hpN is the product of per-hero factors over AllHeroesList(). For example, two
                // heroes with the base skill give 0.81. It reduces only the two attack values
                // below, not health.
                float hpN = 1;
                for (int i = 0; i < PrimaryData.AllHeroesList().Count; i++)
                {
                    // Contains("Dimensional Manipulation") also matches the II and III skill
                    // names, so the II test leaves out III. A hero with III gets 0.9 * 0.1 = 0.09. Class
                    // 18 and the base skill share one check, so such a hero is still reduced only
                    // once by it.
                    if (PrimaryData.AllHeroesList() [i].classNum == 18 || PrimaryData.AllHeroesList()[i].GemSkillName().Contains("Dimensional Manipulation"))
                    {
                        hpN *= 0.9f;
                    }
                    if (PrimaryData.AllHeroesList()[i].GemSkillName().Contains("Dimensional Manipulation II") && !PrimaryData.AllHeroesList()[i].GemSkillName().Contains("Dimensional Manipulation III"))
                    {
                        hpN *= 0.5f;
                    }
                    if (PrimaryData.AllHeroesList()[i].GemSkillName().Contains("Dimensional Manipulation III"))
                    {
                        hpN *= 0.1f;
                    }
                }

                // The floor of 1 keeps attack positive even when several reductions stack.
                if (hpN != 1)
                {
                    e.minAttack = new IdleNumber(Math.Max(1, e.minAttack.toDouble() * hpN));
                    e.maxAttack = new IdleNumber(Math.Max(1, e.maxAttack.toDouble() * hpN));
                }

                // This uses HeroList() rather than AllHeroesList(). Each hero with the named
                // passive multiplies the factor by 0.9, so two heroes give 0.81.
                float attackN = 1;
                for (int i = 0; i < PrimaryData.HeroList().Count; i++)
                {
                    if (PrimaryData.HeroList() [i].HasPassive("Undead, Spooky"))
                    {
                        attackN *= 0.9f;
                    }
                }

                // Unlike hpN, this factor also lowers health and agility, each floored at 1.
                if (attackN != 1)
                {                    
                    e.minAttack = new IdleNumber(Math.Max(1, e.minAttack.toDouble() * attackN));
                    e.maxAttack = new IdleNumber(Math.Max(1, e.maxAttack.toDouble() * attackN));
                    e.maxHealth = new IdleNumber(Math.Max(1, e.maxHealth.toDouble() * attackN));
                    e.Agility = new IdleNumber(Math.Max(1, e.Agility.toDouble() * attackN));
                }

                // The gold multiplier is applied last, on top of stage scaling. A stage 18 gold of
                // 0 stays 0.
                e.gold = new IdleNumber(e.gold.toDouble() * PrimaryData.GoldMultiplier());
                e.name = enemyName;
                // The label shows the name and enemyLevel, for example "Wolf, Lv. 10". It needs a
                // child named TextName under the enemy.
                e.transform.Find("TextName").transform.GetComponent<Text>().text = e.name + ", Lv. " + e.enemyLevel;
                // SetMaxHealth receives the fully scaled maxHealth, so this must stay after every
                // multiplier above.
                e.SetMaxHealth (level, subLevel, e.maxHealth);
                // Reapplies the element that the name case stored. It runs after the timeline and
                // size changes.
                e.SetElement(e.element.trait);
                
                // A major boss on a hundred level measured from LevelAddition() stops counting as
                // a major boss, unless that level is also a multiple of Level.totalLevels. Its
                // timeMana is replaced by a stage factor times the number of hundreds.
                // SetMajorBoss then sets the flag back to true but keeps this time mana.
                if (e.isMajorBoss && (level - Level.LevelAddition()) % 100 == 0 && (level- Level.LevelAddition()) % Level.totalLevels != 0)
                {
                    e.isMajorBoss = false;
                    float multmiplier = 1;
                    switch (Level.level)
                    {
                        case 0:
                            multmiplier = 0.75f;
                            break;
                        case 4:
                            multmiplier = 1.1f;
                            break;
                        case 7:
                            multmiplier = 1.4f;
                            break;
                        case 10:
                            multmiplier = 1.75f;
                            break;
                        case 13:
                            multmiplier = 2f;
                            break;
                        case 18:
                            multmiplier = 0;
                            break;
                    }
                    // The hundreds count is integer division. With an offset level of 300 on
                    // Level.level 7, timeMana becomes 1.4 × 3 = 4.2. Stage 18 gives 0, and stages
                    // not listed use a factor of 1.
                    e.timeMana = new IdleNumber(multmiplier*((level - Level.LevelAddition()) / 100));
                }
                else if (e.isMajorBoss && Level.level == 13  && (level - Level.LevelAddition()) % Level.totalLevels == 0)
                {
                    // On Level.level 13, a major boss at a totalLevels boundary grants ascension
                    // tokens. It grants 3 when the warp count has reached one below the highest
                    // dimension and the Boss5 story has not been shown, and 1 otherwise.
                    if (PrimaryData.timesDimensionWarped >= PrimaryData.highestDimension-1 && StoryScript.Boss5StoryShown == false)
                    {
                        e.ascensionTokens.AddNumber(3);
                    }
                    else
                    {
                        e.ascensionTokens.AddNumber(1);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Agility is rate × 2.5 × 1.5^((level − 0.25)^0.55). Level 1 gives about 3.53 times the rate
    /// and level 100 about 409 times. At level 0 the inner base is negative, so Math.Pow returns
    /// NaN.
    /// </summary>
    private static IdleNumber eAgility(int level, float rate)
    {
        double AV =  2.5 * Math.Pow(1.5, Math.Pow(level - 0.25, 0.55));
        return new IdleNumber (rate * AV);
    }
}
