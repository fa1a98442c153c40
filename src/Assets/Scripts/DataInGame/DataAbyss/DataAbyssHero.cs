/*
 * Holds one abyss combatant's level, HP, lives, five equipment slots, carried items, buffs and
 * debuffs, and derives its combat stats by combining its row in MapDataLib.abyss.abyssHeroList
 * with the attributes of its equipped items and active buffs. Nearly every stat getter recomputes
 * on each read, so caps, attack and speed follow the current contents of equip and buff at once.
 * Per-frame updaters (ItemGenerate, UpdateDebuffFade, UpdateBuffFade, UpdatePoisonEquip,
 * UpdateStolenCD) advance timers with Time.deltaTime and act once per interval. Damage, healing,
 * eating and poisoning change hp or items, add floating text to
 * SuperTextBullet.superTextBulletList and queue UpdateAbyssBasicValue through GameSlot. The state
 * is written by DataStr and read back by the string constructor, so those two must keep the same
 * field order.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class DataAbyssHero
{
    /// <summary>
    /// The id is 1-based. Every table lookup below reads abyssHeroList[id - 1], so an id of 0 or
    /// one past the list's end makes those getters throw.
    /// </summary>
    public int id = 1;
    public int lv = 1;
    public int hp = 1;
    public int lifes = 1;
    /// <summary>
    /// The x offset of each floating text is multiplied by side, so the two combatants' texts
    /// appear mirrored. On damage, side 1 sets GameStatus.monsterGetDamage and any other value sets
    /// heroGetDamage. Only side -1 can have poison or eroded gear diverted into GameSlot.dataBag.
    /// </summary>
    public int side = -1;
    /// <summary>
    /// Holds experience toward the next hero level. AddExp spends it on level-ups, and it is saved
    /// as DataStr field 13.
    /// </summary>
    public int currentExp;
    public bool isToMoveAway;

    /// <summary>
    /// Holds seconds accumulated by UpdateDebuffFade and is saved as field 4. buffFadeCD is not
    /// saved, so it restarts at 0 after a reload.
    /// </summary>
    public float debuffFadeCD = 0;
    public const int DebuffFadeDelta = 1;
    public float buffFadeCD = 0;
    public const int BuffFadeDelta = 1;
    /// <summary>
    /// Saved and restored as DataStr field 5. Nothing in this class advances it.
    /// </summary>
    public float attackCD = 0;
    public float AttackDelta {
        get{ return MapDataLib.abyss.abyssHeroList[id-1].atkDelta; }
    }
    /// <summary>
    /// After Init there are always five DataItem instances here, which lets getters read
    /// equip[i].id or lv without null checks. An empty slot has id 0 and lv 0.
    /// </summary>
    public DataItem[] equip = new DataItem[5];
    /// <summary>
    /// Carried items. The First*Id getters return 1-based positions into this list and use 0 for
    /// none, so callers subtract 1 before indexing.
    /// </summary>
    public List<DataItem> hasList = new List<DataItem>();
    /// <summary>
    /// Always holds two entries. Index 0 receives hot poison experience and supplies
    /// HPDropDebuffValue. Index 1 receives cold poison experience and supplies SpeedDebuffValue. A
    /// debuff counts as active while its lv is above 0.
    /// </summary>
    public DataItem[] debuff = new DataItem[2];
    /// <summary>
    /// AddBuff keeps at most three entries. UpdateBuffFade removes any entry whose lv reaches 0.
    /// </summary>
    public List<DataItem> buff = new List<DataItem>();
    /// <summary>
    /// Raised by items carrying erosion_add_protect_exp. GetPoison converts its level to defence
    /// experience that is subtracted from incoming erosion. It decays each buff tick.
    /// </summary>
    public DataItem erosionDefence;
    /// <summary>
    /// Saved as field 12. Strings with only 12 fields load it as 23 instead.
    /// </summary>
    public int startWeaponId = 21;
    public string Name {
        get{ return MapDataLib.abyss.abyssHeroList[id-1].name; }
    }
    public string NameWithLv {
        get{ return SentenceBank.GetStr("lv_n", "$n", lv) + Name; }
    }
    /// <summary>
    /// Reads the hp coefficient curve at the current level. Heroes whose row has canWear also get a
    /// bonus multiplier above level 999.
    /// </summary>
    public int BasicHpMax {
        get {
            if (CanWear && lv > 999) {
                // For example, lv 1998 gives 1 + 999/1998 = 1.5. The factor grows toward 2 as lv
                // rises and is 1 at exactly 999.
                float exceedBonus = 1 + (lv - 999) * 1f / lv;
                return Mathf.RoundToInt(MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].hpFuncCoefList, lv) * exceedBonus);
            } else {
                return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].hpFuncCoefList, lv);
            }
        }
    }
    /// <summary>
    /// Uses the same curve and the same above-999 bonus as BasicHpMax, but reads atkFuncCoefList.
    /// </summary>
    public int BasicATK {
        get {
            if (CanWear && lv > 999) {
                float exceedBonus = 1 + (lv - 999) * 1f / lv;
                return Mathf.RoundToInt(MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].atkFuncCoefList, lv) * exceedBonus);
            } else {
                return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].atkFuncCoefList, lv);
            }
        }
    }

    public int ThrowPower {
        get {
            return MapDataLib.abyss.abyssHeroList[id-1].throwPower;
        }
    }
    public int AttackRange {
        get {
            return MapDataLib.abyss.abyssHeroList[id-1].attackRange;
        }
    }
    public bool CanWear{
        get{
            return MapDataLib.abyss.abyssHeroList[id-1].canWear;
        }
    }
    /// <summary>
    /// Each entry is a percentage for one weapon type and is indexed by WeaponTypeInt - 1. Index 3
    /// also drives bare-hand throwing. If the lookup throws, the getter logs id and the list size
    /// and returns four entries of 100, so callers still receive a neutral list.
    /// </summary>
    public List<float> WeaponPowerList {
        get{
            try {
                return MapDataLib.abyss.abyssHeroList[id-1].weaponPowerList;
            } catch {
                Debug.Log("id = " + id + ",abyssHeroList.Count = " + MapDataLib.abyss.abyssHeroList.Count);
                return MyStrFunc.GetSplitFloatByChar("100#100#100#100", '#');
            }
        }
    }
    /// <summary>
    /// Counts every slot whose id is positive without checking lv, unlike ExistEquip. It also
    /// counts the cloth_hp_max of every buff, so an hpmax buff lifts the cap only while the buff
    /// lasts.
    /// </summary>
    public int HPMaxWithEquipment {
        get {
            int equipMaxHP = 0;
            // 0-hand 1-body 2-head 3-foot 4-accessory
            for (int i = 1; i <= 5; i++) {
                if (equip[i - 1].id > 0) {
                    equipMaxHP += equip[i - 1].GetValueByAttribute(AttributeType.cloth_hp_max)[0];
                }
            }
            for (int i = 1; i <= buff.Count; i++) {
                equipMaxHP += buff[i - 1].GetValueByAttribute(AttributeType.cloth_hp_max)[0];
            }
            return BasicHpMax + equipMaxHP;
        }
    }
    /// <summary>
    /// The power percentage is rounded and then sorted into bands: below 80 is bad, above 120 is
    /// good, and 80 through 120 is even. For example, 79.6 rounds to 80 and shows as even. With no
    /// weapon, index 3 is shown only when it is above 120, the same threshold CanThrow uses.
    /// </summary>
    public string CurrentWeaponPowerStr {
        get{
            string remark = "";
            int value;
            if (ExistEquip(1)) {
                int weaponTypeInt = equip[0].WeaponTypeInt;
                value = Mathf.RoundToInt(WeaponPowerList[weaponTypeInt - 1]);
                if (value < 80) {
                    remark += SentenceBank.GetStr("abyss_weapon_power_bad", "", "") + ": ";
                } else if (value > 120) {
                    remark += SentenceBank.GetStr("abyss_weapon_power_good", "", "") + ": ";
                } else {
                    remark += SentenceBank.GetStr("abyss_weapon_power_even", "", "") + ": ";
                }
                remark += value + "%";
            } else {
                value = Mathf.RoundToInt(WeaponPowerList[3]);
                if (value > 120) {
                    remark += SentenceBank.GetStr("abyss_weapon_power_throwCoef", "", "") + ":" + value + "%";
                } else {
                    remark += SentenceBank.GetStr("abyss_weapon_power_blank_hand", "", "");
                }
            }
            return remark;
        }
    }

    /// <summary>
    /// Only the weapon in slot 1 is scaled by the hero's power percentage for its type. The other
    /// four slots and every buff add their weapon_atk unscaled.
    /// </summary>
    public int ATKWithEquipment {
        get {
            int value = 0;
            if (ExistEquip(1)) {
                int weaponTypeInt = equip[0].WeaponTypeInt;
                float powerCoef = WeaponPowerList[weaponTypeInt - 1];
                // For example, weapon_atk 200 with a coefficient of 150 adds RoundToInt(200 * 150
                // * 0.01) = 300.
                value += Mathf.RoundToInt( equip[0].GetValueByAttribute(AttributeType.weapon_atk)[0] * powerCoef * 0.01f );
            }
            for (int i = 2; i <= 5; i++) {
                if (equip[i-1].id > 0) {
                    value += equip[i - 1].GetValueByAttribute(AttributeType.weapon_atk)[0];
                }
            }
            for (int i = 1; i <= buff.Count; i++) {
                value += buff[i - 1].GetValueByAttribute(AttributeType.weapon_atk)[0];
            }
            // The result is capped at 32767, the largest 16-bit signed value.
            return Mathf.Min(32767, BasicATK + value);
        }
    }

    /// <summary>
    /// Converts hp to a whole percentage of the max, clamped to 0..100, and passes it as the level
    /// argument of the low-HP curve. For example, 30 hp of 120 gives 25. The result is then used as
    /// a percent multiplier.
    /// </summary>
    public int LowHPBonus {
        get{
            return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id-1].lessHpAtkBonusCoefList, Mathf.Min(100, Mathf.Max(0, Mathf.RoundToInt(hp * 100f / HPMaxWithEquipment))));
        }
    }
    public int ATKWithLowHPBonus {
        get{
            // For example, 200 attack with a LowHPBonus of 130 gives RoundToInt(200 * 130 / 100) =
            // 260.
            return Mathf.RoundToInt(ATKWithEquipment * LowHPBonus / 100f);
        }
    }

    public int CurrentThrowAtk {
        get{
            // Returns 0 when the hero cannot throw or carries no throw item. Otherwise it uses the
            // first throw item in hasList.
            if(!CanThrow || FirstThrowId == 0){
                return 0;
            }
            // Takes the first throw item's attack value at its level, then multiplies by
            // ThrowPower% and by LowHPBonus%. For example, 400 * 150/100 * 120/100 = 720.
            return Mathf.RoundToInt(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(hasList[FirstThrowId-1].id, hasList[FirstThrowId-1].lv) * ThrowPower / 100f * LowHPBonus / 100f);
        }
    }

    public int SpeedDebuffValue {
        get{
            // Read from debuff[1] whether or not that debuff is active. TotalSpeedWithAll adds it
            // as it comes, whatever its sign.
            return debuff[1].GetValueByAttribute(AttributeType.speed)[0];
        }
    }
    public int HPDropDebuffValue {
        get{
            // Read from debuff[0]. UpdateDebuffFade applies it to hp only when it is negative.
            return debuff[0].GetValueByAttribute(AttributeType.hp_add_per_second)[0];
        }
    }

    /// <summary>
    /// Sums hp_add_per_second over all buffs and all existing equipment. UpdateBuffFade adds the
    /// total once per buff tick.
    /// </summary>
    public int HPRiseBuffValue {
        get {
            int value = 0;
            for (int i = 1; i <= buff.Count; i++) {
                value += buff[i-1].GetValueByAttribute(AttributeType.hp_add_per_second)[0];
            }
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    value += equip[i-1].GetValueByAttribute(AttributeType.hp_add_per_second)[0];
                }
            }
            return value;
        }
    }

    /// <summary>
    /// Sums only the defence of existing equipment. The table row adds no base value.
    /// </summary>
    public int Defence {
        get{
            int value = 0;
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    value += equip[i-1].GetValueByAttribute(AttributeType.defence)[0];
                }
            }
            return value;
        }
    }
    public int BasicEvade {
        get {
            return MapDataLib.abyss.abyssHeroList[id - 1].evadeRate;
        }
    }
    // evade%
    public float TotalEvadeWithEquipment {
        get {
            float baseValue = BasicEvade;
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    baseValue += equip[i-1].GetValueByAttribute(AttributeType.evade)[0] * 0.1f;
                }
            }
            return baseValue;
        }
    }
    public int GetErosionAttackValue {
        get {
            if (!ExistEquip(1)) {
                return 0;
            }
            // The weapon's add_erosion_per_attack is capped at the experience needed for level
            // 300.
            return Mathf.Min(MapDataLib.mdItemLib.GetExpNeedByLv(300), equip[0].GetValueByAttribute(AttributeType.add_erosion_per_attack)[0]);
        }
    }
    /// <summary>
    /// The result is equipment speed plus the cold debuff's speed value. ItemGenerate limits the
    /// result to at most 60 when it uses it.
    /// </summary>
    public int TotalSpeedWithAll {
        get{
            int speedValue = 0;
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    speedValue += equip[i-1].GetValueByAttribute(AttributeType.speed)[0];
                }
            }
            speedValue += SpeedDebuffValue;
            return speedValue;
        }
    }

    /// <summary>
    /// Counts only buffs. Equipment never contributes to this bonus.
    /// </summary>
    public int AbyssExpBonus {
        get {
            int bonus = 0;
            for (int i = 1; i <= buff.Count; i++) {
                bonus += buff[i - 1].GetValueByAttribute(AttributeType.abyss_exp_bonus)[0];
            }
            return bonus;
        }
    }
    /// <summary>
    /// Starts from the table percentage and adds each existing item's per-mille value times 0.1.
    /// For example, 25 per mille adds 2.5.
    /// </summary>
    public float SuckBloodPct {
        get {
            float pct = MapDataLib.abyss.abyssHeroList[id - 1].suckBloodPct;
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    pct += equip[i - 1].GetValueByAttribute(AttributeType.suck_blood_pml)[0] * 0.1f;
                }
            }
            return pct;
        }
    }
    /// <summary>
    /// Built the same way as SuckBloodPct, from the table percentage plus 0.1 times each item's
    /// per-mille reflect value.
    /// </summary>
    public float ReflectDamagePct {
        get {
            float pct = MapDataLib.abyss.abyssHeroList[id - 1].reflectDamagePct;
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    pct += equip[i - 1].GetValueByAttribute(AttributeType.reflect_demage_pml)[0] * 0.1f;
                }
            }
            return pct;
        }
    }
    public List<int> LandWaterHPDropRate1000 {
        get {
            return MapDataLib.abyss.abyssHeroList[id - 1].landWaterHPDropRate1000;
        }
    }
    public int DefaultAIEat {
        get {
            return MapDataLib.abyss.abyssHeroList[id - 1].defaultAIEat;
        }
    }
    public int IsSealPanel {
        get {
            return MapDataLib.abyss.abyssHeroList[id - 1].isSealPanel;
        }
    }
    /// <summary>
    /// UpdateBuffFade divides elapsed time by 1 + this/100, so a value of 100 makes buffs decay
    /// half as fast.
    /// </summary>
    public int BuffTimeMultipleX100 {
        get {
            return MapDataLib.abyss.abyssHeroList[id - 1].buffTimeMultipleX100;
        }
    }
    /// <summary>
    /// The current abyss round time, rounded to whole units, is the argument passed to the
    /// coefficient curve.
    /// </summary>
    public int AtkTimeBonus {
        get {
            return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id-1].atkTimeBonusCoefList, Mathf.RoundToInt(GameSlot.dataBag.currentAbyssRoundTime));
        }
    }
    public HeroSpecialSkill SpecialSkill {
        get {
            return MapDataLib.abyss.abyssHeroList[id - 1].specialSkill;
        }
    }
    public int BadFoodAI {
        get {
            return MapDataLib.abyss.abyssHeroList[id - 1].badFoodAI;
        }
    }



    public int StartMoney {
        get {
            return MapDataLib.abyss.abyssHeroList[id - 1].startMoney;
        }
    }

    public int BasicShopRate {
        get {
            return MapDataLib.abyss.abyssHeroList[id - 1].shopRate;
        }
    }
    /// <summary>
    /// Returns true exactly when the table shopRate is 100 or more.
    /// </summary>
    public bool FreeShopRefresh {
        get {
            bool freeShopRefresh = false;
            if (MapDataLib.abyss.abyssHeroList[id - 1].shopRate >= 100)
            {
                freeShopRefresh = true;
            }
            return freeShopRefresh;
        }
    }
    public int BasicDropRate {
        get {
            return MapDataLib.abyss.abyssHeroList[id-1].dropRate;
        }
    }
    public int BasicStealRate {
        get{
            return MapDataLib.abyss.abyssHeroList[id-1].stealRate;
        }
    }
    /// <summary>
    /// A hero that can throw predicts the larger of its throw and melee attacks. Any other hero
    /// predicts its melee attack only.
    /// </summary>
    public int NextPredictAtk {
        get {
            if (CanThrow) {
                return Mathf.Max(CurrentThrowAtk,ATKWithLowHPBonus);
            } else {
                return ATKWithLowHPBonus;
            }
        }
    }

    /// <summary>
    /// Builds one entry per slot in slot order. A slot counts when its lv is above 0; its id is not
    /// checked.
    /// </summary>
    public List<int> HotPoisonDefenceLv {
        get {
            List<int> list = new List<int>();
            for (int i = 1; i <= 5; i++) {
                if (equip[i-1].lv > 0) {
                    list.Add(equip[i-1].GetValueByAttribute(AttributeType.protect_from_hot)[0]);
                } else {
                    list.Add(0);
                }
            }
            return list;
        }
    }
    /// <summary>
    /// Sums all five slots, divides by 4 and rounds up. For example, 3+4+5+0+0 = 12 gives 3, and 13
    /// gives 4.
    /// </summary>
    public int HotPoisonAverageDefenceLv {
        get {
            int totalValue = 0;
            for (int i = 1; i <= 5; i++) {
                if (equip[i-1].lv > 0) {
                    totalValue += equip[i-1].GetValueByAttribute(AttributeType.protect_from_hot)[0];
                }
            }
            return Mathf.CeilToInt(totalValue * (1f / 4f));
        }
    }
    public List<int> ColdPoisonDefenceLv {
        get {
            List<int> list = new List<int>();
            for (int i = 1; i <= 5; i++) {
                if (equip[i-1].lv > 0) {
                    list.Add(equip[i-1].GetValueByAttribute(AttributeType.protect_from_cold)[0]);
                } else {
                    list.Add(0);
                }
            }
            return list;
        }
    }
    public int ColdPoisonAverageDefenceLv {
        get {
            int totalValue = 0;
            for (int i = 1; i <= 5; i++) {
                if (equip[i-1].lv > 0) {
                    totalValue += equip[i-1].GetValueByAttribute(AttributeType.protect_from_cold)[0];
                }
            }
            return Mathf.CeilToInt(totalValue * (1f / 4f));
        }
    }
    /// <summary>
    /// Both the level-based and the per-attack variant of each poison map to the same list. Any
    /// other type, erosion included, gets five zeros.
    /// </summary>
    public List<int> PoisonDefenceLv(AttributeType attributeType) {
        if (attributeType == AttributeType.hot_poison_lv || attributeType == AttributeType.add_hot_exp_per_attack) {
            Debug.Log("HotPoisonDefenceLv = " + MyStrFunc.ListIntCombineStr(HotPoisonDefenceLv));
            return HotPoisonDefenceLv;
        } else if (attributeType == AttributeType.cold_poison_lv || attributeType == AttributeType.add_cold_exp_per_attack) {
            Debug.Log("ColdPoisonDefenceLv = " + MyStrFunc.ListIntCombineStr(ColdPoisonDefenceLv));
            return ColdPoisonDefenceLv;
        } else {
            List<int> list = new List<int>();
            for (int i = 1; i <= 5; i++) {
                list.Add(0);
            }
            return list;
        }
    }
    /// <summary>
    /// Any type other than the hot or cold variants, erosion included, yields 0.
    /// </summary>
    public int PoisonAverageDefenceLv(AttributeType attributeType) {
        int avgValue = 0;
        if (attributeType == AttributeType.hot_poison_lv || attributeType == AttributeType.add_hot_exp_per_attack) {
            return HotPoisonAverageDefenceLv;
        } else if (attributeType == AttributeType.cold_poison_lv || attributeType == AttributeType.add_cold_exp_per_attack) {
            return ColdPoisonAverageDefenceLv;
        }
        return avgValue;
    }

    /// <summary>
    /// UpdatePoisonEquip adds this total to debuff[0] once per PoisonEquipDelta interval.
    /// </summary>
    public int TotalHotPoisonEquipAddExp {
        get {
            int allExp = 0;
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    allExp += equip[i-1].GetValueByAttribute(AttributeType.add_hot_exp_from_cloth_perXsec)[0];
                }
            }
            return allExp;
        }
    }
    public int TotalColdPoisonEquipAddExp {
        get {
            int allExp = 0;
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    allExp += equip[i-1].GetValueByAttribute(AttributeType.add_cold_exp_from_cloth_perXsec)[0];
                }
            }
            return allExp;
        }
    }
    /// <summary>
    /// Only the weapon slot contributes here, unlike the cloth totals above that sum all five
    /// slots.
    /// </summary>
    public int TotalWeaponHotPoisonAddExp {
        get {
            int allExp = 0;
            if (ExistEquip(1)) {
                allExp += equip[0].GetValueByAttribute(AttributeType.add_hot_exp_per_attack)[0];
            }
            return allExp;
        }
    }
    public int TotalWeaponColdPoisonAddExp {
        get {
            int allExp = 0;
            if (ExistEquip(1)) {
                allExp += equip[0].GetValueByAttribute(AttributeType.add_cold_exp_per_attack)[0];
            }
            return allExp;
        }
    }
    public int TotalBowErosionPoisonAddExp {
        get {
            int allExp = 0;
            if (ExistEquip(1)) {
                allExp += equip[0].GetValueByAttribute(AttributeType.erosion_poison_exp)[0];
            }
            return allExp;
        }
    }

    /// <summary>
    /// Acts as a percentage speed-up of debuff decay in UpdateDebuffFade and sums existing
    /// equipment and buffs.
    /// </summary>
    public int TotalDebuffSpeedUpBonus {
        get {
            int bonus = 0;
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    bonus += equip[i-1].GetValueByAttribute(AttributeType.fast_debuff_fade)[0];
                }
            }
            for (int i = 1; i <= buff.Count; i++) {
                bonus += buff[i-1].GetValueByAttribute(AttributeType.fast_debuff_fade)[0];
            }
            return bonus;
        }
    }

    /// <summary>
    /// A hero can throw only when weapon-power index 3 is strictly above 120, so exactly 120
    /// returns false. A lookup failure logs the list and returns false.
    /// </summary>
    public bool CanThrow {
        get{
            try {
                if (MapDataLib.abyss.abyssHeroList[id - 1].weaponPowerList[3] > 120) {
                    return true;
                }else{
                    return false;
                }
            } catch {
                for (int i = 1; i <= MapDataLib.abyss.abyssHeroList[id - 1].weaponPowerList.Count; i++){
                    Debug.Log(MapDataLib.abyss.abyssHeroList[id-1].weaponPowerList[i-1]);
                }
                Debug.Log("CanThrow error. id = " + id + ",MapDataLib.abyss.abyssHeroList.count=" + MapDataLib.abyss.abyssHeroList.Count);
                return false;
            }
        }
    }
    /// <summary>
    /// Scans hasList in order and decides by whichever qualifying item comes first. A throw item
    /// means enemy and a food or potion means self. Items that are neither are skipped.
    /// </summary>
    public ThrowTargetType NowCanThrowType {
        get{
            if (!CanThrow) {
                return ThrowTargetType.none;
            }else if (hasList.Count == 0){
                return ThrowTargetType.none;
            }
            for (int i = 1; i <= hasList.Count; i++) {
                if (hasList[i - 1].IsThrowItem) {
                    return ThrowTargetType.enemy;
                }else if (hasList[i - 1].IsFoodOrPotion){
                    return ThrowTargetType.self;
                }
            }
            return ThrowTargetType.none;
        }
    }
    /// <summary>
    /// This and the next five getters return the 1-based position of the first matching item, or 0
    /// when none matches.
    /// </summary>
    public int FirstHasFoodOrPotionId {
        get{
            for (int i = 1; i <= hasList.Count; i++) {
                if (hasList[i-1].IsFoodOrPotion) {
                    return i;
                }
            }
            return 0;
        }
    }
    public int FirstHasFoodId {
        get{
            for (int i = 1; i <= hasList.Count; i++) {
                if (hasList[i-1].IsFood) {
                    return i;
                }
            }
            return 0;
        }
    }
    public int FirstHasHotCurePotionId {
        get{
            for (int i = 1; i <= hasList.Count; i++) {
                if (hasList[i-1].AttriTypeList.Contains(AttributeType.hot_potion_cure_exp)) {
                    return i;
                }
            }
            return 0;
        }
    }
    public int FirstHasColdCurePotionId {
        get{
            for (int i = 1; i <= hasList.Count; i++) {
                if (hasList[i-1].AttriTypeList.Contains(AttributeType.cold_potion_cure_exp)) {
                    return i;
                }
            }
            return 0;
        }
    }
    public int FirstThrowId {
        get{
            for (int i = 1; i <= hasList.Count; i++) {
                if (hasList[i-1].IsThrowItem) {
                    return i;
                }
            }
            return 0;
        }
    }
    /// <summary>
    /// Matches the first item whose ArrowCount is positive.
    /// </summary>
    public int FirstArrowBagOrderId {
        get{
            for (int i = 1; i <= hasList.Count; i++) {
                if (hasList[i-1].ArrowCount > 0) {
                    return i;
                }
            }
            return 0;
        }
    }
    /// <summary>
    /// When this list is non-empty, ItemGenerate produces items and the constructors compute
    /// itemGenerateDelta and itemGenerateLv.
    /// </summary>
    public List<int> GenerateItemIdList {
        get{
            return MapDataLib.abyss.abyssHeroList[id-1].generateItemIdList;
        }
    }
    /// <summary>
    /// Holds the seconds of scaled time between generated items and the level they are made at.
    /// Both stay at 1 unless the hero's generate list is non-empty.
    /// </summary>
    public float itemGenerateDelta = 1;
    public int itemGenerateLv = 1;


    // @ Equipment
    public int MaxEquipLv {
        get{
            int maxLv = 0;
            for (int i = 1; i <= 5; i++) {
                if (equip[i-1].lv > maxLv) {
                    maxLv = equip[i-1].lv;
                }
            }
            return maxLv;
        }
    }
    // 初始化
    void Init()
    {
        for (int i = 1; i <= 5; i++)
        {
            equip[i - 1] = new DataItem(0, 0, 0, i);
        }
        hasList.Clear();
        buff.Clear();
        debuff[0] = new DataItem(68, 0, 0, 1);
        debuff[1] = new DataItem(69, 0, 0, 2);
        erosionDefence = new DataItem(70, 0, 0, 3);
    }

    public DataAbyssHero()
    {
        Init();
    }
    /// <summary>
    /// The order matters: equipment is rolled first, then hp is set from the cap, then carried
    /// items are added.
    /// </summary>
    public DataAbyssHero(int newId, int newLv, int newSide)
    {
        Init();
        id = newId;
        lv = newLv;
        currentExp = 0;
        for (int i = 1; i <= 5; i++)
        {
            // initItemList rows 1-5 are slot items, where x is the item id and y is a percent
            // chance. Random.Range(1, 101) returns 1..100, so a y of 30 succeeds on 30 of the 100
            // outcomes and a y of 100 or more always succeeds.
            Vector2Int itemInfo = MapDataLib.abyss.abyssHeroList[id - 1].initItemList[i - 1];
            if (itemInfo.x > 0)
            {
                if (UnityEngine.Random.Range(1, 101) <= itemInfo.y)
                {
                    // The experience is set one below the amount needed at the capped level, so
                    // the item starts just short of leveling.
                    int exp = MapDataLib.mdItemLib.GetExpNeedByLv(Mathf.Min(500, lv)) - 1;
                    equip[i - 1] = new DataItem(itemInfo.x, Mathf.Min(500, lv), exp, i);     // 部位就是i，1=弓，2=身体，3=头，4=脚，5=饰品，完美契合
                }
            }
        }
        // Starting hp equals the full cap including equipment cloth_hp_max. Init cleared buff, so
        // buffs add nothing yet.
        hp = HPMaxWithEquipment;
        lifes = MapDataLib.abyss.abyssHeroList[id - 1].lifes;
        side = newSide;
        beStolenCDTime = 0;

        // For side 1, rows 6-9 become carried items with a level cap by kind: 500 for equipment,
        // 999 for throw items, and the hero's lv for anything else. Experience always comes from
        // the 500-capped level.
        if (side == 1)
        {
            for (int i = 6; i <= 9; i++)
            {
                Vector2Int itemInfo = MapDataLib.abyss.abyssHeroList[id - 1].initItemList[i - 1];
                if (itemInfo.x > 0)
                {
                    if (UnityEngine.Random.Range(1, 101) <= itemInfo.y)
                    {
                        int exp = MapDataLib.mdItemLib.GetExpNeedByLv(Mathf.Min(500, lv)) - 1;
                        int itemLv;
                        if (MapDataLib.mdItemLib.item[itemInfo.x - 1].IsEquipment)
                        {
                            itemLv = Mathf.Min(500, lv);
                        }
                        else if (MapDataLib.mdItemLib.item[itemInfo.x - 1].IsThrowItem)
                        {
                            itemLv = Mathf.Min(999, lv); 
                        }
                        else
                        {
                            itemLv = lv;
                        }
                        hasList.Add(new DataItem(itemInfo.x, itemLv, exp, hasList.Count + 1));
                    }
                }
            }
        }          // 6-9是手持物品
        else
        {
            // Any other side gets carried items only if it can throw, and then only throw items or
            // food, made at the hero's own level.
            if (CanThrow)
            {
                for (int i = 6; i <= 9; i++)
                {
                    Vector2Int itemInfo = MapDataLib.abyss.abyssHeroList[id - 1].initItemList[i - 1];
                    if (itemInfo.x > 0)
                    {
                        if (UnityEngine.Random.Range(1, 101) <= itemInfo.y)
                        {
                            int itemId = itemInfo.x;
                            bool canPutIn = false;
                            if (MapDataLib.mdItemLib.item[itemId - 1].IsThrowItem || MapDataLib.mdItemLib.item[itemId - 1].IsFood)
                            {
                                canPutIn = true;
                            }
                            if (canPutIn)
                            {
                                int exp = MapDataLib.mdItemLib.GetExpNeedByLv(lv) - 1;
                                hasList.Add(new DataItem(itemInfo.x, lv, exp, hasList.Count + 1));      // 敌人要投掷的东西，适配其等级
                            }
                        }
                    }
                }
            }
        }          // 6-9是手持物品
        // Arrow bags above level 999 are brought down to 999, with experience one below that
        // level's requirement.
        for (int i = 1; i <= hasList.Count; i++) {
            if (hasList[i-1].IsArrowBag && hasList[i-1].lv > 999) {
                hasList[i-1].lv = 999;
                hasList[i - 1].exp = MapDataLib.mdItemLib.GetExpNeedByLv(999) - 1;
            }
        }


        // These values are derived from the hero level because they are not saved. The string
        // constructor repeats the same computation.
        if (MapDataLib.abyss.abyssHeroList[id - 1].generateItemIdList.Count > 0)
        {
            itemGenerateDelta = MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].generateItemCDCoefList, lv);
            itemGenerateLv = MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].generateItemLvCoefList, lv);
        }
    }
    /// <summary>
    /// Accumulates speed-scaled time in ItemGenerate. It is not saved, so generation restarts from
    /// 0 after a reload.
    /// </summary>
    public float itemGenerateCD = 0;
    /// <summary>
    /// Reads the comma fields in the order DataStr writes them. Fields 6, 7, 8 and 10 are item
    /// lists joined by '|'.
    /// </summary>
    public DataAbyssHero(string DataStr)
    {
        Init();
        // An empty string leaves the Init defaults in place: id 1, lv 1, hp 1, side -1 and empty
        // slots.
        if (DataStr == "")
        {
            return;
        }
        // Fields 0-11 are required, because indexing a shorter list throws.
        List<string> dStr = MyStrFunc.GetSplitStrByCSVFormat(DataStr, ',');
        id = int.Parse(dStr[0]);
        lv = int.Parse(dStr[1]);
        hp = int.Parse(dStr[2]);
        side = int.Parse(dStr[3]);
        // The invariant culture makes the decimal point parse the same way DataStr writes it,
        // whatever the device locale.
        debuffFadeCD = float.Parse(dStr[4], CultureInfo.InvariantCulture);
        attackCD = float.Parse(dStr[5], CultureInfo.InvariantCulture);
        List<string> equipStr = MyStrFunc.GetSplitStringByChar(dStr[6], '|');
        List<string> hasListStr = MyStrFunc.GetSplitStringByChar(dStr[7], '|');
        List<string> debuffStr = MyStrFunc.GetSplitStringByChar(dStr[8], '|');
        string erosionDefenceStr = dStr[9];
        List<string> buffStr = MyStrFunc.GetSplitStringByChar(dStr[10], '|');
        lifes = int.Parse(dStr[11]);
        // A string with only 12 fields lacks startWeaponId. It gets 23 and an on-screen error
        // bullet.
        if (dStr.Count >= 13) { 
            startWeaponId = int.Parse(dStr[12]);
        } else {
            startWeaponId = 23; // 以前将没有武器id设置成这里就行了
            TextBullet.printErrorInfoBullet("旧版无储存初始武器深渊存档");
        }
        // A string with only 13 fields has no experience field and keeps currentExp at 0.
        if (dStr.Count >= 14) { 
            currentExp = int.Parse(dStr[13]);
        }

        // Exactly five equipment entries must be present in field 6.
        for (int i = 1; i <= 5; i++)
        {
            equip[i - 1] = new DataItem(equipStr[i - 1]);
        }
        for (int i = 1; i <= hasListStr.Count; i++)
        {
            hasList.Add(new DataItem(hasListStr[i - 1]));
        }
        // Field 8 must hold two entries, hot debuff first.
        debuff[0] = new DataItem(debuffStr[0]);
        debuff[1] = new DataItem(debuffStr[1]);
        erosionDefence = new DataItem(erosionDefenceStr);
        for (int i = 1; i <= buffStr.Count; i++) {
            buff.Add(new DataItem(buffStr[i - 1]));
        }
        if (MapDataLib.abyss.abyssHeroList[id - 1].generateItemIdList.Count > 0)
        {
            itemGenerateDelta = MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].generateItemCDCoefList, lv);
            itemGenerateLv = MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].generateItemLvCoefList, lv);
        }
        // Runs after all slots are loaded so their levels can be capped.
        WashEquipLv();// 清洗旧版中等级超出上限的装备
    }
    /// <summary>
    /// Writes 14 fields in the exact order the string constructor reads them. A new field must be
    /// appended at the end and guarded by a count check there so older strings still load.
    /// </summary>
    public string DataStr
    {
        get
        {
            string str = "";
            str += id + "," + lv + "," + hp + "," + side + "," + debuffFadeCD.ToString(CultureInfo.InvariantCulture) + "," + attackCD.ToString(CultureInfo.InvariantCulture) + ",";
            str += EquipStr + "," + HasListStr + ",";
            str += debuff[0].DataStr + "|" + debuff[1].DataStr + "," + erosionDefence.DataStr + ",";
            for (int i = 1; i <= buff.Count; i++) {
                str += buff[i - 1].DataStr;
                // Buff entries are joined without a trailing separator. HasListStr uses the same
                // pattern.
                if (i < buff.Count) {               //用|分隔
                    str += "|";
                }
            }
            str += "," + lifes + "," + startWeaponId + "," + currentExp;
            return str;
        }
    }
    /// <summary>
    /// Always writes five entries separated by four '|' characters, which matches the five the
    /// string constructor expects.
    /// </summary>
    public string EquipStr
    {
        get
        { 
            string str = "";
            for (int i = 1; i <= 4; i++)
            {
                str += equip[i - 1].DataStr + "|";
            }
            str += equip[4].DataStr;
            return str;
        }
    }
    /// <summary>
    /// Uses the same five-part layout as EquipStr but with display names, for UI text.
    /// </summary>
    public string EquipBriefText {
        get{
            string str = "";
            for (int i = 1; i <= 4; i++)
            {
                str += equip[i - 1].NameWithLv + "|";
            }
            str += equip[4].NameWithLv;
            return str;
        }
    }
    public string HasListStr
    {
        get
        {
            string str = "";
            for (int i = 1; i <= hasList.Count; i++)
            {
                str += hasList[i - 1].DataStr;
                if (i < hasList.Count)
                {               //这里曾经的是buff.count导致产生出hi的现象
                    str += "|";
                }
            }
            return str;
        }
    }


    /// <summary>
    /// 因为现在理论上可以合成10级的弓和9级身上一切只能穿一件的装备，
    /// 所以在把10级的弓和9级身上一切进行分解时，比较划算，但在旧版中需要对
    /// 这个突破上限进行截取
    /// </summary>
    void WashEquipLv() {
        if (ExistEquip(1)) {
            if (equip[0].lv > 9999) {
                equip[0].lv = 9999;
                equip[0].exp = Mathf.Min(equip[0].exp, MapDataLib.mdItemLib.GetExpNeedByLv(9999));
            }
        }
        for (int i = 2; i <= 5; i++) {
            if (ExistEquip(i)) {
                if (equip[i-1].lv > 999) {
                    equip[i-1].lv = 999;
                    equip[i - 1].exp = Mathf.Min(equip[i - 1].exp, MapDataLib.mdItemLib.GetExpNeedByLv(999));
                }
            }
        }
    }

    public void AddExp(int exp) {
        string str = "";
        currentExp += exp;
        // Each pass subtracts the requirement of the current level before incrementing, so one
        // large gain can cross several levels, each with its own "+1" text. At level 300 the loop
        // stops and further experience just accumulates.
        while (currentExp >= MapDataLib.mdItemLib.GetExpNeedByLv(lv) && lv < 300) {
            currentExp -= MapDataLib.mdItemLib.GetExpNeedByLv(lv);
            lv++;
            str = SentenceBank.GetStr("lv", "", "") + "+1";
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(135 * side, 180, 0), "", 0.5f));
        }
    }
    public float ExpPct {
        get{
            // Gives the progress fraction within the current level, or 0 from level 300 on, where
            // AddExp stops leveling.
            if (lv >= 300) {
                return 0;
            } else {
                return currentExp * 1f / MapDataLib.mdItemLib.GetExpNeedByLv(lv);
            }
        }
    }

    /// <summary>
    /// position对应数组下标，由1开始
    /// </summary>
    /// <param name="equipPosition"></param>
    /// <returns></returns>
    public string EquipmentNameWithLv(int equipPosition){
        if (ExistEquip(equipPosition)) {
            return equip[equipPosition-1].NameWithLv;
        }else{
            return "---";
        }
    }
    /// <summary>
    /// A slot exists only if both id and lv are positive. The position is 1-based, and values
    /// outside 1..5 throw.
    /// </summary>
    public bool ExistEquip(int equipPosition){
        if (equip[equipPosition-1].id > 0 && equip[equipPosition-1].lv > 0) {
            return true;
        }else{
            return false;
        }
    }
    /// <summary>
    /// Clears only id and lv, so other fields of the item such as exp remain. ExistEquip returns
    /// false afterwards.
    /// </summary>
    public void DeleteEquip(int equipPosition){
        equip[equipPosition-1].id = 0;
        equip[equipPosition-1].lv = 0;
    }
    /// <summary>
    /// Positive values are damage and negative values are healing. Only healing is clamped, to
    /// HPMaxWithEquipment. A value of 0 changes nothing but still reaches the equipment fade below.
    /// </summary>
    public void RemoveHP(int value, int equipPart, int fadeValue, bool isFadeEquip = true, float pctMultiple = 1, int iconId = 21){
        if (value > 0) {
            hp -= value;
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, "-" + value, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 240, 0), "", 0.5f, false, iconId));
            if (side == 1)
            {
                GameStatus.monsterGetDamage = true;
            }
            else
            {
                GameStatus.heroGetDamage = true;
            }
            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
        } else if (value < 0) {
            hp -= value;
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, "+" + (-value), 30, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 240, 0), "", 0.5f, false, iconId));
            if (hp > HPMaxWithEquipment)
            {
                hp = HPMaxWithEquipment;
            }
            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
        }
        // equipPart is cast to EquipType, and EquipFade casts it back to the 1-based slot index.
        if (isFadeEquip) {
            EquipFade((EquipType)equipPart, fadeValue, pctMultiple);
        }
    }

    /// <summary>
    /// hero：id1攻击id2时调用：
    /// thisHero.RecoverHPBySuck(lastFight.recoverHp);
    /// </summary>
    /// <param name="value"></param>
    public void RecoverHPBySuck(int value) {
        // Healing from life steal is capped at HPMaxWithEquipment, like the other healing paths.
        hp += value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.GetStr("abyss_suck_blood", "$n", value.ToString()), 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 270, 0), "", 0.5f, false, 152));
        if (hp > HPMaxWithEquipment) {
            hp = HPMaxWithEquipment;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }
    /// <summary>
    /// Lowers hp and sets the damage flags like RemoveHP, but never wears down equipment.
    /// </summary>
    public void RemoveHPByReflect(int value) {
        hp -= value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.GetStr("abyss_reflect_damage", "$n", value.ToString()), 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 210, 0), "", 0.5f, false, 154));
        if (side == 1) 
        {
            GameStatus.monsterGetDamage = true;
        }
        else 
        {
            GameStatus.heroGetDamage = true;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }
    /// <summary>
    /// 水上非鱼扣血，由本类和LandWaterState调用
    /// </summary>
    /// <param name="value"></param>
    public void RemoveHPByDrown(int value) {
        // Damage from this path uses its own text and icon and does not fade equipment.
        hp -= value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.GetStr("abyss_drown_damage", "", "") + "-" + value, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 230, 0), "", 0.5f, false, 36));
        if (side == 1) {
            GameStatus.monsterGetDamage = true;
        } else {
            GameStatus.heroGetDamage = true;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }
    public void RemoveHPByDrought(int value) {
        hp -= value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.GetStr("abyss_drought_damage", "", "") + "-" + value, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 230, 0), "", 0.5f, false, 36));
        if (side == 1)
        {
            GameStatus.monsterGetDamage = true;
        }
        else
        {
            GameStatus.heroGetDamage = true;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }
    public void RecoverHPByDrown(int value) {
        // Healing is capped at HPMaxWithEquipment.
        hp += value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.GetStr("abyss_fish_in_water","","") + "+" + value, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 270, 0), "", 0.5f, false, 36));
        if (hp > HPMaxWithEquipment) {
            hp = HPMaxWithEquipment;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }

    /// <summary>
    /// 怨怼坤复仇发动时扣血，由LandWaterState调用
    /// </summary>
    /// <param name="value"></param>
    public void RemoveHPByWorm(int value) {
        // Damage from this path uses its own text and icon and does not fade equipment.
        hp -= value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.GetStr("abyss_worm_damage", "", "") + "-" + value, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 190, 0), "", 0.5f, false, 164));
        if (side == 1) {
            GameStatus.monsterGetDamage = true;
        } else {
            GameStatus.heroGetDamage = true;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }

    public void ItemGenerate()
    {
        if (GenerateItemIdList.Count > 0)
        {
            // The speed used here is at most 60, so the denominator is at least 40. For example,
            // speed 60 gives 2.5, speed 20 gives 1.25, and speed -25 gives 0.8, which slows
            // generation.
            float speedCoef = 100f / (100 - Mathf.Min(60, TotalSpeedWithAll));
            itemGenerateCD += Time.deltaTime * speedCoef;
            // At most one item is produced per call. The excess time carries over to the next
            // frame.
            if (itemGenerateCD > itemGenerateDelta)
            {
                itemGenerateCD -= itemGenerateDelta;
                // Each id in GenerateItemIdList has an equal chance.
                int n = UnityEngine.Random.Range(1, GenerateItemIdList.Count + 1);
                int itemId = GenerateItemIdList[n - 1];
                int itemLv = itemGenerateLv;
                if (MapDataLib.mdItemLib.item[itemId - 1].IsThrowItem)
                {
                    itemLv = Mathf.Min(itemLv, 999);
                }
                // The new item has experience 0, its throw-item level is capped at 999, and
                // hasList has no size limit here.
                hasList.Add(new DataItem(itemId, itemLv, 0, 0));
                Debug.Log("side = " + side + ",haslist=" + HasListStr);
            }
        }
    }
    public void UpdateDebuffFade()
    {
        debuffFadeCD += Time.deltaTime;
        // Fires once per second of unscaled time, keeping the remainder.
        if (debuffFadeCD > DebuffFadeDelta)
        {
            debuffFadeCD -= DebuffFadeDelta;
            // Only a negative value is applied, and hp is not clamped at zero here.
            if (HPDropDebuffValue < 0)
            {
                hp += HPDropDebuffValue;
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, HPDropDebuffValue.ToString(), 29, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 270, 0), "", 0.5f, false, 14));
            }

            for (int i = 2;i >= 1;i--)
            {
                if (debuff[i - 1].lv > 0)
                {
                    // Each active debuff fades by 20% of its ExpMax, scaled by the speed-up bonus.
                    // For example, an ExpMax of 500 with a bonus of 50 fades 500 * 0.2 * 1.5 =
                    // 150.
                    debuff[i - 1].Fade(Mathf.RoundToInt(debuff[i - 1].ExpMax * 0.2f * (1f + TotalDebuffSpeedUpBonus / 100f)));
                }
            }
            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
        }
    }
    public void UpdateBuffFade()
    {
        // Elapsed time is slowed by the hero's buff multiplier. For example, a
        // BuffTimeMultipleX100 of 100 halves the rate, so each tick takes two real seconds.
        buffFadeCD += Time.deltaTime / (1f + BuffTimeMultipleX100 * 0.01f);
        if (buffFadeCD > BuffFadeDelta)
        {
            buffFadeCD -= BuffFadeDelta;
            if (HPRiseBuffValue > 0)
            {
                // Healing from buffs and equipment is capped at HPMaxWithEquipment.
                hp += HPRiseBuffValue;
                if (hp > HPMaxWithEquipment)
                {
                    hp = HPMaxWithEquipment;
                }
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, HPRiseBuffValue.ToString(), 26, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 270, 0), "", 0.5f, false, 3));
            }

            if (erosionDefence.lv > 0) {
                erosionDefence.Fade(Mathf.RoundToInt(erosionDefence.ExpMax * 0.2f));
            }
            // The list is walked backwards so RemoveAt never shifts an entry that has not been
            // visited yet. A buff already at level 0 is dropped before fading, and one that fades
            // to level 0 is dropped in the same pass.
            for (int i = buff.Count; i >= 1; i--) {
                if (buff[i - 1].lv <= 0) {
                    buff.RemoveAt(i - 1);
                    continue;
                }
                buff[i - 1].Fade(Mathf.RoundToInt(buff[i - 1].ExpMax * 0.2f));
                if (buff[i - 1].lv <= 0) {
                    buff.RemoveAt(i - 1);
                }
            }
            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
        }
    }

    public void AIEatFoodInHasList() {
        // DefaultAIEat is a percent threshold. For example, 40 with a max of 500 eats only while
        // hp is below 200.
        if (hp < HPMaxWithEquipment * DefaultAIEat / 100f) {
            int foodId = FirstHasFoodId;
            if (foodId > 0) {
                // RecoverFromFood does not change hasList, so the index is still valid for the
                // removal that follows.
                RecoverFromFood(hasList[foodId - 1], ThrowItemFromType.self);
                hasList.RemoveAt(foodId - 1);
            }
        }
    }
    public void AICureHotPoison() {
        // Drinks a hot cure only while the hot debuff is active. AICureColdPoison does the same
        // for the cold debuff.
        if (debuff[0].lv > 0) {
            int foodId = FirstHasHotCurePotionId;
            if (foodId > 0) {
                RecoverFromFood(hasList[foodId - 1], ThrowItemFromType.self);
                hasList.RemoveAt(foodId - 1);
            }
        }
    }
    public void AICureColdPoison() {
        if (debuff[1].lv > 0) {
            int foodId = FirstHasColdCurePotionId;
            if (foodId > 0) {
                RecoverFromFood(hasList[foodId - 1], ThrowItemFromType.self);
                hasList.RemoveAt(foodId - 1);
            }
        }
    }
    public void RecoverFromFood(DataItem food, ThrowItemFromType fromType = ThrowItemFromType.self)
    {
        int recoverValue = food.GetValueByAttribute(AttributeType.potion_food_recover)[0];
        int removeHotValue = food.GetValueByAttribute(AttributeType.hot_potion_cure_exp)[0];
        int removeColdValue = food.GetValueByAttribute(AttributeType.cold_potion_cure_exp)[0];
        int stoneDamageValue = 0;
        // A stone item deals its weapon_atk as damage and wears down a random slot from 2 to 5,
        // because Random.Range's upper bound for ints is exclusive.
        if (food.IsStoneItem)
        {
            stoneDamageValue = food.GetValueByAttribute(AttributeType.weapon_atk)[0];
            Debug.Log("stone attack!");
            RemoveHP(stoneDamageValue, UnityEngine.Random.Range(2, 6), 0, true, 1f, 21);
        }

        // Erosion protection, buffs and poisons are applied before the early return, so an item
        // with only those effects still takes effect and simply shows no eat text.
        GetErosionProtect(food);
        GetBuff(food);
        GetPoison(food);

        if (recoverValue == 0 && removeColdValue ==0 && removeHotValue == 0)
        {
            return;
        }

        hp += recoverValue;
        if (hp > HPMaxWithEquipment)
        {
            hp = HPMaxWithEquipment;
        }
        string removeHotStr = "";
        string removeColdStr = "";
        // A cure reduces the matching debuff by its cure value, but only when that debuff is
        // active and the value is positive.
        if (debuff[0].lv > 0 && removeHotValue > 0){
            removeHotStr = SentenceBank.GetStr("abyss_eat_hot_cure_result", "", "");
            debuff[0].Fade(removeHotValue);
        }
        if (debuff[1].lv > 0 && removeColdValue > 0)
        {
            removeColdStr = SentenceBank.GetStr("abyss_eat_cold_cure_result", "", "");
            debuff[1].Fade(removeColdValue);
        }
        string fromTypeStr = "";
        string recoverStr = "";
        if (recoverValue > 0) {
            recoverStr = "+" + recoverValue;
            recoverStr = SentenceBank.GetStr("abyss_eat_hp_result", "$n", recoverStr);
        } else if (recoverValue < 0) {
            recoverStr = recoverValue.ToString();
            recoverStr = SentenceBank.GetStr("abyss_eat_hp_result", "$n", recoverStr);
        } else {
            recoverStr = "";
        }
        if (fromType == ThrowItemFromType.bag) {
            fromTypeStr = SentenceBank.GetStr("abyss_eat_by_bag", "$i", food.Name) + ",";
        } else if (fromType == ThrowItemFromType.self) {
            fromTypeStr = SentenceBank.GetStr("abyss_eat_by_self", "$i", food.Name) + ",";
        }
        // Joins the source text and the hp result on the first line and any cure results on the
        // second.
        string str = fromTypeStr + " " + recoverStr + "\n" + removeHotStr + " " + removeColdStr;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(135*side, 180, 0), "", 0.5f));
    }
    public void GetErosionProtect(DataItem thatItem) {
        int value = thatItem.GetValueByAttribute(AttributeType.erosion_add_protect_exp)[0];
        // The value goes to Upgrade even when it is 0.
        erosionDefence.Upgrade(value);
    }
    /// <summary>
    /// Handles each buff-type attribute only when it is positive. fix_worst_equipment does not
    /// create a buff; it repairs gear through FixEquipment.
    /// </summary>
    public void GetBuff(DataItem thatItem) {
        int atkBuffExp = thatItem.GetValueByAttribute(AttributeType.add_atk_buff_exp)[0];
        int fixValue = thatItem.GetValueByAttribute(AttributeType.fix_worst_equipment)[0];
        int hpGenerateBuffExp = thatItem.GetValueByAttribute(AttributeType.add_hp_generate_exp)[0];
        int expBonusBuffExp = thatItem.GetValueByAttribute(AttributeType.add_abyss_exp_bonus_buff_exp)[0];
        int hpMaxBuffExp = thatItem.GetValueByAttribute(AttributeType.add_hpmax_buff_exp)[0];
        if (atkBuffExp > 0) {
            AddBuff(AttributeType.add_atk_buff_exp, atkBuffExp);
        }
        if (fixValue > 0) {
            Debug.Log("side = " + side + ",fix value = " + fixValue);
            FixEquipment(fixValue);
        }
        if (hpGenerateBuffExp > 0) {
            AddBuff(AttributeType.add_hp_generate_exp, hpGenerateBuffExp);
        }
        if (expBonusBuffExp > 0) {
            AddBuff(AttributeType.add_abyss_exp_bonus_buff_exp, expBonusBuffExp);
        }
        if (hpMaxBuffExp > 0) {
            AddBuff(AttributeType.add_hpmax_buff_exp, hpMaxBuffExp);
        }
    }
    /// <summary>
    /// Maps the incoming add_* attribute to the stat it grants, then either upgrades the buff that
    /// already grants that stat or creates a new buff item.
    /// </summary>
    void AddBuff(AttributeType attributeType, int exp) {
        int index = 0;
        AttributeType searchType = AttributeType.weapon_atk;
        if (attributeType == AttributeType.add_atk_buff_exp) {
            searchType = AttributeType.weapon_atk;
        } else if (attributeType == AttributeType.add_hp_generate_exp) {
            searchType = AttributeType.hp_add_per_second;
        } else if (attributeType == AttributeType.add_abyss_exp_bonus_buff_exp) {
            searchType = AttributeType.abyss_exp_bonus;
        } else if (attributeType == AttributeType.add_hpmax_buff_exp) {
            searchType = AttributeType.cloth_hp_max;
        }
        // The loop has no break, so if several buffs match, the last one is upgraded.
        for (int i = 1; i <= buff.Count; i++) {
            if (buff[i - 1].AttriTypeList.Contains(searchType)) {
                index = i;
            }
        }
        if (index > 0) {
            buff[index - 1].Upgrade(exp);
        } else {
            int itemId = 0;
            if (attributeType == AttributeType.add_atk_buff_exp) {
                itemId = 85;
            } else if (attributeType == AttributeType.add_hp_generate_exp) {
                itemId = 86;
            } else if (attributeType == AttributeType.add_abyss_exp_bonus_buff_exp) {
                itemId = 87;
            } else if (attributeType == AttributeType.add_hpmax_buff_exp) {
                itemId = 88;
            }
            // A new buff starts at level 1 and then receives exp - 5.
            buff.Add(new DataItem(itemId, 1, 0, 0));
            buff[buff.Count - 1].Upgrade(exp - 5);
            // The limit is three buffs. The new one is appended at the end, so the oldest, at
            // index 0, is the one dropped.
            if (buff.Count > 3) {
                buff.RemoveAt(0);
            }
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBuffsIcon);
    }
    void FixEquipment(int value) {
        // Upgrades the lowest eligible equipment and shows text only when its level actually rose.
        int equipId = GetMinLevelEquipId;
        if (equipId > 0) {
            int preLv = equip[equipId-1].lv;
            equip[equipId - 1].Upgrade(value);
            int postLv = equip[equipId - 1].lv;
            if (postLv > preLv) {
                string equipName = equip[equipId-1].Name;
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("abyss_equip_lv_fix_up", "$e", equipName).Replace("$n", postLv.ToString()), 26, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 180, 0), "", 0.5f));
            }
        }
    }
    /// <summary>
    /// The candidate list packs slot, lv and exp into a Vector3Int. Items above NormalItemMaxLevel
    /// are skipped. The lowest lv wins, and exp breaks ties; for example, slot 2 (lv 5, exp 40)
    /// loses to slot 4 (lv 5, exp 10). An exact tie keeps the earlier slot. The result is a 1-based
    /// slot or 0.
    /// </summary>
    public int GetMinLevelEquipId {
        get {
            List<Vector3Int> list = new List<Vector3Int>();
            for (int i = 1; i <= 5; i++) {
                if (ExistEquip(i)) {
                    if (equip[i-1].lv <= GameSlot.dataBag.NormalItemMaxLevel) {
                        list.Add(new Vector3Int(i, equip[i-1].lv, equip[i-1].exp));
                    }
                }
            }
            if (list.Count > 0) {
                int minOrder = 1;
                for (int i = 2; i <= list.Count; i++) {
                    if (list[i - 1].y < list[minOrder - 1].y) {
                        minOrder = i;
                    } else if (list[i - 1].y == list[minOrder - 1].y) {
                        if (list[i - 1].z < list[minOrder - 1].z) {
                            minOrder = i;
                        }
                    }
                }
                return list[minOrder - 1].x;
            } else {
                return 0;
            }
        }
    }

    /// <summary>
    /// Reads each poison attribute of the item and passes it on. Zero values return immediately in
    /// the overload below.
    /// </summary>
    public void GetPoison(DataItem thatItem) {
        int hotPoisonLv = thatItem.GetValueByAttribute(AttributeType.hot_poison_lv)[0];
        int coldPoisonLv = thatItem.GetValueByAttribute(AttributeType.cold_poison_lv)[0];
        int erosionExp = thatItem.GetValueByAttribute(AttributeType.erosion_poison_exp)[0];
        int hotExpPerAttack = thatItem.GetValueByAttribute(AttributeType.add_hot_exp_per_attack)[0];
        int coldExpPerAttack = thatItem.GetValueByAttribute(AttributeType.add_cold_exp_per_attack)[0];
        GetPoison(AttributeType.hot_poison_lv, hotPoisonLv);
        GetPoison(AttributeType.cold_poison_lv, coldPoisonLv);
        GetPoison(AttributeType.erosion_poison_exp, erosionExp);
        GetPoison(AttributeType.add_hot_exp_per_attack, hotExpPerAttack);
        GetPoison(AttributeType.add_cold_exp_per_attack, coldExpPerAttack);
    }
    public void GetPoison(AttributeType poisonType, int attackLvOrValue) {
        if (attackLvOrValue <= 0)
        {
            return ;
        }
        // The slot is chosen before branching but is used only by erosion, as a random slot from 2
        // to 5.
        int equipPart = UnityEngine.Random.Range(2, 6);
        int avgDefenceLv = PoisonAverageDefenceLv(poisonType);
        int defenceExp = 0;
        int attackExp = 0;
        // The hot_poison_lv and cold_poison_lv types carry a level, which is converted to
        // cumulative experience. The per-attack and erosion types carry raw experience.
        if (poisonType == AttributeType.hot_poison_lv || poisonType == AttributeType.cold_poison_lv) {
            attackExp = MapDataLib.mdItemLib.ExpNeedSum(attackLvOrValue);
        } else {
            attackExp = attackLvOrValue;
        }
        if (poisonType == AttributeType.hot_poison_lv || poisonType == AttributeType.cold_poison_lv) {
            defenceExp = avgDefenceLv > 0 ? MapDataLib.mdItemLib.ExpNeedSum(avgDefenceLv) : 0;
        }
        if (poisonType == AttributeType.erosion_poison_exp) {
            defenceExp = erosionDefence.lv > 0 ? MapDataLib.mdItemLib.ExpNeedSum(erosionDefence.lv) : 0;
        }
        // In this generic path, erosion subtracts the protection level's cumulative experience,
        // while the per-attack types subtract nothing.
        int finalExp = attackExp - defenceExp;
        int expLv = MapDataLib.mdItemLib.GetLvByProgress(finalExp) - 1;
        if (poisonType == AttributeType.hot_poison_lv || poisonType == AttributeType.cold_poison_lv) {
            // Hot and cold levels override the generic path with a plain level difference. For
            // example, attack 7 against an average defence of 3 gives expLv 4 and finalExp
            // ExpNeedSum(4). A defence at or above the attack gives 0, and nothing happens.
            expLv = attackLvOrValue - avgDefenceLv;
            finalExp = expLv > 0 ? MapDataLib.mdItemLib.ExpNeedSum(expLv) : 0;
        }
        if (finalExp > 0) {
            if (poisonType == AttributeType.hot_poison_lv) {
                // When side is -1 and the bag holds fewer than 16 items, the poison becomes bag
                // item 14 at expLv and the debuff is left untouched. Otherwise the debuff is
                // upgraded.
                if (GameSlot.dataBag.item.Count < 16 && side == -1) {
                    int cellOrder = GameSlot.dataBag.AddNewItem(14, expLv, 0);
                    string str = SentenceBank.GetStr("abyss_bag_absorb_hot", "", "");
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100 - GameStatus.weatherAbsorbTextBulletCount * 40, 0), "", 0.5f));
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.cellCoverProtect, new int[] { cellOrder, 1 });
                } else {
                    debuff[0].Upgrade(finalExp);
                }
            } else if (poisonType == AttributeType.cold_poison_lv) {
                if (GameSlot.dataBag.item.Count < 16 && side == -1) {
                    int cellOrder = GameSlot.dataBag.AddNewItem(15, expLv, 0);
                    string str = SentenceBank.GetStr("abyss_bag_absorb_cold", "", "");
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100 - GameStatus.weatherAbsorbTextBulletCount * 40, 0), "", 0.5f));
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.cellCoverProtect, new int[] { cellOrder, 1 });
                } else {
                    debuff[1].Upgrade(finalExp);
                }
            } else if (poisonType == AttributeType.add_hot_exp_per_attack) {
                debuff[0].Upgrade(finalExp);
            } else if (poisonType == AttributeType.add_cold_exp_per_attack) {
                debuff[1].Upgrade(finalExp);
            }
            else if (poisonType == AttributeType.erosion_poison_exp) {
                expLv = Mathf.Min(500, expLv);
                // Erosion on an empty slot deals direct damage based on item 16's throw attack at
                // the level, capped at 500. isFadeEquip is false, so no equipment fade follows.
                if (equip[equipPart - 1].lv == 0) {
                    Debug.Log("side = " + side + "直接腐蚀伤害");
                    RemoveHP(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(16, expLv), 0 , 0, false, 1f, 21);
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("abyss_erosion_damage", "", ""), 28, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 180, 0), "", 0.5f));
                } else {
                    Debug.Log("side = " + side + ",erosion = " + finalExp);
                    equip[equipPart - 1].Fade(finalExp);
                    // When erosion wears a slot down to level 0 on side -1 and the bag has room,
                    // item 16 goes into the bag.
                    if (equip[equipPart - 1].lv == 0) {
                        if (GameSlot.dataBag.item.Count < 16 && side == -1) {
                            int cellOrder = GameSlot.dataBag.AddNewItem(16, expLv, 0);
                            GameSlot.AddSystemOrderFunction(SystemFunctionType.cellCoverProtect, new int[] { cellOrder, 1 });
                            string str = SentenceBank.GetStr("abyss_erosion_equip_put_in", "", "");
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0), "", 0.5f));
                        }
                    }
                }
            }
        }
    }
    public void UseArrow() { 
    }

    public void EquipFade(EquipType position, int erosionValue = 0, float pctMultiple = 1)
    {
        // The evolve multiple scales losses and gains alike.
        pctMultiple *= GameSlot.dataBag.CurrentEvolveMultiple;
        if (ExistEquip((int)position))
        {
            float multiple;
            // The weapon multiplier is 0 for never_fade, -1.25 for evolving, 5 for
            // add_erosion_per_attack and 0.1 otherwise. A negative multiplier means a gain.
            if (position == EquipType.hand)
            {
                if (equip[0].AttriTypeList.Contains(AttributeType.never_fade))
                {
                    multiple = 0;
                }
                else if (equip[0].AttriTypeList.Contains(AttributeType.evolve_equip))
                {
                    multiple = -1.25f;
                }
                else if (equip[0].AttriTypeList.Contains(AttributeType.add_erosion_per_attack))
                {
                    multiple = 5f;
                }
                else
                {
                    multiple = 0.1f;
                }
            }
            else
            {
                if (equip[(int)position - 1].AttriTypeList.Contains(AttributeType.never_fade))
                {
                    multiple = 0;
                }
                else if (equip[(int)position - 1].AttriTypeList.Contains(AttributeType.evolve_equip))
                {
                    // The chance is 50 minus BasicEvade percent, never below 0. For example, a
                    // BasicEvade of 20 gives 30%. On success, every evolving armor piece levels
                    // directly and the fade is skipped.
                    int perc = Mathf.Max(0, 50 - BasicEvade);
                    if (UnityEngine.Random.Range(1, 101) <= perc) {
                        EquipEvolveWhileEvade(pctMultiple);
                        return;
                    }
                    multiple = -8;
                }
                else
                {
                    multiple = 0.5f;
                }
            }

            // An evolving item already at EvolveMaxLevel gains nothing.
            if (multiple < 0 && equip[(int)position - 1].lv >= GameSlot.dataBag.EvolveMaxLevel) {
                return;
            }
            multiple *= pctMultiple;
            int preLv = equip[(int)position - 1].lv;
            // For example, an ExpMax of 200, a multiple of 0.5 and an erosion value of 10 remove
            // 110 experience. A negative valueCount adds experience instead.
            int valueCount = Mathf.RoundToInt(equip[(int)position - 1].ExpMax * multiple) + erosionValue;
            equip[(int)position - 1].exp -= valueCount;      //装备经验发生变化
            if (valueCount >= 0)
            {
                // Experience below 0 drops the level. ExpMax is read after lv-- so the refill is
                // the lower level's requirement. Reaching level 0 breaks out of the loop and leads
                // to deletion.
                while (equip[(int)position - 1].exp < 0)              //减少完等级后在往下跌
                {
                    equip[(int)position - 1].lv--;
                    if (equip[(int)position - 1].lv < 1)
                    {
                        break;
                    }
                    equip[(int)position - 1].exp += equip[(int)position - 1].ExpMax;
                }
                if (equip[(int)position - 1].lv >= 1) {
                    if (equip[(int)position - 1].lv < preLv) {
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("abyss_equip_lv_down", "$e", equip[(int)position - 1].Name).Replace("$n", equip[(int)position - 1].lv.ToString()), 21, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 240, 0), "", 0.5f));
                    }
                }
                else
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("abyss_equip_destory", "$e", equip[(int)position - 1].Name), 21, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 240, 0), "", 0.5f));
                    DeleteEquip((int)position);
                }
            }
            else
            {
                // Surplus experience raises the level until it falls below the requirement. The
                // level stops at EvolveMaxLevel, where experience resets to 0.
                while (equip[(int)position - 1].exp >= equip[(int)position - 1].ExpMax)              //装备进化
                {
                    equip[(int)position - 1].exp -= equip[(int)position - 1].ExpMax;
                    equip[(int)position - 1].lv++;
                    if (equip[(int)position - 1].lv >= GameSlot.dataBag.EvolveMaxLevel)
                    {
                        equip[(int)position - 1].lv = GameSlot.dataBag.EvolveMaxLevel;
                        equip[(int)position - 1].exp = 0;
                        break;
                    }
                }
                if (equip[(int)position - 1].lv > preLv) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("abyss_equip_lv_up", "$e", equip[(int)position - 1].Name).Replace("$n", equip[(int)position - 1].lv.ToString()), 21, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 240, 0), "", 0.5f));
                }
            }
        }
    }
    public void EquipEvolveWhileEvade(float multiple) {
        // Changes lv directly without touching exp. It covers slots 2-5 only, and each slot is
        // capped at EvolveMaxLevel.
        int addValue = MyMathf.GetMultipledValue(2, multiple);
        for (int i = 2; i <= 5; i++) {
            if (ExistEquip(i)) {
                if (equip[i-1].AttriTypeList.Contains(AttributeType.evolve_equip)) {
                    equip[i - 1].lv += addValue;
                    if (equip[i-1].lv > GameSlot.dataBag.EvolveMaxLevel) {
                        equip[i - 1].lv = GameSlot.dataBag.EvolveMaxLevel;
                    }
                }
            }
        }
    }
    public void UpdatePoisonEquip() {
        poisonEquipCD += Time.deltaTime;
        // Once per second, adds the combined hot and cold poison experience from worn equipment to
        // the two debuffs.
        if (poisonEquipCD > PoisonEquipDelta){
            poisonEquipCD -= PoisonEquipDelta;
            if (TotalHotPoisonEquipAddExp > 0) {
                // 灼伤BUFF
                debuff[0].Upgrade(TotalHotPoisonEquipAddExp);
            }
            if (TotalColdPoisonEquipAddExp > 0) {
                debuff[1].Upgrade(TotalColdPoisonEquipAddExp);
            }
        }
    }
    public float poisonEquipCD = 0;
    public const int PoisonEquipDelta = 1;

    /// <summary>
    /// Slot i uses rate[i - 1] and every carried item uses rate[5], each plus addRate, rolled
    /// against 1..100. A steal stops after the first item taken, while a drop keeps going through
    /// all equipment and carried items.
    /// </summary>
    public List<DataItem> GetDropList(DropItemType dType, int heroAddRate = 0) {
        List<DataItem> list = new List<DataItem>();
        List<int> rate = new List<int>();
        int addRate = 0;
        if (dType == DropItemType.steal) {
            rate = GameSlot.dataBag.CurrentAbyssStage.StealRate;
            // A steal sets the stolen cooldown to stoleCD, 30 seconds.
            beStolenCDTime = stoleCD;
            addRate = heroAddRate + GameSlot.dataBag.TotalAddStealRate;
        } else {
            rate = GameSlot.dataBag.CurrentAbyssStage.DropRate;
            addRate = heroAddRate + GameSlot.dataBag.TotalAddDropRate;
        }
        Debug.Log("addrate = " + addRate);
        for (int i = 1; i <= equip.Length; i++) {
            if (ExistEquip(i) && UnityEngine.Random.Range(1, 101) <= rate[i - 1] + addRate) {
                // The copy is taken before DeleteEquip clears id and lv in place.
                list.Add(new DataItem(equip[i - 1]));
                DeleteEquip(i);
                if (dType == DropItemType.steal) {
                    return list;
                }
            }
        }
        // Walks backwards so RemoveAt does not shift entries still to be visited.
        for (int i = hasList.Count; i >= 1; i--) {
            int rand = UnityEngine.Random.Range(1, 101);
            try
            {
                if (rand <= rate[5] + addRate)
                {
                    list.Add(new DataItem(hasList[i - 1]));
                    hasList.RemoveAt(i - 1);
                    if (dType == DropItemType.steal)
                    {
                        return list;
                    }
                }
            }
            catch {
                Debug.Log("i=" + i);
            }
        }
        return list;
    }
    /// <summary>
    /// Set to stoleCD on each steal. UpdateStolenCD lowers it by frame time with no floor, so it
    /// goes negative once the cooldown has passed.
    /// </summary>
    public float beStolenCDTime = 0;
    public const float stoleCD = 30;
    public void UpdateStolenCD() {
        beStolenCDTime -= Time.deltaTime;
    }
}
