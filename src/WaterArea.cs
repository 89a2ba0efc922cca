/*
 * Simulates and draws liquid for one horizontal band of a tile level, covering areaH rows from row
 * offSetY. StartWater must run first. It reads the selected level's liquid, scenery and waterfall
 * layers and builds a grid of 4x4 cells per inner tile. It then floods a reachability path from
 * the top row and binds generated alpha textures to the liquid and waterfall planes; when the band
 * holds no water it destroys the planes and this component instead. Each Update runs
 * SimulateWater, rebuilds the alpha textures from m_liquidGrid and places waterfall effects one
 * row per frame, while the public drain, create, air and distribute methods edit m_liquidGrid
 * directly between frames.
 */
using UnityEngine;

public class WaterArea : ControlBase {
	
	// ---- DATA ----

	const int m_pixelsDensityW = 4;
	const int m_pixelsDensityH = 4;

	/// <summary>
	/// Floor value: the lateral pass never leaves a cell of a wet run below this, and positive
	/// cells below it are reset to 0.
	/// </summary>
	const float m_smallValue = 0.00002f;
	/// <summary>
	/// Cells at or above this amount count as wet for rendering and for TestWaterAtPosition; below
	/// it they are drawn transparent.
	/// </summary>
	const float m_minWaterValue = 0.2f;
	const float m_minWaterLevel = 0.0025f;
	/// <summary>
	/// A texture alpha is rewritten only when it moves by at least this much, so small fluctuations
	/// do not force a texture upload.
	/// </summary>
	const float m_waterChangeDiff = 0.05f;
	
	// -- sim objects ---
	[HideInInspector]
	public bool m_isOnScreen; // _hide

	public Transform m_planesTransform;
	public Renderer[] m_liquidPlanes;
	/// <summary>
	/// Material colors captured in StartWater before any boss tint; Update eases back to them when
	/// no boss fight is running.
	/// </summary>
	private Color[] m_liquidPlaneOriginalColor;

	/// <summary>
	/// Boss arrays are indexed in parallel with m_liquidPlanes. The color array is used only when
	/// its length matches m_liquidPlaneOriginalColor, and a non-empty delta array needs at least
	/// one entry per plane.
	/// </summary>
	public Color[] m_liquidPlaneBossColor;
	private Vector3[] m_liquidPlaneBossOriginalPos;
	public Vector3[] m_liquidPlaneBossDeltaPos;
	private Vector3[] m_liquidPlaneBossOriginalScale;
	public Vector3[] m_liquidPlaneBossDeltaScale;

	public Renderer[] m_waterfallPlanes;
	public Transform m_waterfallTopFX;
	public Transform m_waterfallBottomFX;
	public Transform m_splashFX;

	private Texture2D m_liquidTex;
	private Texture2D m_waterfallTex;

	private Color[] m_liquidColorData;
	private Color[] m_waterfallColorData;
	/// <summary>
	/// First level row of the band; public methods that take an absolute grid y subtract it before
	/// indexing band arrays.
	/// </summary>
	private int m_offsetY;
	private int m_areaW;
	private int m_areaH;
	/// <summary>
	/// Simulation grid size in cells: (m_areaW - 2) * 4 wide because the outer tile column on each
	/// side is excluded, and m_areaH * 4 tall. For example, a 12 x 10 tile band gives 40 x 40
	/// cells.
	/// </summary>
	private int m_liquidW;
	private int m_liquidH;
	public bool m_areaWaterIsDeadly;

	/// <summary>
	/// One spawned effect per tile slot [band row, inner column], null when absent; inner column x
	/// corresponds to level column x + 1.
	/// </summary>
	private Transform[,] m_waterfallGridTopFX;
	private Transform[,] m_waterfallGridBottomFX;

	/// <summary>
	/// Cell values: negative is solid, 0 is empty, and a positive value is a water amount where
	/// about 1 means full. Values may exceed 1 until the spillover pass runs. Row 0 is the top of
	/// the band.
	/// </summary>
	public float[,] m_liquidGrid;
	/// <summary>
	/// Per-cell 0/1 mask of waterfall tiles, multiplied into the waterfall alpha.
	/// </summary>
	public float[,] m_waterfallGrid;
	/// <summary>
	/// Per tile of the band, border columns included: 0 when UpdateLiquidPath has reached it from
	/// the top row, -1 otherwise.
	/// </summary>
	public float[,] m_liquidPath;
	
	public Vector2 m_texAnimMain = new Vector2(0.25f, 3.25f);
	public Vector2 m_texAnimBubb = new Vector2(1.2f, 0.1f);
	public Vector2 m_texAnimWaterfall = new Vector2(0, -5);

	/// <summary>
	/// Rows left in the waterfall effect sweep. Update resets it to m_areaH whenever the waterfall
	/// texture is rebuilt and scans one row per frame while it is positive.
	/// </summary>
	private int m_waterfallLineCount = 1;
	/// <summary>
	/// Band row the next sweep step examines; it wraps to 0 after m_areaH - 1.
	/// </summary>
	private int m_waterfallLineTrace;

	[HideInInspector]
	public bool m_haveWater; // _hide
	[HideInInspector]
	public Vector3 m_waterSeparatorPos1 = new Vector3(0, 0, 0); // _hide
	[HideInInspector]
	public Vector3 m_waterSeparatorPos2 = new Vector3(0, 0, 0); // _hide


	// ---- METHODS ----

