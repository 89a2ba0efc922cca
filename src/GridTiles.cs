/*
 * Defines the tiles that fill the cells of a grid world, each one holding a grid position, an
 * optional cube visual with a child tile visual, and a slot in the world that it claims and
 * releases through GetTile/SetTile. Destroy frees the slot, drops any bonus and can queue the tile
 * for respawn, and Respawn later puts the tile back at the cell it was built on. Subclasses mostly
 * swap prefabs and capability answers (dig, push, die, water). Movable tiles step a small motion
 * state machine in Update: they reserve the cell ahead with a temporary tile, slide the cube there
 * by velocity, then commit to the new cell. They fall after a short wait when unsupported and
 * crush controls below on landing. DoPush and TestPush chain pushes to the tile above and to a
 * pushable neighbour, wrapping horizontally at the grid edges.
 */
using UnityEngine;

public class GridTile {

  /// <summary>
  /// Bit masks combined in m_flags and tested with &amp;; FLAG_RESPAWN makes Destroy queue the tile
  /// and lets Respawn act at all.
  /// </summary>
  public const uint FLAG_RESPAWN = 1 << 0;
  public const uint FLAG_BOSS = 1 << 1;
  /// <summary>
  /// Hides the tile renderer in CreateSolid whatever the tile's position.
  /// </summary>
  public const uint FLAG_DISABLE_VISUAL = 1 << 2;

  public GridWorld m_world = null;
  public GridPos m_gridPos = new GridPos(0, 0);
  public bool m_alive = true;
  public Transform m_cube = null;
  public Transform m_tile = null;
  public Transform m_bonusPrefab = null;
  public int m_bonusStarNum = -1;
  public uint m_flags = 0;

  /// <summary>
  /// Cell the tile was constructed on; Respawn moves the tile back here and compares against it to
  /// decide whether anything needs restoring.
  /// </summary>
  GridPos m_originalGridPos;

  public GridTile(GridWorld world, GridPos gridPos) {
    m_world = world;
    m_gridPos = gridPos;
    m_originalGridPos = m_gridPos;
  }

  /// <summary>
  /// Order matters: the tile is marked dead first, and the world slot is cleared only if this tile
  /// still owns it, so a tile that has since taken the cell is not evicted. Destroying the cube
  /// also removes m_tile, which CreateSolid parented to it. The bonus prefab is nulled after being
  /// handed to the world so a second Destroy cannot drop it twice.
  /// </summary>
  public virtual void Destroy() {
    m_alive = false;
    if (m_world.GetTile(m_gridPos) == this) {
      m_world.SetTile(null, m_gridPos, SetTileFX.None);
    }
    if (m_cube != null) {
      m_world.OptimizerDel(m_cube.gameObject);
      GameObject.Destroy(m_cube.gameObject);
      m_cube = null;
    }
    if (m_bonusPrefab != null) {
      m_world.m_newBonuses.Add(new NewBonus(m_bonusPrefab, m_bonusStarNum, m_gridPos.GridToVector3()));
      m_bonusPrefab = null;
    }
    if ((m_flags & FLAG_RESPAWN) != 0) {
      m_world.AddToRespawnListTiles(this);
    }
  }

  /// <summary>
  /// Does nothing unless the tile is flagged for respawn and is either dead or away from its
  /// original cell. The old cube is taken out of the optimizer before its slot is cleared, and
  /// whatever now occupies the original cell is destroyed so SetTile can place this tile there.
  /// </summary>
  public virtual void Respawn() {
    if ((m_flags & FLAG_RESPAWN) != 0) {
      if (!m_alive || m_gridPos.x != m_originalGridPos.x || m_gridPos.y != m_originalGridPos.y) {
        m_alive = true;
        if (m_cube != null) {
          m_world.OptimizerDel(m_cube.gameObject);
        }
        if (m_world.GetTile(m_gridPos) == this) {
          m_world.SetTile(null, m_gridPos, SetTileFX.None);
        }
        m_gridPos = m_originalGridPos;
        GridTile test = m_world.GetTile(m_gridPos);
        if (test != null) {
          test.Destroy();  // out killing tiles that are there
        }
        if (m_tile != null) {
          GameObject.Destroy(m_tile.gameObject);
          m_tile = null;
        }
        if (m_cube != null) {
          GameObject.Destroy(m_cube.gameObject);
          m_cube = null;
        }
        // m_cube was nulled just above, so the optimizer add below runs only if SetTile left a new
        // cube on this tile.
        m_world.SetTile(this, m_gridPos, SetTileFX.None);
        if (m_cube != null) {
          m_world.OptimizerAdd(m_cube.gameObject);
        }
        if (m_world.m_spawnPlayerFX != null) {
          // Spawn effect sits one unit toward the camera on z and is removed after 5 seconds.
          Transform tran = GameObject.Instantiate(m_world.m_spawnPlayerFX, m_gridPos.GridToVector3() + new Vector3(0f, 0f, -1f), Quaternion.identity) as Transform;
          GameObject.Destroy(tran.gameObject, 5f);
        }
      }
    }
  }
    
