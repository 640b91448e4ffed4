/*
 * Central source of UI art. Sprites are assigned in the inspector on the object found at
 * /ResourceCollection, and static helpers build paths under Resources to load sprites and shop
 * prefabs by id, name, level or role. The item and recipe helpers look the item up in
 * Profile.Inst.value.Config.Items first, so the profile config has to be loaded before they run.
 * ShadersCollection and TweensCollection reach their own components through this class's inst.
 * Resources.Load returns null for a missing path, so absent art comes back as null rather than as
 * an error.
 */
using System.Collections.Generic;
using UnityEngine;
using GameCore.Data;
using GameCore.Common;
using GameCore.Common.Game.Items;
using System;
using GameCore.Net.Rest;

namespace ResourceCollection
{
    public class MainResourcesCollection : MonoBehaviour
    {
        #region Валюты

        public Sprite Gold;
        public Sprite Silver;
        public Sprite Fragments;
        public Sprite Exp;

        #endregion


        #region Кнопки

        [Header("Кнопки", order = 0)]
        [Header("Кнопка зеленая", order = 1)]
        public Sprite greenButton;
        [Header("Кнопка серая", order = 1)]
        public Sprite grayButton;
        [Header("Кнопка голубая", order = 1)]
        public Sprite blueButton;

        #endregion


        #region Аватарки

        public List<Sprite> defaultSurvivalsAvatars = new List<Sprite>();
        public List<Sprite> defaultManiaksAvatars = new List<Sprite>();

        #endregion


        #region Статусы на карте

        public List<Sprite> uiMapCharacterStatusManiac = new List<Sprite>();
        public List<Sprite> uiMapCharacterStatusSurvivor = new List<Sprite>();

        #endregion


        #region Верстаки

        public List<Sprite> uiworkbenchIcon = new List<Sprite>();

        #endregion


        #region Instance

        /// <summary>
        /// Cached after the first lookup of the root object named ResourceCollection that finds it;
        /// while the field stays null, the search runs again on the next access.
        /// </summary>
        private static MainResourcesCollection instValue;
        public static MainResourcesCollection inst
        {
            get
            {
                if (instValue == null)
                {
                    instValue = GameObject.Find("/ResourceCollection").GetComponent<MainResourcesCollection>();
                }
                return instValue;
            }
        }

        #endregion


        #region Методы доступа к иконкам
        #region Персонажи

        /// <summary>
        /// Character art lives in one folder per character id, read as
        /// Textures/Characters/{id}/{imageName}.
        /// </summary>
        private static string charactersPath = "Textures/Characters/";
        private static string characterSkillIconsPath = "Textures/SkillsIcon/SkillMap_2";
        private static string characterSkillIconsPath1 = "Textures/SkillsIcon/";
        private static bool isAvatarsArrayLoaded = false;

        public static void GetCharacterAvatar(int id, UI2DSprite spr)
        {
            GetCharacterSprite(id, "avatar", spr);
        }

        public static void GetCharacterImageHd(int id, UI2DSprite spr)
        {
            GetCharacterSprite(id, "imageHD", spr);
        }

        public static void GetCharacterPhotoCard(int id, UI2DSprite spr)
        {
            GetCharacterSprite(id, "photoCard", spr);
        }

        /// <summary>
        /// Assigns the result straight to the UI2DSprite, so a missing file sets its sprite to
        /// null. For example, id 12 with "avatar" loads Textures/Characters/12/avatar.
        /// </summary>
        public static void GetCharacterSprite(int id, string imageName, UI2DSprite spr)
        {
            spr.sprite2D = Resources.Load<Sprite>(charactersPath + id + "/" + imageName);
        }

        public static Sprite GetCharacterPhotoCard(int id)
        {
            return GetCharacterSprite(id, "photoCard");
        }

        public static Sprite GetCharacterSprite(int id, string imageName)
        {
            return Resources.Load<Sprite>(charactersPath + id + "/" + imageName);
        }

