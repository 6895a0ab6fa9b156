/*
 * Shows one purchasable tree inside an unlocked store tier and runs its purchase. The tier row
 * sets it up in order: slot index, tree, tier, then ConfigUIMaterials, which builds tinted copies
 * of the name and price font materials and refreshes the display. UpdateText runs again each time
 * the tree store menu opens and swaps between tinted and plain materials depending on whether the
 * player can afford the tree. A click opens a confirmation prompt to buy into the slot or to
 * replace the tree already in it. The confirm callbacks then change the profile, refresh the
 * orchard menu and close the store.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TreeStoreTreeLayoutItem : MonoBehaviour
{
	[SerializeField]
	private Image image;

	[SerializeField]
	private Localize treeName;

	[SerializeField]
	private TextMeshProUGUI treeNameDisplay;

	[SerializeField]
	private TextMeshProUGUI price;

	[SerializeField]
	private Button button;

	/// <summary>
	/// Tier-tinted button material from the tier row, put back on the button whenever the tree is
	/// affordable.
	/// </summary>
	private Material colouredButtonMat;

	[SerializeField]
	private SoundEffect purchaseSound;

	/// <summary>
	/// Original font materials, restored when the tree is unaffordable. These and the tinted copies
	/// stay null if ConfigUIMaterials ran without a tier, and UpdateText then skips those swaps.
	/// </summary>
	private Material normalTextMat;

	private Material colouredTextMat;

	private Material normalNumberMat;

	private Material colouredNumberMat;

	private TreeStoreTierDefinition tier;

	private FruitTreeDefinition tree;

	private int treeTier;

	/// <summary>
	/// -1 marks no slot, and PurchaseTree stops while it holds.
	/// </summary>
	private int treeSlotIndex = -1;

	public FruitTreeDefinition GetTree()
	{
		return tree;
	}

	public void SetTree(FruitTreeDefinition fruitTree)
	{
		tree = fruitTree;
		image.sprite = GetTree().GetSprite();
		treeName.SetTerm(GetTree().GetLocalizationKey());
	}

	public void SetTreeSlotIndex(int index)
	{
		treeSlotIndex = index;
	}

	public void SetTier(TreeStoreTierDefinition tierDef, int tierNumber)
	{
		tier = tierDef;
		treeTier = tierNumber;
	}

	private void Start()
	{
		button.onClick.AddListener(PurchaseTree);
		// The handler refreshes only on open, so the shown price state reflects money at the
		// moment the menu appears.
		UIHandler.GetTreeStoreMenu().OnMenuOpenStateChange += TreeStoreTreeLayoutItem_OnMenuOpenStateChange;
	}

	private void TreeStoreTreeLayoutItem_OnMenuOpenStateChange(bool state)
	{
		if (state)
		{
			UpdateText();
		}
	}

	private void UpdateText()
	{
		// Equal money and cost count as affordable.
		bool canAfford = PlayerProfileHandler.GetPlayerProfile_Money() >= GetTree().GetPurchaseCost();
		if (button == null)
		{
			return;
		}
		button.interactable = canAfford;
		if (canAfford)
		{
			StringUtilities.ClearTMProColor(price);
			StringUtilities.ClearTMProColor(treeNameDisplay);
			price.text = StringUtilities.FormatMoneyOutput(GetTree().GetPurchaseCost());
			if (colouredButtonMat != null && button.image.material != colouredButtonMat)
			{
				button.image.material = colouredButtonMat;
			}
			if (colouredNumberMat != null && price.fontMaterial != colouredNumberMat)
			{
				price.fontMaterial = colouredNumberMat;
			}
			if (colouredTextMat != null && treeNameDisplay.fontMaterial != colouredTextMat)
			{
				treeNameDisplay.fontMaterial = colouredTextMat;
			}
		}
		else
		{
			StringUtilities.ClearTMProColor(price);
			StringUtilities.ClearTMProColor(treeNameDisplay);
			StringUtilities.FormatNotInteractable(treeNameDisplay);
			price.text = StringUtilities.FormatMoneyOutput_Insufficient(GetTree().GetPurchaseCost());
			// A null material gives the button its untinted look while unaffordable.
			if (button.image.material != null)
			{
				button.image.material = null;
			}
			if (normalNumberMat != null && price.fontMaterial != normalNumberMat)
			{
				price.fontMaterial = normalNumberMat;
			}
			if (normalTextMat != null && treeNameDisplay.fontMaterial != normalTextMat)
			{
				treeNameDisplay.fontMaterial = normalTextMat;
			}
		}
	}

	public void PurchaseTree()
	{
		// Each check logs and stops; if no tree store menu is found, nothing happens.
		if (GetTree() == null)
		{
			Debug.LogWarning("Cannot purchase tree because I don't have a definition for it!", base.gameObject);
		}
		else if (treeSlotIndex == -1)
		{
			Debug.LogWarning("Cannot purchase tree because I don't have a valid tree slot index!", base.gameObject);
		}
		else
		{
			TreeStoreMenu treeStoreMenu = UIHandler.GetTreeStoreMenu();
			if (treeStoreMenu != null)
			{
				// When replacing, the prompt names both the tree now in this slot and the new one;
				// a plain purchase names only the new tree.
				if (treeStoreMenu.IsReplacing())
				{
					string oldTreeName = PlayerProfileHandler.GetPlayerProfile_TreeSlots()[treeSlotIndex].GetTreeName();
					oldTreeName = StringUtilities.OutputHighlightedString(oldTreeName);
					string newTreeName = StringUtilities.OutputHighlightedString(GetTree().GetName());
					string[] str_replacements = new string[2]
					{
						oldTreeName,
						newTreeName
					};
					TwoStepSystemHandler.OpenTwoStepPrompt_Purchase("Verifications/ReplaceTree", str_replacements, "Verifications/BuyTreeConfirmButton", StringUtilities.FormatMoneyOutput(GetTree().GetPurchaseCost()), OnConfirmReplace, null);
				}
				else
				{
					string newTreeName = StringUtilities.OutputHighlightedString(GetTree().GetName());
					string[] str_replacements = new string[1]
					{
						newTreeName
					};
					TwoStepSystemHandler.OpenTwoStepPrompt_Purchase("Verifications/BuyTree", str_replacements, "Verifications/BuyTreeConfirmButton", StringUtilities.FormatMoneyOutput(GetTree().GetPurchaseCost()), OnConfirmPurchase, null);
				}
			}
		}
	}

	private void OnConfirmReplace()
	{
		// Captured before removal so analytics can report the tree that was swapped out.
		FruitTree oldTree = PlayerProfileHandler.GetPlayerProfile_TreeSlots()[treeSlotIndex];
		// Money is deducted only after the old tree is removed and the new one placed; if either
		// step fails, an error is logged and nothing is charged.
		if (PlayerProfileHandler.RemovePlayerProfile_TreeAtSlot(treeSlotIndex))
		{
			FruitTree treeToAdd = FruitTree.CreateInstance(GetTree(), DateTimeUtilities.GetDateTime());
			if (PlayerProfileHandler.GivePlayerProfile_TreeAtSlot(treeToAdd, treeSlotIndex))
			{
				PlayerProfileHandler.ChangePlayerProfile_Money(-GetTree().GetPurchaseCost());
				PlayerProfileHandler.GetPlayerProfile_TreeSlots()[treeSlotIndex].InstaGrow();
				AnalyticsHandler.Orchard_SwapTree(oldTree, treeToAdd);
				Object.FindObjectOfType<OrchardMenu>().RequestCreateLayoutItems();
				GetComponentInParent<TreeStoreMenu>().CloseMenu();
				if (purchaseSound != null)
				{
					AudioManager.PlaySound(purchaseSound);
				}
				CheckAchievement();
			}
			else
			{
				Debug.LogError("Could not ReplaceTree(), second stage!", base.gameObject);
			}
		}
		else
		{
			Debug.LogError("Could not ReplaceTree()!", base.gameObject);
		}
	}

	private void OnConfirmPurchase()
	{
		FruitTree fruitTree = FruitTree.CreateInstance(GetTree(), DateTimeUtilities.GetDateTime());
		if (PlayerProfileHandler.GivePlayerProfile_TreeAtSlot(fruitTree, treeSlotIndex))
		{
			PlayerProfileHandler.ChangePlayerProfile_Money(-GetTree().GetPurchaseCost());
			PlayerProfileHandler.GetPlayerProfile_TreeSlots()[treeSlotIndex].InstaGrow();
			AnalyticsHandler.Orchard_BuyTree(fruitTree);
			Object.FindObjectOfType<OrchardMenu>().RequestCreateLayoutItems();
			GetComponentInParent<TreeStoreMenu>().CloseMenu();
			if (purchaseSound != null)
			{
				AudioManager.PlaySound(purchaseSound);
			}
			CheckAchievement();
		}
		else
		{
			Debug.LogError("Could not PurchaseTree()!", base.gameObject);
		}
	}

	private void CheckAchievement()
	{
		// treeTier is the zero-based tier index, so 2 is the row labelled 3 in the store.
		if (treeTier == 2)
		{
			AchievementHandler.UnlockAchievement(AchievementTypes.PlantTieredTree);
		}
		if (tree.GetLocalizationKey() == "TreeNames/TN_Ultimate")
		{
			AchievementHandler.UnlockAchievement(AchievementTypes.UltimateTree);
		}
	}

	public void ConfigUIMaterials(Material buttonMat)
	{
		button.image.material = buttonMat;
		colouredButtonMat = buttonMat;
		if (tier != null)
		{
			normalTextMat = treeNameDisplay.fontMaterial;
			colouredTextMat = new Material(treeNameDisplay.fontMaterial);
			normalNumberMat = price.fontMaterial;
			colouredNumberMat = new Material(price.fontMaterial);
			if (colouredTextMat.HasProperty("_FaceColor"))
			{
				Color faceColor = colouredTextMat.GetColor("_FaceColor");
				// The copies keep every other font setting and differ only in face colour, which
				// becomes the tier's font colour.
				if (faceColor != tier.GetFontColor())
				{
					colouredTextMat.SetColor("_FaceColor", tier.GetFontColor());
				}
			}
			if (colouredNumberMat.HasProperty("_FaceColor"))
			{
				Color faceColor = colouredNumberMat.GetColor("_FaceColor");
				if (faceColor != tier.GetFontColor())
				{
					colouredNumberMat.SetColor("_FaceColor", tier.GetFontColor());
				}
			}
		}
		UpdateText();
	}
}