  public virtual void Update() {}

  public virtual Transform GetCubePrefab() { return m_world.m_cubeStatic; }
  public virtual Transform GetTilePrefab() { return m_world.m_tileStatic; }
  public virtual bool RotatedVisual() { return true; }
  public virtual bool IsOkToRestart() { return true; }

  /// <summary>
  /// The cube and tile are built only once, while m_cube is null and a cube prefab exists; later
  /// calls just move the existing cube to the current cell.
  /// </summary>
  public virtual void CreateSolid() {
    Transform cube = GetCubePrefab();
    if (m_cube == null && cube != null) {
      m_cube = GameObject.Instantiate(cube) as Transform;
      m_cube.position = Vector3.zero;

      Transform tile = GetTilePrefab();
      if (tile != null) {
        m_tile = GameObject.Instantiate(tile) as Transform;
        m_tile.gameObject.isStatic = m_cube.gameObject.isStatic;
        m_tile.position = Vector3.zero;
        m_tile.name = "Tile";
        m_tile.parent = m_cube;
        // The prefab's own rotation is kept and a random quarter turn is added around Y:
        // Random.Range(0, 4) yields 0–3, so a prefab at Y=0 ends at 0, 90, 180 or 270 degrees. The
        // X and Z additions are always zero.
        Vector3 euler = tile.localRotation.eulerAngles;
        Vector3 addEuler = new Vector3(0f, RotatedVisual() ? 90f : 0f, 0f);
        m_tile.localRotation = Quaternion.Euler(euler.x + addEuler.x * Random.Range(0, 4), euler.y + addEuler.y * Random.Range(0, 4), euler.z + addEuler.z * Random.Range(0, 4));
        // Falls back to the first child renderer when the tile root has none.
        Renderer rend = m_tile.renderer != null ? m_tile.renderer : m_tile.GetComponentInChildren<Renderer>();

        if (rend) {
          rend.castShadows = false;
          rend.receiveShadows = false;

          if ((m_flags & FLAG_DISABLE_VISUAL) != 0) {
            rend.enabled = false;
          } else if (!CanPush() && (m_gridPos.x == 0 || m_gridPos.x == m_world.m_gridW - 1 || m_gridPos.y == m_world.m_gridH - 1)) {
            rend.enabled = false;
          }
        }
      }
    }
    if (m_cube != null) {
      m_cube.transform.position = m_gridPos.GridToVector3();
    }
  }

  public virtual bool CanDig() { return false; }
  public virtual bool CanPush() { return false; }
  public virtual bool CanDie() { return false; }

  public virtual bool DoDig() { return false; }
  /// <summary>
  /// Base tiles never move; TryDig is their answer to any push or push test.
  /// </summary>
  public virtual TilePushResult DoPush(TilePush dir, bool pushTileAbove) { return TilePushResult.TryDig; }
  public virtual TilePushResult TestPush(TilePush dir) { return TilePushResult.TryDig; }

  public virtual void DoExplode() {}
  public virtual bool DoHit() { return false; }
  public virtual bool BlockWater() { return true; }
}

public class GridTileStone : GridTile {

  public GridTileStone(GridWorld world, GridPos gridPos) : base(world, gridPos) {}

  public override Transform GetCubePrefab() { return m_world.m_cubeStone; }
  public override Transform GetTilePrefab() { return m_world.m_tileStone; }

  public override bool CanDie() { return true; }

  /// <summary>
  /// Effect is removed after 3 seconds; Destroy runs last because it nulls m_cube.
  /// </summary>
  public override void DoExplode() {
    if (m_world.m_fxTileStone != null) {
      Transform tran = GameObject.Instantiate(m_world.m_fxTileStone, m_gridPos.GridToVector3(), Quaternion.identity) as Transform;
      GameObject.Destroy(tran.gameObject, 3f);
    }
		SoundMan.Play(m_world.m_sound.m_breakStone, m_gridPos.GridToVector3());
    Destroy();
  }
}

