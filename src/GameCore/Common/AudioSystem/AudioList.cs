/*
 * Holds the sound and music clip names that the audio code looks up by exact name, plus helpers
 * that turn numeric map and character ids into name fragments. Constants containing {0} or {1} are
 * string.Format templates: a caller fills them with such a fragment before passing the result to
 * AudioManager, and GetBackgroundMusic does this itself for battle music. All members are static
 * or const, so the class is used without an instance.
 */
using GameCore.Common.Game.Objects;
using UnityEngine;

namespace GameCore.Common.AudioSystem
{
    public class AudioList : MonoBehaviour
    {
        /// <summary>
        /// Name of the menu music; AudioManager plays it at startup and uses it as the default
        /// deferred background name.
        /// </summary>
        public const string BackgroundMain = "menu_background_music";
        /// <summary>
        /// Filled by GetBackgroundMusic with the map fragment, e.g. map 3 gives
        /// "game_village_background_music".
        /// </summary>
        public const string BackgroundBattle = "game_{0}_background_music";

        /// <summary>
        /// Plain names are passed to AudioManager.Play as a group name: when no clip has this exact
        /// name, Play picks one of the numbered variants such as menu_click_1 or menu_click_2.
        /// </summary>
        public const string MenuClick = "menu_click";
        public const string MenuClickError = "menu_blocked";
        public const string MenuError = "menu_error";
        public const string MenuSuccess = "menu_success";
        public const string MenuAction = "menu_action";
        public const string MenuBuyItem = "menu_buy_item";
        public const string MenuBuySkill = "menu_buy_skill";
        public const string MenuItemDrag = "menu_item_drag";
        public const string MenuItemDrop = "menu_item_drop";
        public const string MenuItemFly = "menu_item_fly";
        public const string MenuCharNewLevel = "menu_new_level";
        public const string MenuUserNewLevel = "user_new_level";


        public const string RewardWinSurvivor = "rewards_win_surv";
        public const string RewardLooseSurvivor = "rewards_loose_surv";
        public const string RewardWinManiac = "rewards_win_man";
        public const string RewardLooseManiac = "rewards_loose_man";
        public const string RewardAppear = "rewards_reward_appear";

        public const string LobbyPlayerEnter = "lobby_player_enter";
        public const string LobbyPlayerEnterName = "lobby_player_enter_name";
        public const string LobbyPlayerLeave = "lobby_player_leave";
        public const string LobbyStart = "lobby_start";

        public const string GamePlayerEmotionUse = "game_emotion";
        public const string GameAbilityUse = "game_ability_issue";
        public const string GamePlayerStatusChange = "game_player_status_change";
        public const string GamePlayerCaughtMan = "game_player_caught_cage_man";
        public const string GamePlayerCaughtWoman = "game_player_caught_cage_woman";
        public const string GameHitPlayerMiss = "game_hit_player_miss";
        public const string GameHitPlayerDodge = "game_hit_player_dodge";
        public const string GameHeal = "game_heal";
        public const string GameTeleportStart = "game_teleport_start";
        public const string GameItemThrow = "game_item_throw";
        /// <summary>
        /// The item templates take one argument, inserted between game_item_ and the suffix.
        /// </summary>
        public const string GameItemHit = "game_item_{0}_hit";
        public const string GameItemHitStart = "game_item_{0}_hit_start";
        public const string GameItemHitFireloop = "game_item_{0}_hit_fireloop";
        public const string GameItemUse = "game_item_{0}_use";
        /// <summary>
        /// These take a character fragment, e.g. GetCharacterString(101) fills ManiacHit as
        /// "maniac_hit"; ManiacDamage and ScreamTakeDamage share one template, so both resolve to
        /// the same clip name for a given fragment.
        /// </summary>
        public const string ManiacHit = "{0}_hit";
        public const string ManiacCriticalHit = "{0}_critical_hit";
        public const string ManiacDamage = "{0}_take_damage";
        public const string ManiacSmite = "{0}_smite";
        public const string ManiacDetected = "{0}_detected";
        public const string ScreamFear = "{0}_fear";
        public const string ScreamPain = "{0}_pain";
        public const string ScreamTakeDamage = "{0}_take_damage";
        public const string ScreamStun = "{0}_stun";
        public const string Heartbeat = "game_heartbeat";
        public const string Bonfire = "bonfire_loop";
        /// <summary>
        /// Takes two arguments; "jack" and "grass" give "jack_foot_grass", whose numbered variants
        /// Play can choose from.
        /// </summary>
        public const string Steps = "{0}_foot_{1}";

