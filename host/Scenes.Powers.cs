// The scene table's part for the suits' powers, the water and the moving level objects: the shots
// with their Control class, body and collider; what the electric bolt and the super charge read;
// the water area that WaterSim starts in each band of a level; the parts of the tiles, platforms,
// clouds, saws and the sarcophagus that their scripts look for.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	// the shots and bombs lie on a layer that the player's bomb checks see and its ground rays do not; the trigger
	// parts of the moving objects on the layer that rays pass through
	const int LayerShot = 9, LayerIgnoreRaycast = 2;

	/// <summary>A level's shots, water and moving objects, on its GridWorld (the main camera).</summary>
	static void Powers(GridWorld grid)
	{
		// each shot flies straight along its up, which faces right (turned half round for the left)
		grid.m_arrow = Shot("Arrow", typeof(ControlArrow), typeof(CapsuleCollider));
		grid.m_arrowSuper = Shot("ArrowSuper", typeof(ControlArrow), typeof(CapsuleCollider));
		var arrowSuper = grid.m_arrowSuper.GetComponent<ControlArrow>();
		arrowSuper.m_isSuper = true;
		arrowSuper.m_arrowTip = Child(grid.m_arrowSuper, "Tip");
		arrowSuper.m_arrowTip.localPosition = new Vector3(0f, 0.4f, 0f);
		grid.m_boomerang = Shot("Boomerang", typeof(ControlBoomerang), typeof(SphereCollider));
		grid.m_snowball = Shot("Snowball", typeof(ControlSnowball), typeof(SphereCollider));
		grid.m_bubble = Shot("Bubble", typeof(ControlBubble), typeof(SphereCollider));
		grid.m_lantern = Shot("Lantern", typeof(ControlLantern), typeof(SphereCollider));
		grid.m_fireball = Shot("Fireball", typeof(ControlFireball), typeof(SphereCollider));
		// the hook finds what it meets by itself, and passes through it
		grid.m_hook = Shot("Hook", typeof(ControlHook), typeof(SphereCollider));
		grid.m_hook.GetComponent<Collider>().isTrigger = true;
		grid.m_snowballSuper = Prefab("IceCube", LayerShot, typeof(ControlIceCube));
		grid.m_snowballSuper.GetComponent<ControlIceCube>().m_visual = Child(grid.m_snowballSuper, "Visual", typeof(MeshRenderer));

		// the bomb stands on the grid as a tile; the super bomb is thrown first
		grid.m_visualBomb = Prefab("Bomb", LayerShot, typeof(ControlBomb), typeof(BoxCollider));
		grid.m_visualBomb.GetComponent<ControlBomb>().m_visual = Child(grid.m_visualBomb, "Visual", typeof(MeshRenderer));
		grid.m_visualBombSuper = Prefab("BombSuper", LayerShot, typeof(ControlBomb), typeof(Rigidbody), typeof(BoxCollider));
		grid.m_visualBombSuper.GetComponent<ControlBomb>().m_isSuperBomb = true;
		grid.m_visualBombSuper.GetComponent<ControlBomb>().m_visual = Child(grid.m_visualBombSuper, "Visual", typeof(MeshRenderer));
		grid.m_visualBombSuper.GetComponent<Rigidbody>().useGravity = false;
		grid.m_visualBombSuper.GetComponent<BoxCollider>().size = Vector3.one * 0.8f;

		// an enemy's worth, as the HUD counts it; a plain enemy lies in no sarcophagus
		var enemy = grid.m_enemy.GetComponent<ControlEnemy>();
		enemy.m_givePoints = 100;
		Object.DestroyImmediate(enemy.m_sarcophagus.gameObject);

		// the water of each band: its liquid plane takes the simulation's alpha mask
		var water = Prefab("WaterArea", LayerTerrain, typeof(WaterArea)).GetComponent<WaterArea>();
		water.m_liquidPlanes = new Renderer[] { Child(water.transform, "LiquidPlane", typeof(MeshRenderer)).GetComponent<Renderer>() };
		grid.GetComponent<WaterSim>().m_waterAreaPrefab = water;

		// the countdowns of the breath under water and of the flower's power, each shown with its timer
		var hud = grid.m_userInterface.GetComponent<UIManagerHUD>();
		hud.m_diveTimer = Node(hud.transform, "m_diveTimer", false).gameObject;
		hud.m_diveSeconds = Node(hud.m_diveTimer.transform, "m_diveSeconds", true, typeof(UILabel)).GetComponent<UILabel>();
		hud.m_specialTimer = Node(hud.transform, "m_specialTimer", false).gameObject;
		hud.m_specialSeconds = Node(hud.m_specialTimer.transform, "m_specialSeconds", true, typeof(UILabel)).GetComponent<UILabel>();

		// the drain's two looks, the sponge's model, a teleport pad of each colour
		Child(grid.m_cubeDrain, "Tile_DrainFull");
		Child(grid.m_cubeDrain, "Tile_DrainEmpty");
		Child(grid.m_cubeSponge, "LavaSponge", typeof(Animation));
		for (int i = 0; i < grid.m_tileTeleport.Length; i++) grid.m_tileTeleport[i] = Prefab("TileTeleport" + (TeleportColor)i, LayerTerrain);

		// the platform: a thin floor at the foot of its cell, moved on its row, and its cell, a little wider, that takes the player on from the edge
		grid.m_plat.GetComponent<Rigidbody>().useGravity = false;
		var platFloor = grid.m_plat.GetComponent<BoxCollider>();
		platFloor.center = new Vector3(0f, -0.55f, 0f);
		platFloor.size = new Vector3(0.9f, 0.1f, 1f);
		Part(grid.m_plat, "Plat", Vector3.zero, new Vector3(1.2f, 1f, 1f));
		// the cloud: drifts at about its top speed alone; the player rides on it, caught while falling into the cell above it
		grid.m_cloud.GetComponent<Rigidbody>().useGravity = false;
		grid.m_cloud.GetComponent<Rigidbody>().drag = 12.5f;
		grid.m_cloud.GetComponent<BoxCollider>().size = new Vector3(1f, 0.8f, 1f);
		Part(grid.m_cloud, "Cloud", new Vector3(0f, 0.75f, 0f), new Vector3(1f, 1.5f, 1f));
		// the saw: its blade kills what it touches
		grid.m_trapSaw.GetComponent<Collider>().isTrigger = true;
		Part(grid.m_trapSaw, "Kill", Vector3.zero, Vector3.one * 0.9f);

		// the sarcophagus: the mummy lies inside it and its front, and sleeps until it sees the player; the halves fall
		// apart only when it opens
		var sarcophagus = grid.m_sarcophagus.GetComponent<ControlSarcophagus>();
		Object.DestroyImmediate(grid.m_sarcophagus.Find("m_mummy").gameObject);
		sarcophagus.collider.isTrigger = true;
		foreach (AnimDeath part in sarcophagus.m_prefab.GetComponentsInChildren<AnimDeath>()) part.enabled = false;
		foreach (Collider part in sarcophagus.m_prefab.GetComponentsInChildren<Collider>()) part.isTrigger = true;
		sarcophagus.m_mummy.m_behavior = EnemyBehavior.ZombieHoriz;
		sarcophagus.m_mummy.m_givePoints = enemy.m_givePoints;
		Object.DestroyImmediate(sarcophagus.m_mummy.m_sarcophagus.gameObject);
	}

	/// <summary>A shot: its Control class, a body that flies without gravity, a small collider and the "Visual" that blinks out.</summary>
	static Transform Shot(string name, System.Type control, System.Type collider)
	{
		Transform shot = Prefab(name, LayerShot, control, typeof(Rigidbody), collider);
		shot.rotation = Quaternion.Euler(0f, 0f, -90f);
		shot.GetComponent<Rigidbody>().useGravity = false;
		if (shot.GetComponent<Collider>() is SphereCollider sphere) sphere.radius = 0.2f;
		if (shot.GetComponent<Collider>() is CapsuleCollider capsule) { capsule.radius = 0.15f; capsule.height = 0.6f; }
		shot.GetComponent<ControlProjectile>().m_visual = Child(shot, "Visual", typeof(MeshRenderer));
		return shot;
	}

	/// <summary>A trigger part of an entity, on the layer that rays pass through and that meets the player: named after
	/// the message that it hands up (OnTriggerEnter_NAME...), or, with a control, handing its contacts to that control.</summary>
	static Transform Part(Transform entity, string name, Vector3 center, Vector3 size, params System.Type[] components)
	{
		var box = Child(entity, name, new[] { typeof(BoxCollider) }.Concat(components.Length > 0 ? components : new[] { typeof(TriggerForward) }).ToArray()).GetComponent<BoxCollider>();
		box.gameObject.layer = LayerIgnoreRaycast;
		box.isTrigger = true;
		box.center = center;
		box.size = size;
		return box.transform;
	}

	/// <summary>What a suit's player prefab holds for its powers: the lightning plane of the electric bolt, the four
	/// charge effects (charging, burst, charged, release), and for a super suit the power that charges.</summary>
	static void SuitPowers(ControlPlayer player, bool super)
	{
		player.m_prefabPlaneShock = Prefab("PlaneShock", LayerTerrain, typeof(MeshRenderer), typeof(AnimPlaneRay));
		player.m_chargeParticles = new[] { "Charging", "Burst", "Charged", "Release" }
			.Select(n => Child(player.transform, n, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray();
		foreach (ParticleSystem effect in player.m_chargeParticles) effect.playOnAwake = false;
		player.m_isSuperSuit = super;
		player.m_canCharge = super;
	}
}