public class GridTileEarth : GridTile {

  public GridTileEarth(GridWorld world, GridPos gridPos) : base(world, gridPos) {}

  public override Transform GetCubePrefab() { return m_world.m_cubeEarth; }
  public override Transform GetTilePrefab() { return m_world.m_tileEarth; }

  public override bool CanDie() { return true; }

  public override void DoExplode() {
    if (m_world.m_fxTileDig != null) {
      Transform tran = GameObject.Instantiate(m_world.m_fxTileDig, m_gridPos.GridToVector3(), Quaternion.identity) as Transform;
      GameObject.Destroy(tran.gameObject, 3f);
    }
		SoundMan.Play(m_world.m_sound.m_dig, m_gridPos.GridToVector3());
    Destroy();
  }

  public override bool CanDig() { return true; }

  /// <summary>
  /// Only a live tile digs, so digging an already destroyed tile returns false and plays nothing.
  /// </summary>
  public override bool DoDig() {
    if (m_alive) {
      DoExplode();
      return true;
    }
    return false;
  }
}

public class GridTileTeleport : GridTile {

  /// <summary>
  /// Index into the world's teleport tile prefab array, used by GetTilePrefab.
  /// </summary>
  public TeleportColor m_color;
  public int m_tileID;

  public GridTileTeleport(GridWorld world, GridPos gridPos, TeleportColor color, int blockID) : base(world, gridPos) {
    m_color = color;
    m_tileID = blockID;
  }

  /// <summary>
  /// This constructor leaves m_tileID at its default of 0.
  /// </summary>
  public GridTileTeleport(GridWorld world, GridPos gridPos, TeleportColor color) : base(world, gridPos) {
    m_color = color;
  }

  /// <summary>
  /// After the base builds the cube, its ControlTeleport is bound to this tile and added to the
  /// world's teleport list, and each call adds another entry.
  /// </summary>
  public override void CreateSolid() {
    base.CreateSolid();
    ControlTeleport control = m_cube.GetComponent<ControlTeleport>();
    control.InitTeleport(this);
    m_world.m_teleInstances.Add(control);
  }

  public override Transform GetCubePrefab() { return m_world.m_cubeTeleport; }
  public override Transform GetTilePrefab() { return m_world.m_tileTeleport[(int)m_color]; }
  public override bool RotatedVisual() { return false; }
}

public class GridTileDrum : GridTile {

  public GridTileDrum(GridWorld world, GridPos gridPos) : base(world, gridPos) {}

  public override Transform GetCubePrefab() { return m_world.m_cubeDrum; }
  public override Transform GetTilePrefab() { return m_world.m_tileDrum; }
  public override bool RotatedVisual() { return false; }
}

public class GridTileFrozenWater : GridTile {

  public GridTileFrozenWater(GridWorld world, GridPos gridPos) : base(world, gridPos) {}

  public override Transform GetCubePrefab() { return m_world.m_cubeFrozenWater; }
  public override Transform GetTilePrefab() { return m_world.m_tileFrozenWater; }

  public override bool CanDie() { return true; }

  /// <summary>
  /// Same break sequence as stone, with the frozen water effect and sound; unlike earth and stone
  /// this tile also lets water pass.
  /// </summary>
  public override void DoExplode() {
    if (m_world.m_fxTileFrozenWater != null) {
      Transform tran = GameObject.Instantiate(m_world.m_fxTileFrozenWater, m_gridPos.GridToVector3(), Quaternion.identity) as Transform;
      GameObject.Destroy(tran.gameObject, 3f);
    }
    SoundMan.Play(m_world.m_sound.m_breakFrozenWater, m_gridPos.GridToVector3());
    Destroy();
  }

  public override bool CanDig() { return true; }

  public override bool DoDig() {
    if (m_alive) {
      DoExplode();
      return true;
    }
    return false;
  }

  public override bool BlockWater() { return false; }
}

/// <summary>
/// Placeholder occupant of a cell with no tile visual. Movable tiles use it to reserve the cell
/// they are moving into, and an owner control, if set, is asked to move when a push runs into it.
/// </summary>
public class GridTileTemp : GridTile {

  bool m_blockWater = true;
  public ControlBase m_owner = null;