        public const string GeneratorSparks = "game_generator_sparks";
        public const string GeneratorRepairAction = "game_repair_generator";
        public const string GeneratorExplosionRepair = "game_repair_generator_explosion";
        public const string GeneratorRepaired = "game_notification_generator_repaired";
        public const string GeneratorWork = "game_generator_work";
        public const string GeneratorHit = "game_hit_generator";
        public const string GeneratorExplosionHit = "game_break_generator_explosion";

        public const string CageBreak = "game_cage_break";
        public const string CageOpen = "game_cage_open";
        public const string CageClose = "game_cage_close";

        /// <summary>
        /// Gate sounds come in a bunker form and a village form; GetMapGateType tells which form a
        /// map uses.
        /// </summary>
        public const string GateUnlockBunker = "game_unlock_gate_bigdoor";
        public const string GateUnlockVillage = "game_unlock_gate_oldgate";
        public const string GateOpenBunker = "game_gate_open_bigdoor";
        public const string GateOpenVillage = "game_gate_open_oldgate";
        public const string GateHitBunker = "door_metal_hit";
        public const string GateHitVillage = "door_gate_hit";
        public const string GateBreakBunker = "game_break_gate_bigdoor";
        public const string GateBreakVillage = "game_break_gate_oldgate";

        public const string DoorOpen = "door_{0}_open"; // 0 - type (wood/metal)
        public const string DoorClose = "door_{0}_close";
        public const string DoorHit = "door_{0}_hit";
        public const string DoorBreak = "door_{0}_out";
        public const string DoorCollide = "door_{0}_crash";

        /// <summary>
        /// Returns the battle music name for a map id; an unknown id leaves the fragment empty,
        /// e.g. 7 yields "game__background_music", which AudioManager.PlayBackground rejects with
        /// an exception unless a clip has that name.
        /// </summary>
        public static string GetBackgroundMusic(int map)
        {
            return string.Format(BackgroundBattle, GetMapString(map));
        }

        /// <summary>
        /// Ids 1 to 3 map to bunker, temple and village; any other id returns an empty string.
        /// </summary>
        private static string GetMapString(int map)
        {
            switch (map)
            {
                case 1:
                    return "bunker";
                case 2:
                    return "temple";
                case 3:
                    return "village";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Map 1 and any unknown id use the bunker gate set; maps 2 and 3 both use the village gate
        /// set.
        /// </summary>
        public static GateType GetMapGateType(int map)
        {
            switch (map)
            {
                case 1:
                    return GateType.Bunker;
                case 2:
                    return GateType.Village;
                case 3:
                    return GateType.Village;
                default:
                    return GateType.Bunker;
            }
        }

        /// <summary>
        /// Ids 1 to 6, 101 and 102 each map to a fragment; any other id falls through to an empty
        /// string, so ManiacHit would become "_hit".
        /// </summary>
        public static string GetCharacterString(int charId)
        {
            switch (charId)
            {
                case 1: return "jack";
                case 2: return "mary";
                case 3: return "harry";
                case 4: return "lina";
                case 5: return "marcus";
                case 6: return "phil";
                case 101: return "maniac";
                case 102: return "cultist";
            }
            return string.Empty;
        }
    }
}
