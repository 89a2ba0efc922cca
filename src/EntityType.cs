// Tile ids of the level files (the gid of the level editor's tile set), shared by all layers.
public enum EntityType
{
	none = 0,

	// scenery
	bg_earth = 1,
	bg_crate = 2,
	bg_boulder = 3,
	bg_crystal = 4,
	bg_ice = 5,
	bg_static = 6,
	bg_sponge = 7,
	bg_drum = 8,
	bg_drain = 9,
	bg_spikes_up = 10,
	bg_spikes_down = 11,
	bg_stone = 12,
	bg_frozen_water = 13,

	// entities
	ent_star_goal = 14,
	ent_level_end = 15,
	ent_player = 16,
	ent_star_blue = 17,
	ent_star_purple = 18,
	ent_key = 19,
	ent_chest = 20,
	ent_gem = 21,
	ent_flower = 22,
	ent_token = 23,
	ent_stamps = 24,
	ent_checkpoint = 25,
	ent_suit = 26,
	ent_plat = 27,
	ent_cloud = 28,
	ent_trap_saw = 29,
	ent_sarcophagus = 30,
	ent_boss = 31,

	// enemies, in the order of EnemyBehavior
	ent_enemy_simple_horiz = 33,
	ent_enemy_stop_horiz = 34,
	ent_enemy_simple_vert = 35,
	ent_enemy_stop_vert = 36,
	ent_enemy_simple_both = 37,
	ent_enemy_tower_horiz = 38,
	ent_enemy_wall_move = 39,
	ent_enemy_static = 40,
	ent_enemy_zombie_horiz = 41,
	ent_enemy_path_move = 42,
	ent_enemy_path_move_ghost = 43,

	// scenery
	bg_bonus = 44,
	bg_spikes_down_fall = 45,

	// ia: move direction of enemies and platforms
	switch_right = 47,
	switch_left = 48,

	// scenery: static ground facing a side
	bg_left = 49,
	bg_right = 50,

	// liquid
	liquid_water = 57,

	// ia
	switch_up = 55,
	switch_down = 56,

	// scenery: teleports, in the order of TeleportColor
	gm_switch = 57,
	gm_switch_green = 58,
	gm_switch_blue = 59,
	gm_switch_yellow = 60,
	gm_switch_empty = 61,

	// ia: boss markers
	ia_boss_pos = 63,
	ia_boss_start = 64,
	ia_boss_stop = 70,

	// ia: path and turn marker; plus a Gadget value, the suit of a power up
	ia_power_up = 80,
}