  public GridTileTemp(GridWorld world, GridPos gridPos, bool blockWater, ControlBase owner) : base(world, gridPos) {
    m_blockWater = blockWater;
    m_owner = owner;
  }

  public override Transform GetCubePrefab() { return m_world.m_cubeTemp; }
  public override Transform GetTilePrefab() { return null; }

  public override bool BlockWater() { return m_blockWater; }
}

public class GridTileMovable : GridTile {

  public float m_fallTimer = 0f;
  public TileMove m_move = TileMove.None;

  /// <summary>
  /// Vector2.zero converts implicitly to a zero Vector3.
  /// </summary>
  Vector3 m_vel = Vector2.zero;
  float m_accel = 32f;
  /// <summary>
  /// Per-axis speed caps in units per second, applied to x and y in Update.
  /// </summary>
  Vector3 m_maxVel = new Vector3(4f, 4f, 0f);
  float m_friction = 8;
  float m_gravity = 100;
  /// <summary>
  /// Seconds an unsupported tile waits and shakes before it falls; m_fallTimer equal to this value
  /// means the tile is supported and idle, which DoPush and TestPush require.
  /// </summary>
  public float m_fallWaitTime = 0.5f;
  /// <summary>
  /// Reservation for the cell being moved into; non-null only while a move or fall is in progress.
  /// </summary>
  GridTileTemp m_moveTempTile = null;
  /// <summary>
  /// Direction of the last accepted push, reused to re-push tiles sitting in an edge column.
  /// </summary>
  TilePush m_lastPush;

  public GridTileMovable(GridWorld world, GridPos gridPos) : base(world, gridPos) {}

  /// <summary>
  /// Releases the reserved destination cell before the base clears the tile's own cell.
  /// </summary>
  public override void Destroy() {
    if (m_moveTempTile != null) {
      m_moveTempTile.Destroy();
      m_moveTempTile = null;
    }
    base.Destroy();
  }

