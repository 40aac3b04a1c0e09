/// <summary>
/// Holds the string keys for battle sound effects as compile-time constants, so callers name a
/// sound by constant instead of typing its key. Each value is the lowercase form of its constant's
/// name; for example, SFX_GEM_3 holds "sfx_gem_3". Because these are const, the compiler copies the
/// strings into calling code, so changing a value means rebuilding every assembly that uses it. No
/// lookup, loading or playback happens here; the class only holds the keys.
/// </summary>
public static class BattleSounds
{
	/// <summary>
	/// The first run of keys, down to SFX_UNBELIEVABLE, is in alphabetical order of value.
	/// </summary>
	public const string SFX_ALL_AND_ALL = "sfx_all_and_all";

	public const string SFX_ALL_BASIC = "sfx_all_basic";

	public const string SFX_ALL_ROTATE = "sfx_all_rotate";

	public const string SFX_ALLCLEAR = "sfx_allclear";

	public const string SFX_ALLCLEAR_AND_ALLCLEAR = "sfx_allclear_and_allclear";

	public const string SFX_AMAZING = "sfx_amazing";

	public const string SFX_BIGBOMB = "sfx_bigbomb";

	public const string SFX_BOMB = "sfx_bomb";

	/// <summary>
	/// Combined keys named X_AND_Y, like this one, are entries of their own, separate from the
	/// single keys for X and for Y.
	/// </summary>
	public const string SFX_BOMB_AND_BOMB = "sfx_bomb_and_bomb";

	public const string SFX_BOMB_AND_MISSILE = "sfx_bomb_and_missile";

	public const string SFX_CAKE = "sfx_cake";

	public const string SFX_CILCK = "sfx_cilck";

	public const string SFX_CIRRUS = "sfx_cirrus";

	public const string SFX_COMBINE_EFF_QIZI = "sfx_combine_eff_qizi";

	public const string SFX_COMBINE_HINT = "sfx_combine_hint";

	public const string SFX_COMPOSE = "sfx_compose";

	public const string SFX_DOUBLE_BOMB = "sfx_double_bomb";

	public const string SFX_DOUBLEFISH_IN = "sfx_doublefish_in";

	public const string SFX_DROP = "sfx_drop";

	/// <summary>
	/// SFX_ELIMATE1 and SFX_ELIMATE2 are separate keys from SFX_ELIMINATE1 and SFX_ELIMINATE2
	/// below, with different string values.
	/// </summary>
	public const string SFX_ELIMATE1 = "sfx_elimate1";

	public const string SFX_ELIMATE2 = "sfx_elimate2";

	/// <summary>
	/// Numbered series from 1 to 8 with no constant for 0 or 9, so a caller that picks one by
	/// number has only 1 to 8 to choose from.
	/// </summary>
	public const string SFX_ELIMINATE1 = "sfx_eliminate1";

	public const string SFX_ELIMINATE2 = "sfx_eliminate2";

	public const string SFX_ELIMINATE3 = "sfx_eliminate3";

	public const string SFX_ELIMINATE4 = "sfx_eliminate4";

	public const string SFX_ELIMINATE5 = "sfx_eliminate5";

	public const string SFX_ELIMINATE6 = "sfx_eliminate6";

	public const string SFX_ELIMINATE7 = "sfx_eliminate7";

	public const string SFX_ELIMINATE8 = "sfx_eliminate8";

	public const string SFX_EXCELLENT = "sfx_excellent";

	/// <summary>
	/// Only two numbered fish keys exist, 1 and 2.
	/// </summary>
	public const string SFX_FISH_1 = "sfx_fish_1";

	public const string SFX_FISH_2 = "sfx_fish_2";

	public const string SFX_FISH_AND_FISH = "sfx_fish_and_fish";

	public const string SFX_FISH_BOMB = "sfx_fish_bomb";

	public const string SFX_GANCAO_WHEEL = "sfx_gancao_wheel";

	/// <summary>
	/// Another series from 1 to 8, the same length as the eliminate series above.
	/// </summary>
	public const string SFX_GEM_1 = "sfx_gem_1";

	public const string SFX_GEM_2 = "sfx_gem_2";

	public const string SFX_GEM_3 = "sfx_gem_3";

	public const string SFX_GEM_4 = "sfx_gem_4";

	public const string SFX_GEM_5 = "sfx_gem_5";

	public const string SFX_GEM_6 = "sfx_gem_6";