	public bool StartWater (GridWorld world, WaterSim waterSim, int offSetY, int areaH)	{
		// m_world must be assigned first because every tile loop below reads m_world.m_grid. On a
		// false return the planes and this component have been destroyed, so callers must not use
		// the component afterwards.
		this.m_world = world;
		GridPos waterSep = new GridPos(0, offSetY);
		m_waterSeparatorPos1 = waterSep.GridToVector3();
		waterSep = new GridPos(0, offSetY + areaH);
		m_waterSeparatorPos2 = waterSep.GridToVector3();

		
		LevelData level = g_AllLevels.GetSelLevel ();

		LevelLayer liquidLayer = level.GetLiquidLayer();
		LevelLayer sceneryLayer = level.GetSceneryLayer ();
		LevelLayer waterfallLayer = level.GetWaterfallLayer ();
		
		// no liquid tiles, no planes
		if (liquidLayer == null || m_liquidPlanes == null || m_liquidPlanes.Length == 0)
		{
			// Teardown destroys every liquid and waterfall plane GameObject that exists, then this
			// component.
			if (m_liquidPlanes != null)
			{
				foreach (Renderer r in m_liquidPlanes)
				{
					Destroy (r.gameObject);
				}
			}
			if (m_waterfallPlanes != null)
			{
				foreach (Renderer r in m_waterfallPlanes)
				{
					Destroy (r.gameObject);
				}
			}
			Destroy (this);
			return false;
		}
		// read initial color
		m_liquidPlaneOriginalColor = new Color[m_liquidPlanes.Length];
		for (int i=0; i<m_liquidPlanes.Length; i++)
		{
			// Captured before any boss tinting so Update has a color to interpolate back to.
			m_liquidPlaneOriginalColor [i] = m_liquidPlanes [i].material.GetColor ("_Color");
		}
		

		foreach (Renderer r in m_liquidPlanes) {
			r.renderer.enabled = true;
		}
		if (m_waterfallPlanes != null) {
			foreach (Renderer r in m_waterfallPlanes) {
				r.renderer.enabled = true;
			}
		}
		
		// find areas of interest in grid
		m_areaW = liquidLayer.m_tiles.GetLength(1);
		m_areaH = areaH;
		m_offsetY = offSetY;
		int waterTileCounter = 0;
		for (int y=m_offsetY; y<m_offsetY + m_areaH; y++) {
			for (int x=0; x<m_areaW; x++) {
				if (liquidLayer.m_tiles[y,x] != 0)
				{
					// Only liquid tile values 57 and 58 count. A band with neither is torn down
					// the same way as a band without planes.
					if (liquidLayer.m_tiles[y,x] == 57 || liquidLayer.m_tiles[y,x] == 58)
					{
						waterTileCounter++;
					}
				}
			}
		}
		//no water tile in level, destroy all liquid, turn off
		if (waterTileCounter==0)
		{
			foreach (Renderer r in m_liquidPlanes)
			{
				Destroy (r.gameObject);
			}
			if (m_waterfallPlanes != null) {
				foreach (Renderer r in m_waterfallPlanes)
				{
					Destroy (r.gameObject);
				}
			}
			Destroy (this);
			return false;
		}
		
		// init liquid grid with 0, waterfall grid with 16
		m_liquidW = (m_areaW - 2) * 4;
		m_liquidH = m_areaH * 4;
		m_liquidGrid = new float[m_liquidH, m_liquidW];
		m_waterfallGrid = new float[m_liquidH, m_liquidW];
		m_waterfallGridTopFX = new Transform[m_areaH, m_areaW-2];
		for (int y=0; y<m_areaH; y++) {
			for (int x=0; x<m_areaW-2; x++) {
				m_waterfallGridTopFX[y,x] = null;
			}
		}
		m_waterfallGridBottomFX = new Transform[m_areaH, m_areaW-2];
		for (int y=0; y<m_areaH; y++) {
			for (int x=0; x<m_areaW-2; x++) {
				m_waterfallGridBottomFX[y,x] = null;
			}
		}
		
		// init water textures
		m_liquidColorData = new Color[m_liquidW*m_liquidH];
		m_waterfallColorData = new Color[m_liquidW*m_liquidH];
		// Clamp wrap keeps bilinear sampling at one edge from picking up texels from the opposite
		// edge.
		m_liquidTex = new Texture2D (m_liquidW, m_liquidH, TextureFormat.Alpha8, false);
		m_liquidTex.filterMode = FilterMode.Bilinear;
		m_liquidTex.wrapMode = TextureWrapMode.Clamp;
		m_waterfallTex = new Texture2D (m_liquidW, m_liquidH, TextureFormat.Alpha8, false);
		m_waterfallTex.filterMode = FilterMode.Bilinear;
		m_waterfallTex.wrapMode = TextureWrapMode.Clamp;
		
		// init level path
		m_liquidPath = new float[m_areaH, m_areaW];
		for (int y = 0; y < m_areaH; y++) {
			for (int x = 0; x < m_areaW; x++) {
				// The path starts as all -1 (unreachable), then a flood from every top-row column
				// marks reachable tiles 0. This must happen before the tile loop, which reads
				// pathCnt.
				m_liquidPath [y, x] = -1;
			}
		}
		for (int x = 0; x < m_areaW; x++) {
			UpdateLiquidPath (x, 0);
		}
		
		// init alpha grid with 1
		int yUV = 0;
		// Starting alpha at 1 means the first UpdateLiquidTexture writes only the cells that come
		// out dry or interior.
		for (int y=0; y<m_liquidH; y++) {
			for (int x=0; x<m_liquidW; x++, yUV++) {
				m_liquidColorData[yUV].r = 1;
				m_liquidColorData[yUV].g = 1;
				m_liquidColorData[yUV].b = 1;
				m_liquidColorData[yUV].a = 1;
			}
		}
		yUV = 0;
		for (int y=0; y<m_liquidH; y++) {
			for (int x=0; x<m_liquidW; x++, yUV++) {
				m_waterfallColorData[yUV].r = 1;
				m_waterfallColorData[yUV].g = 1;
				m_waterfallColorData[yUV].b = 1;
				m_waterfallColorData[yUV].a = 1;
			}
		}
		
		// Spike tiles are split at cell row 2 of 4: the spiked half is solid and the other half
		// takes the liquid tile value.
		int wrfHeight = 2;
		// transform tiles to liquid grid
		for (int y=0; y<m_areaH; y++) {
			int yLiquid = y*m_pixelsDensityH;
			for (int x=1; x<m_areaW-1; x++) {
				int xLiquid = (x-1)*m_pixelsDensityW;

				GridTile tile = m_world.m_grid[y+m_offsetY,x];
				int sceneTile = sceneryLayer.m_tiles[y+m_offsetY,x];
				int liquidTile = liquidLayer.m_tiles[y+m_offsetY,x];
				int wrfTile = waterfallLayer!=null?waterfallLayer.m_tiles[y+m_offsetY,x]:0;
				float pathCnt = m_liquidPath [y, x];
				
				for (int loopy=0; loopy<m_pixelsDensityH; loopy++) {
					int yUVLiquid = yLiquid+loopy;
					for (int loopx=0; loopx<m_pixelsDensityW; loopx++) {
						int xUVLiquid = xLiquid+loopx;
						
						// just add liquid on non-empty tiles
						if ((tile!=null && tile.BlockWater() && liquidTile!=80)
							|| liquidTile == 58) {
							
							// This is the solid branch: tiles that block water (unless the liquid
							// tile is 80) and any tile whose liquid value is 58. Spikes keep half
							// their cells open. Scenery tile 11 opens only column loopx 2 for
							// loopy 0 to 2, three cells in all. Every other case is fully -1.
							if (tile is GridTileSpikesUp) {
								if (loopy >= wrfHeight) {
									m_liquidGrid[yUVLiquid,xUVLiquid] = -1;
								} else {
									m_liquidGrid[yUVLiquid,xUVLiquid] = liquidTile==57?1:liquidTile==58?-1:0;
								}
							}
							else if (tile is GridTileSpikesDown || tile is GridTileSpikesDownFall) {
								if (loopy < wrfHeight) {
									m_liquidGrid[yUVLiquid,xUVLiquid] = -1;
								} else {
									m_liquidGrid[yUVLiquid,xUVLiquid] = liquidTile==57?1:liquidTile==58?-1:0;
								}
							}
							else if (sceneTile == 11) {
								if (loopx > 1 && loopx < 3 && loopy < 3) {
									m_liquidGrid[yUVLiquid,xUVLiquid] = 0;
								} else {
									m_liquidGrid[yUVLiquid,xUVLiquid] = -1;
								}
							}
							else {
								m_liquidGrid[yUVLiquid,xUVLiquid] = -1;
							}
						} else {
							// Open tiles get full water 1 when the liquid tile is 57, and
							// otherwise the path value, so open tiles the flood never reached stay
							// solid at -1.
							if (liquidTile==57) { // spawn water
								m_liquidGrid[yUVLiquid,xUVLiquid] = 1f;
							} else {
								m_liquidGrid[yUVLiquid,xUVLiquid] = pathCnt;
							}
						}
						// The waterfall mask is set for every cell of the tile regardless of which
						// branch above ran.
						m_waterfallGrid[yUVLiquid,xUVLiquid] = (wrfTile==16?1:0);
					}
				}
				
			}
		}
		// The liquid texture is built before the waterfall one because UpdateWaterfallTexture
		// multiplies by the liquid alpha.
		if (m_liquidPlanes.Length > 0) {
			UpdateLiquidTexture();
			// replace alpha mask with generated USimFluid mask
			foreach (Renderer r in m_liquidPlanes)
			{
				r.renderer.material.SetTexture("_AlphaMap", m_liquidTex);
			}
			if (m_waterfallPlanes != null) {
				UpdateWaterfallTexture();
				foreach (Renderer r in m_waterfallPlanes)
				{
					r.renderer.material.SetTexture("_AlphaMap", m_waterfallTex);
				}
			}
		}

		// Forces one full waterfall effect sweep after startup.
		m_waterfallLineCount = m_areaH;
		
		// stretch planes to fit alpha burned in texture (and maybe texture repeats, this could require unrepeated tex tho)
		float yScale = m_areaH;
		GridPos anchor = new GridPos (0, m_offsetY);
		Vector3 anchorPos = anchor.GridToVector3 ();
		Vector2 scaleUV = new Vector2 (1, yScale / 100.0f);
		if (m_liquidPlanes != null) {
			foreach (Renderer r in m_liquidPlanes) {
				r.transform.position = new Vector3 (r.transform.position.x, (yScale - 1) / -2 + anchorPos.y, r.transform.position.z);
				r.transform.localScale = new Vector3 (r.transform.localScale.x, r.transform.localScale.y, yScale * -0.1f);
			
				Vector2 texScale = r.renderer.material.GetTextureScale ("_MainTex");
				r.renderer.material.SetTextureScale ("_MainTex", new Vector2 (texScale.x * scaleUV.x, texScale.y * scaleUV.y));
				texScale = r.renderer.material.GetTextureScale ("_BubbleTex");
				r.renderer.material.SetTextureScale ("_BubbleTex", new Vector2 (texScale.x * scaleUV.x, texScale.y * scaleUV.y));
			}
		}
		if (m_waterfallPlanes != null) {
			foreach (Renderer r in m_waterfallPlanes) {
				r.transform.position = new Vector3 (r.transform.position.x, (yScale - 1) / -2 + anchorPos.y, r.transform.position.z);
				r.transform.localScale = new Vector3 (r.transform.localScale.x, r.transform.localScale.y, yScale * -0.1f);

				Vector2 texScale = r.renderer.material.GetTextureScale ("_MainTex");
				// Waterfall planes negate both tiling factors, unlike the liquid planes.
				r.renderer.material.SetTextureScale ("_MainTex", new Vector2 (texScale.x * -scaleUV.x, texScale.y * -scaleUV.y));
			}
		}
		
		m_haveWater = true;
		// memorize initial positions for boss anim if required
		// memorize transform
		m_liquidPlaneBossOriginalPos = new Vector3[m_liquidPlanes.Length];
		for (int i=0; i<m_liquidPlanes.Length; i++)
		{
			m_liquidPlaneBossOriginalPos[i] = m_liquidPlanes[i].transform.position;
		}
		m_liquidPlaneBossOriginalScale = new Vector3[m_liquidPlanes.Length];
		for (int i=0; i<m_liquidPlanes.Length; i++)
		{
			m_liquidPlaneBossOriginalScale[i] = m_liquidPlanes[i].transform.localScale;
		}
		return true;
	}
	