  /// <summary>
  /// Checks one world unit below the tile for ControlBase objects: the radius-8 sphere only gathers
  /// candidates, and a hit needs a distance of at most 0.45 plus the control's hit radius (0.3
  /// gives 0.75). A dying tile that lands on a player with m_isSuperTimer at or above 0 breaks
  /// instead and stops the scan. Otherwise each Die result is summed, and a positive sum makes the
  /// tile keep falling into the cleared space.
  /// </summary>
  public virtual void Landed() {
    if (KillOnLanding()) {
      int boom = 0;
      Vector3 pos = m_gridPos.GridToVector3() + new Vector3(0, -1, 0);
      float maxDist = 0.45f;
      Collider[] cols = Physics.OverlapSphere(pos, 8f);  // bounding sphere for collision tiles for perf
      for (int i = 0; i < cols.Length; i++) {
        ControlBase other = cols[i].gameObject.GetComponent<ControlBase>();
        if (other != null && Vector3.Distance(pos, other.transform.position) <= maxDist + other.m_damageHitRadius) {
          if (CanDie() && !SelfDestroyOnLanding() && other is ControlPlayer && ((ControlPlayer)other).m_isSuperTimer >= 0) {
            DoExplode();
            break;
          }
          boom += other.Die(DieMode.SmashTile);
        }
      }
      if (boom > 0) {
        m_move = TileMove.Fall;
        SoundMan.Play(m_world.m_sound.m_landStone, m_gridPos.GridToVector3());
      }
    }
    if (SelfDestroyOnLanding()) {
      DoExplode();
    }
    m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 0.5f);
  }

  /// <summary>
  /// Wraps a column into 0..gridW-1; C# % keeps the dividend's sign, so with gridW 10, -1 becomes
  /// -1 then 9, and 10 becomes 0. m_gridW must be nonzero.
  /// </summary>
  public int WrapX(int x) {

    int gridW = m_world.m_gridW;

    x %= gridW;
    if (x < 0) {
      x += gridW;
    }

    return x;
  }

  public override void Update() {

    if (!m_alive || m_cube == null) {
      return;
    }

    // Uses the fixed timestep, so this is meant to be driven once per physics step.
    float dt = Time.fixedDeltaTime;
    Vector3 pos = m_cube.transform.position;

    if (m_move == TileMove.Fall) {
      // Grid y grows downward, so arrival is detected when the cube's world y has dropped to the
      // reserved cell's y. The move is committed only if the cell below is empty or holds our own
      // reservation; if SetTile then refuses the tile, it is destroyed.
      if (m_moveTempTile != null) {
        // Make sure where the boulder is is true to the move temp
        if (pos.y <= m_moveTempTile.m_gridPos.GridToVector2().y) {  // once fallen into position
          GridTile next = m_world.GetTile(new GridPos(m_gridPos.x, m_gridPos.y + 1));
          if (next == null || next == m_moveTempTile) {
            if (m_world.GetTile(m_gridPos) == this) {
              m_world.SetTile(null, m_gridPos, SetTileFX.Fall);
            }
            m_moveTempTile.Destroy();
            m_moveTempTile = null;
            m_gridPos.y += 1;
            if (m_world.SetTile(this, m_gridPos, SetTileFX.Fall) == false) {
              Destroy();
              return;
            }
          }
        }
      }
      // Runs right after a commit or on the first fall step: a new reservation is made below, and
      // if that cell is occupied or cannot be set, the tile snaps to its cell, stops and lands.
      if (m_moveTempTile == null) {
        m_moveTempTile = new GridTileTemp(m_world, new GridPos(m_gridPos.x, m_gridPos.y + 1), BlockWater(), null);
        GridTile test = m_world.GetTile(new GridPos(m_gridPos.x, m_gridPos.y + 1));
        if (test != null ||
            (test == null && m_world.SetTile(m_moveTempTile, m_moveTempTile.m_gridPos, SetTileFX.Fall) == false)) {
          pos = m_gridPos.GridToVector3();
          m_vel.y = 0f;
          m_moveTempTile.Destroy();
          m_moveTempTile = null;
          m_move = TileMove.None;
          Landed();
        }
      }
      if (m_move == TileMove.Fall) {
        m_vel.y -= m_gravity * dt;
      }
    } else if (m_move == TileMove.Right) {
      if (m_moveTempTile != null) {
        // Make sure where the boulder is is true to the move temp
        if (pos.x >= m_moveTempTile.m_gridPos.GridToVector2().x) {  // once moved into position
          GridTile next = m_world.GetTile(m_moveTempTile.m_gridPos);
          if (next == null || next == m_moveTempTile) {
            if (m_world.GetTile(m_gridPos) == this) {
              m_world.SetTile(null, m_gridPos, SetTileFX.PushRight);
            }
            m_moveTempTile.Destroy();
            m_moveTempTile = null;
            m_gridPos.x += 1;
            m_gridPos.x = WrapX(m_gridPos.x);
            if (m_world.SetTile(this, m_gridPos, SetTileFX.PushRight) == false) {
              Console.LogError("Tile destroyed.");
              Destroy();
              return;
            }
            pos = m_gridPos.GridToVector3();
            m_vel.x = 0f;
            m_move = TileMove.None;
            m_fallTimer = m_fallWaitTime;
          } else {
            pos = m_moveTempTile.m_gridPos.GridToVector3();
            m_vel.x = 0f;
            m_fallTimer = m_fallWaitTime;
          }
        }
      }
      if (m_move == TileMove.Right) {
        m_vel.x += m_accel * dt;
      }
    } else if (m_move == TileMove.Left) {
      if (m_moveTempTile != null) {
        // Make sure where the boulder is is true to the move temp
        if (pos.x <= m_moveTempTile.m_gridPos.GridToVector2().x) {  // once moved into position
          GridTile next = m_world.GetTile(m_moveTempTile.m_gridPos);
          if (next == null || next == m_moveTempTile) {
            if (m_world.GetTile(m_gridPos) == this) {
              m_world.SetTile(null, m_gridPos, SetTileFX.PushLeft);
            }
            m_moveTempTile.Destroy();
            m_moveTempTile = null;
            m_gridPos.x -= 1;
            m_gridPos.x = WrapX(m_gridPos.x);
            if (m_world.SetTile(this, m_gridPos, SetTileFX.PushLeft) == false) {
              Console.LogError("Tile destroyed.");
              Destroy();
              return;
            }
            pos = m_gridPos.GridToVector3();
            m_vel.x = 0f;
            m_move = TileMove.None;
            m_fallTimer = m_fallWaitTime;
          } else {
            pos = m_moveTempTile.m_gridPos.GridToVector3();
            m_vel.x = 0f;
            m_fallTimer = m_fallWaitTime;
          }
        }
      }
      if (m_move == TileMove.Left) {
        m_vel.x -= m_accel * dt;
      }
    } else if (CanPush()) {
      // Edge sticks player on wrap in pushing
      if (m_gridPos.x == 0 || m_gridPos.x == m_world.m_gridW - 1) {
        DoPush(m_lastPush, true);
      }
    }
    // An unsupported idle tile plays the shake sound only on the step its countdown starts, which
    // never happens when the wait is 0, then falls once the timer reaches 0. With a 0.5 s wait and
    // a 0.02 s step that is 25 steps; any support resets the timer.
    if (m_move == TileMove.None) {
      GridTile test = m_world.GetTile(new GridPos(m_gridPos.x, m_gridPos.y + 1));
      if (test == null) {
        if (m_fallTimer == m_fallWaitTime && m_fallWaitTime > 0) {
			SoundMan.Play(m_world.m_sound.m_tileShake, m_gridPos.GridToVector3());
        }
        m_fallTimer -= dt;
        if (m_fallTimer <= 0f) {
          m_move = TileMove.Fall;
        }
      } else {
        m_fallTimer = m_fallWaitTime;
      }
    }

    if (m_move != TileMove.None) {
      // Move
      pos += m_vel * dt;
      // Friction scales speed by 1 - friction*dt each step: with dt 0.02 and friction 8 the factor
      // is 0.84.
      float vel = m_vel.magnitude;
      if (vel > 0f) {
        m_vel *= (vel - vel * m_friction * dt) / vel;
      }

      // Clamp velocity to max
      for (int i = 0; i < 2; i++) {
        float v = Mathf.Abs(m_vel[i]);
        if (v > m_maxVel[i]) {
          m_vel[i] /= v;
          m_vel[i] *= m_maxVel[i];
        } else if (v < 0.001f) {
          m_vel[i] = 0f;
        }
      }
    } else {
      pos = m_gridPos.GridToVector3();
    }

    if (m_cube != null) {
      if (m_cube.transform.position != pos || (m_move == TileMove.None && m_fallTimer > 0)) {
        m_cube.transform.position = pos;
        if (m_tile != null) {
          // During the fall countdown the tile visual shakes sideways at 16 Hz with amplitude
          // 0.025; otherwise it sits centred on the cube.
          if (m_move == TileMove.None && m_fallTimer != m_fallWaitTime) {
            m_tile.transform.localPosition = new Vector3(Mathf.Sin(32f * Mathf.PI * Time.time) * 0.025f, 0f, 0f);
          } else {
            m_tile.transform.localPosition = Vector3.zero;
          }
        }
      }
    }
  }

  /// <summary>
  /// Plain movable tiles reuse the boulder visuals.
  /// </summary>
  public override Transform GetCubePrefab() { return m_world.m_cubeBoulder; }
  public override Transform GetTilePrefab() { return m_world.m_tileBoulder; }
  public override bool CanPush() { return true; }
  public override bool CanDie() { return true; }
  public override bool IsOkToRestart() { return m_move == TileMove.None; }

  /// <summary>
  /// Clears any motion so the respawned tile starts idle at its original cell.
  /// </summary>
  public override void Respawn() {
    base.Respawn();
    m_move = TileMove.None;
  }

  public virtual bool KillOnLanding() { return false; }
  public virtual bool SelfDestroyOnLanding() { return false; }

  public override TilePushResult DoPush(TilePush dir, bool pushTileAbove) {
    if (m_move == TileMove.None && m_fallTimer == m_fallWaitTime) {
      bool okToMove = true;
      bool nextIsMovableTile = false;
      // The reservation is built for the wrapped neighbour column but is only placed in the world
      // further down, when the cell is empty.
      m_moveTempTile = new GridTileTemp(m_world, dir == TilePush.Right ? new GridPos(WrapX(m_gridPos.x + 1), m_gridPos.y) : new GridPos(WrapX(m_gridPos.x - 1), m_gridPos.y), BlockWater(), null);
      GridTile next = m_world.GetTile(m_moveTempTile.m_gridPos);
      if (next != null) {
        if (next is GridTileTemp) {
          // A temporary tile blocks the push unless it has an owner that accepts TryPush; after
          // that the cell is read again, since the owner may have left it.
          if (((GridTileTemp)next).m_owner && (((GridTileTemp)next).m_owner.TryPush(dir))) {
            next = m_world.GetTile(m_moveTempTile.m_gridPos);
          } else {
            m_moveTempTile.Destroy();
            m_moveTempTile = null;
            return TilePushResult.Denied;
          }
        } else if (next is GridTileIce && !(this is GridTileIce)) {
          // next is not re-read after the ice breaks, so the occupancy check below still counts it
          // and this push returns TryDig.
          next.DoExplode();
        } else if (next is GridTileMovable && next.CanPush() && next.TestPush(dir) == TilePushResult.Ok) {
          // A neighbour that can itself move makes way instead of blocking; our reservation then
          // stays out of the world, and Update commits only once that cell is empty or holds the
          // reservation.
          okToMove = false;
          nextIsMovableTile = true;
        }
      }

      // Am I hitting some other tile?
      if (okToMove) {
        if (next != null ||
            (next == null && m_world.SetTile(m_moveTempTile, m_moveTempTile.m_gridPos, dir == TilePush.Right ? SetTileFX.PushRight : SetTileFX.PushLeft) == false)) {
          m_moveTempTile.Destroy();
          m_moveTempTile = null;
          return TilePushResult.TryDig;
        }
      }

      m_move = dir == TilePush.Right ? TileMove.Right : TileMove.Left;

      // Pushes a pushable tile directly above along with this one, which cascades up a stack
      // because the call passes true again.
      if (pushTileAbove) {
        GridTile above = m_world.GetTile(new GridPos(m_gridPos.x, m_gridPos.y - 1));
        if (above != null && above.CanPush()) {
          above.DoPush(dir, true);
        }
      }

      // If I d pushed moveable, tell them to push tiles above, otherwise pathmove likely fails
      if (nextIsMovableTile) {
        next.DoPush(dir, true);
      }

			m_lastPush = dir;
			return TilePushResult.Ok;
    }
    return TilePushResult.Denied;
  }

  /// <summary>
  /// Same checks as DoPush but without placing a reservation, using TestTilePos instead of SetTile.
  /// The owner's TryPush is still called, and an ice neighbour counts as an obstacle here, giving
  /// TryDig.
  /// </summary>
  public override TilePushResult TestPush(TilePush dir) {
    if (m_move == TileMove.None && m_fallTimer == m_fallWaitTime) {
      bool okToMove = true;
      GridPos otherGridPos = dir == TilePush.Right ? new GridPos(WrapX(m_gridPos.x + 1), m_gridPos.y) : new GridPos(WrapX(m_gridPos.x - 1), m_gridPos.y);
      GridTile next = m_world.GetTile(otherGridPos);
      if (next != null) {
        if (next is GridTileTemp) {
          if (!((GridTileTemp)next).m_owner || (((GridTileTemp)next).m_owner.TryPush(dir) == false)) {
            return TilePushResult.Denied;
          }
        } else if (next is GridTileMovable && next.CanPush() && next.TestPush(dir) == TilePushResult.Ok) {
          okToMove = false;
        }
      }

      // Am I hitting some other tile?
      if (okToMove) {
        if (next != null ||
            (next == null && m_world.TestTilePos(otherGridPos) == false)) {
          return TilePushResult.TryDig;
        }
      }

      return TilePushResult.Ok;
    }
    return TilePushResult.Denied;
  }
}