	public const string SFX_GEM_7 = "sfx_gem_7";

	public const string SFX_GEM_8 = "sfx_gem_8";

	public const string SFX_GOAL_COMPLETE = "sfx_goal_complete";

	public const string SFX_GOLD_FLY = "sfx_gold_fly";

	public const string SFX_GOOD = "sfx_good";

	public const string SFX_GREAT = "sfx_great";

	public const string SFX_GUANQIAN_PROP = "sfx_guanqian_prop";

	/// <summary>
	/// SFX_H_AND_V and SFX_H_OR_V differ only in their middle word, so each is a key of its own.
	/// </summary>
	public const string SFX_H_AND_V = "sfx_h_and_v";

	public const string SFX_H_OR_V = "sfx_h_or_v";

	public const string SFX_HAMMER = "sfx_hammer";

	public const string SFX_HV_AND_BOMB = "sfx_hv_and_bomb";

	public const string SFX_ICE = "sfx_ice";

	public const string SFX_LEVEL_COMPLETE = "sfx_level_complete";

	public const string SFX_LEVEL_FAIL = "sfx_level_fail";

	public const string SFX_LOADING_PAGE = "sfx_loading_page";

	public const string SFX_MINIGAME_WIN = "sfx_minigame_win";

	public const string SFX_MISSILE = "sfx_missile";

	public const string SFX_MISSILE_AND_MISSILE = "sfx_missile_and_missile";

	public const string SFX_NPC_SKILLS = "sfx_npc_skills";

	public const string SFX_NPCSKILL_FLY = "sfx_npcskill_fly";

	public const string SFX_PROP_SLINGSHOT = "sfx_prop_slingshot";

	public const string SFX_QUANXIAO_TARGET_BOMB = "sfx_quanxiao_target_bomb";

	public const string SFX_SHUFFLING = "sfx_shuffling";

	public const string SFX_STEP_TO_EFF = "sfx_step_to_eff";

	public const string SFX_STEPS_ADD = "sfx_steps_add";

	public const string SFX_SWAPPIECES = "sfx_swappieces";

	public const string SFX_TARGET_APPEAR = "sfx_target_appear";

	public const string SFX_UNBELIEVABLE = "sfx_unbelievable";

	/// <summary>
	/// A second alphabetical run starts here, so the class as a whole is not sorted by value.
	/// </summary>
	public const string SFX_BULB_BREAK = "sfx_bulb_break";

	public const string SFX_CHOCOLATE_CLEAR = "sfx_chocolate_clear";

	public const string SFX_CHOCOLATE_GROW = "sfx_chocolate_grow";

	public const string SFX_COLLECTION = "sfx_collection";

	public const string SFX_COLORSTONE_CLEAR = "sfx_colorstone_clear";

	public const string SFX_EGG_LIQUID_DOWN = "sfx_egg_liquid_down";

	public const string SFX_EGG_LIQUID_OUT = "sfx_egg_liquid_out";

	public const string SFX_FENCE = "sfx_fence";

	public const string SFX_FRUITDISH_CLEAR = "sfx_fruitdish_clear";

	public const string SFX_GIFTBOX_CLEAR = "sfx_giftbox_clear";

	public const string SFX_HARDSTONE_CLEAR = "sfx_hardstone_clear";

	public const string SFX_HONEY = "sfx_honey";

	public const string SFX_ICEBEAR = "sfx_icebear";

	public const string SFX_ICEBRICK = "sfx_icebrick";

	public const string SFX_JAM_GROW = "sfx_jam_grow";

	/// <summary>
	/// SFX_JELLYCAKE_ALL and SFX_JELLYCAKE_ONE, like the mushroom pair below, are distinct keys
	/// that differ only by suffix.
	/// </summary>
	public const string SFX_JELLYCAKE_ALL = "sfx_jellycake_all";

	public const string SFX_JELLYCAKE_ONE = "sfx_jellycake_one";

	public const string SFX_MUSHROOM_ALL = "sfx_mushroom_all";

	public const string SFX_MUSHROOM_OVERTURN = "sfx_mushroom_overturn";

	public const string SFX_WALNUT = "sfx_walnut";

	public const string SFX_ZHIZHUWANG_CLEAR = "sfx_zhizhuwang_clear";

	public const string SFX_ZHIZHUWANG_GROW = "sfx_zhizhuwang_grow";
}