	/// <summary>
	/// Rebuilds alpha from m_liquidGrid in row-major order with index y * m_liquidW + x. Border
	/// rows and columns are binary: 0 when dry, 1 when wet. Interior wet cells get 0.85 when all
	/// four neighbors are wet and 1 otherwise, so surfaces and edges draw stronger. The texture is
	/// uploaded, and true returned, only when at least one alpha changed.
	/// </summary>
	bool UpdateLiquidTexture () {
		float aPrevF;
		float aNewF;
		int yUV = 0;
        bool updated = false;

		// liq tex
		for (int x=0; x<m_liquidW; x++, yUV++) {
			aPrevF = m_liquidColorData[yUV].a;
            // After this top-row loop, yUV equals m_liquidW, the first cell of row 1.
            aNewF = m_liquidGrid[0,x]<m_minWaterValue?0:1; // solution for blurred water, set alpha 1|0

			if (aPrevF-aNewF >= m_waterChangeDiff || aNewF-aPrevF >= m_waterChangeDiff) {
				m_liquidColorData[yUV].a = aNewF;
                updated = true;
			}
		}
		 // Middle rows treat the first and last columns separately because the interior test reads
		 // x - 1 and x + 1.
		 for (int y=1; y<m_liquidH-1; y++) {
			aPrevF = m_liquidColorData[yUV].a;
			aNewF = m_liquidGrid[y,0]<m_minWaterValue?0:1; // solution for blurred water, set alpha 1|0

			if (aPrevF-aNewF > m_waterChangeDiff || aNewF-aPrevF > m_waterChangeDiff) {
				m_liquidColorData[yUV].a = aNewF;
                updated = true;
			}
			yUV++;
			for (int x=1; x<m_liquidW-1; x++, yUV++) {

				aPrevF = m_liquidColorData[yUV].a;
                // Example: a wet cell with a dry cell above it gets 1 as a surface, while a wet
                // cell with wet cells on all four sides gets 0.85.
                aNewF = m_liquidGrid[y,x]<m_minWaterValue?0:m_liquidGrid[y-1,x]>=m_minWaterValue&&m_liquidGrid[y+1,x]>=m_minWaterValue&&m_liquidGrid[y,x+1]>=m_minWaterValue&&m_liquidGrid[y,x-1]>=m_minWaterValue?0.85f:1; // solution for blurred water, set alpha 1|0.85

				if (aPrevF-aNewF >= m_waterChangeDiff || aNewF-aPrevF >= m_waterChangeDiff) {
					m_liquidColorData[yUV].a = aNewF;
                    updated = true;
                }
			}
			aPrevF = m_liquidColorData[yUV].a;
			aNewF = m_liquidGrid[y, m_liquidW - 1] < m_minWaterValue ? 0 : 1; // solution for blurred water, set alpha 1|0

			if (aPrevF-aNewF > m_waterChangeDiff || aNewF-aPrevF > m_waterChangeDiff) {
				m_liquidColorData[yUV].a = aNewF;
                updated = true;
			}
			yUV++;
		}
		// The last row is binary like the first.
		for (int x=0; x<m_liquidW; x++, yUV++) {
			aPrevF = m_liquidColorData[yUV].a;
            aNewF = m_liquidGrid[m_liquidH-1,x]<m_minWaterValue?0:1; // solution for blurred water, set alpha 1|0

			if (aPrevF-aNewF >= m_waterChangeDiff || aNewF-aPrevF >= m_waterChangeDiff) {
				m_liquidColorData[yUV].a = aNewF;
                updated = true;
            }
		}
        
        if (updated) {
		    // SetPixels plus Apply uploads the whole buffer, so both are skipped on frames with no
		    // change.
		    m_liquidTex.SetPixels (m_liquidColorData);
		    m_liquidTex.Apply ();
        }
        return updated;
	}
	