public class GridTileBomb : GridTileMovable {

  /// <summary>
  /// The visual is supplied ready-made instead of being cloned from a prefab (CreateSolid is
  /// empty). A wait of 0 means the bomb falls as soon as it is unsupported, never plays the shake
  /// sound, and still passes the idle check in DoPush.
  /// </summary>
  public GridTileBomb(GridWorld world, GridPos gridPos, Transform visual) : base(world, gridPos) {
    m_fallWaitTime = 0f;
    m_cube = visual;
  }

  public override void CreateSolid() {}
  public override Transform GetCubePrefab() { return m_world.m_visualBomb; }
  public override Transform GetTilePrefab() { return null; }
  public override bool BlockWater() { return false; }

  /// <summary>
  /// Breaking a bomb is delegated to the control on its visual, which dies on its own rather than
  /// by smashing.
  /// </summary>
  public override void DoExplode() {
    ControlBase control = m_cube.GetComponent<ControlBase>();
    if (control != null) {
      control.Die(DieMode.Alone);
    }
  }

  public void Disarm() {
    ControlBomb control = m_cube.GetComponent<ControlBomb>();
    if (control != null) {
      control.Disarm();
    }
  }
}

public class GridTileBoulder : GridTileMovable {

  public GridTileBoulder(GridWorld world, GridPos gridPos) : base(world, gridPos) {}

