/*
 * Instantiates the basic enemy prefab once for each level from `from` to `to` inclusive, filled in
 * by EnemyData.SetData. It logs the HP, attack range and gold, then destroys the enemy.
 */
using UnityEngine;

/// <summary>
/// Debug only (PrimaryData.ANALYSIS_MODE): logs an enemy's stats across a range of levels.
/// </summary>
public class StatAnalysis
{
    string enemyName;
    bool majorBoss;

    public StatAnalysis(string enemyName, bool b)
    {
        this.enemyName = enemyName;
        // b is passed on to SetData as the major-boss flag.
        majorBoss = b;
    }

    public void GetEnemyStats(int from, int to, int step)
    {
        GameObject prefab = (GameObject)Resources.Load("EnemySprites/EnemyPrefabBasic");
        // For example, from 1, to 10 and step 5 log levels 1 and 6.
        for (int level = from; level <= to; level += step)
        {
            GameObject enemyObject = Object.Instantiate(prefab);
            EnemyScript e = enemyObject.GetComponent<EnemyScript>();
            EnemyData.SetData(e, enemyName, level, 1, false, majorBoss);
            Debug.Log(enemyName + " Lv. " + level + ": HP " + e.maxHealth.StringVersionC() + ", Attack " + e.minAttack.StringVersionC() + "-" + e.maxAttack.StringVersionC() + ", Gold " + e.gold.StringVersionC());
            Object.Destroy(enemyObject);
        }
    }
}