	/// <summary>
	/// Waterfall alpha is the liquid alpha times the 0/1 mask, so waterfalls show only over cells
	/// currently drawn wet. It reads m_liquidColorData, so it must run after UpdateLiquidTexture,
	/// and it returns true only if it uploaded.
	/// </summary>
	bool UpdateWaterfallTexture () {
		float aPrevF;
		float aNewF;
		int yUV = 0;
        bool updated = false;
		for (int y=0; y<m_liquidH; y++) {
			for (int x=0; x<m_liquidW; x++, yUV++) {
				aPrevF = m_waterfallColorData[yUV].a;
                aNewF = m_liquidColorData[yUV].a * m_waterfallGrid[y,x];
				if (aPrevF-aNewF >= m_waterChangeDiff || aNewF-aPrevF >= m_waterChangeDiff) {
					m_waterfallColorData[yUV].a = aNewF;
                    updated = true;
                }
			}
		}
        if (updated)
        {
		    m_waterfallTex.SetPixels (m_waterfallColorData);
		    m_waterfallTex.Apply ();
        }
        return updated;
	}
	
	/// <summary>
	/// Counts fully solid tile rows at the bottom of the band, stopping at the first row with any
	/// open inner column. Example: solid bottom two rows under a row with a gap give 2, and an open
	/// bottom row gives 0.
	/// </summary>
	private int GetBottomDeltaY () {
		int result = 0;
		for (int y=m_areaH-1; y>=0; y--) {
			bool lineNotFull = false;
			for (int x=1; x<m_areaW-1; x++) {
				GridTile tile = m_world.m_grid[y + m_offsetY,x];
				if (tile==null || !tile.BlockWater()) {
					lineNotFull = true;
					break;
				}
			}
			if (lineNotFull) {
				break;
			}
			result++;
		}
		return result;
	}
	
	// effect - water is drained out
	// used after explosion near bottom
	public float DrainWaterAtBottom () {
		int deltaY = GetBottomDeltaY();
		float result = 0;
		// The scan starts one cell row above the solid rows. Example: with 40 cell rows and deltaY
		// 2 it covers rows 31 to 39, while deltaY 0 covers only row 39. Only positive cells are
		// summed and zeroed, so solid cells survive, and the removed total is returned.
		for (int y=m_liquidH-4*deltaY-1; y < m_liquidH; y++) {
			for (int x=0; x<m_liquidW; x++) {
				if (m_liquidGrid[y,x]>0) {
					result += m_liquidGrid[y,x];
					m_liquidGrid[y,x] = 0;
				}
			}
		}
		return result;
	}
	
	// effect - water is added in
	// used after drilling at bottom
	public float CreateWaterAtBottom () {
		int deltaY = GetBottomDeltaY();
		float result = 0;
		// Uses the same rows as DrainWaterAtBottom and adds one full unit to every non-solid cell.
		// It returns 1 if any cell was filled and 0 otherwise; cells pushed over 1 are moved up by
		// the spillover pass later.
		for (int y=m_liquidH-4*deltaY-1; y < m_liquidH; y++) {
			for (int x=0; x<m_liquidW; x++) {
				if (m_liquidGrid[y,x]>=0) {
					result = 1;
					m_liquidGrid[y,x]+=1;
				}
			}
		}
		return result;
	}
	