  public override Transform GetCubePrefab() { return m_world.m_cubeBoulder; }
  public override Transform GetTilePrefab() { return m_world.m_tileBoulder; }

  /// <summary>
  /// Crushes controls it lands on and survives the landing.
  /// </summary>
  public override bool KillOnLanding() { return true; }
  public override bool SelfDestroyOnLanding() { return false; }

	public override void DoExplode() {
		if (m_world.m_fxTileBoulder != null) {
			Transform tran = GameObject.Instantiate(m_world.m_fxTileBoulder, m_gridPos.GridToVector3(), Quaternion.identity) as Transform;
			GameObject.Destroy(tran.gameObject, 3f);
		}
		SoundMan.Play(m_world.m_sound.m_breakBoulder, m_gridPos.GridToVector3());
		Destroy();
	}
}

public class GridTileCrate : GridTileMovable {

  public GridTileCrate(GridWorld world, GridPos gridPos) : base(world, gridPos) {}

  public override Transform GetCubePrefab() { return m_world.m_cubeCrate; }
  public override Transform GetTilePrefab() { return m_world.m_tileCrate; }
  /// <summary>
  /// Because CanDie is false, landing on a super-timed player never breaks a crate; it crushes like
  /// any other control.
  /// </summary>
  public override bool CanDie() { return false; }
  public override bool KillOnLanding() { return true; }
  public override bool SelfDestroyOnLanding() { return false; }

