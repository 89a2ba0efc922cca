// The scene table's part for the bosses: each world scene's boss prefab (the level's entity 31) with
// its Control class, the parts, arrays and shots that its code reads, the colliders and layers that
// the player's hits and its own contact tests use; and the boss's energy bar under the HUD's boss panel.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	const int LayerBossShot = 12;

	/// <summary>The boss of the world (scene 2 + world - 1) and its bar in the in-game UI.</summary>
	static void Bosses(GridWorld grid, int world)
	{
		var ui = grid.m_userInterface.GetComponent<UIManagerInGame>();
		var bar = Node(ui.transform.Find("InGameHUD_Boss"), "BossTab", true, typeof(UIComponentBoss)).GetComponent<UIComponentBoss>();
		bar.m_bossNameLabel = Node(bar.transform, "LabelName", true, typeof(UILabel)).GetComponent<UILabel>();
		bar.m_hitPointsBar = Node(bar.transform, "HitPoints", true, typeof(UISprite)).GetComponent<UISprite>();
		bar.m_bossPic = Node(bar.transform, "Picture", true, typeof(UITexture)).GetComponent<UITexture>();
		ui.m_bossTab = bar;

		ControlBoss boss;
		switch (world)
		{
			case 2: boss = BossW2(grid); break;
			case 3: boss = BossW3(); break;
			case 4: boss = BossW4(); break;
			case 5: boss = BossW5(); break;
			case 6: boss = BossW6(); break;
			case 7: boss = BossW7(); break;
			case 8: boss = BossW8(); break;
			default: return;
		}
		boss.m_bossName = "Boss_world_" + world;
		grid.m_boss = boss.transform;
	}

	/// <summary>The boss prefab: its class on the enemies' layer, the visual that its animations play on, the
	/// glow of its weak time and the place where its star appears.</summary>
	static T Boss<T>(string name, params System.Type[] components) where T : ControlBoss
	{
		var boss = Prefab(name, LayerEnemy, new[] { typeof(T) }.Concat(components).ToArray()).GetComponent<T>();
		boss.m_vulnerableFX = new[] { Child(boss.transform, "VulnerableFX", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
		boss.m_vulnerableFX[0].playOnAwake = false;
		boss.m_giveStarPosition.localPosition = Vector3.up;
		return boss;
	}

	/// <summary>The collider of a boss that takes its hits itself: the player's shots meet it, the player passes through.</summary>
	static void HitBox(Transform boss)
	{
		boss.GetComponent<SphereCollider>().radius = 0.45f;
	}

	/// <summary>A part of a boss that the player's shots and bombs find (the enemies' layer), passing its hits on.</summary>
	static Transform WeakPoint(Transform parent, string name, System.Type control, float radius)
	{
		Transform part = Child(parent, name, control, typeof(SphereCollider));
		part.GetComponent<SphereCollider>().radius = radius;
		return part;
	}

	// W2: runs and jumps across its row, throws its antlers, then rests, weak, for a stomp from above
	static ControlBoss BossW2(GridWorld grid)
	{
		var boss = Boss<ControlBossW2>("BossW2");
		boss.m_collider = WeakPoint(boss.transform, "Collider", typeof(ControlBossW2WeakPoint), 0.5f);
		boss.m_visual = Child(boss.m_rotPivot, "Visual", typeof(Animation));
		boss.m_antlers = new[] { -45f, 45f }.Select(a => { Transform t = Child(boss.m_collider, "Antler"); t.localPosition = new Vector3(-a / 60f, 0.8f, 0f); t.localRotation = Quaternion.Euler(0f, 0f, a); return t; }).ToArray();
		boss.m_projectilePrefab = Shot("BossW2Antler", typeof(ControlBossW2Antler), typeof(SphereCollider));
		boss.m_projectilePrefab.GetComponent<Rigidbody>().useGravity = true;
		return boss;
	}

	// W3: three tentacles under the floor, each rising where the player stands after a warning; the top of a
	// raised tentacle is a weak point that the player lands on
	static ControlBoss BossW3()
	{
		var boss = Boss<ControlBossW3>("BossW3");
		boss.m_lookAtPlayer = new[] { Child(boss.m_head, "Eyes", typeof(AnimLookAtPlayer)).GetComponent<AnimLookAtPlayer>() };
		// L and R slide along the sides together, D stays in the middle
		boss.m_tentacles = new[] { ("TentacleL", -3f, -2f, -1f), ("TentacleD", 0f, 0f, 0f), ("TentacleR", 2f, 3f, 1f) }.Select(t =>
		{
			var tentacle = new Tentacle { m_slideMinX = t.Item2, m_slideMaxX = t.Item3, m_useGlobalSlide = t.Item4, m_attackMinY = -1.5f, m_attackMaxX = 0.45f };
			// the tentacle watches the cells above it, and is looked up by its name
			tentacle.m_tentacle = Part(boss.transform, t.Item1, new Vector3(0f, 2f, 0f), new Vector3(0.8f, 1.5f, 1f));
			tentacle.m_arm = Child(tentacle.m_tentacle, "Arm", typeof(MeshRenderer));
			string side = t.Item1.Substring(t.Item1.Length - 1);
			// its top: solid under the player's feet, and a shot there hits the boss
			Transform top = Child(tentacle.m_arm, "WeakPointPlayer_" + side, typeof(ControlBossW3WeakPoint), typeof(BoxCollider), typeof(TriggerForward));
			top.gameObject.layer = LayerTerrain;
			top.localPosition = new Vector3(0f, 0.55f, 0f);
			Part(tentacle.m_arm, "PlayerHit_" + t.Item1, new Vector3(0f, 0.55f, 0f), new Vector3(0.9f, 1.1f, 1f));
			tentacle.m_debris = Child(boss.transform, "Debris");
			tentacle.m_debrisFXPosition = Child(boss.transform, "DebrisFX");
			tentacle.m_debrisSignalFX = Child(tentacle.m_tentacle, "Signal", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			tentacle.m_vulnerableFX = new[] { Child(tentacle.m_arm, "VulnerableFX", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
			foreach (ParticleSystem fx in new[] { tentacle.m_debrisSignalFX, tentacle.m_vulnerableFX[0] }) fx.playOnAwake = false;
			return tentacle;
		}).ToArray();
		return boss;
	}

	// W4: a snake that runs through the open cells after the player, its body growing; a stomp on its head hurts it
	static ControlBoss BossW4()
	{
		var boss = Boss<ControlBossW4>("BossW4", typeof(SphereCollider));
		HitBox(boss.transform);
		Child(Child(boss.m_visual, "W04_Boss_Head"), "Model", typeof(Animation));
		boss.m_trailPrefab = Prefab("BossW4Trail", LayerEnemy);
		foreach (string part in new[] { "W04_Boss_Body", "W04_Boss_Tail" }) Child(Child(boss.m_trailPrefab, part), "Model", typeof(Animation));
		// the body kills what it touches
		Part(boss.m_trailPrefab, "PlayerHit", Vector3.zero, Vector3.one * 0.6f);
		boss.m_trailFxPrefab = Prefab("BossW4TrailFX", LayerTerrain, typeof(ParticleSystem));
		return boss;
	}

	// W5: a turret on a telescope that shoots round, and a head that comes up out of the floor to be stomped
	static ControlBoss BossW5()
	{
		var boss = Boss<ControlBossW5>("BossW5", typeof(SphereCollider));
		HitBox(boss.transform);
		boss.m_turretVisuals = Enumerable.Range(0, boss.m_maxEnergy).Select(i => Child(boss.m_turretBase, "Turret" + i)).ToArray();
		boss.m_eyeControl = Child(boss.m_headBase, "Eye", typeof(AnimLookAtPlayer)).GetComponent<AnimLookAtPlayer>();
		boss.m_shotPrefab = Shot("BossW5Shot", typeof(ControlBossW5Shot), typeof(SphereCollider));
		return boss;
	}

	// W6: shows a sequence of colours; the player jumps at the buttons over the floor in that order (a wrong one
	// brings the doors up) and then stomps its head, which rises out of the floor
	static ControlBoss BossW6()
	{
		var boss = Boss<ControlBossW6>("BossW6");
		int colours = (int)ControlBossW6.HitPointType.Head;
		// its attack lasts until the doors that it closes have opened again
		boss.m_visual.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "Attack", length = 3.5f };
		boss.m_eyeColors = Child(boss.m_head, "Eye", typeof(MeshRenderer)).GetComponent<Renderer>();
		boss.m_eyeMaterials = Enumerable.Range(0, colours).Select(i => new Material((Shader)null)).ToArray();
		boss.m_signals = Enumerable.Range(0, colours).Select(i => Child(boss.m_head, "Signal" + (ControlBossW6.HitPointType)i)).ToArray();
		boss.m_particles = Enumerable.Range(0, colours + 1).Select(i => Prefab("BossW6Particles" + i, LayerTerrain, typeof(ParticleSystem))).ToArray();
		boss.m_sandVisual = Child(boss.transform, "Hourglass", typeof(MeshRenderer));
		boss.m_bodyVisual = boss.m_visual;
		boss.m_headOpenDeltaPos = Vector3.up * 1.3f;
		// its head, deep enough under the floor to miss the feet of the player beside it; a button over every
		// other column, with a door that rises out of the floor over it when it closes, narrow enough that the player
		// between two doors stays clear of them; the fifth door is a lid that closes over the head's hole, under the
		// feet of the player who waits at a button beside it
		boss.m_head.localPosition = Vector3.down * 1.3f;
		Part(boss.m_head, "HeadHit", new Vector3(0f, 0.2f, 0f), new Vector3(0.6f, 0.6f, 1f), typeof(ControlBossW6WeakPoint)).GetComponent<ControlBossW6WeakPoint>().m_type = ControlBossW6.HitPointType.HeadHit;
		boss.m_buttons = Enumerable.Range(0, colours).Select(i =>
		{
			var button = Part(boss.transform, "Button" + (ControlBossW6.HitPointType)i, new Vector3(0f, 1.5f, 0f), new Vector3(0.8f, 0.6f, 1f), typeof(ControlBossW6WeakPoint)).GetComponent<ControlBossW6WeakPoint>();
			button.transform.localPosition = new Vector3(i * 2 - 3, 0f, 0f);
			button.m_type = (ControlBossW6.HitPointType)i;
			return button;
		}).ToArray();
		boss.m_attackDoors = Enumerable.Range(0, colours + 1).Select(i =>
		{
			var door = Part(boss.transform, "Door" + (ControlBossW6.HitPointType)i, Vector3.zero, new Vector3(i < colours ? 0.5f : 0.9f, 1f, 1f), typeof(ControlBossW6Attack)).GetComponent<ControlBossW6Attack>();
			door.transform.localPosition = i < colours ? new Vector3(i * 2 - 3, 0f, 0f) : new Vector3(0f, -1.1f, 0f);
			door.m_type = (ControlBossW6.HitPointType)i;
			door.m_openDeltaPos = Vector3.down * 3f;
			door.m_opened = true;
			return door;
		}).ToArray();
		boss.m_attackDoorsParticles = boss.m_attackDoors.Select(d => Child(boss.transform, "Dust", typeof(ParticleSystem))).ToArray();
		return boss;
	}

	// W7: sits at the bottom of the level, raises the lava and throws fireballs out of its seven pipes, then lets the
	// lava drain and rests with its head up, to be shot or stomped
	static ControlBoss BossW7()
	{
		var boss = Boss<ControlBossW7>("BossW7");
		boss.m_charVisual = Child(boss.m_visual, "Character", typeof(AudioSource));
		boss.m_charRenderer = Child(boss.m_charVisual, "Renderer", typeof(MeshRenderer));
		// a pipe in each column from x = -3 to 3, as the fireballs' lists give them
		boss.m_pipes = Enumerable.Range(-3, 7).Select(x =>
		{
			Transform pipe = Child(boss.transform, "Pipe" + (x + 3), typeof(Animation));
			pipe.localPosition = new Vector3(x, 0f, 0f);
			Child(pipe, "Fire", typeof(ParticleSystem));
			return pipe;
		}).ToArray();
		boss.m_fireballSounds = new AudioClip[boss.m_pipes.Length];
		boss.m_fireballPrefab = Shot("BossW7Fireball", typeof(ControlBossW7Fireball), typeof(SphereCollider));
		// it moves itself along its arc
		boss.m_fireballPrefab.GetComponent<Collider>().isTrigger = true;
		// its head, where it raises it out of the lava when it rests, level with the gallery over the lava
		WeakPoint(boss.transform, "Head", typeof(ControlBossW7WeakPoint), 0.45f).localPosition = Vector3.up * 10f;
		// its star comes out there too
		boss.m_giveStarPosition.localPosition = new Vector3(1f, 10f, 0f);
		return boss;
	}

	// W8: three parts one under the other, each a floor that breaks when the part ends: the eye guards the first
	// part and is stomped while the rocks rest, sweeps along in the second part's floor shooting at the player and
	// opens, chases the player in the third part's pit and stops; the boss moves to a place of the level for each part
	static ControlBoss BossW8()
	{
		var boss = Boss<ControlBossW8Main>("BossW8");
		// the third part's intro lasts until the eye has come out to its start
		boss.m_visual.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "Phase03_Intro", length = 8f };
		boss.m_bossPartPosition = new[] { new Vector3(1f, -47f, 0f), new Vector3(0f, -54f, 0f), new Vector3(0f, -80f, 0f), new Vector3(0f, -84f, 0f) }
			.Select((p, i) => { Transform t = Root("BossPartPosition" + i).transform; t.position = p; return t; }).ToArray();

		var eye = Prefab("BossW8Eye", LayerTerrain, typeof(ControlBossW8WeakPoint), typeof(SphereCollider), typeof(AudioSource)).GetComponent<ControlBossW8WeakPoint>();
		eye.GetComponent<SphereCollider>().radius = 0.3f;
		eye.collider.isTrigger = true;
		eye.m_particles = Child(eye.transform, "Fire", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		eye.m_vulnerableFX = new[] { Child(eye.transform, "VulnerableFX", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
		eye.m_vulnerableFX[0].playOnAwake = false;
		boss.m_eyePrefab = eye.transform;

		// each part a script of its own, switched on in its turn, its energy a third of the boss's
		var part1 = Child(boss.transform, "Part1", typeof(ControlBossW8Part1)).GetComponent<ControlBossW8Part1>();
		part1.m_throwSpeed = new[] { 0.5f, 0.4f };
		part1.m_waitTimers = new[] { 4f, 4f };
		var part2 = Child(boss.transform, "Part2", typeof(ControlBossW8Part2)).GetComponent<ControlBossW8Part2>();
		part2.m_shotPrefab = Shot("BossW8Shot", typeof(ControlBossW8Part2Shot), typeof(SphereCollider));
		// its shots start in the eye and fly out through it, on a layer that passes through the boss
		part2.m_shotPrefab.gameObject.layer = LayerBossShot;
		Physics.IgnoreLayerCollision(LayerBossShot, LayerMask.NameToLayer("Boss"));
		var part3 = Child(boss.transform, "Part3", typeof(ControlBossW8Part3)).GetComponent<ControlBossW8Part3>();
		part1.m_main = part2.m_main = part3.m_main = eye.m_main = boss;
		// the blank bosses that stood in for the main one before it was set
		foreach (Component c in new Component[] { part1, part2, part3, eye }) Object.DestroyImmediate(c.transform.Find("m_main").gameObject);
		part1.m_stateMaxEnergy = part2.m_stateMaxEnergy = part3.m_stateMaxEnergy = 2;
		boss.m_behaviors = new Behaviour[] { part1, part2, part3 };
		foreach (Behaviour part in boss.m_behaviors) part.enabled = false;
		return boss;
	}
}
