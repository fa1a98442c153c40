/*
 * Runs the shop and forge parts of a partial MonoBehaviour panel. A press and release on a bag
 * cell selects an item, either from the shop stock (buy mode) or from the player's bag (sell
 * mode), and a second click on the same cell confirms the trade. The info texts and a
 * colour-cycling cursor follow the position id stored in GameSlot.shop or GameSlot.dataBag. The
 * forge side raises or lowers the chosen item's level one step at a time through TryForge and
 * TryDissolve, either in one synchronous loop or in coroutines paced by tempo lists, and stops at
 * target levels kept in GameSlot and clamped by CheckTargetLvLegal. Static click state such as
 * hasClickDown, the start and end positions and prePositionId is shared across frames, and
 * combining or throwing writes straight into GameSlot.dataBag.item, indexed by order id minus one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
	/// <summary>
	/// Turns a press and release on a bag cell into a selection. The press records where it began,
	/// and the release only counts when it lands on a cell within 30 units of the press, so drags
	/// never change the selection.
	/// </summary>
	private void CheckShopCellClick()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// A position id above zero is taken as a cell hit; a press outside the cells leaves
			// hasClickDown false, so the matching release is ignored.
			if (this.GetCellClickPosition(Input.mousePosition) > 0)
			{
				COPanelList.hasClickDown = true;
				COPanelList.startPosition = Input.mousePosition;
				COPanelList.startPositionId = this.GetCellClickPosition(Input.mousePosition);
			}
			// Returning here keeps a press and its release from being handled in the same call.
			return;
		}
		if (!Input.GetMouseButton(0) && Input.GetMouseButtonUp(0))
		{
			if (this.GetCellClickPosition(Input.mousePosition) > 0 && COPanelList.hasClickDown)
			{
				COPanelList.hasClickDown = false;
				this.GetUpOrDown(Input.mousePosition);
				COPanelList.endPosition = Input.mousePosition;
				// Example: a press at (100,200) and a release at (120,220) are about 28.3 apart
				// and count as a click; a release at (100,240) is 40 away and is treated as a
				// drag.
				if (Vector3.Distance(COPanelList.startPosition, COPanelList.endPosition) <= 30f)
				{
					// The cell is taken again at the release point, so when press and release fall
					// on different cells within the radius, the release cell wins.
					COPanelList.startPositionId = this.GetCellClickPosition(Input.mousePosition);
					bool isSameCellAgain = false;
					// prePositionId survives between clicks, so a click on the same cell as the
					// previous accepted click becomes a confirmation instead of a new selection.
					if (COPanelList.startPositionId == COPanelList.prePositionId)
					{
						isSameCellAgain = true;
					}
					COPanelList.prePositionId = COPanelList.startPositionId;
					COPanelList.prePositionCD = COPanelList.doubleClickDelta;
					// Every state other than abyss_shop_buy goes down the sell-from-bag branch
					// below.
					if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
					{
						// An order id of 0 marks an empty cell, and clearing resets the selections
						// of both the shop and the bag.
						if (GameSlot.shop.GetItemOrderId(COPanelList.startPositionId) == 0)
						{
							this.ClearShopItemInfo();
						}
						else
						{
							GameSlot.shop.currentChoosedPositionId = COPanelList.startPositionId;
							if (isSameCellAgain)
							{
								this.ClickYesInShop();
							}
							else
							{
								// The shopkeeper remark is chosen by PriceCoef bands (below 0.1,
								// below 0.99, above 1.01). A coefficient of 1.0 matches none of
								// them, so the bullet is still added, with an empty string.
								string shopkeeperLine = "";
								if (GameSlot.shop.CurrentItem.PriceCoef < 0.1f)
								{
									shopkeeperLine = shopkeeperLine + SentenceBank.GetStr("abyss_shoper", "", "") + ":\"" + SentenceBank.GetStr("abyss_trash_item_buy", "", "") + "\"";
								}
								else if (GameSlot.shop.CurrentItem.PriceCoef < 0.99f)
								{
									shopkeeperLine = shopkeeperLine + SentenceBank.GetStr("abyss_shoper", "", "") + ":\"" + SentenceBank.GetStr("abyss_bad_item_buy", "", "") + "\"";
								}
								else if (GameSlot.shop.CurrentItem.PriceCoef > 1.01f)
								{
									shopkeeperLine = shopkeeperLine + SentenceBank.GetStr("abyss_shoper", "", "") + ":\"" + SentenceBank.GetStr("abyss_good_item_buy", "", "") + "\"";
								}
								SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(shopkeeperLine, 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), "", 0.5f, false, 0));
							}
						}
					}
					else if (GameSlot.dataBag.GetItemOrderId(COPanelList.startPositionId) == 0)
					{
						this.ClearShopItemInfo();
					}
					else
					{
						GameSlot.dataBag.currentChoosedPositionId = COPanelList.startPositionId;
						if (isSameCellAgain)
						{
							this.ClickYesInShop();
						}
						else
						{
							string shopkeeperLine = "";
							// Order of checks matters: the id and IsLive refusals come before the
							// price remarks, so a live item with PriceCoef 0.05 gets the
							// cannot-sell-alive line.
							if (GameSlot.dataBag.CurrentItem.id <= 9)
							{
								shopkeeperLine = shopkeeperLine + SentenceBank.GetStr("abyss_shoper", "", "") + ":\"" + SentenceBank.GetStr("abyss_refuse_buy_crystal", "", "") + "\"";
							}
							else if (GameSlot.dataBag.CurrentItem.IsLive > 0)
							{
								shopkeeperLine = shopkeeperLine + SentenceBank.GetStr("abyss_shoper", "", "") + ":\"" + SentenceBank.GetStr("abyss_shop_cannot_sell_alive", "", "") + "\"";
							}
							else if (GameSlot.dataBag.CurrentItem.PriceCoef < 0.1f)
							{
								shopkeeperLine = shopkeeperLine + SentenceBank.GetStr("abyss_shoper", "", "") + ":\"" + SentenceBank.GetStr("abyss_trash_item_sell", "", "") + "\"";
							}
							else if (GameSlot.dataBag.CurrentItem.PriceCoef < 0.99f)
							{
								shopkeeperLine = shopkeeperLine + SentenceBank.GetStr("abyss_shoper", "", "") + ":\"" + SentenceBank.GetStr("abyss_bad_item_sell", "", "") + "\"";
							}
							else if (GameSlot.dataBag.CurrentItem.PriceCoef > 1.01f)
							{
								shopkeeperLine = shopkeeperLine + SentenceBank.GetStr("abyss_shoper", "", "") + ":\"" + SentenceBank.GetStr("abyss_good_item_sell", "", "") + "\"";
							}
							SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(shopkeeperLine, 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), "", 0.5f, false, 0));
						}
					}
					// Runs after every accepted click. After a clear it finds no selection, clears
					// again, and still refreshes the money text.
					this.UpdateShopItemInfo();
				}
			}
			// Any release resets the flag, so a press whose release was rejected cannot pair with
			// a later release.
			COPanelList.hasClickDown = false;
		}
	}

	/// <summary>
	/// Places the cursor 90 units above the centre of the selected cell for positions 1 to 16, and
	/// parks it at x = -1000 when nothing valid is selected or a message box is open. In other
	/// scene states the cursor is left where it was.
	/// </summary>
	private void UpdateShopCursor()
	{
		if (!COMsgbox.IsMsgBoxOn)
		{
			if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
			{
				if (GameSlot.shop.currentChoosedPositionId >= 1 && GameSlot.shop.currentChoosedPositionId <= 16)
				{
					// cellCenterPosition is zero-based while position ids start at 1, so position
					// 1 reads index 0.
					this.abyssShopCursor.transform.localPosition = this.bagCellBoardCanvas.cellCenterPosition[GameSlot.shop.currentChoosedPositionId - 1] + new Vector3(0f, 90f, 0f);
					// Each colour channel is a cosine at 8 rad/s, offset in phase by 0, 8 and 16
					// radians, which makes the hue cycle over time at a fixed alpha of 0.25.
					this.abyssShopCursorImage.color = new Color(Mathf.Cos(Time.time * 8f), Mathf.Cos(Time.time * 8f + 8f), Mathf.Cos(Time.time * 8f + 16f), 0.25f);
					return;
				}
				this.abyssShopCursor.transform.localPosition = new Vector3(-1000f, 0f, 0f);
				return;
			}
			else if (GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
			{
				if (GameSlot.dataBag.currentChoosedPositionId >= 1 && GameSlot.dataBag.currentChoosedPositionId <= 16)
				{
					this.abyssShopCursor.transform.localPosition = this.bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1] + new Vector3(0f, 90f, 0f);
					this.abyssShopCursorImage.color = new Color(Mathf.Cos(Time.time * 8f), Mathf.Cos(Time.time * 8f + 8f), Mathf.Cos(Time.time * 8f + 16f), 0.25f);
					return;
				}
				this.abyssShopCursor.transform.localPosition = new Vector3(-1000f, 0f, 0f);
				return;
			}
		}
		else
		{
			this.abyssShopCursor.transform.localPosition = new Vector3(-1000f, 0f, 0f);
		}
	}

	private void AbyssOpenShop()
	{
		// The stock must be generated before the cells are refreshed so that the board shows the
		// new items; the selection is then cleared before switching to mode 1.
		GameSlot.GenerateShopItem();
		this.shopBoardPanelCanvas.UpdateItemCell();
		this.shopTotalPanel.transform.localScale = Vector3.one;
		this.ClearShopItemInfo();
		this.SwitchShopMode(1);
	}

	/// <summary>
	/// Shows the selected item from the shop in buy mode and from the bag otherwise; the money
	/// shown is always the bag's money.
	/// </summary>
	private void UpdateShopItemInfo()
	{
		this.shopMoneyStrText.text = GameSlot.dataBag.money.ToString();
		DataBag dataBag = GameSlot.dataBag;
		if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
		{
			dataBag = GameSlot.shop;
		}
		if (dataBag.CurrentChoosedOrderId <= 0)
		{
			this.ClearShopItemInfo();
			return;
		}
		this.shopItemNameStrText.text = dataBag.CurrentItem.NameWithLv;
		this.shopItemDescStrText.text = dataBag.CurrentItem.Desc;
		if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
		{
			// Buying shows Price and selling shows SellPrice, together with the matching confirm
			// label.
			this.shopItemPriceStrText.text = dataBag.CurrentItem.Price.ToString();
			this.shopItemConfirmStrText.text = SentenceBank.GetStr("abyss_shop_buy", "", "");
		}
		else
		{
			this.shopItemPriceStrText.text = dataBag.CurrentItem.SellPrice.ToString();
			this.shopItemConfirmStrText.text = SentenceBank.GetStr("abyss_shop_sell", "", "");
		}
	}

	/// <summary>
	/// Resets both selections whatever the mode, so a mode switch never keeps a stale selection
	/// from the other side.
	/// </summary>
	private void ClearShopItemInfo()
	{
		GameSlot.shop.currentChoosedPositionId = 0;
		GameSlot.dataBag.currentChoosedPositionId = 0;
		this.shopItemNameStrText.text = "";
		this.shopItemPriceStrText.text = "";
		this.shopItemDescStrText.text = "";
		this.shopItemConfirmStrText.text = "";
	}

	/// <summary>
	/// Buying leaves all checks to TryBuyItem. Selling needs a selected item whose IsLive is 0. The
	/// info is refreshed in every case so that the price and money reflect the result.
	/// </summary>
	public void ClickYesInShop()
	{
		if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
		{
			GameSlot.TryBuyItem(GameSlot.shop.currentChoosedPositionId);
		}
		else if (GameStatus.CurrentSceneState == SceneState.abyss_shop_sell && GameSlot.dataBag.CurrentChoosedOrderId > 0 && GameSlot.dataBag.CurrentItem.IsLive == 0)
		{
			GameSlot.TrySellItem(GameSlot.dataBag.currentChoosedPositionId);
		}
		this.UpdateShopItemInfo();
	}

	//商店的刷新按钮
	public void PayToRefreshShopItems()
	{
		// Only works in buy mode. Money is checked before it is taken, e.g. with 50 money and a
		// price of 30 the player is left with 20, and shopRefreshTimes goes up by one.
		if (GameStatus.CurrentSceneState != SceneState.abyss_shop_buy)
		{
			return;
		}
		if (GameSlot.dataBag.money < GameSlot.dataBag.ShopRefreshPrice)
		{
			COMsgbox.newMsgBoxList.Add(new MsgBox("……", SentenceBank.GetStr("abyss_not_enough_money", "", ""), SystemFunctionType.none));
			return;
		}
		GameSlot.dataBag.money -= GameSlot.dataBag.ShopRefreshPrice;
		GameSlot.dataBag.shopRefreshTimes++;
		GameSlot.GenerateShopItem();
		this.shopBoardPanelCanvas.UpdateItemCell();
		// After the clear, UpdateShopItemInfo finds no selection and only updates the money text,
		// which shows the new balance.
		this.ClearShopItemInfo();
		this.UpdateShopItemInfo();
	}

	private void ConfirmThrowItem()
	{
		// The id and lv are read before any removal because RemoveItemByOrder frees that slot.
		int toConfirmThrowItemOrderId = GameSlot.ToConfirmThrowItemOrderId;
		int id = GameSlot.dataBag.item[toConfirmThrowItemOrderId - 1].id;
		int lv = GameSlot.dataBag.item[toConfirmThrowItemOrderId - 1].lv;
		if (GameStatus.CurrentPlayMode == PlayMode.scene)
		{
			if (GameSlot.current_mss.throwJumpToList.Count > 0)
			{
				// A refused type stays in the bag; the scene branch further down still runs with
				// its id and lv.
				if (GameSlot.current_mss.IsRefuseTypeThrowJump(id, lv))
				{
					Debug.Log("拒绝丢弃");
				}
				else
				{
					GameSlot.dataBag.RemoveItemByOrder(toConfirmThrowItemOrderId);
				}
			}
			else
			{
				GameSlot.dataBag.RemoveItemByOrder(toConfirmThrowItemOrderId);
			}
		}
		else
		{
			GameSlot.dataBag.RemoveItemByOrder(toConfirmThrowItemOrderId);
		}
		if (GameStatus.CurrentPlayMode == PlayMode.abyss)
		{
			// In abyss mode, throwing an item with id 36 raises rainPoolTargetLevel by the item's
			// level, capped at 960: e.g. 950 plus 20 becomes 960.
			if (id == 36)
			{
				COWeather.rainPoolTargetLevel += lv;
				if (COWeather.rainPoolTargetLevel > 960f)
				{
					COWeather.rainPoolTargetLevel = 960f;
					return;
				}
			}
		}
		else if (GameStatus.CurrentPlayMode == PlayMode.scene)
		{
			// A result of 0 covers both an empty jump list and no match; either way the thrown
			// (id, lv) pair is recorded in manualThrowOutItem.
			int throwJumpResult = 0;
			if (GameSlot.current_mss.throwJumpToList.Count > 0)
			{
				Debug.Log("has throw switch");
				throwJumpResult = GameSlot.current_mss.CheckThrowJump(id, lv);
			}
			if (throwJumpResult == 0)
			{
				Debug.Log("not match throw switch");
				GameSlot.manualThrowOutItem.Add(new Vector2Int(id, lv));
			}
		}
	}

	/// <summary>
	/// Feeds the item at costPositionId into the item at leftPositionId. The level and exp of the
	/// target, the combine value of the cost item and a cap of bagLevel * 10 go into
	/// GetNewItemData, and the result is written back onto the target.
	/// </summary>
	private void CombineTwoItem(int costPositionId, int leftPositionId, int side = 0)
	{
		int itemOrderId = GameSlot.dataBag.GetItemOrderId(costPositionId);
		int itemId = GameSlot.dataBag.GetItemId(costPositionId);
		int itemId2 = GameSlot.dataBag.GetItemId(leftPositionId);
		int combineValue = 0;
		int itemOrderId2 = GameSlot.dataBag.GetItemOrderId(leftPositionId);
		int lv2 = GameSlot.dataBag.item[itemOrderId2 - 1].lv;
		int exp = GameSlot.dataBag.item[itemOrderId2 - 1].exp;
		combineValue = GameSlot.dataBag.ValueOfCombine(itemOrderId);
		GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 2f, Vector3.zero));
		GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.forge, 1f, Vector3.zero));
		// The recipe lookup's c field gives the id the combination produces; it may equal the
		// target's id.
		int newItemId = MapDataLib.mdItemLib.GetNewItemId(itemId, itemId2).c;
		ItemNewData newItemData = MapDataLib.mdItemLib.GetNewItemData(lv2, exp, combineValue, GameSlot.dataBag.bagLevel * 10, 1);
		// The level cap is 9999 by default and 999 for equipment that is not a weapon and for
		// arrow bags. When the level is clamped, progress is limited to the exp needed at the cap;
		// e.g. level 1200 on non-weapon equipment becomes 999.
		int maxLevel = 9999;
		if (MapDataLib.mdItemLib.item[newItemId - 1].IsEquipment && !MapDataLib.mdItemLib.item[newItemId - 1].IsWeapon)
		{
			maxLevel = 999;
		}
		if (MapDataLib.mdItemLib.item[newItemId - 1].IsArrowBag)
		{
			maxLevel = 999;
		}
		if (newItemData.level > maxLevel)
		{
			newItemData.level = maxLevel;
			newItemData.progress = Mathf.Min(newItemData.progress, MapDataLib.mdItemLib.GetExpNeedByLv(maxLevel));
		}
		GameSlot.dataBag.item[itemOrderId2 - 1].lv = newItemData.level;
		GameSlot.dataBag.item[itemOrderId2 - 1].exp = newItemData.progress;
		if (newItemData.level > lv2)
		{
			// The level-up text and exp use the static endPositionId, not leftPositionId, so the
			// caller must have set endPositionId to the target cell.
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("lv", "", "") + "+" + (newItemData.level - lv2), 39, new Color(0.7f, 0.2f, 0.2f), this.bagCellBoardCanvas.cellCenterPosition[COPanelList.endPositionId - 1], "", 0.5f, false, 0));
			// Exp is scaled by the bag's bonus percent: getExp 40 with a bonus of 25 gives
			// round(40 * 125 / 100) = 50.
			this.BagAddExp(COPanelList.endPositionId, Mathf.RoundToInt((float)newItemData.getExp * (100 + GameSlot.dataBag.GetTotalExpBonus()) / 100f), false);
		}
		if (newItemData.overflow > 0)
		{
			// Any level overflow is turned into bag energy.
			this.BagAddEnergy(newItemData.overflow, false);
		}
		// 为真时，新合成的道具替换原位置的道具
		bool replaceWithNewItem = false;
		// The id is replaced only when the recipe gives a different id, the case itemId > 9 onto
		// itemId2 <= 9 does not apply, and side is 1.
		if (newItemId != itemId2)
		{
			if (itemId > 9 && itemId2 <= 9)
			{
				replaceWithNewItem = false;
			}
			else if (side == 1)
			{
				replaceWithNewItem = true;
			}
			else
			{
				replaceWithNewItem = false;
			}
		}
		else
		{
			replaceWithNewItem = false;
		}
		if (replaceWithNewItem)
		{
			// The target's id and board flag are set before the cost item is removed; without the
			// flag the board may not redraw the changed cell.
			GameSlot.dataBag.item[itemOrderId2 - 1].id = newItemId;
			GameSlot.dataBag.boardHasChanged[leftPositionId - 1] = true;
			this.RemoveItem(costPositionId);
		}
		else
		{
			this.RemoveItem(costPositionId);
			// When the id is kept, only the icon value at endPositionId is refreshed to show the
			// new level.
			this.bagCellBoardCanvas.itemIconUnitList[COPanelList.endPositionId - 1].ChangeValue();
		}
		this.bagCellBoardCanvas.combineCostPositionId = costPositionId;
		this.UpdateCurrentBagValue();
		// A replacement plays a combine sound, chosen by whether the new id is 9 or below; feeding
		// without replacement plays the exp sound.
		if (replaceWithNewItem)
		{
			if (newItemId <= 9)
			{
				GameSound.PlayCombineCrystalSound();
				return;
			}
			GameSound.PlayCombineItemSound();
			return;
		}
		GameSound.PlayFeedExpSound();
	}

	public void AddForgeTargetLv(int delta)
	{
		GameSlot.TargetForgeLv += delta;
		// Both adjusters go through the same clamp, so either button also re-clamps the other
		// target.
		this.CheckTargetLvLegal();
	}

	public void AddDissolveTargetLv(int delta)
	{
		GameSlot.targetDissolveLv += delta;
		this.CheckTargetLvLegal();
	}

	/// <summary>
	/// Needs a current item. The forge target is clamped to [current lv, CurrentMaxLevel] and the
	/// dissolve target to [0, current lv]. Example with lv 12 and max 50: a forge target of 60
	/// becomes 50 and 5 becomes 12; a dissolve target of -3 becomes 0 and 20 becomes 12.
	/// </summary>
	private void CheckTargetLvLegal()
	{
		int currentMaxLevel = GameSlot.dataBag.CurrentItem.CurrentMaxLevel;
		if (GameSlot.TargetForgeLv < GameSlot.dataBag.CurrentItem.lv)
		{
			GameSlot.TargetForgeLv = GameSlot.dataBag.CurrentItem.lv;
		}
		// The upper bound is checked last, so if CurrentMaxLevel is below lv the forge target ends
		// at CurrentMaxLevel.
		if (GameSlot.TargetForgeLv > currentMaxLevel)
		{
			GameSlot.TargetForgeLv = currentMaxLevel;
		}
		if (GameSlot.targetDissolveLv < 0)
		{
			GameSlot.targetDissolveLv = 0;
		}
		if (GameSlot.targetDissolveLv > GameSlot.dataBag.CurrentItem.lv)
		{
			GameSlot.targetDissolveLv = GameSlot.dataBag.CurrentItem.lv;
		}
		this.UpdateTargetLvText();
	}

	public void TargetLvForgeValueChanged()
	{
		try
		{
			// Non-numeric text makes int.Parse throw, and the catch puts the last valid target
			// back in the field; exceptions from CheckTargetLvLegal land there too.
			GameSlot.TargetForgeLv = int.Parse(this.autoForgeTargetLvStrText.text);
			Debug.Log(GameSlot.TargetForgeLv);
			this.CheckTargetLvLegal();
		}
		catch
		{
			this.autoForgeTargetLvStrText.text = GameSlot.TargetForgeLv.ToString();
		}
	}

	public void TargetLvDissolveValueChanged()
	{
		try
		{
			GameSlot.targetDissolveLv = int.Parse(this.autoDissolveTargetLvStrText.text);
			Debug.Log(GameSlot.targetDissolveLv);
			this.CheckTargetLvLegal();
		}
		catch
		{
			this.autoDissolveTargetLvStrText.text = GameSlot.targetDissolveLv.ToString();
		}
	}

	private void UpdateTargetLvText()
	{
		this.autoForgeTargetLvStrText.text = GameSlot.TargetForgeLv.ToString();
		this.autoDissolveTargetLvStrText.text = GameSlot.targetDissolveLv.ToString();
	}

	/// <summary>
	/// Forges muted in one frame until TryForge returns anything but 0. The coroutines are stopped
	/// first so that they cannot step the same item at the same time.
	/// </summary>
	public void TryForgeToEnd()
	{
		if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
		{
			base.StopCoroutine("OpenPanelAutoForgeCR");
			base.StopCoroutine("OpenPanelAutoDissolveCR");
			int lv = GameSlot.dataBag.CurrentItem.lv;
			float timeStep = 0f;
			for (int result = this.TryForge(true); result == 0; result = this.TryForge(true))
			{
				if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
				{
					break;
				}
				// During a timed mission each step costs 0.16 or 0.016 from
				// missionCompleteCheckCD; e.g. 3.0 at 0.016 runs out after 188 steps and closes
				// the panel. Values of 1e8 or more are never charged.
				if (GameSlot.toShowMissionList.Count > 0 && GameSlot.IsLimitTimeStaticMission && GameSlot.missionCompleteCheckCD < 100000000f)
				{
					if (GameSlot.IsOpenPanelRealTime)
					{
						timeStep = 0.16f;
					}
					else
					{
						timeStep = 0.016f;
					}
					GameSlot.missionCompleteCheckCD -= timeStep;
					if (GameSlot.missionCompleteCheckCD < 0f)
					{
						this.CloseInfoPanel();
						return;
					}
				}
			}
			// The sound and value refresh only happen when the loop ends without the timer closing
			// the panel.
			GameSound.PlaySystemSound(9);
			this.UpdateCurrentItemValue(0);
			this.UpdateCurrentBagValue();
		}
	}

	public void TryDissolveToEnd()
	{
		if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
		{
			base.StopCoroutine("OpenPanelAutoForgeCR");
			base.StopCoroutine("OpenPanelAutoDissolveCR");
			// dissolveUntilTargetLv decides whether a full bag energy stops the run; it is cleared
			// again when the run ends.
			if (GameSlot.current_mss.knotId <= 5)
			{
				GameSlot.dissolveUntilTargetLv = true;
			}
			else
			{
				GameSlot.dissolveUntilTargetLv = false;
			}
			this.TryDissolveToEndStep2();
		}
	}

	private void TryDissolveToEndStep2()
	{
		// Returns at once when the item is already at or below the dissolve target.
		int lv = GameSlot.dataBag.CurrentItem.lv;
		int totalForgeAtkPlus = GameSlot.dataBag.GetTotalForgeAtkPlus();
		int exp = GameSlot.dataBag.CurrentItem.exp;
		if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
		{
			return;
		}
		int result = this.TryDissolve(true);
		float timeStep = 0f;
		while (result == 0)
		{
			if (GameSlot.toShowMissionList.Count > 0 && GameSlot.IsLimitTimeStaticMission && GameSlot.missionCompleteCheckCD < 100000000f)
			{
				if (GameSlot.IsOpenPanelRealTime)
				{
					timeStep = 0.16f;
				}
				else
				{
					timeStep = 0.016f;
				}
				GameSlot.missionCompleteCheckCD -= timeStep;
				if (GameSlot.missionCompleteCheckCD < 0f)
				{
					this.CloseInfoPanel();
					return;
				}
			}
			// The loop stops on full bag energy unless dissolveUntilTargetLv is set, and always
			// stops when the target level is reached.
			if ((!GameSlot.dissolveUntilTargetLv && GameSlot.dataBag.BagEnergyIsFull) || GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
			{
				break;
			}
			result = this.TryDissolve(true);
		}
		// The flag applies to one run only. Without it, a run stopped by full energy opens a box
		// offering to continue instantly until the target level.
		if (GameSlot.dissolveUntilTargetLv)
		{
			Debug.Log("end of dissolve");
			GameSlot.dissolveUntilTargetLv = false;
		}
		else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel && GameSlot.dataBag.CurrentChoosedOrderId != 0)
		{
			if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
			{
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("has_reached_target_lv", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition, "", 0.5f, false, 0));
			}
			else
			{
				COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("bag_energy_has_full", "", ""), SentenceBank.GetStr("dissolve_until_target_lv", "", ""), SystemFunctionType.autoDissolveUntileTargetLevel_instantly, SentenceBank.GetStr("stop_dissolve", "", ""), SystemFunctionType.none));
			}
		}
		GameSound.PlaySystemSound(10);
		this.UpdateCurrentItemValue(0);
		this.UpdateCurrentBagValue();
	}

	public void OpenPanelAutoForge()
	{
		// Click throttle: each press adds a timestamp, and the oldest is dropped once the list is
		// longer than ShouSuTimeListMaxCount. This runs before the state check, so presses while
		// the panel is closed still count toward the rate.
		GameSlot.shousu_time.Add(Time.time);
		if (GameSlot.shousu_time.Count > GameSlot.ShouSuTimeListMaxCount)
		{
			GameSlot.shousu_time.RemoveAt(0);
			this.shousuText.text = "每秒点击次数=" + GameSlot.ClickPerSecond;
		}
		if (GameSlot.ClickPerSecond >= GameSlot.MaxClickPerSecond)
		{
			Debug.Log("GameSlot.ClickPerSecond = " + GameSlot.ClickPerSecond);
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("click_too_fast", "", ""), 30, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition + new Vector3(0f, 200f, 0f), "cps", 0.5f, true, 0));
			return;
		}
		if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
		{
			return;
		}
		// Auto forge can only start from none, auto_dissolve or auto_forge; any other panel state
		// blocks it.
		if (GameSlot.itemInfoPanelState != ItemInfoPanelState.auto_dissolve && GameSlot.itemInfoPanelState != ItemInfoPanelState.none && GameSlot.itemInfoPanelState != ItemInfoPanelState.auto_forge)
		{
			return;
		}
		GameSlot.itemInfoPanelState = ItemInfoPanelState.auto_forge;
		base.StopCoroutine("OpenPanelAutoForgeCR");
		base.StopCoroutine("OpenPanelAutoDissolveCR");
		if (GameStatus.CurrentPlayMode == PlayMode.abyss)
		{
			// In abyss mode the target is always the item's current max level, overriding any
			// value typed in.
			GameSlot.TargetForgeLv = GameSlot.dataBag.CurrentItem.CurrentMaxLevel;
		}
		// The coroutines are started by name so that StopCoroutine with the same string can end
		// them; step2 is stopped before it starts again, so only one instance runs at a time.
		base.StartCoroutine("OpenPanelAutoForgeCR");
		base.StopCoroutine("OpenPanelAutoForgeCR_step2");
		base.StartCoroutine("OpenPanelAutoForgeCR_step2");
	}

	/// <summary>
	/// In scene mode only, eases four buttons toward their forge layout for 0.5 s; each frame
	/// covers the fraction speed * deltaTime of the remaining gap.
	/// </summary>
	private IEnumerator OpenPanelAutoForgeCR()
	{
		if (GameStatus.CurrentPlayMode == PlayMode.scene)
		{
			float t = 0f;
			while (t <= 0.5f)
			{
				this.btnForgePanelPic.transform.localPosition = Vector3.Lerp(this.btnForgePanelPic.transform.localPosition, new Vector3(20f, 0f, 0f), this.info_panel_trans_speed1 * Time.deltaTime);
				this.btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(this.btnAutoForgeToEndPanelPic.transform.localPosition, new Vector3(-100f, 0f, 0f), this.info_panel_trans_speed1 * Time.deltaTime);
				this.btnDissolvePanelPic.transform.localPosition = Vector3.Lerp(this.btnDissolvePanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);
				this.btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(this.btnAutoDissolveToEndPanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);
				yield return 0;
				t += Time.deltaTime;
			}
		}
		yield break;
	}

	private IEnumerator OpenPanelAutoForgeCR_step2()
	{
		float t = 0f;
		// The first step runs at once. deltaT starts at 0, so the second step happens on the next
		// frame where t is above 0, and later steps wait for each tempo gap in turn.
		int result = this.TryForge(false);
		int p = 1;
		List<float> deltaTs = new List<float>();
		float deltaT = 0f;
		deltaTs = MyStrFunc.getTempoList_4_4();
		int num = GameSlot.dataBag.CurrentItem.lv;
		// The loop goes on while TryForge returns 0 or -1, and stops when the panel closes or the
		// state leaves auto_forge.
		while (result == 0 || result == -1)
		{
			if (GameStatus.CurrentSceneState != SceneState.playing_infopanel || GameSlot.itemInfoPanelState != ItemInfoPanelState.auto_forge)
			{
				break;
			}
			t += Time.deltaTime;
			if (t > deltaT)
			{
				// Subtracting deltaT instead of zeroing t keeps the leftover time, so slow frames
				// don't stretch the rhythm.
				t -= deltaT;
				if (p <= deltaTs.Count)
				{
					deltaT = deltaTs[p - 1];
					p++;
				}
				else
				{
					// Once the list is used up, a fresh 4/4 list is fetched and playback restarts
					// from its first gap.
					deltaTs = MyStrFunc.getTempoList_4_4();
					p = 1;
					deltaT = deltaTs[p - 1];
					p++;
				}
				result = this.TryForge(false);
			}
			yield return 0;
		}
		yield break;
	}

	public void OpenPanelAutoDissolve()
	{
		// Same click throttle as auto forge.
		GameSlot.shousu_time.Add(Time.time);
		if (GameSlot.shousu_time.Count > GameSlot.ShouSuTimeListMaxCount)
		{
			GameSlot.shousu_time.RemoveAt(0);
			this.shousuText.text = "每秒点击次数=" + GameSlot.ClickPerSecond;
		}
		if (GameSlot.ClickPerSecond >= GameSlot.MaxClickPerSecond)
		{
			Debug.Log("GameSlot.ClickPerSecond = " + GameSlot.ClickPerSecond);
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("click_too_fast", "", ""), 30, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition + new Vector3(0f, 200f, 0f), "cps", 0.5f, true, 0));
			return;
		}
		if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
		{
			return;
		}
		if (GameSlot.itemInfoPanelState != ItemInfoPanelState.auto_forge && GameSlot.itemInfoPanelState != ItemInfoPanelState.none && GameSlot.itemInfoPanelState != ItemInfoPanelState.auto_dissolve)
		{
			return;
		}
		GameSlot.itemInfoPanelState = ItemInfoPanelState.auto_dissolve;
		base.StopCoroutine("OpenPanelAutoForgeCR");
		base.StopCoroutine("OpenPanelAutoDissolveCR");
		if (GameStatus.CurrentPlayMode == PlayMode.scene)
		{
			if (GameSlot.current_mss.knotId <= 5)
			{
				GameSlot.dissolveUntilTargetLv = true;
			}
			else
			{
				GameSlot.dissolveUntilTargetLv = false;
			}
		}
		else
		{
			// In abyss mode the run always goes to the target. The target is 1 for items with the
			// generatePotion or copyItem attribute and 0 for all others.
			GameSlot.dissolveUntilTargetLv = true;
			int currentChoosedPositionId = GameSlot.dataBag.currentChoosedPositionId;
			int itemOrderId = GameSlot.dataBag.GetItemOrderId(currentChoosedPositionId);
			if (GameSlot.dataBag.item[itemOrderId - 1].AttriTypeList.Contains(AttributeType.generatePotion) || GameSlot.dataBag.item[itemOrderId - 1].AttriTypeList.Contains(AttributeType.copyItem))
			{
				GameSlot.targetDissolveLv = 1;
			}
			else
			{
				GameSlot.targetDissolveLv = 0;
			}
		}
		base.StartCoroutine("OpenPanelAutoDissolveCR");
		base.StopCoroutine("OpenPanelAutoDissolveCR_step2");
		base.StartCoroutine("OpenPanelAutoDissolveCR_step2");
	}

	private void AutoDissolveUntilDisappear()
	{
		GameSlot.dissolveUntilTargetLv = true;
		base.StopCoroutine("OpenPanelAutoForgeCR");
		base.StopCoroutine("OpenPanelAutoDissolveCR");
		base.StartCoroutine("OpenPanelAutoDissolveCR");
	}

	private IEnumerator OpenPanelAutoDissolveCR()
	{
		if (GameStatus.CurrentPlayMode == PlayMode.scene)
		{
			float t = 0f;
			while (t <= 0.5f)
			{
				this.btnForgePanelPic.transform.localPosition = Vector3.Lerp(this.btnForgePanelPic.transform.localPosition, new Vector3(0f, 0f, 0f), this.info_panel_trans_speed1 * Time.deltaTime);
				this.btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(this.btnAutoForgeToEndPanelPic.transform.localPosition, new Vector3(0f, 0f, 0f), this.info_panel_trans_speed1 * Time.deltaTime);
				this.btnDissolvePanelPic.transform.localPosition = Vector3.Lerp(this.btnDissolvePanelPic.transform.localPosition, new Vector3(-20f, 0f, 0f), this.info_panel_trans_speed1 * Time.deltaTime);
				this.btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(this.btnAutoDissolveToEndPanelPic.transform.localPosition, new Vector3(100f, 0f, 0f), this.info_panel_trans_speed1 * Time.deltaTime);
				yield return 0;
				t += Time.deltaTime;
			}
		}
		yield break;
	}

	private IEnumerator OpenPanelAutoDissolveCR_step2()
	{
		// Nothing happens when the item is already at or below the target. Otherwise it works like
		// the forge worker, but stops on full energy or on reaching the target.
		if (GameSlot.dataBag.CurrentItem.lv > GameSlot.targetDissolveLv)
		{
			float t = 0f;
			int result = this.TryDissolve(false);
			int p = 1;
			List<float> deltaTs = new List<float>();
			float deltaT = 0f;
			deltaTs = MyStrFunc.getTempoList_4_4();
			while (result == 0)
			{
				if (GameStatus.CurrentSceneState != SceneState.playing_infopanel || GameSlot.itemInfoPanelState != ItemInfoPanelState.auto_dissolve)
				{
					break;
				}
				if ((!GameSlot.dissolveUntilTargetLv && GameSlot.dataBag.BagEnergyIsFull) || GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
				{
					break;
				}
				t += Time.deltaTime;
				if (t > deltaT)
				{
					t -= deltaT;
					if (p <= deltaTs.Count)
					{
						deltaT = deltaTs[p - 1];
						p++;
					}
					else
					{
						// After the first 4/4 list, the dissolve rhythm refills with 3/4 lists.
						deltaTs = MyStrFunc.getTempoList_3_4();
						p = 1;
						deltaT = deltaTs[p - 1];
						p++;
					}
					result = this.TryDissolve(false);
				}
				yield return 0;
			}
			// The flag is cleared after one run. Otherwise the run reports the target being
			// reached, or offers to continue when energy was full, as long as the panel state is
			// not none.
			if (GameSlot.dissolveUntilTargetLv)
			{
				GameSlot.dissolveUntilTargetLv = false;
			}
			else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel && GameSlot.dataBag.CurrentChoosedOrderId != 0)
			{
				if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
				{
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("has_reached_target_lv", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition, "", 0.5f, false, 0));
				}
				else if (GameSlot.itemInfoPanelState != ItemInfoPanelState.none)
				{
					COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("bag_energy_has_full", "", ""), SentenceBank.GetStr("dissolve_until_target_lv", "", ""), SystemFunctionType.autoDissolveUntilTargetLevel, SentenceBank.GetStr("stop_dissolve", "", ""), SystemFunctionType.none));
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Returns 1 when the step is blocked (wrong scene state, level at bagLevel * 10, item cannot
	/// forge, or target reached), and otherwise passes on ItemAddProgress's result. The item is
	/// read before the state check, so a valid selection is needed.
	/// </summary>
	private int TryForge(bool isMute = false)
	{
		int currentChoosedPositionId = GameSlot.dataBag.currentChoosedPositionId;
		int itemOrderId = GameSlot.dataBag.GetItemOrderId(currentChoosedPositionId);
		int lv = GameSlot.dataBag.item[itemOrderId - 1].lv;
		if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
		{
			return 1;
		}
		if (lv >= GameSlot.dataBag.bagLevel * 10)
		{
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("has_maxlv", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition, "", 0.5f, false, 0));
			return 1;
		}
		if (!GameSlot.dataBag.CurrentItem.CanForge || lv >= GameSlot.TargetForgeLv)
		{
			Debug.Log(SentenceBank.GetStr("has_reached_target_lv", "", ""));
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("has_reached_target_lv", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition, "", 0.5f, false, 0));
			return 1;
		}
		// Each step adds 1 plus the bag's forge bonus, e.g. 5 when the bonus is 4.
		int getProgress = 1 + GameSlot.dataBag.GetTotalForgeAtkPlus();
		return this.ItemAddProgress(currentChoosedPositionId, getProgress, false, isMute, false, GameSlot.TargetForgeLv, -1);
	}

	/// <summary>
	/// Takes (270, 480) and then every parent offset away from the input. Example: (300, 500) with
	/// parents [(10, 5)] gives (20, 15).
	/// </summary>
	private Vector3 GetRelativePosition(Vector3 inputPosition, List<Vector3> fatherPositionList)
	{
		Vector3 relativePosition = inputPosition - new Vector3(270f, 480f);
		for (int i = 1; i <= fatherPositionList.Count; i++)
		{
			relativePosition -= fatherPositionList[i - 1];
		}
		return relativePosition;
	}

	/// <summary>
	/// One manual forge step with a fixed cap of level 300, checked before the bag-level cap.
	/// </summary>
	public void Forge()
	{
		if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
		{
			return;
		}
		int currentChoosedPositionId = GameSlot.dataBag.currentChoosedPositionId;
		int itemOrderId = GameSlot.dataBag.GetItemOrderId(currentChoosedPositionId);
		int lv = GameSlot.dataBag.item[itemOrderId - 1].lv;
		if (lv >= 300)
		{
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("has_maxlv", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition, "has_maxlv", 0.5f, true, 0));
			return;
		}
		if (lv >= GameSlot.dataBag.bagLevel * 10)
		{
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("error_notenouphbaglevel", "", ""), 30, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition, "error_notenouphbaglevel", 0.5f, true, 0));
			return;
		}
		int getProgress = 1 + GameSlot.dataBag.GetTotalForgeAtkPlus();
		// Unlike TryForge, which passes -1 as the last argument, this passes the dissolve target.
		this.ItemAddProgress(currentChoosedPositionId, getProgress, false, false, false, GameSlot.TargetForgeLv, GameSlot.targetDissolveLv);
	}
}