        /// <summary>
        /// The path uses the Id of the character entry found in the profile, then the skill level,
        /// so level 2 of character 3 loads Textures/SkillsIcon/3/2.
        /// </summary>
        public static Sprite GetCharacterSkillIcon(CharacterSkillData skillData)
        {
            var character = Profile.Inst.value.Characters.Get(skillData.charId);
            var cellPath = characterSkillIconsPath1 + character.Id + "/" + skillData.level;
            return Resources.Load<Sprite>(cellPath);
        }

        /// <summary>
        /// Out-of-range numbers are clamped instead of failing: negatives give the first avatar and
        /// numbers that are too large give the last. For example, num 9 with four maniac avatars
        /// returns index 3. The list used must hold at least one sprite.
        /// </summary>
        public static Sprite GetDefaultAvatar(int num, bool isManiak)
        {
            if (isManiak)
            {
                if (num < 0)
                {
                    return inst.defaultManiaksAvatars[0];
                }
                else if (num >= inst.defaultManiaksAvatars.Count)
                {
                    return inst.defaultManiaksAvatars[inst.defaultManiaksAvatars.Count - 1];
                }
                else
                {
                    return inst.defaultManiaksAvatars[num];
                }
            }
            
            if (num < 0)
            {
                return inst.defaultSurvivalsAvatars[0];
            }
            else if (num >= inst.defaultSurvivalsAvatars.Count)
            {
                return inst.defaultSurvivalsAvatars[inst.defaultSurvivalsAvatars.Count - 1];
            }
            else
            {
                return inst.defaultSurvivalsAvatars[num];
            }
        }

        /// <summary>
        /// The icons are taken by position: entries 0 and 1 are the weight workbench for a survivor
        /// and for any other role, and entries 2 and 3 are the speed workbench. Any other upgrade
        /// type returns null. uiworkbenchIcon needs four entries.
        /// </summary>
        public Sprite GetWorkbench(UpgradeType type, Role role)
        {
            Sprite sprite = null;

            if (type == UpgradeType.WorkbenchWeightUpgradeType)
                sprite = role == Role.Survivor ? uiworkbenchIcon[0] : uiworkbenchIcon[1];
            else if (type == UpgradeType.WorkbenchSpeedUpgradeType)
                sprite = role == Role.Survivor ? uiworkbenchIcon[2] : uiworkbenchIcon[3];

            return sprite;
        }


        #endregion


        #region Предметы

        private static string itemsPath = "Textures/Items/";
        private static string recipePath = "Textures/Recipe/";
        public static string[] rarityText_m = new string[] { "обычный", "необычный", "редкий" };

        public static Sprite GetItem_Icon(string tag, Role role, bool hq = false)
        {
            // ToString("G") gives the enum member name, and hq adds an _HQ suffix. For example,
            // Survivor with tag "axe" and hq true loads Textures/Items/Survivor/axe_HQ.
            tag = itemsPath + role.ToString("G") + "/" + tag + (!hq ? string.Empty : "_HQ");
            return Resources.Load<Sprite>(tag);
        }

        /// <summary>
        /// Turns the id into the config item's name; the ItemData overload below also ends up here,
        /// passing the item's own id and role.
        /// </summary>
        public static Sprite GetItem_Icon(int itemId, Role role, bool hq = false)
        {
            return GetItem_Icon(Profile.Inst.value.Config.Items[itemId].name, role, hq);
        }

        public static Sprite GetItem_Icon(ItemData item, bool hq = false)
        {
            return GetItem_Icon(item.id, item.role, hq);
        }

        public static Sprite GetItem_BackGround(int level, Role role)
        {
            // A quality frame by level and role. For example, level 3 for a Survivor loads
            // Textures/Items/Survivor/Quality_3; the shop version below uses QualityShop_ instead.
            var path = itemsPath + role.ToString("G") + "/Quality_" + level;
            return Resources.Load<Sprite>(path);
        }

        public static Sprite GetShopItem_BackGround(int level, Role role)
        {
            string path = itemsPath + role.ToString("G") + "/QualityShop_" + level;
            return Resources.Load<Sprite>(path);
        }

        public static Sprite GetRecipe(int itemId)
        {
            var item = Profile.Inst.value.Config.Items[itemId];
            var path = recipePath + item.role.ToString("G") + "/" + item.name;
            return Resources.Load<Sprite>(path);
        }