	public override void DoExplode() {
		SoundMan.Play(m_world.m_sound.m_breakBoulder, m_gridPos.GridToVector3());
    Destroy();
  }
}

public class GridTileSponge : GridTileMovable {

  public GridTileSponge(GridWorld world, GridPos gridPos) : base(world, gridPos) {}

  public override Transform GetCubePrefab() { return m_world.m_cubeSponge; }
  public override Transform GetTilePrefab() { return m_world.m_tileSponge; }
  public override bool CanDie() { return false; }
  public override bool KillOnLanding() { return true; }
  public override bool SelfDestroyOnLanding() { return false; }
  public override bool RotatedVisual() { return false; }

	public override void DoExplode() {
		SoundMan.Play(m_world.m_sound.m_breakBoulder, m_gridPos.GridToVector3());
    Destroy();
  }
}

public class GridTileCrystal : GridTileMovable {

	/// <summary>
	/// Counts hits taken: the first hit cracks the crystal, the next one breaks it.
	/// </summary>
	int m_hitCount = 0;
	public int m_givePoints = 50;

	public GridTileCrystal(GridWorld world, GridPos gridPos) : base(world, gridPos) {}
	public override Transform GetCubePrefab() { return m_world.m_cubeCrystal; }
	public override Transform GetTilePrefab() { return m_world.m_tileCrystal; }

	public override void DoExplode() {
		if (m_world.m_fxTileCrystal != null) {
			Transform tran = GameObject.Instantiate(m_world.m_fxTileCrystal, m_gridPos.GridToVector3(), Quaternion.identity) as Transform;
			GameObject.Destroy(tran.gameObject, 3f);
		}
		SoundMan.Play(m_world.m_sound.m_breakCrystal, m_gridPos.GridToVector3());
		// Points are given at the cube's transform before Destroy nulls m_cube.
		if (m_givePoints > 0) {
			m_world.GiveRewards(PlumeType.Points, m_givePoints, m_cube.transform, 1, string.Empty);
		}
		Destroy();
	}

  /// <summary>
  /// The first hit plays the crack sound, sends TileDamaged through the cube hierarchy and returns
  /// true; any later hit breaks the crystal and returns false.
  /// </summary>
  public override bool DoHit() {
    if (m_hitCount == 0) {
      SoundMan.Play(m_world.m_sound.m_tileCrack, m_gridPos.GridToVector3());
      if (m_cube != null) {
        m_cube.BroadcastMessage("TileDamaged");
      }
      ++m_hitCount;
      return true;
    }
    DoExplode();
    return false;
  }

  /// <summary>
  /// A respawned crystal starts uncracked again.
  /// </summary>
  public override void Respawn() {
		base.Respawn();
    m_hitCount = 0;
  }

  public override bool KillOnLanding() { return true; }
  /// <summary>
  /// Every landing breaks the crystal after any crushing, and this also rules out the super-timed
  /// player exception in Landed.
  /// </summary>
  public override bool SelfDestroyOnLanding() { return true; }
}
