/*
 * Drives one tier row in the tree store. SetTier stores the tier, its zero-based number, lock
 * state and target tree slot, then Init tints copies of the header, tuft, button and text
 * materials and picks the unlock-button state. Update re-checks that state every frame against the
 * player's scrap and store tier. Unlock charges scrap, raises the profile's tier and builds one
 * TreeStoreTreeLayoutItem per tree, sharing the tinted button material with them.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TreeStoreTierLayoutItem : MonoBehaviour
{
	[SerializeField]
	private LocalizationParamsManager tierNameParams;

	[SerializeField]
	private RectTransform contentGroup;

	[SerializeField]
	private TreeStoreTreeLayoutItem prefab;

	[SerializeField]
	private Button unlockButton;

	[SerializeField]
	private TextMeshProUGUI unlockTitle;

	[SerializeField]
	private TextMeshProUGUI unlockPrice;

	[SerializeField]
	private VerticalLayoutGroup layoutGroup;

	[SerializeField]
	private Image header;

	[SerializeField]
	private Image[] tufts;

	private Material buttonMat;

	private TreeStoreTierDefinition tier;

	private int tierNumber;

	private bool locked = true;

	/// <summary>
	/// Passed on to each spawned tree item; -1 means no slot was given.
	/// </summary>
	private int treeSlotIndex = -1;

	/// <summary>
	/// Padding and spacing used while the unlock button shows; Init replaces both with the layout
	/// group's own values.
	/// </summary>
	private int bottomPadding = 15;

	/// <summary>
	/// Bottom padding used once trees are listed instead of the unlock button.
	/// </summary>
	private int bottomPaddingTrees = 60;

	private float spacing = 40f;

	private void Init()
	{
		if (layoutGroup != null)
		{
			bottomPadding = layoutGroup.padding.bottom;
			spacing = layoutGroup.spacing;
		}
		else
		{
			Debug.LogError("Do not have a layout group, cannot show TreeStoreTiers correctly.");
		}
		// A row without a tier is deactivated, so its Update never runs.
		if (tier == null)
		{
			base.gameObject.SetActive(value: false);
			return;
		}
		tierNameParams.SetParameterValue("NUM", (tierNumber + 1).ToString(), true);
		// Copies the material so tinting this tier leaves the material shared with other rows
		// unchanged.
		header.material = new Material(header.material);
		if (header.material.HasProperty("_ForegroundColor"))
		{
			header.material.SetColor("_ForegroundColor", tier.GetForegroundColor());
		}
		if (header.material.HasProperty("_BackgroundColor"))
		{
			header.material.SetColor("_BackgroundColor", tier.GetBackgroundColor());
		}
		if (header.material.HasProperty("_TextureOffset"))
		{
			Vector2 headerPatternOffset = tier.GetHeaderPatternOffset();
			if (headerPatternOffset != Vector2.zero)
			{
				header.material.SetVector("_TextureOffset", new Vector4(headerPatternOffset.x, headerPatternOffset.y));
			}
		}
		// One copy is made from the first tuft and assigned to every tuft, so tufts needs at least
		// one entry.
		Material tuftMaterial = new Material(tufts[0].material);
		if (tuftMaterial.HasProperty("_ForegroundColor"))
		{
			tuftMaterial.SetColor("_ForegroundColor", tier.GetBackgroundColor());
		}
		foreach (Image tuft in tufts)
		{
			tuft.material = tuftMaterial;
		}
		// Kept so Update can restore it after an unaffordable state cleared it, and so tree items
		// reuse the same tint.
		buttonMat = new Material(unlockButton.image.material);
		if (buttonMat.HasProperty("_ForegroundColor"))
		{
			buttonMat.SetColor("_ForegroundColor", tier.GetBackgroundColor());
		}
		unlockButton.image.material = buttonMat;
		TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>();
		if (texts.Length > 0)
		{
			foreach (TextMeshProUGUI text in texts)
			{
				if (text.fontMaterial.HasProperty("_FaceColor"))
				{
					text.fontMaterial.SetColor("_FaceColor", tier.GetFontColor());
				}
			}
		}
		if (!locked)
		{
			SetUnlockButtonActive(state: false);
			CreateButtons();
		}
		else if (IsGreaterThanASingleTierAhead())
		{
			SetUnlockButtonActive(state: false);
		}
		else
		{
			SetUnlockButtonActive(state: true);
		}
	}

	/// <summary>
	/// Scrap and the profile tier can change at any time, so visibility and affordability are
	/// recomputed each frame rather than only in Init.
	/// </summary>
	private void Update()
	{
		if (tier == null)
		{
			return;
		}
		if (locked)
		{
			if (IsGreaterThanASingleTierAhead())
			{
				if (unlockButton.gameObject.activeSelf)
				{
					SetUnlockButtonActive(state: false);
				}
				unlockButton.interactable = false;
				return;
			}
			if (!unlockButton.gameObject.activeSelf)
			{
				SetUnlockButtonActive(state: true);
			}
			bool canAfford = PlayerProfileHandler.GetPlayerProfile_Scrap() >= tier.GetUnlockPrice();
			unlockButton.interactable = canAfford;
			if (!canAfford)
			{
				StringUtilities.FormatNotInteractable(unlockTitle);
				unlockPrice.text = StringUtilities.FormatScrapOutput_Insufficient(tier.GetUnlockPrice());
			}
			else
			{
				StringUtilities.ClearTMProColor(unlockTitle);
				unlockPrice.text = StringUtilities.FormatScrapOutput(tier.GetUnlockPrice());
			}
			// An unaffordable button drops to no material and loses the tier tint; the stored copy
			// comes back once scrap suffices.
			if (canAfford)
			{
				if (buttonMat != null && unlockButton.image.material != buttonMat)
				{
					unlockButton.image.material = buttonMat;
				}
			}
			else if (unlockButton.image.material != null)
			{
				unlockButton.image.material = null;
			}
		}
	}

	public void SetTier(TreeStoreTierDefinition treeStoreTier, int tierNumberFromList, bool isLocked, int slotIndex)
	{
		tier = treeStoreTier;
		tierNumber = tierNumberFromList;
		locked = isLocked;
		treeSlotIndex = slotIndex;
		Init();
	}

	/// <summary>
	/// Unlock checks neither lock state nor scrap; the interactable flag set in Update gates the
	/// button. The row switches to trees before the profile is charged and its tier raised.
	/// </summary>
	public void Unlock()
	{
		locked = false;
		SetUnlockButtonActive(state: false);
		CreateButtons();
		PlayerProfileHandler.ChangePlayerProfile_Scrap(-tier.GetUnlockPrice());
		PlayerProfileHandler.IncreasePlayerProfile_TreeStoreTier();
		AnalyticsHandler.Orchard_UnlockTreeTier(tierNumber);
		MenuStageTreeStore treeStore = GetComponentInParent<MenuStageTreeStore>();
		if (treeStore != null)
		{
			treeStore.UpdateScalableBackgroundUVs();
		}
	}

	private void CreateButtons()
	{
		if (locked)
		{
			Debug.LogWarning("Cannot CreateButtons, this tier is currently locked.", base.gameObject);
			return;
		}
		layoutGroup.padding.bottom = bottomPaddingTrees;
		layoutGroup.spacing = spacing;
		List<FruitTreeDefinition> trees = tier.GetTrees();
		if (trees != null && trees.Count > 0)
		{
			for (int i = 0; i < trees.Count; i++)
			{
				// worldPositionStays false keeps the prefab's local layout values under the
				// content group.
				TreeStoreTreeLayoutItem treeStoreTreeLayoutItem = Object.Instantiate(prefab, contentGroup, worldPositionStays: false);
				treeStoreTreeLayoutItem.SetTreeSlotIndex(treeSlotIndex);
				treeStoreTreeLayoutItem.SetTree(trees[i]);
				treeStoreTreeLayoutItem.SetTier(tier, tierNumber);
				treeStoreTreeLayoutItem.ConfigUIMaterials(buttonMat);
			}
		}
		else
		{
			Debug.LogWarning("This TreeStoreTier does not have any trees!", base.gameObject);
		}
		MenuStageTreeStore treeStore = GetComponentInParent<MenuStageTreeStore>();
		if (treeStore != null)
		{
			treeStore.UpdateFrame();
		}
		// Makes the parent layout recompute now, so the new height is right in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)base.transform.parent);
	}

	private bool IsGreaterThanASingleTierAhead()
	{
		// Example: at profile tier 0, tier 1 can be unlocked, while tier 2 gives 2 > 1 and stays
		// hidden.
		return tierNumber > PlayerProfileHandler.GetPlayerProfile_TreeStoreTier() + 1;
	}

	private void SetUnlockButtonActive(bool state)
	{
		unlockButton.gameObject.SetActive(state);
		// bool.GetHashCode gives 1 for true and 0 for false, so a shown button keeps the stored
		// padding and spacing and a hidden one sets both to zero.
		layoutGroup.padding.bottom = bottomPadding * state.GetHashCode();
		layoutGroup.spacing = spacing * state.GetHashCode();
	}
}