        /// <summary>
        /// Rarity comes from the last character of the item name, so a name ending in 2 picks the
        /// second entry of rarityText_m. An ending that is not a digit leaves rarity at 0, which,
        /// like any value above the array length, returns an empty string.
        /// </summary>
        public static string GetItem_RarityText(int itemId)
        {
            var name = Profile.Inst.value.Config.Items[itemId].name;
            name = name.Substring(name.Length - 1);
            int rarity = 0;
            int.TryParse(name, out rarity);

            if (rarity < 1 || rarity > rarityText_m.Length)
                return string.Empty;

            return rarityText_m[rarity - 1];
        }

        /// <summary>
        /// Uses the same last-character parse as above, but hands the raw number to ColorCollection
        /// without a range check, including 0 for an ending that is not a digit.
        /// </summary>
        public static Color GetItem_RarityTextColor(int itemId)
        {
            var name = Profile.Inst.value.Config.Items[itemId].name;
            name = name.Substring(name.Length - 1);
            int rarity = 0;
            int.TryParse(name, out rarity);
            return ColorCollection.inst.GetItemLevelRarityTextColor(rarity);
        }

        #endregion


        #region Награды

        private static string rewardsPath = "Textures/RewardIcons/";

        public static Sprite GetReward_Icon(int num)
        {
            string path = rewardsPath + num;
            return Resources.Load<Sprite>(path);
        }

        public static Sprite GetRankBonus_Icon(Role role)
        {
            // The role is joined in through its string form, giving a path such as
            // Textures/RewardIcons/RankBonus_Survivor.
            return Resources.Load<Sprite>(rewardsPath + "RankBonus_" + role);
        }

        public static Sprite GetRatingIcon_Icon(Role role)
        {
            return Resources.Load<Sprite>(rewardsPath + "RankRating_" + role);
        }

        #endregion


        #region Квесты

        private static string questsIconsPath = "Textures/QuestIcons/QuestIcon_";
        private static string questsRewardsPath = "Textures/QuestRewards/";
        private static string chapterBackgroundsPath = "Textures/ChapterBackgrounds/chapter_";

        public static Sprite GetQuest_Icon(int num)
        {
            string path = questsIconsPath + num;
            return Resources.Load<Sprite>(path);
        }

        public static Sprite GetQuestReward_Icon(string name)
        {
            string path = questsRewardsPath + name;
            return Resources.Load<Sprite>(path);
        }

        public static Sprite GetChapterBackground_Icon(int num)
        {
            // Two backgrounds share one chapter file: num / 2 picks the file and num % 2 picks the
            // sprite inside it. For example, num 5 loads chapter_2 and takes its second sprite, so
            // for odd numbers the file must hold at least two sprites.
            string path = chapterBackgroundsPath + num / 2;
            var spriteList = Resources.LoadAll<Sprite>(path);
            return spriteList[num % 2];
        }

        #endregion


        #region Карта

        private static string mapsIconsPath = "Textures/Maps/";

        public static Sprite GetMap_Icon(string name)
        {
            string path = mapsIconsPath + name;
            return Resources.Load<Sprite>(path);
        }

        #endregion


        #region Префабы лотов и набор материалов

        private static string lotPrefabsPath = "UI/Shop_SpecialOffer/";

        /// <summary>
        /// Special-offer cells are prefabs under UI/Shop_SpecialOffer. Each getter returns the
        /// loaded prefab asset, not an instance placed in the scene.
        /// </summary>
        public static GameObject GetCharacterLot()
        {
            var cellPath = lotPrefabsPath + "CharacterCell";

            return Resources.Load<GameObject>(cellPath);
        }

        public static GameObject GetItemLot()
        {
            var cellPath = lotPrefabsPath + "ItemCell";

            return Resources.Load<GameObject>(cellPath);
        }

        public static GameObject GetCurrencyLot()
        {
            var cellPath = lotPrefabsPath + "GoldCell";

            return Resources.Load<GameObject>(cellPath);
        }

        #endregion

        #endregion
    }
}