	// effect - water is drained out
	// used after coin/gem is destroyed
	public float DrainWater (Vector3 worldPos) {
		// Finds the 4x4 block of the tile under a world position and empties it, returning the
		// positive total. Positions outside the band or in a border column change nothing and
		// return 0.
		GridPos gp = new GridPos(worldPos);
		gp.y -= m_offsetY;
		float result = 0;
		int yLiquid = gp.y*4;
		if (yLiquid >= 0 && yLiquid <= m_liquidH-4) {
			int xLiquid = (gp.x-1)*4;
			if (xLiquid >= 0 && xLiquid <= m_liquidW-4) {
				for (int loopy=0; loopy<4; loopy++) {
					int yUVLiquid = yLiquid+loopy;
					for (int loopx=0; loopx<4; loopx++) {
						int xUVLiquid = xLiquid+loopx;
						if (m_liquidGrid[yUVLiquid,xUVLiquid] > 0)
						{
							result += m_liquidGrid[yUVLiquid,xUVLiquid];
							m_liquidGrid[yUVLiquid,xUVLiquid] = 0;
						}
					}
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// True when absolute grid row gy lies in [m_offsetY, m_offsetY + m_areaH).
	/// </summary>
	public bool TestPositionHere (int gy) {
		int yOff = gy - m_offsetY;
		if (yOff >= 0 && gy < m_offsetY + m_areaH) {
			return true;
		}
		return false;
	}
	
	// copy world vector, put vector in local level layer space
	public Vector3 getLocalPosition (Vector3 worldPos) {
		// Only y is shifted, by m_offsetY; x passes through unchanged.
		Vector3 result = worldPos;
		result.y += m_offsetY;
		return result;
	}
	
	// local: do you send local position of thing
	public bool TestWaterAtPosition(Vector3 localPos, bool local = false) {
		// -1 because border of 1 tile on both sides of grid
		if (!local)
		{
			localPos = getLocalPosition(localPos);
		}
			// x is taken as centred on the band: x = -(m_areaW - 2) / 2 maps to cell column 0, so
			// with m_areaW 12, x -5 gives 0 and x 4.9 gives 39. For rows, local y 0.5 maps to cell
			// row 0 and each unit down adds 4 rows. Anything outside the grid returns false.
			int gx = Mathf.FloorToInt((localPos.x + (m_areaW-2) * 0.5f) * m_pixelsDensityW);
			// because larger Y has lower Global index, and [0] is upper left corner of texture
			if (gx >= 0 && gx < m_liquidW) {
				int gy = Mathf.FloorToInt((-localPos.y + 0.5f) * m_pixelsDensityH);
				if (gy >= 0 && gy < m_liquidH) {
					return m_liquidGrid[gy,gx]<m_minWaterValue?false:true;
				}
			}
		return false;
	}

	// used when bubble fills lower gem AND coin at the same time
	public bool CanDistributeLiquid (int gx, int gy) {
		// Takes absolute grid coordinates and tests only the block's top-left cell, treating the
		// tile as open when that cell is not negative. Border columns and rows outside the band
		// return false.
		gy -= m_offsetY;
		int yLiquid = gy*m_pixelsDensityH;
		if (yLiquid >= 0 && yLiquid <= m_liquidH-m_pixelsDensityH) {
			int xLiquid = (gx-1)*m_pixelsDensityW;
			if (xLiquid >= 0 && xLiquid <= m_liquidW-m_pixelsDensityW) {
				if (m_liquidGrid[yLiquid,xLiquid]>=0) {
					return true;
				}
			}
		}
		return false;
	}

	// pump as much as possible in direction
	public void DoDistributeLiquid (int gx, int gy, float distr) {
		gy -= m_offsetY;
		// distr is a per-tile total spread evenly over 16 cells, so 8 adds 0.5 to each cell.
		// Solidity is not checked here, so callers gate the call with CanDistributeLiquid.
		distr /= m_pixelsDensityW*m_pixelsDensityH;
		int yLiquid = gy*m_pixelsDensityH;
		if (yLiquid >= 0 && yLiquid <= m_liquidH-m_pixelsDensityH) {
			int xLiquid = (gx-1)*m_pixelsDensityW;
			if (xLiquid >= 0 && xLiquid <= m_liquidW-m_pixelsDensityW) {
				for (int loopy=0; loopy<m_pixelsDensityH; loopy++) {
					int yUVLiquid = yLiquid+loopy;
					for (int loopx=0; loopx<m_pixelsDensityW; loopx++) {
						int xUVLiquid = xLiquid+loopx;
						m_liquidGrid[yUVLiquid,xUVLiquid]+=distr;
					}
				}
			}
		}
	}

	// used in distribute liquid
	public float GetWaterAmount (int gx, int gy) {
		// Sums the block with negative cells counted as 0, so solid tiles read 0 and a full tile
		// reads about 16. Coordinates are absolute, like the other distribute helpers.
		gy -= m_offsetY;
		float result = 0;
		int yLiquid = gy*m_pixelsDensityH;
		if (yLiquid >= 0 && yLiquid <= m_liquidH-m_pixelsDensityH) {
			int xLiquid = (gx-1)*m_pixelsDensityW;
			if (xLiquid >= 0 && xLiquid <= m_liquidW-m_pixelsDensityW) {
				for (int loopy=0; loopy<m_pixelsDensityH; loopy++) {
					int yUVLiquid = yLiquid+loopy;
					for (int loopx=0; loopx<m_pixelsDensityW; loopx++) {
						int xUVLiquid = xLiquid+loopx;
						result += Mathf.Max(0,m_liquidGrid[yUVLiquid,xUVLiquid]);
					}
				}
			}
		}
		return result;
	}
	
	public bool CreateAir (int gx, int gy, SetTileFX setTileFX) {
		// Refuses border columns and areas whose StartWater did not succeed. gy is absolute, and
		// gyOff indexes the band arrays.
		if (!m_haveWater || gx <= 0 || gx >= m_areaW-1) {
			return false;
		}
		int gyOff = gy - m_offsetY;
		LevelData level = g_AllLevels.GetSelLevel ();
		LevelLayer liquidLayer = level.GetLiquidLayer ();
		// Tiles whose liquid value is 58 are left untouched and return false.
		if (liquidLayer.m_tiles[gy,gx] != 58)
		{
			// clear liquid
			int yLiquid = gyOff*m_pixelsDensityH;
			int xLiquid = (gx-1)*m_pixelsDensityW;
			for (int loopy=0; loopy<m_pixelsDensityH; loopy++) {
				int yUVLiquid = yLiquid+loopy;
				for (int loopx=0; loopx<m_pixelsDensityW; loopx++) {
					int xUVLiquid = xLiquid+loopx;
					m_liquidGrid [yUVLiquid, xUVLiquid] = 0;
				}
			}
			
			// recalc path
			m_liquidPath [gyOff, gx] = 0;
			UpdateLiquidPath (gx, gyOff);
            // test
            float water = GetWaterAmount(gx-1,gy)+GetWaterAmount(gx,gy-1)+GetWaterAmount(gx+1,gy);
            // True when the tiles to the left, above and right together hold more than 4 units, a
            // quarter of one full tile.
            return water > 4;
		}
		return false;
		
	}
	
	/// <summary>
	/// Turns a tile solid: its block and its path entry become -1, and the positive water it held
	/// is pushed to neighbours chosen by setTileFX.
	/// </summary>
	public bool RemoveAir (int gx, int gy, SetTileFX setTileFX) {
		int gyOff = gy - m_offsetY;
		if (!m_haveWater || gx <= 0 || gx >= m_areaW-1) {
			return false;
		}
		int yLiquid = gyOff*m_pixelsDensityH;
		int xLiquid = (gx-1)*m_pixelsDensityW;
		// set tile, reset water, calc amount captured
		float waterAmount = 0;
		for (int loopy=0; loopy<m_pixelsDensityH; loopy++) {
			int yUVLiquid = yLiquid+loopy;
			for (int loopx=0; loopx<m_pixelsDensityW; loopx++) {
				int xUVLiquid = xLiquid+loopx;
				if (m_liquidGrid[yUVLiquid,xUVLiquid]>0)
				{
					waterAmount+=m_liquidGrid[yUVLiquid,xUVLiquid];
				}
				// Every cell becomes -1 even if it was already solid; only positive values count
				// as captured water.
				m_liquidGrid [yUVLiquid, xUVLiquid] = -1;
			}
		}
		// set path
		m_liquidPath [gyOff, gx] = -1;

		// distribute evenly on free/filled space
		if (waterAmount > 0) {
			// Fall splits the water evenly among the open tiles below, left and right, falling
			// back to the tile above when none is open. The push variants favour their push side
			// plus down and up, falling back to the opposite side. With any other setTileFX value,
			// or when the fallback tile is solid too, the water is dropped. Example: 12 units with
			// down and right open send 6 each, 0.375 per cell.
			if (setTileFX==SetTileFX.Fall) {
				int freeCells = 0;
				bool freeDown = CanDistributeLiquid(gx,gy+1);
				bool freeLeft = CanDistributeLiquid(gx-1,gy);
				bool freeRight = CanDistributeLiquid(gx+1,gy);
				freeCells += freeDown?1:0;
				freeCells += freeLeft?1:0;
				freeCells += freeRight?1:0;
				if (freeCells > 0) {
					waterAmount/=freeCells;
					if (freeDown) {
						DoDistributeLiquid(gx,gy+1,waterAmount);
					}
					if (freeLeft) {
						DoDistributeLiquid(gx-1,gy,waterAmount);
					}
					if (freeRight) {
						DoDistributeLiquid(gx+1,gy,waterAmount);
					}
				} else {
					if (CanDistributeLiquid(gx,gy-1)) {
						DoDistributeLiquid(gx,gy-1,waterAmount);
					}
				}
			} else if (setTileFX==SetTileFX.PushRight) {
				int freeCells = 0;
				bool freeRight = CanDistributeLiquid(gx+1,gy);
				bool freeDown = CanDistributeLiquid(gx,gy+1);
				bool freeUp = CanDistributeLiquid(gx,gy-1);
				freeCells += freeRight?1:0;
				freeCells += freeDown?1:0;
				freeCells += freeUp?1:0;
				if (freeCells > 0) {
					waterAmount/=freeCells;
					if (freeRight) {
						DoDistributeLiquid(gx+1,gy,waterAmount);
					}
					if (freeDown) {
						DoDistributeLiquid(gx,gy+1,waterAmount);
					}
					if (freeUp) {
						DoDistributeLiquid(gx,gy-1,waterAmount);
					}
				} else {
					if (CanDistributeLiquid(gx-1,gy)) {
						DoDistributeLiquid(gx-1,gy,waterAmount);
					}
				}
			} else if (setTileFX==SetTileFX.PushLeft) {
				int freeCells = 0;
				bool freeLeft = CanDistributeLiquid(gx-1,gy);
				bool freeDown = CanDistributeLiquid(gx,gy+1);
				bool freeUp = CanDistributeLiquid(gx,gy-1);
				freeCells += freeLeft?1:0;
				freeCells += freeDown?1:0;
				freeCells += freeUp?1:0;
				if (freeCells > 0) {
					waterAmount/=freeCells;
					if (freeLeft) {
						DoDistributeLiquid(gx-1,gy,waterAmount);
					}
					if (freeDown) {
						DoDistributeLiquid(gx,gy+1,waterAmount);
					}
					if (freeUp) {
						DoDistributeLiquid(gx,gy-1,waterAmount);
					}
				} else {
					if (CanDistributeLiquid(gx+1,gy)) {
						DoDistributeLiquid(gx+1,gy,waterAmount);
					}
				}
			}
		}
		// test
		float water = GetWaterAmount(gx-1,gy)+GetWaterAmount(gx,gy-1)+GetWaterAmount(gx+1,gy);
		
		// This compares the value after the division, so it tests the share sent to each
		// direction, or the whole amount in the fallback case, against 4.
		return waterAmount > 4;
	}
	
	// for crap path
	private void UpdateLiquidPath (int gx, int gy) // x and y offset from view top left corner (locally in water area)
	{
		// Recursive flood over band tiles that marks m_liquidPath 0, moving left, right and down
		// but never up. It stops at border columns and at tiles that block water in
		// m_world.m_grid. Tiles with liquid value 80, and tiles in band rows 0 and 1, never stop
		// it. A newly marked tile has its solid cells reopened to 0 unless its liquid value is 58.
		// Recursion depth can reach the number of tiles in the band.
		LevelData level = g_AllLevels.GetSelLevel();
		LevelLayer liquidLayer = level.GetLiquidLayer();
		LevelLayer sceneryLayer = level.GetSceneryLayer();
		if (gx==0||gx==m_areaW-1||
			(gy>1
				&&gy+m_offsetY<sceneryLayer.m_height
				&&m_world.m_grid [gy+m_offsetY, gx]!=null
				&&m_world.m_grid [gy+m_offsetY, gx].BlockWater()
				&&liquidLayer.m_tiles[gy+m_offsetY,gx]!=80))
			// shouldnt block path, when removed
		{
			return;
		}
		// Only the change to 0 clears cells. Neighbours already at 0 are not revisited, which ends
		// the recursion.
		if (m_liquidPath [gy, gx] != 0) {
			// set zero
			m_liquidPath [gy, gx] = 0;
			if (liquidLayer.m_tiles[gy+m_offsetY,gx] != 58)
			{
				int yLiquid = gy*m_pixelsDensityH;
				int xLiquid = (gx-1)*m_pixelsDensityW;
				for (int loopy=0; loopy<m_pixelsDensityH; loopy++) {
					int yUVLiquid = yLiquid+loopy;
					for (int loopx=0; loopx<m_pixelsDensityW; loopx++) {
						int xUVLiquid = xLiquid+loopx;
						if (m_liquidGrid [yUVLiquid, xUVLiquid] < 0) {
							m_liquidGrid [yUVLiquid, xUVLiquid] = 0;
						}
					}
				}
			}
		}
		if (gx>1 && m_liquidPath[gy, gx-1]!=0)
		{
			UpdateLiquidPath (gx-1, gy);
		}
		if (gx<m_areaW-2 && m_liquidPath[gy, gx+1]!=0)
		{
			UpdateLiquidPath (gx+1, gy);
		}
		if (gy<m_areaH-1 && m_liquidPath[gy+1, gx]!=0)
		{
			UpdateLiquidPath (gx, gy+1);
		}
	}
	
	// simple N-S-W-E simulation
	private void SimulateWater () {
		// gravity flow from bottom to top
		for (int y=m_liquidH-1; y>0; y--) {
			for (int x=0; x<m_liquidW; x++) {
				if (m_liquidGrid[y,x]>=0 && m_liquidGrid[y,x]<1 && m_liquidGrid[y-1,x]>0) {
					// m_smallValue guarantees a minimum transfer when the cell is almost full.
					float newValueToFlow = Mathf.Max (1-m_liquidGrid[y,x], m_smallValue);
					float upmost = Mathf.Min (newValueToFlow, m_liquidGrid[y-1,x]);
					m_liquidGrid[y-1,x]-=upmost;
					m_liquidGrid[y,x]+=upmost;
				}
			}
		}
		// lateral equilibrium
		float[] sim1Row = new float[m_liquidW];
		float[] sim2Row = new float[m_liquidW];
		for (int x=0; x<m_liquidW; x++) {
			sim1Row[x] = 0;
		}
		for (int y=0; y<m_liquidH; y++) {
			// copy over
			for (int x=0; x<m_liquidW; x++) {
				if (m_liquidGrid[y,x]>0) {
					if (m_liquidGrid[y,x]<m_smallValue) {
						sim1Row[x] = 0;
						m_liquidGrid[y,x] = 0;
					} else {					
						sim1Row[x] += m_liquidGrid[y,x];
					}
				} else {	// if A[y,x]<=0
					sim1Row[x] = 0;
				}
			}
			// Each run of positive cells is widened by one open neighbour on each side, then its
			// total is redistributed so that columns with less water above receive more.
			for (int x=0; x<m_liquidW; x++) {
				if (m_liquidGrid[y,x] < m_smallValue) {
					continue;
				}
				int startCell = x;
				while (x<m_liquidW && m_liquidGrid[y,x] > 0) {
					x++;
				}
				int endCell = x - 1;
				if (startCell>0 && m_liquidGrid[y,startCell-1]>=0) {
					startCell--;
				}
				if (endCell<m_liquidW-1 && m_liquidGrid[y,endCell+1]>=0) {
					endCell++;
				}
				float equalSum = 0;
				float amountSum = 0;
				for (int i=startCell; i<=endCell; i++) {
					sim2Row[i] = sim1Row[i];
					equalSum+=sim1Row[i];
					amountSum+=m_liquidGrid[y,i];
				}
				int columnCnt = endCell - startCell + 1;
				// A single-cell run keeps its amount, floored at m_smallValue.
				if (columnCnt == 1) {
					m_liquidGrid[y,startCell] = Mathf.Max (m_smallValue, amountSum);
				} else if (amountSum >= columnCnt*m_smallValue) {
					// Weights are depth shares, inverted and renormalised. Example: depths 3 and 1
					// give shares 0.75 and 0.25, inverted 0.25 and 0.75, so a total of 1.2 becomes
					// 0.3 and 0.9. An added empty neighbour has depth 0 and so gets the largest
					// weight. With n of two or more columns the inverted sum is n - 1, never 0.
					float invSum = 1/equalSum;
					for (int i=startCell; i<=endCell; i++) {
						sim2Row[i]*=invSum;
					}
					equalSum = 0;
					for (int i=startCell; i<=endCell; i++) {
						sim2Row[i] = 1-sim2Row[i];
						equalSum+=sim2Row[i];
					}
					invSum = 1/equalSum;
					for (int i=startCell; i<=endCell; i++) {
						sim2Row[i]*=invSum;
					}
					for (int i=startCell; i<=endCell; i++) {
						m_liquidGrid[y,i] = Mathf.Max (m_smallValue, amountSum * sim2Row[i]);
					}
				} else {
					// With too little water for the run, every cell gets m_smallValue, which can
					// raise the run's total slightly.
					for (int i=startCell; i<=endCell; i++) {
						m_liquidGrid[y,i] = m_smallValue;
					}
				}
				// The loop's x++ then moves past endCell, so an added neighbour is not scanned
				// again as the start of a run.
				x = endCell;	// for next cycle of loop
			} // for x
		} // for y
		
		// gravity spillover top -> bottom
		for (int y=m_liquidH-1; y>0; y--) {
			// Spillover: any cell above 1 whose cell at row y - 1 is not solid passes its excess
			// into that cell, pushing water up one row per pass. Excess up to 0.00004 stays in
			// place.
			for (int x=0; x<m_liquidW; x++) {
				if (m_liquidGrid[y,x] > 1 && m_liquidGrid[y-1,x]>=0) {
					float remaning = m_liquidGrid[y,x] - 1;
					if (remaning > 0.00004f) {
						m_liquidGrid[y,x]-=remaning;
						m_liquidGrid[y-1,x]+=remaning;
					}
				}
			}
		}
	}
	
	void Update () {
		// Nothing runs while off screen, before StartWater has succeeded, or while timeScale is 0.
		if (!m_isOnScreen || !m_haveWater || Time.timeScale == 0)
		{
			return;
		}
		
		SimulateWater();

		if (m_liquidPlanes.Length > 0) {
			// for boss water move
			// colors
			if (m_world.m_isBossLevel)
			{
				if (m_liquidPlaneBossColor != null && m_liquidPlaneOriginalColor != null
				    && (m_liquidPlaneOriginalColor.Length == m_liquidPlaneBossColor.Length))
				{
					for (int i=0; i<m_liquidPlanes.Length; i++)
					{
						m_liquidPlanes[i].material.SetColor ("_Color", g_Misc.InterpolColorWithTime (
							m_liquidPlanes[i].material.GetColor ("_Color"),
							m_world.m_inBossFight ? m_liquidPlaneBossColor [i] : m_liquidPlaneOriginalColor [i],
							4));
					}
				}
				
				// positions
				if (m_liquidPlaneBossDeltaPos != null && m_liquidPlaneBossDeltaPos.Length > 0)
				{
					float dummy;
					for (int i=0; i<m_liquidPlanes.Length; i++)
					{
						m_liquidPlanes[i].transform.position = g_Misc.InterpolVector3WithTime (
							m_liquidPlanes[i].transform.position,
							m_world.m_inBossFight ? m_liquidPlaneBossDeltaPos[i] + m_liquidPlaneBossOriginalPos[i] : m_liquidPlaneBossOriginalPos[i],
							4, out dummy);
					}
				}

				// scales
				if (m_liquidPlaneBossDeltaScale != null && m_liquidPlaneBossDeltaScale.Length > 0)
				{
					float dummy;
					for (int i=0; i<m_liquidPlanes.Length; i++)
					{
						m_liquidPlanes[i].transform.localScale = g_Misc.InterpolVector3WithTime (
							m_liquidPlanes[i].transform.localScale,
							m_world.m_inBossFight ? m_liquidPlaneBossDeltaScale[i] + m_liquidPlaneBossOriginalScale[i] : m_liquidPlaneBossOriginalScale[i],
							4, out dummy);
					}
				}
			}
			
			// offset uv coords
			Vector2 offs = new Vector2 (Time.time * m_texAnimMain.x % 1, 0.025f * Mathf.Sin (Time.time * m_texAnimMain.y) % 1);
			Vector2 offsBubble = new Vector2 (0.02f * Mathf.Sin (Time.time * m_texAnimBubb.x) % 1, Time.time * m_texAnimBubb.y % 1);
			
			foreach (Renderer r in m_liquidPlanes)
			{
				r.renderer.material.SetTextureOffset ("_MainTex", offs);
				r.renderer.material.SetTextureOffset ("_BubbleTex", offsBubble);
			}
			
			// "free" changed area to get a little more performance
			bool bLiquidChanged = UpdateLiquidTexture ();

			
			// update waterfall
			if (m_waterfallPlanes != null && m_waterfallPlanes.Length > 0) {
				Vector2 offsWaterfall = new Vector2 (Time.time * m_texAnimWaterfall.x % 1, Time.time * m_texAnimWaterfall.y % 1);
				foreach (Renderer r in m_waterfallPlanes) {
					r.renderer.material.SetTextureOffset ("_MainTex", offsWaterfall);
				}
				// Because of the short-circuit, the waterfall texture is rebuilt only on frames
				// when the liquid texture changed. A rebuild restarts the sweep; otherwise one
				// band row per frame is checked for effects until m_waterfallLineCount reaches 0.
				if (bLiquidChanged && UpdateWaterfallTexture()) {
					m_waterfallLineCount = m_areaH;
				} else {
					if (m_waterfallLineCount > 0) {
						m_waterfallLineCount--;
						LevelData level = g_AllLevels.GetSelLevel();
						LevelLayer waterFallLayer = level.GetWaterfallLayer();
                        if (waterFallLayer != null)
                        {
						    if (m_waterfallTopFX != null)
						    {
							    int yUV = m_waterfallLineTrace;
							    int gy = m_offsetY+yUV;
							    for (int x=0; x<m_areaW-2; x++)
							    {
								    bool put = false;
								    Vector3 putPos = Vector3.zero;
								    // A top effect goes on the first waterfall tile of a column
								    // (tile 16 with no 16 directly above) when that tile is wet;
								    // gy > 0 keeps gy - 1 in range.
								    if (gy > 0 && waterFallLayer.m_tiles[gy,x+1] == 16 && waterFallLayer.m_tiles[gy-1,x+1] != 16)
								    {
									    GridPos gridPos = new GridPos (x+1, gy);
									    putPos = gridPos.GridToVector3();
									    if (TestWaterAtPosition (putPos))
									    {
										    put = true;
									    }
								    }
								    if (put)
								    {
									    // Each slot gets one instance, parented under the scenery
									    // root and registered with the world optimizer. Removal
									    // below unregisters it before destroying it, keeping the
									    // two in step.
									    if (m_waterfallGridTopFX [yUV, x] == null) {
										    m_waterfallGridTopFX[yUV,x] = (Transform)Object.Instantiate (m_waterfallTopFX, new Vector3 (putPos.x, putPos.y + 0.5f, -0.5f), m_waterfallTopFX.rotation);
										    m_waterfallGridTopFX[yUV,x].parent = m_world.m_sceneryRoot.transform;
										    m_world.OptimizerAdd(m_waterfallGridTopFX[yUV,x].gameObject);
									    }
								    }
								    else if (m_waterfallGridTopFX[yUV,x] != null)
								    {
									    m_world.OptimizerDel(m_waterfallGridTopFX[yUV,x].gameObject);
									    Object.Destroy (m_waterfallGridTopFX[yUV,x].gameObject);
									    m_waterfallGridTopFX[yUV,x] = null;
								    }
							    }
						    }
						    if (m_waterfallBottomFX != null)
						    {
							    int yUV = m_waterfallLineTrace;
							    int gy = m_offsetY+yUV;
							    for (int x=0; x<m_areaW-2; x++)
							    {
								    bool put = false;
								    Vector3 putPos = Vector3.zero;
                                    if (waterFallLayer.m_tiles[gy,x+1] == 16)
								    {
									    GridPos gridPos = new GridPos (x+1, gy);
									    putPos = gridPos.GridToVector3();
									    // A bottom effect marks where a waterfall's water ends:
									    // wet at the tile but dry one world unit lower.
									    if (TestWaterAtPosition (putPos) && !TestWaterAtPosition (putPos + new Vector3 (0, -1, 0)))
									    {
										    put = true;
									    }
								    }
								    if (put)
								    {
									    if (m_waterfallGridBottomFX [yUV, x] == null) {
										    m_waterfallGridBottomFX[yUV,x] = (Transform)Object.Instantiate (m_waterfallBottomFX, new Vector3 (putPos.x, putPos.y - 0.5f, -0.75f), m_waterfallBottomFX.rotation);
										    m_waterfallGridBottomFX[yUV,x].parent = m_world.m_sceneryRoot.transform;
										    m_world.OptimizerAdd(m_waterfallGridBottomFX[yUV,x].gameObject);
									    }
								    }
								    else if (m_waterfallGridBottomFX [yUV, x] != null)
								    {
									    m_world.OptimizerDel(m_waterfallGridBottomFX[yUV,x].gameObject);
									    Object.Destroy (m_waterfallGridBottomFX[yUV,x].gameObject);
									    m_waterfallGridBottomFX[yUV,x] = null;
								    }
							    }
						    }
						
						    // Advance the sweep row, wrapping to the top of the band.
						    m_waterfallLineTrace++;
						    if (m_waterfallLineTrace >= m_areaH)
						    {
							    m_waterfallLineTrace = 0;
						    }
					    }
				    }
				}
			}
		}
	}
}
