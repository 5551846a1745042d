/*
 * Chooses, grants and displays reward cards. GetRandomReward draws a weighted entry from a static
 * table. A theme entry becomes a random unowned, priced item or falls back to coins, and coin
 * amounts are scaled. RedeemChestReward applies a reward to coins or owned items, persists it and
 * publishes an unseen-item event. Each card instance is set up through Init and then shows its
 * front or back face depending on which way it faces the camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardCardController : MonoBehaviour
{
	public enum RewardType
	{
		Coins = 0,
		Backdrop = 1,
		CardFace = 2,
		CardBack = 3,
	}

	public class Reward : ICloneable
	{
		public RewardType rewardType;
		/// <summary>
		/// For coin rewards this is the amount. For theme rewards GetRandomReward sets it to the
		/// chosen item id.
		/// </summary>
		public int rewardValue;
		public int statTab;
		/// <summary>
		/// A coin reward used when no unowned item of this theme type remains. It carries the same
		/// statTab as its parent entry.
		/// </summary>
		public Reward fallback {get; private set;}

		public Reward(RewardType rewardType, int rewardValue, int statTab, Reward fallback = null) 
		{
			this.rewardType = rewardType;
			this.rewardValue = rewardValue;
			this.statTab = statTab;
			this.fallback = fallback;
		}

		public object Clone()
		{
			// A shallow copy, which lets callers change rewardValue without altering the shared
			// static table.
			return MemberwiseClone();
		}
	}

	public static readonly Reward[] rewards = new [] {
		new Reward(RewardType.Coins, 500, 1),
		new Reward(RewardType.Coins, 750, 2),
		new Reward(RewardType.Coins, 1000, 3),
		new Reward(RewardType.CardBack, 0, 4, new Reward(RewardType.Coins, 500, 4)),
		new Reward(RewardType.CardFace, 0, 5, new Reward(RewardType.Coins, 1000, 5)),
		new Reward(RewardType.Backdrop, 0, 6, new Reward(RewardType.Coins, 1000, 6)),
		};
	/// <summary>
	/// Weights parallel to rewards, summing to 1000 to match Random.Range(0, 1000).
	/// </summary>
	public static readonly int[] probabilityRewardOfType = new int[] { 200, 150, 150, 200, 150, 150 };

    [SerializeField]
    GameObject cardBack = null;
    [SerializeField]
    GameObject cardFront = null;
    [SerializeField]
    RawImage imgFront = null;
	[SerializeField]
	GameObject labelCoins = null;
	[SerializeField]
	RawImage glow = null;

	[SerializeField]
    Texture2D texCoins = null;
    [SerializeField]
    Texture2D texBackdrop = null;
    [SerializeField]
    Texture2D texCardface = null;
    [SerializeField]
    Texture2D texCardback = null;


	/// <summary>
	/// Looks up the Button on every access instead of caching it.
	/// </summary>
	public Button cardBackButton 
	{
        get
		{
            return cardBack.GetComponent<Button>();
		}
	}

    public bool selected
    {
        set
        {
            _selected = value;

            // Only selecting whitens the glow; setting false leaves the glow colour as it was.
            if (value)
            {
				glow.color = Color.white;
            }
        }
    }	

	public Reward reward {get; private set;}
	public int statTab {get; private set;}
	private bool inited = false;
	private bool _selected;

	public static void InitRandomState()
	{
		// Seeds Unity's global random generator with the current Unix time in seconds.
		int secondsSince1970 = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
		UnityEngine.Random.InitState(secondsSince1970);
	}

	public static Reward GetRandomReward(float times = 1f)
	{
		// Walks the cumulative weights. For example, a draw of 420 passes the running totals 200
		// and 350 and stops under 500, so index 2 is chosen (1000 coins).
		var randVal = UnityEngine.Random.Range(0, 1000);
		int totalPercentage = 0;
		// Stays 0 only if the loop never breaks, which cannot happen while the weights sum to
		// 1000.
		int rewardIndex = 0;
		for (int i = 0; i < probabilityRewardOfType.Length; ++ i)
		{
			totalPercentage += probabilityRewardOfType[i];
			if (randVal < totalPercentage)
			{
				rewardIndex = i;
				break;
			}
		}

		Reward reward = rewards[rewardIndex];
		if (reward.rewardType != RewardType.Coins)
		{
			// Randomly choose a non-owned item of this type
			var data = ThemeStore.Instance.GetResourceData(RewardType2ThemeConfigType(reward.rewardType));
			List<int> unownedItems = new List<int>();
        	for (int i = 0; i < data.allList.Count; ++ i)
        	{
        	    // Only priced items with an owned count of zero qualify, so free or already owned
        	    // items are never granted.
        	    if (data.allList[i].price > 0 && OwnedItems.GetInstance().GetOwnedCount(data.allList[i].id) == 0)
				{
					unownedItems.Add(data.allList[i].id);
				}
			}
			if (unownedItems.Count > 0)
			{
				randVal = unownedItems[UnityEngine.Random.Range(0, unownedItems.Count)];
				// The item id is written into a clone so the shared table entry keeps its
				// placeholder value.
				reward = reward.Clone() as Reward;
				reward.rewardValue = randVal;
				Debug.Log("Reward Card type " + reward.rewardType + " id = " + reward.rewardValue);
			}
			else
			{
				Debug.Log("Reward Card type " + reward.rewardType + " no stock, fallback to coins, coins value will be shown below this.");
				// The fallback is a coin reward, so the coin block below clones and scales it like
				// any other coin draw.
				reward = reward.fallback;
			}
		}

		if (reward.rewardType == RewardType.Coins)
		{
			reward = reward.Clone() as Reward;
			// Only coins are scaled, and the result is rounded down. For example, times 1.5 on 750
			// gives 1125, and 0.3 on 500 gives 150.
			reward.rewardValue = Mathf.FloorToInt(times * reward.rewardValue);
			Debug.Log("Reward Card type " + reward.rewardType + " value " + reward.rewardValue);
		}

		return reward;
	}

	public static void RedeemChestReward(Reward reward)
	{
		// The upload happens before the type switch, so it is sent for every reward type.
		AppUtils.Upload101WithTab("solitaire_reward", string.Empty, reward.statTab);
		switch(reward.rewardType)
		{
			case RewardType.Coins:
				ResourceController.GetInstance().GainCoins(reward.rewardValue);
				print("RedeemReward Coins value = " + reward.rewardValue);
				break;
			case RewardType.Backdrop:
				{
					int id = reward.rewardValue;
					// Theme rewards record ownership, save it, raise the matching unseen counter
					// in prefs, save prefs, and publish the matching change event.
					OwnedItems.GetInstance().SetOwnedCount(id, 1);
					OwnedItems.GetInstance().OutputToPrefs();
					Prefs.Instance.SetInt("unseen_new_backdrop_count", Prefs.Instance.GetInt("unseen_new_backdrop_count") + 1);
					Prefs.Instance.Save();
                	Notification.Publisher.Instance.Publish("unseen_backdrop_change", null);
					print("RedeemReward Backdrop id = " + id);
				}
				break;
			case RewardType.CardFace:
				{
					int id = reward.rewardValue;
					OwnedItems.GetInstance().SetOwnedCount(id, 1);
					OwnedItems.GetInstance().OutputToPrefs();
					Prefs.Instance.SetInt("unseen_new_cardface_count", Prefs.Instance.GetInt("unseen_new_cardface_count") + 1);
					Prefs.Instance.Save();
                	Notification.Publisher.Instance.Publish("unseen_cardface_change", null);
					print("RedeemReward CardFace id = " + id);
				}
				break;
			case RewardType.CardBack:
				{
					int id = reward.rewardValue;
					OwnedItems.GetInstance().SetOwnedCount(id, 1);
					OwnedItems.GetInstance().OutputToPrefs();
					Prefs.Instance.SetInt("unseen_new_cardback_count", Prefs.Instance.GetInt("unseen_new_cardback_count") + 1);
					Prefs.Instance.Save();
                	Notification.Publisher.Instance.Publish("unseen_cardback_change", null);
					print("RedeemReward CardBack id = " + id);
				}
				break;
		}
	}

	private static ThemeConfigType RewardType2ThemeConfigType(RewardType type)
	{
		// Coins, and any value not listed, map to Undefined; this is only called for non-coin
		// rewards.
		var t = ThemeConfigType.Undefined;
		switch(type)
		{
			case RewardType.Backdrop:
				t = ThemeConfigType.Backdrop;
				break;
			case RewardType.CardFace:
				t = ThemeConfigType.CardFace;
				break;
			case RewardType.CardBack:
				t = ThemeConfigType.CardBack;
				break;
		}
		return t;
	}

    public void Init(Reward reward)
    {
		this.reward = reward;
        RenderFront();
        // Turned 180 degrees about y, so the card's forward axis is reversed relative to its
        // unrotated pose.
        transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        inited = true;
	}

	// Update is called once per frame
	void Update () {
		if (inited)
		{
            // A negative dot product means the card faces opposite to the camera's view direction.
            // For example, with the camera looking along +z and this card's forward at −z, the
            // product is −1 and the back is shown.
            bool backFacingCamera = Vector3.Dot(transform.forward, Camera.main.transform.forward) < 0;
            cardFront.gameObject.SetActive(!backFacingCamera);
            cardBack.gameObject.SetActive(backFacingCamera);
		}
	}

	private void RenderFrontCoin()
	{
		imgFront.texture = texCoins;
		labelCoins.SetActive(true);
		// Expects a child named "Text" under the coin label and writes the coin amount there.
		labelCoins.transform.Find("Text").GetComponent<Text>().text = reward.rewardValue.ToString();
    }

    private void RenderFrontTheme(Texture2D tex)
	{
		labelCoins.SetActive(false);
		imgFront.texture = tex;
    }

	private void RenderFront()
	{
		switch (reward.rewardType)
		{
			case RewardType.Coins:
				RenderFrontCoin();
				break;
			case RewardType.Backdrop:
				RenderFrontTheme(texBackdrop);
				break;
			case RewardType.CardBack:
				RenderFrontTheme(texCardback);
				break;
			case RewardType.CardFace:
				RenderFrontTheme(texCardface);
				break;
		}
	}
}
