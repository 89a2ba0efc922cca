// the tile ids that the endless generation reads from the layers of a built level
public enum TileMapping
{
	Air			= EntityType.none,

	// scenery from GroundLeft to GroundDown is ground: a power up above it rests on it
	GroundLeft	= EntityType.bg_earth,
	GroundDown	= EntityType.bg_frozen_water,

	// entity layer: a power up; the ia layer below it gives its suit
	Gadget		= EntityType.ent_suit,
}
