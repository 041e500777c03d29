/*
 * Runs one spawned Dimensional Wizard reward. Start picks a reward kind, not repeating one until
 * all four have come up. Tap grants that reward once and plays the click animation, and Update
 * removes the wizard if it is left untapped for 5.5 seconds.
 */
using UnityEngine;

public class DWPrefabScript : MonoBehaviour {


	bool tapped = false;
	bool exiting = false;
	float seconds = 0f;
	public static float SecondsSinceDW = 0f;
	/// <summary>
	/// Shared by all instances: marks which of the four reward kinds were drawn in the current
	/// cycle, indexed by kind minus one.
	/// </summary>
	static bool[] taken = new bool[4];

	const int GP = 1;
	const int TM = 2;
	const int FREE_GEM = 3;
	const int AD_GEMS = 4;
	int rewardType = 0;


	public void Tap()
	{
		if (tapped == true)
			return;

		tapped = true;

		switch (rewardType)
		{
			case GP:
				IdleNumber n = new IdleNumber(PrimaryData.DWGold * TempleTimeScript.StatueGoldMultiplier(PrimaryData.StatueLevelGold));
				PrimaryData.AddBattleGold(n);
				TextScript.ShowTempLabelOnBottom("Dimensional Wizard grants " + n.StringVersionC() + " GP!", 2.5f);
				break;
			case TM:
				// Example: two warps and a multiplier of 1 give 3 + 2 * 3 = 9 mana, which becomes
				// 11.97 on level 7.
				double mana  = 3.0 + (1.0 * PrimaryData.timesDimensionWarped * 3.0 * TempleTimeScript.TMMultiplier(PrimaryData.StatueLevelGPM));

				if (Level.level == 4)
					mana *= 1.2;
				else if (Level.level == 7)
					mana *= 1.33;
				else if (Level.level == 10)
					mana *= 1.5;
				else if (Level.level == 13)
					mana *= 1.66;

					
				IdleNumber m = new IdleNumber(mana);
				PrimaryData._currentRunTimeMana.AddNumber(m);
                PrimaryData.SetResourceText();
				TextScript.ShowTempLabelOnBottom("Dimensional Wizard grants " + m.StringVersionC() + " Time Mana!", 2.5f);
				break;
			case FREE_GEM:
				PrimaryData.AddBattleGems(new IdleNumber(1));
				TextScript.ShowTempLabelOnBottom("Dimensional Wizard grants 1 free Gem!", 2.5f);
				break;
			case AD_GEMS:
				AdConfirmScript.AddPrefab("DWGems", PrimaryData.instance.transform);
				break;
		}


		transform.GetComponent<Animator>().SetTrigger("Click");
		Destroy(gameObject, 1.95f);
	}			
		
	// Use this for initialization
	void Start () {

		// Once every kind is drawn the cycle restarts, which also guarantees that the loop below
		// finds a free kind and ends.
		if (taken[0] && taken[1] && taken[2] && taken[3])
		{
			for (int i = 0; i < 4; ++i)
				taken[i] = false; 
		}

		bool finished = false;
		while (finished == false)
		{
			// For example, with kinds 1 and 3 already taken, draws repeat until 2 or 4 comes up.
			rewardType = PrimaryData.Rand.Next(4) + 1;
						
			if (taken[rewardType - 1] == true)
				continue;

			taken[rewardType-1] = true;
			finished = true;
		}

		// The downgrades happen after marking, so the drawn kind stays used even when a different
		// reward is given.
		if (rewardType == AD_GEMS && !AdScript.AdReady())
			rewardType = FREE_GEM;

		if (PrimaryData.timesRebirthed < 1 && rewardType == TM)
			rewardType = GP;


		SecondsSinceDW = 0f;

	}
	
	// Update is called once per frame
	void Update () {

		seconds += Time.deltaTime;

		if (exiting == false && tapped == false && seconds >= 5.5f)
		{
			exiting = true;
			transform.GetComponent<Animator>().SetTrigger("Exit");
			Destroy(gameObject, .95f);
		}
	
	}
}
