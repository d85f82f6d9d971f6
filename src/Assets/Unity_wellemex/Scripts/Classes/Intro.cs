/*
 * Drives a scrolling level map built from 27 stacked background slices, with level placeholders
 * placed from the bundled "levels" JSON in packs of eleven, plus chests, area claiming and reward
 * animations. Start shows the waiting overlay and runs Init, which clamps the player's levels to
 * at least 1. Init then starts CreateMapNew, FindPlaceHolders and RefreshMap in that order.
 * CreateMapNew sets the slice size that FindPlaceHolders turns into the coordinate multiplier,
 * then waits until CreatePackLevels picks the current placeholder before it centres the map.
 * UpdateSlices, called from outside, later loads and unloads slices and level packs as the map
 * moves. The class shares state in _levels, _map_backgrounds, previousMapSlice and
 * levelsAddedTop/levelsAddedBottom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Amf;
using System.Linq;
using System;
using P31RestKit;
using Random = UnityEngine.Random;

public class Intro : MonoBehaviour
{
	public GameObject pop_ups_controller;
	public GameObject texture_container;
	public GameObject top_left_anchor;
	public GameObject hud;
	public GameObject btn_pf;
	public GameObject coin_pf;
	public GameObject cash_pf;
	public GameObject levelPlaceHolder_pf;
	public GameObject levelAvatar;
	public GameObject placeholdersPack_pf;
	public GameObject gate_pf;
	public GameObject chest_pf;
	public GameObject baloon_pf;
	public Transform levelsContainer;
	public Transform chestsContainer;
	public Transform gatesContainer;
	public GameObject moreLevelsSign;
	
	public int min_depth;
	public int max_depth;
	
	private BoxCollider			mapCollider;
	private GameObject			_btn;
	private PopUpsController	_pop_ups_controller_cs;
	/// <summary>
	/// Coin objects in the order they were thrown; CollectCoins with no click takes the oldest one
	/// from the front.
	/// </summary>
	private List<GameObject>	_coins_award				= new List<GameObject>();
	private List<GameObject>	_cash_award					= new List<GameObject>();
	private float				_min_scale					= 0.5f;
	private float				_max_scale					= 1f;
	/// <summary>
	/// Total number of background slices. Slices are numbered 1..27 and the last one is only
	/// lastMapPart of a full slice tall.
	/// </summary>
	private int					_parts_quantity				= 27;
	
	/// <summary>
	/// Background widgets keyed by slice number. A null value marks a slice that was requested but
	/// has no widget yet.
	/// </summary>
	private Dictionary<int, UITexture>	_map_backgrounds;
	private List<Transform>				_map_backgrounds_tr;
	[HideInInspector]
	public float				map_tex_width;
	public float				map_tex_height;
	public float			mapHeight;
	public float			mapHeightReal;
	public float			mapNotLoadedHeight;
	public float			mapPositionCorrector;
	private float				placeHoldersMulty;
	private Transform			tr;
	
	/// <summary>
	/// Fraction of a full slice height that the last slice occupies, used both in mapHeight and for
	/// a missing last slice.
	/// </summary>
	private float				lastMapPart		= 0.8871f;
	/// <summary>
	/// Vertical offset, scaled by placeHoldersMulty, that the level, gate and chest containers are
	/// shifted down by. CreateMapNew and the slice search add it back.
	/// </summary>
	private float				fullMapCorrector= 29000f;
	
	/// <summary>
	/// Player placeholders keyed by level number, filled by CreatePackLevels and EnableNextLevel.
	/// </summary>
	private Dictionary<int, LevelPlaceholder>	_levels;
	/// <summary>
	/// Placeholders above the player's max level that show a friend's photo, keyed by level number.
	/// </summary>
	private Dictionary<int, LevelPlaceholder>	_levelsFriends;
	private Dictionary<string, Gate>			_gates;
	private Dictionary<string, Chest>			_chests;
	/// <summary>
	/// Placeholder the map is centred on. CreateMapNew waits in a loop until this is set.
	/// </summary>
	private LevelPlaceholder					_current_level_placeholder;
	/// <summary>
	/// Highest-numbered placeholder created so far, used as a fallback for
	/// _current_level_placeholder.
	/// </summary>
	private LevelPlaceholder					_max_level_placeholder;
	
	private float				_touch_start_distance;
	private float				_start_scale;
	private Vector3				_start_position;
	private bool				_double_touch;
	private int					_query_inventory_tries;
	
	private int					currentLevelNum, currentAreaNum;
	/// <summary>
	/// Slice number seen on the previous UpdateSlices pass; comparing it with the current slice
	/// gives the scroll direction.
	/// </summary>
	private int					previousMapSlice;
	/// <summary>
	/// Lowest and highest area numbers whose placeholder packs have been created.
	/// AddCreateLevelPlaceholdersByPack extends the range from these.
	/// </summary>
	private int					levelsAddedTop, levelsAddedBottom;
	
	private float				mapMulty;
	[HideInInspector]
	public bool					mapInited			= false;
	/// <summary>
	/// Minimum number of seconds between two slice checks in UpdateSlices.
	/// </summary>
	private float				mapTestDelta		= 0.5f;
	
	private Vector3				oldMapPosition;
	/// <summary>
	/// Map position at the last placeholder visibility pass. A new pass runs only after the map
	/// moves more than half a screen from it.
	/// </summary>
	private Vector3				oldLPPosition;
	private float				lastMapTest			= 0;
	
	private RemoteManager		_remote_manager;
	
	void Start ()
	{		
		// Caches the transform; every map move and slice calculation goes through tr.
		tr = transform;
		
		_levelsFriends = new Dictionary<int, LevelPlaceholder>();
		
		AppConfig.Instance.Console();
		
		_pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsController>();
		
		// The waiting overlay is forced active and then faded out, so it covers the map while the
		// coroutines below build it.
		NGUITools.SetActive(_pop_ups_controller_cs.waiting.gameObject, true);
		_pop_ups_controller_cs.waiting.isActive = true;		
		_pop_ups_controller_cs.waiting.FadeOut(0.04f, 0.6f);	
		
		StartCoroutine(Init());
		
		// Subscription is removed again in OnDisable.
		AppModel.Instance.DataUpdate	+= AppModelUpdated;
	}
	
	IEnumerator Init()
	{
		// Waits one frame so other objects finish their own Start before the map reads the player
		// and app models.
		yield return new WaitForEndOfFrame();
		
		_map_backgrounds = new Dictionary<int, UITexture>();
		_map_backgrounds_tr = new List<Transform>();
		
		mapCollider = texture_container.gameObject.GetComponent<BoxCollider>();
		
		// Level numbers are 1-based and used as list indices minus one, so a value below 1 would
		// index out of range later.
		if( PlayerModel.Instance.player.max_level < 1 )
		{
			PlayerModel.Instance.player.max_level = 1;
		}
		
		if( PlayerModel.Instance.player.current_level < 1 )
		{
			PlayerModel.Instance.player.current_level = 1;
		}
		
		// CreateMapNew runs synchronously up to its wait loop, which sets map_tex_height before
		// FindPlaceHolders divides by it. Its loop ends only once CreateLevelPlaceholdersByPack,
		// started from RefreshMap, sets _current_level_placeholder.
		StartCoroutine(CreateMapNew());
		FindPlaceHolders();	
		StartCoroutine(RefreshMap());
		Panels();
	}
	
	public void Panels()
	{		
		// The daily bonus panel wins over a retry. Each flag is cleared when it is used, so a
		// panel opens once per flag.
		if(AppModel.Instance.is_bonus)
		{
			_pop_ups_controller_cs.ShowPanel("bonus_daily");
			AppModel.Instance.is_bonus = false;	
		}
		else if(AppModel.Instance.try_again)
		{
			AppModel.Instance.try_again = false;
			// Retry goes straight to the level start flow with the level stored in LevelModel.
			StartLevel(LevelModel.Instance.current_level);	
		}
	}

    public void AppModelUpdated( GameEventArgs gea )
    {

    }

    /// <summary>
    /// Placeholders, gates and chests are created one frame apart. Gates and chests read models
    /// that the placeholder pass does not change, so only the frame spacing ties them together.
    /// </summary>
    public IEnumerator RefreshMap()
    {
        yield return new WaitForEndOfFrame();
        StartCoroutine(CreateLevelPlaceholdersByPack());
        yield return new WaitForEndOfFrame();
        CreateGates();
        yield return new WaitForEndOfFrame();
        CreateChests();
    }


    private int GetCurrentSlice()
    {
        // Turns the map offset into a 1-based slice number. For example, with map_tex_height 1000,
        // mapPositionCorrector -12000 and y 9600, |9600 - 12000| / 1000 = 2.4 rounds to 2, giving
        // slice 3. Mathf.RoundToInt sends .5 to the even neighbour.
        int currentSlice = Mathf.RoundToInt(Mathf.Abs(tr.localPosition.y + mapPositionCorrector) / map_tex_height);
        return currentSlice + 1;
    }

    private IEnumerator CreateMapNew()
    {

        string suffix = retinaProAtlasController.realDeviceName;
        Texture2D[] assetPic = new Texture2D[2];
        // Slices 1 and 2 ship in Resources. Their sizes define the slice width and height used for
        // the whole map.
        assetPic[0] = (Texture2D)Resources.Load("MapBackgrounds/" + suffix + "/map01", typeof(Texture2D));
        assetPic[1] = (Texture2D)Resources.Load("MapBackgrounds/" + suffix + "/map02", typeof(Texture2D));

        map_tex_width = assetPic[0].width * AppConfig.Instance.pixelSize;
        map_tex_height = assetPic[1].height * AppConfig.Instance.pixelSize;
        // At pixel size 0.5 the 1.5 multiplier gives a net 0.75 of the texture's pixels. For
        // example, a 640-pixel-wide texture becomes 480 units.
        if( AppConfig.Instance.pixelSize == 0.5f )
        {
            map_tex_width *= 1.5f;
            map_tex_height *= 1.5f;
        }

        // Narrow slices are scaled up to 1.2 times the screen width with their aspect ratio kept.
        // For example, a width of 480 on an 800 screen gives ratio 800 / 480 * 1.2 = 2, so the
        // width becomes 960.
        if (map_tex_width < AppConfig.Instance.screenWidth)
        {
            float ratio_f = AppConfig.Instance.screenWidth / map_tex_width;
            ratio_f *= 1.2f;
            map_tex_width *= ratio_f;
            map_tex_height *= ratio_f;
        }

        // Twenty-six full slices plus the shorter last one. For example, with map_tex_width 960
        // this is 26 * 960 + 960 * 0.8871 ≈ 25811.6, and the collider is given this height.
        mapHeight = (_parts_quantity - 1) * map_tex_width + map_tex_width * lastMapPart;
        mapCollider.size = new Vector3(map_tex_width, mapHeight, 0);

        mapCollider.center = new Vector3(0, 0, 0);
        // Shifts the grid so that slice 1's centre sits half a slice above the collider's bottom
        // edge. AddMapBackground and GetCurrentSlice use the same offset.
        mapPositionCorrector = 0 - mapHeight * 0.5f + map_tex_height * 0.5f;

        // Waits for CreatePackLevels or its fallback to assign the placeholder the map centres on.
        while (_current_level_placeholder == null)
        {
            yield return new WaitForEndOfFrame();
        }

        Vector3 placeHolderPosition = _current_level_placeholder.tr.localPosition;

        int selectedBackgroundNum = -1;
        // Finds the 0-based slice whose band, from h*slice - h/2 to h*slice + h/2 (lower bound
        // inclusive) plus the corrector, contains the placeholder's y after the container offset
        // is added back.
        for (int slice = 0; slice < _parts_quantity; slice++)
        {
            if (placeHolderPosition.y - fullMapCorrector * placeHoldersMulty >= map_tex_height * slice - (map_tex_height * 0.5f) + mapPositionCorrector && placeHolderPosition.y - fullMapCorrector * placeHoldersMulty < map_tex_height * slice + (map_tex_height * 0.5f) + mapPositionCorrector)
            {
                selectedBackgroundNum = slice;
                break;
            }
        }

        // If no slice matches, the error is reported and the first slice is used, so the map still
        // builds.
        if (selectedBackgroundNum == -1)
        {
            AppModel.Instance.SendStats_error("map", "Cannot find background for current level placeholder [" + _current_level_placeholder.level_id + "]");
            selectedBackgroundNum = 0;
        }

        // Converts to the 1-based numbering used by AddMapBackground and _map_backgrounds.
        selectedBackgroundNum++;
        AddMapBackground(selectedBackgroundNum);
        previousMapSlice = selectedBackgroundNum;

        // Negating the placeholder position moves the map so that the placeholder lands at the
        // parent's origin. The container offset is then added back because placeholders live
        // inside the shifted containers.
        Vector3 center_point = new Vector3(0, 0, 0);
        center_point.x = -placeHolderPosition.x;
        center_point.y = -placeHolderPosition.y;

        center_point.y = center_point.y + fullMapCorrector * placeHoldersMulty;

        tr.localPosition = center_point;

        float currentBackgroundPosition = ((selectedBackgroundNum - 1) * map_tex_height) + mapPositionCorrector;
        if (selectedBackgroundNum > 1)
        {
            currentBackgroundPosition -= (selectedBackgroundNum - 2);
        }

        int direction = 1;
        if (placeHolderPosition.y < currentBackgroundPosition)
        {
            direction = -1;
        }

        yield return new WaitForEndOfFrame();

        int currentBackgroundNum = selectedBackgroundNum;

        // Every other slice only adds its height to mapHeightReal, or to mapNotLoadedHeight when
        // its file is absent, without creating a widget. UpdateSlices creates widgets later as the
        // map scrolls.
        for (int slice = 1; slice <= _parts_quantity; slice++)
        {
            if (slice != currentBackgroundNum)
            {
                if (MapBackgroundExists(slice))
                {
                    AddMapBackgroundFake(slice);
                }
                else
                {
                    AddMapBackgroundFake(slice, true);
                }
            }
        }

        // Set only after the full height bookkeeping is done.
        mapInited = true;
    }
    
    public void UpdateSlices()
    {
        // Runs at most once per mapTestDelta seconds, and only when the map has moved since the
        // last check.
        if (oldMapPosition != tr.localPosition && lastMapTest + mapTestDelta < Time.realtimeSinceStartup)
        {
            oldMapPosition = tr.localPosition;
            lastMapTest = Time.realtimeSinceStartup;

            // ---- Insert or remove map backgrounds -----------------
            int currentSlice = GetCurrentSlice();

            // -------------- check for old map slices ------------

            bool textureCreated = false;

            if (_map_backgrounds != null)
            {
                for (int slice = 1; slice <= _parts_quantity; slice++)
                {
                    // Keeps slices within two of the current one, so at most five widgets exist.
                    // Every slice outside that window is destroyed and removed, including null
                    // reservations.
                    if (Mathf.Abs(currentSlice - slice) > 2)
                    {
                        if (_map_backgrounds.ContainsKey(slice))
                        {
                            // Slices 1 and 2 use textures from Resources.Load. Only textures above
                            // slice 2, which GetMapBackground creates with new Texture2D, are
                            // destroyed here.
                            if (slice > 2 && _map_backgrounds[slice] != null)
                            {
                                /* To save memory */
                                Destroy(_map_backgrounds[slice].material.mainTexture);
                            }

                            if (_map_backgrounds[slice] != null)
                            {
                                Destroy(_map_backgrounds[slice].gameObject);
                            }
                            _map_backgrounds.Remove(slice);
                            textureCreated = true;
                        }
                    }
                    else
                    {
                        if (!_map_backgrounds.ContainsKey(slice))
                        {
                            // A null entry is reserved first. If AddMapBackground finds no texture
                            // it leaves the null in place, so the slice is not retried until it
                            // leaves the window and the entry is removed.
                            _map_backgrounds.Add(slice, null);
                            // addGlobalSize is false because CreateMapNew already counted this
                            // slice's height once.
                            AddMapBackground(slice, false);
                        }
                    }
                }
            }

            // Scrolling to a higher slice loads the remaining packs above, and scrolling lower
            // loads the ones below. Each direction loads at most once, as tracked in
            // AddCreateLevelPlaceholdersByPack.
            if (previousMapSlice < currentSlice)
            {
                StartCoroutine(AddCreateLevelPlaceholdersByPack(1));
            }
            else if (previousMapSlice > currentSlice)
            {
                StartCoroutine(AddCreateLevelPlaceholdersByPack(-1));
            }

            previousMapSlice = currentSlice;

            if (textureCreated)
            {
                StartCoroutine(unloadSliceTextures());
            }
        }

        // A separate visibility pass runs after the map moves more than half a screen height from
        // the last pass.
        if (Mathf.Abs(tr.localPosition.y - oldLPPosition.y) > Screen.height * 0.5)
        {
            oldLPPosition = tr.localPosition;

            bool active = false;
            int deactivatedCount = 0;

            foreach ( KeyValuePair<int, LevelPlaceholder> p in _levels )
            {
                LevelPlaceholder lp = p.Value;
                if ( lp == null )
                {
                    continue;
                }

                if (UICamera.currentCamera != null)
                {
                    Vector3 screenPos = UICamera.currentCamera.WorldToScreenPoint( lp.transform.position );
                    // A placeholder stays active while its screen y lies between -Screen.height
                    // and 2 * Screen.height, which is one screen beyond each edge.
                    // CreatePackLevels uses the same band.
                    active = (screenPos.y < Screen.height * 2) && (screenPos.y > -Screen.height);
                }
                else
                {
                    active = true;
                }

                NGUITools.SetActive(lp.gameObject, active);
            }
        }
    }

    IEnumerator unloadSliceTextures()
    {
        // Waits one frame so the destroyed widgets and textures are gone before unused assets are
        // released.
        yield return new WaitForEndOfFrame();
        Resources.UnloadUnusedAssets();
    }
    
    bool MapBackgroundExists(int pic_id)
    {
        // Slices 1 and 2 are bundled in Resources, so they always count as present.
        if (pic_id == 1 || pic_id == 2)
        {
            return true;
        }

        string suffix = retinaProAtlasController.realDeviceName;
        string persistent = Application.persistentDataPath;
        string map_path = System.IO.Path.Combine(persistent, "MapBackgrounds_03_2015");
        map_path = System.IO.Path.Combine(map_path, suffix);

        // File names are two-digit. For example, slice 5 becomes map05.jpg and slice 12 becomes
        // map12.jpg.
        if (pic_id < 10)
        {
            map_path = System.IO.Path.Combine(map_path, "map0" + pic_id + ".jpg");
        }
        else
        {
            map_path = System.IO.Path.Combine(map_path, "map" + pic_id + ".jpg");
        }

        // Slices 7, 11, 16, 20 and 24 have an underscore before the extension, for example
        // map11_.jpg. GetMapBackground must build exactly the same path.
        if (pic_id == 7)
        {
            map_path = map_path.Replace("map07.jpg", "map07_.jpg");
        }
        else if (pic_id == 11)
        {
            map_path = map_path.Replace("map11.jpg", "map11_.jpg");
        }
        else if (pic_id == 16)
        {
            map_path = map_path.Replace("map16.jpg", "map16_.jpg");
        }
        else if (pic_id == 20)
        {
            map_path = map_path.Replace("map20.jpg", "map20_.jpg");
        }
        else if (pic_id == 24)
        {
            map_path = map_path.Replace("map24.jpg", "map24_.jpg");
        }


        if (System.IO.File.Exists(map_path))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds the same path as MapBackgroundExists and returns null when the file is missing or
    /// empty. The caller owns the new texture, and UpdateSlices destroys it when the slice leaves
    /// the window.
    /// </summary>
    Texture2D GetMapBackground(int pic_id)
    {
        string suffix = retinaProAtlasController.realDeviceName;
        string persistent = Application.persistentDataPath;
        string map_path = System.IO.Path.Combine(persistent, "MapBackgrounds_03_2015");
        map_path = System.IO.Path.Combine(map_path, suffix);

        if (pic_id < 10)
        {
            map_path = System.IO.Path.Combine(map_path, "map0" + pic_id + ".jpg");
        }
        else
        {
            map_path = System.IO.Path.Combine(map_path, "map" + pic_id + ".jpg");
        }

        if (pic_id == 7)
        {
            map_path = map_path.Replace("map07.jpg", "map07_.jpg");
        }
        else if (pic_id == 11)
        {
            map_path = map_path.Replace("map11.jpg", "map11_.jpg");
        }
        else if (pic_id == 16)
        {
            map_path = map_path.Replace("map16.jpg", "map16_.jpg");
        }
        else if (pic_id == 20)
        {
            map_path = map_path.Replace("map20.jpg", "map20_.jpg");
        }
        else if (pic_id == 24)
        {
            map_path = map_path.Replace("map24.jpg", "map24_.jpg");
        }

        Texture2D result = null;
        if (!System.IO.File.Exists(map_path))
        {
            Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot load map background from persistent data by link [" + map_path + "]");
        }
        else
        {
            byte[] fileData = System.IO.File.ReadAllBytes(map_path);
            if (fileData.Length > 0)
            {
                // The 256x256 size is only a starting value. LoadImage resizes the texture to the
                // decoded image, so the width and height read later are the JPEG's.
                result = new Texture2D(256, 256, TextureFormat.DXT1, false);
                result.filterMode = FilterMode.Bilinear;
                result.LoadImage(fileData);
                result.Apply();
            }
            else
            {
                Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot read file [pathTofile] " + map_path);
            }
        }

        return result;
    }

    /// <summary>
    /// Adds a slice's height to the running totals without creating a widget. It works from
    /// map_tex_width and map_tex_height, which CreateMapNew has already scaled, and applies
    /// pixelSize and the 0.5 doubling to them again.
    /// </summary>
    private void AddMapBackgroundFake           (int num, bool notLoaded = false)
    {
        float currentTexWidth = map_tex_width;
        float currentTexHeight = map_tex_height;

        currentTexWidth *= AppConfig.Instance.pixelSize;
        currentTexHeight *= AppConfig.Instance.pixelSize;

        if (AppConfig.Instance.pixelSize == 0.5f)
        {
            currentTexWidth *= 2f;
            currentTexHeight *= 2f;
        }

        if (currentTexWidth < AppConfig.Instance.screenWidth)
        {
            float ratio_f = AppConfig.Instance.screenWidth / currentTexWidth;
            ratio_f *= 1.2f;
            currentTexWidth *= ratio_f;
            currentTexHeight *= ratio_f;
        }


        // A slice whose file is absent contributes zero real height and instead adds one nominal
        // slice height to mapNotLoadedHeight.
        if (notLoaded)
        {
            currentTexHeight = 0.0f;
        }

        // The last slice counts only lastMapPart of its height. For example, with map_tex_height
        // 1000 a missing last slice adds 887.1 to mapNotLoadedHeight.
        if (num == _parts_quantity)
        {
            currentTexHeight *= lastMapPart;
            if (currentTexHeight == 0)
            {
                mapNotLoadedHeight += map_tex_height * lastMapPart;
            }
        }
        else
        {
            if (currentTexHeight == 0)
            {
                mapNotLoadedHeight += map_tex_height;
            }
        }

        if (currentTexHeight != 0f)
        {
            // Each slice adds its height minus one unit, which matches the one-unit overlap
            // AddMapBackground gives each slice after the first.
            mapHeightReal += currentTexHeight - 1f;
        }
    }

    private void AddMapBackground(int num, bool addGlobalSize = true)
    {
        Texture2D tex = null;

        // Slices 1 and 2 come from Resources and the rest from persistent storage. A null texture
        // leaves the height at zero and no widget is made.
        if (num == 1 || num == 2)
        {
            tex = (Texture2D)Resources.Load("MapBackgrounds/" + retinaProAtlasController.realDeviceName + "/map0" + num, typeof(Texture2D));
        }
        else
        {
            tex = GetMapBackground(num);
        }

        float currentTexWidth = 0;
        float currentTexHeight = 0;

        if (tex != null)
        {
            currentTexWidth = tex.width * AppConfig.Instance.pixelSize;
            currentTexHeight = tex.height * AppConfig.Instance.pixelSize;
            if (AppConfig.Instance.pixelSize == 0.5f)
            {
                currentTexWidth *= 1.5f;
                currentTexHeight *= 1.5f;
            }

            if (currentTexWidth < AppConfig.Instance.screenWidth)
            {
                float ratio_f = AppConfig.Instance.screenWidth / currentTexWidth;
                ratio_f *= 1.2f;
                currentTexWidth *= ratio_f;
                currentTexHeight *= ratio_f;
            }
        }

        // A missing last slice counts lastMapPart of a slice as not loaded, while any other
        // missing slice counts a full slice. addGlobalSize false skips this count, so UpdateSlices
        // does not add it twice.
        if (num == _parts_quantity && tex == null)
        {
            currentTexHeight *= lastMapPart;

            if (currentTexHeight == 0)
            {
                if (addGlobalSize)
                {
                    mapNotLoadedHeight += map_tex_height * lastMapPart;
                }
            }
        }
        else if (currentTexHeight == 0)
        {
            if (addGlobalSize)
            {
                mapNotLoadedHeight += map_tex_height;
            }
        }

        if (currentTexHeight != 0)
        {
            Vector3 localScale = new Vector3();

            localScale.x = currentTexWidth;
            localScale.y = currentTexHeight;
            localScale.z = 0;

            Vector3 initialPosition = new Vector3(0, 0, 0);
            // Slices sit on a grid of map_tex_height. For example, slice 3 with height 1000 and
            // corrector -12000 starts at -10000, and the num > 1 step below moves it to -10001.
            initialPosition.y = (num - 1) * map_tex_height + mapPositionCorrector;

            // The last slice is shorter than a grid cell. Its centre is moved down by half a cell
            // and up by half its own height, so its bottom edge lines up with the cell's bottom.
            if (num == _parts_quantity)
            {
                initialPosition.y = initialPosition.y - (map_tex_height * 0.5f) + (currentTexHeight * 0.5f);
            }

            // Each slice after the first moves down one unit more than the one below it, so
            // neighbouring slices overlap by one unit and leave no gap.
            if (num > 1)
            {
                initialPosition.y = initialPosition.y - (num - 2);
            }

            // Depth follows the slice number, so neighbouring slices do not share the same z.
            initialPosition.z = num;

            // Each slice gets its own widget and its own new material, with the loaded texture as
            // the material's main texture.
            UITexture background = NGUITools.AddWidget<UITexture>(texture_container);
            background.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            background.material.mainTexture = tex;
            background.transform.localScale = localScale;
            background.transform.localPosition = initialPosition;

            // Replaces the null reservation made by UpdateSlices, or an older widget under the
            // same number.
            if (_map_backgrounds.ContainsKey(num))
            {
                _map_backgrounds.Remove(num);
            }

            _map_backgrounds.Add(num, background);

            
            if (addGlobalSize)
            {
                mapHeightReal += currentTexHeight - 1f;
            }
        }
    }	

	/// <summary>
	/// Must run after CreateMapNew has set map_tex_height and before any placeholder, gate or chest
	/// is placed. Calling it twice would shift the containers twice, because the offsets below use
	/// +=.
	/// </summary>
	private void FindPlaceHolders ()
	{
		float startSize= (1258);
		// All level, chest and sign coordinates from the JSON files are multiplied by mapMulty, so
		// they scale with the slice height. For example, map_tex_height 1887 gives 1887 / 1258 =
		// 1.5.
		placeHoldersMulty = map_tex_height / startSize;
		mapMulty = 1f * placeHoldersMulty;
		
		_levels						= new Dictionary<int, LevelPlaceholder>();
		_gates						= new Dictionary<string, Gate>();
		_chests						= new Dictionary<string, Chest>();
		
		// Moves the three containers down by the scaled corrector and sets them to z -1.
		// CreateMapNew and ThrowTreasure add the same offset back when centring the map.
		levelsContainer.localPosition+=(new Vector3(0, -fullMapCorrector * placeHoldersMulty, -1));
		gatesContainer.localPosition+=(new Vector3(0, -fullMapCorrector * placeHoldersMulty, -1));
		chestsContainer.localPosition+=(new Vector3(0, -fullMapCorrector * placeHoldersMulty, -1));
	}
		
	/// <summary>
	/// Runs after a claimed area has raised max_level by one. The previous top level switches to
	/// its normal look, and a fresh placeholder is created for the new top level.
	/// </summary>
	private void EnableNextLevel ()
	{	
		TextAsset levelsAsset								= Resources.Load("levels") as TextAsset;		
		JSONObject levels 								= new JSONObject(levelsAsset.text);
		foreach(JSONObject level in levels["levels"].list)
		{				
			int num = (int)level["num"].n;
			
			int cells_on_screen = 11;
			int areaNum = num / cells_on_screen;
			if( areaNum * cells_on_screen != num )
			{
				areaNum++;
			}

            // The former max level already has a placeholder, so only its look changes.
            if (num == PlayerModel.Instance.player.max_level - 1 && _levels.ContainsKey(num))
            {
                _levels[num].LookNormal();
                continue;
            }
			
			if (num == PlayerModel.Instance.player.max_level)
			{
                GameObject mapObject = NGUITools.AddChild(levelsContainer.gameObject, levelPlaceHolder_pf);                                
                
                Vector3 point = new Vector3(level["x"].n, level["y"].n, 0) * mapMulty;
				point.z = - 1;				
				mapObject.transform.localPosition = point;
				
				LevelPlaceholder levelPlaceholderControl		= mapObject.GetComponent<LevelPlaceholder>();
				
				// A friend placeholder at the new top level is destroyed, because the player's own
				// placeholder now takes that spot.
				if (_levelsFriends.ContainsKey(num))
				{ 
					if (_levelsFriends[num].gameObject != null) 
					{
						Destroy(_levelsFriends[num].gameObject);
					}
				}
				
	            // Stored under its level number so later lookups, for example in ShowBaloon, find
	            // this new placeholder.
	            _levels[num]				    = levelPlaceholderControl;
				
				levelPlaceholderControl.SetLevelId(num);				
				levelPlaceholderControl.MouseClick	+= StartLevel;
				
				levelPlaceholderControl.LookNew();
				continue;
			}
		}
		
		if (_gates.Count > 0)
		{
			foreach( KeyValuePair<string, Gate> pair in _gates )
			{
				NGUITools.SetActive(pair.Value.gameObject, false);
			}
		}		
	}


    /// <summary>
    /// Loads, in one go, every pack not yet created in the given direction: areas below
    /// levelsAddedBottom down to 1, or above levelsAddedTop up to the max area.
    /// </summary>
    private IEnumerator AddCreateLevelPlaceholdersByPack(int direction)
    {
        int maxLevelNum = PlayerModel.Instance.player.max_level;
        int cells_on_screen = 11;
        // Rounds up to whole areas of eleven levels. For example, max level 25 gives 25 / 11 = 2,
        // and since 2 * 11 is not 25 the result is 3.
        int maxAreaNum = maxLevelNum / cells_on_screen;
        if (maxAreaNum * cells_on_screen != maxLevelNum)
        {
            maxAreaNum++;
        }

        if (direction < 0)
        {
            if (levelsAddedBottom <= 1)
            {
                yield break;
            }
        }
        else
        {
            if (levelsAddedTop >= maxAreaNum)
            {
                yield break;
            }
        }

        TextAsset levelsAsset = Resources.Load("levels") as TextAsset;
        JSONObject levels = new JSONObject(levelsAsset.text);

        int startAreaNum = 0;
        int endAreaNum = 0;

        if (direction < 0)
        {
            // For example, with bottom area 4 this creates areas 3, 2 and 1. Setting
            // levelsAddedBottom to 0 before the loop makes later downward calls exit at the check
            // above.
            startAreaNum = levelsAddedBottom - 1;
            endAreaNum = 0;

            levelsAddedBottom = endAreaNum;
        }
        else
        {
            // levelsAddedTop is set past maxAreaNum before the first yield, so calls made while
            // this loop is still running exit at once.
            startAreaNum = levelsAddedTop + 1;
            endAreaNum = maxAreaNum + 1;

            levelsAddedTop = endAreaNum;
        }

        float startDelay = 0.1f;

        int workAreaNum = startAreaNum;
        // Creates one pack every 0.1 seconds to spread the instantiation cost over frames.
        while (workAreaNum != endAreaNum)
        {
            CreatePackLevels(workAreaNum, levels);
            yield return new WaitForSeconds(startDelay);
            workAreaNum += direction;
        }
    }

    private IEnumerator CreateLevelPlaceholdersByPack()
    {
        TextAsset levelsAsset = Resources.Load("levels") as TextAsset;
        JSONObject levels = new JSONObject(levelsAsset.text);

        // On the first map load the window centres on the max level rather than the last played
        // level, and the flag is cleared so this happens only once.
        currentLevelNum = PlayerModel.Instance.player.current_level;
        if (AppConfig.Instance.mapFirstLoad)
        {
            currentLevelNum = PlayerModel.Instance.player.max_level;
            AppConfig.Instance.mapFirstLoad = false;
        }

        int cells_on_screen = 11;
        // Area number by rounding up. For example, level 40 gives 40 / 11 = 3, and since 3 * 11 is
        // not 40 the result is area 4.
        currentAreaNum = currentLevelNum / cells_on_screen;
        if (currentAreaNum * cells_on_screen != currentLevelNum)
        {
            currentAreaNum++;
        }

        int maxLevelNum = PlayerModel.Instance.player.max_level;
        int maxAreaNum = maxLevelNum / cells_on_screen;
        if (maxAreaNum * cells_on_screen != maxLevelNum)
        {
            maxAreaNum++;
        }

        // Creates a window of three areas on each side of the current one, clamped to
        // 1..maxAreaNum. For example, area 4 with max area 5 gives areas 1 to 5.
        int startAreaNum = currentAreaNum - 3;
        int endAreaNum = currentAreaNum + 3;

        if (startAreaNum < 1)
        {
            startAreaNum = 1;
        }

        if (endAreaNum > maxAreaNum)
        {
            endAreaNum = maxAreaNum;
        }

        // Records the window's bounds so AddCreateLevelPlaceholdersByPack can extend it later.
        levelsAddedBottom = startAreaNum;
        levelsAddedTop = endAreaNum;

        int createdCounter = 0;
        float startDelay = 0.1f;

        // Creates packs from the highest area down, one per frame, so the pack holding the max
        // level comes first.
        int workAreaNum = endAreaNum;
        while (workAreaNum >= startAreaNum)
        {
            CreatePackLevels(workAreaNum, levels);

            // If the first pack does not contain currentLevelNum, the highest placeholder is used
            // so CreateMapNew can stop waiting. A later pack that does contain currentLevelNum
            // sets the field again in CreatePackLevels.
            if (createdCounter == 0 && _current_level_placeholder == null)
            {
                _current_level_placeholder = _max_level_placeholder;
            }

            yield return new WaitForEndOfFrame();
            workAreaNum--;
            createdCounter++;
        }

        yield return new WaitForSeconds(1);

        // After a second, levels above the max level that have a friend assigned get a disabled
        // placeholder with the friend's photo. These get no click handler and are not added to
        // _levels.
        for (int i = PlayerModel.Instance.player.max_level + 1; i < levels["levels"].list.Count; i++)
        {
            if (PlayerModel.Instance.friendsToLevels.ContainsKey(i))
            {
                string path = PlayerModel.Instance.friendsToLevels[i].photo_Path;

                GameObject mapObject = NGUITools.AddChild(levelsContainer.gameObject, levelPlaceHolder_pf);
                LevelPlaceholder levelPlaceholderControl = mapObject.GetComponent<LevelPlaceholder>();

                // Only the first placeholder for a level is kept in the dictionary, although an
                // object is created on each call.
                if (!_levelsFriends.ContainsKey(i))
                {
                    _levelsFriends[i] = levelPlaceholderControl;
                }

                // Level numbers are 1-based and the JSON list is 0-based, hence i - 1.
                JSONObject level = levels["levels"].list[i - 1];
                Vector3 point = new Vector3(level["x"].n, level["y"].n, 0) * mapMulty;
                point.z = -1;

                mapObject.transform.parent = levelsContainer;
                mapObject.transform.localPosition = point;

                if (level["t"] != null)
                {
                    if (level["t"].str == "l")
                    {
                        levelPlaceholderControl.avatarPosition = AvatarPosition.Left;
                    }

                    if (level["t"].str == "r")
                    {
                        levelPlaceholderControl.avatarPosition = AvatarPosition.Right;
                    }
                    if (level["t"].str == "b")
                    {
                        levelPlaceholderControl.avatarPosition = AvatarPosition.Bottom;
                    }
                }

                levelPlaceholderControl.SetLevelId(i);

                levelPlaceholderControl.LookDisabled();
                levelPlaceholderControl.ShowPhoto(path, PlayerModel.Instance.friendsToLevels[i]);
            }
        }
    }

    /// <summary>
    /// Places the levels of one area. For example, area 3 gives levels 23 to 33, with the end cut
    /// to max_level so locked levels are not shown.
    /// </summary>
    private void CreatePackLevels(int workAreaNum, JSONObject levels)
    {
        int placeHoldersPerAreaNum = 11;

        int start = workAreaNum * placeHoldersPerAreaNum - (placeHoldersPerAreaNum - 1);
        int end = workAreaNum * placeHoldersPerAreaNum;
        if (end > PlayerModel.Instance.player.max_level)
        {
            end = PlayerModel.Instance.player.max_level;
        }

        // The pack prefab is created off screen, two screen widths to the right. Its placeholders
        // are then moved into levelsContainer one by one, so the prefab must hold at least as many
        // placeholders as the levels in an area.
        GameObject mapObject = NGUITools.AddChild(levelsContainer.gameObject, placeholdersPack_pf);
        mapObject.transform.localPosition = new Vector3(Screen.width * 2, 0, 0);

        PlaceholdersPackManager pack = mapObject.GetComponent<PlaceholdersPackManager>();

        int placeholderIter = 0;

        for (int i = start; i <= end; i++)
		{								
			int num = i;
			
			LevelPlaceholder levelPlaceholderControl		= pack.levels[placeholderIter];

			JSONObject level								= levels["levels"].list[ i - 1 ];
			Vector3 point									= new Vector3(level["x"].n, level["y"].n, 0) * mapMulty;
	
			point.z											= - 1;
			
            // Reparenting before setting localPosition makes the JSON point relative to
            // levelsContainer rather than to the pack.
            levelPlaceholderControl.tr.parent = levelsContainer;
			levelPlaceholderControl.tr.localPosition		= point;

			if (level["t"] != null)
			{
				if (level["t"].str == "l")
				{
					levelPlaceholderControl.avatarPosition	= AvatarPosition.Left;
				}
				if (level["t"].str == "r")
				{
					levelPlaceholderControl.avatarPosition	= AvatarPosition.Right;
				}
				if (level["t"].str == "b")
				{
					levelPlaceholderControl.avatarPosition	= AvatarPosition.Bottom;
				}
			}
			
			// Every level in the pack has StartLevel attached to its click.
			levelPlaceholderControl.SetLevelId(num);
			
			levelPlaceholderControl.MouseClick	+= StartLevel;

            // Hides placeholders outside the same screen band UpdateSlices uses. Without a UI
            // camera, every placeholder stays active.
            if (UICamera.currentCamera != null)
            {
                Vector3 screenPos = UICamera.currentCamera.WorldToScreenPoint(levelPlaceholderControl.transform.position);
                NGUITools.SetActive(levelPlaceholderControl.gameObject, (screenPos.y < Screen.height * 2) && (screenPos.y > -Screen.height));
            }
            else
            {
                NGUITools.SetActive(levelPlaceholderControl.gameObject, true);
            }
			

            // Overwrites any earlier placeholder for this level, for example when an area is
            // created a second time.
            _levels[num] = levelPlaceholderControl;


            /* STARS */

			if (num == PlayerModel.Instance.player.max_level)
			{
				// The stars dictionary is keyed by level number minus one. If the max level
				// already has stars, it is a completed level and looks normal.
				if (PlayerModel.Instance.player.stars.ContainsKey(num - 1))
				{
					levelPlaceholderControl.ShowStars(PlayerModel.Instance.player.stars[num - 1]);
					levelPlaceholderControl.LookNormal();
					
					Debug.Log("LEVEL_BATCHING_MAX = " + AppConfig.Instance.LEVEL_BATCHING_MAX);
					// When the configured batching limit equals the max level, the more-levels
					// sign is shown 150 scaled units above that level.
					if (AppConfig.Instance.LEVEL_BATCHING_MAX > 0 && AppConfig.Instance.LEVEL_BATCHING_MAX == PlayerModel.Instance.player.max_level)
					{
						JSONObject signLevel								= levels["levels"].list[num-1];
						Vector3 signPoint									= new Vector3(signLevel["x"].n, signLevel["y"].n,0) * mapMulty;
						signPoint.z										= - 1;
						
						NGUITools.SetActive(moreLevelsSign,true);
						moreLevelsSign.transform.localPosition = signPoint + new Vector3(0,150,0) * mapMulty;
					}
				}
				else
				{
					levelPlaceholderControl.LookNew();
					
					// After an advance, the new top placeholder stays hidden while the balloon
					// animates from the level below to it. The num >= 2 check guarantees a level
					// below exists.
					if(LevelModel.Instance.has_advanced_level && num >= 2)
					{
						NGUITools.SetActive(levelPlaceholderControl.gameObject, false);
						StartCoroutine(ShowBaloon( num ));
					}
				}				
			}
			else
			{
				if (PlayerModel.Instance.player.stars.ContainsKey(num - 1))
				{
					levelPlaceholderControl.ShowStars(PlayerModel.Instance.player.stars[num - 1]);
				}
				
				levelPlaceholderControl.LookNormal();
			}			
			
			
			// AVATAR
			
			if (num == currentLevelNum)
			{	
				string path											= PlayerModel.Instance.player.photo_Path;				
				levelPlaceholderControl.ShowPhoto(path, PlayerModel.Instance.player);
				_current_level_placeholder = levelPlaceholderControl;
			}
			else
			{
				if (PlayerModel.Instance.friendsToLevels.ContainsKey(num))
				{
					string _path									= PlayerModel.Instance.friendsToLevels[num].photo_Path;
					levelPlaceholderControl.ShowPhoto(_path, PlayerModel.Instance.friendsToLevels[num]);
				}
			}
			
			
			// for very-below placeholder
			if(_max_level_placeholder == null)
			{
				_max_level_placeholder = levelPlaceholderControl;
			}
			else if(_max_level_placeholder.level_id < levelPlaceholderControl.level_id)
			{
				_max_level_placeholder = levelPlaceholderControl;
			}

            placeholderIter++;
		}

    }

    /// <summary>
    /// Clamps max_level again because ClaimArea indexes levels_library with max_level - 1.
    /// </summary>
    private void CreateGates()
	{
		Debug.Log("[Intro] [CreateGates]");
		
		if( PlayerModel.Instance.player.max_level < 1 )
		{
			PlayerModel.Instance.player.max_level = 1;
		}
		
		// Resets the gate dictionary on every call. The loop below only checks areas and adds no
		// gates.
		_gates					= new Dictionary<string, Gate>();
		
		TextAsset gatesAsset		= Resources.Load("gates") as TextAsset;		
		JSONObject gates 		= new JSONObject(gatesAsset.text);
		// Gate numbers are 1-based area indices. The loop stops at the first gate whose area is
		// not in the library.
		foreach(JSONObject gate in gates["gates"].list)
		{
			int index			= (int)gate["num"].n;

            if (AppModel.Instance.areas_library.Count <= index - 1)
            {
                break;
            }

            AreaVO cur_area = AppModel.Instance.areas_library[index - 1];

            if (cur_area.owned)
            {

                AreaVO next_area = null;
                if (AppModel.Instance.areas_library.Count > index)
                {
                    next_area = AppModel.Instance.areas_library[index];
                }

                bool isNextAreaOwned = false;

                if (next_area != null && next_area.owned)
                {
                    isNextAreaOwned = true;
                }
                else
                {
                    isNextAreaOwned = false;
                }

                // Claims the next area automatically when the player's max level is the last level
                // of an owned area, that level has at least one star, and the next area is not
                // owned yet.
                if (cur_area.levels_library.Count > 0
                    && PlayerModel.Instance.player.max_level == cur_area.levels_library[cur_area.levels_library.Count - 1].number
                    && PlayerModel.Instance.player.stars.ContainsKey(PlayerModel.Instance.player.max_level - 1)
                    && PlayerModel.Instance.player.stars[PlayerModel.Instance.player.max_level - 1] > 0 && !isNextAreaOwned)
                {
                    ClaimArea(null);
                }                   
            }
        }
    }
	
	private void CreateChests()
	{
		TextAsset chestsAsset									= Resources.Load("chests") as TextAsset;		
		JSONObject chests								= new JSONObject(chestsAsset.text);
		
		// Creates a chest only when its number is within the treasure list and its area is owned.
		// Once the treasure is thrown, the break below means no later chest in the JSON is created
		// in this pass.
		foreach(JSONObject chest in chests["chests"].list)
		{
			int num										= (int)chest["num"].n;
            if (num <= AppConfig.Instance.TREASURES.Count && AppModel.Instance.areas_library[(int)chest["num"].n - 1].owned)
            {
                GameObject mapObject = NGUITools.AddChild(levelsContainer.gameObject, chest_pf);

                Vector3 point = new Vector3(chest["x"].n, chest["y"].n, 0) * mapMulty;
                point.z = -1;
                mapObject.transform.localPosition = point;

                Chest chestControl = mapObject.GetComponent<Chest>();

                chestControl.Description(AppConfig.Instance.TREASURES[num - 1].stars);

                chestControl.Unlock();

                // A chest opens once the player's overall stars reach its threshold.
                if (PlayerModel.Instance.player.overall_stars >= AppConfig.Instance.TREASURES[num - 1].stars)
                {
                    chestControl.Open();
                }

                if (LevelModel.Instance.is_treasure_won)
                {
                    TreasureVO treasure = AppConfig.Instance.TREASURES[num - 1];
                    // Throws rewards from the first chest whose threshold is within 3 stars of the
                    // player's total. For example, a threshold of 30 matches totals from 27 to 33.
                    // The flag is cleared so this happens once.
                    if (treasure.stars - 3 <= PlayerModel.Instance.player.overall_stars && treasure.stars + 3 >= PlayerModel.Instance.player.overall_stars)
                    {
                        StartCoroutine(ThrowTreasure(chestControl, treasure));

                        LevelModel.Instance.is_treasure_won = false;
                        break;
                    }
                }
            }
		}
	}
	
	/// <summary>
	/// Waits a second, animates a balloon from the level below the max level to the max level, then
	/// clears the advance flag. Both placeholders must be in _levels by then.
	/// </summary>
	IEnumerator ShowBaloon ( int maxLevelNum )
	{
		yield return new WaitForSeconds(1);
		
		GameObject baloon				= NGUITools.AddChild(levelsContainer.gameObject, baloon_pf);
		BaloonManager baloonManager				= baloon.GetComponent<BaloonManager>();
		
		baloonManager.StartBaloon( _levels[maxLevelNum].tr, _levels[maxLevelNum - 1].tr );
		
		LevelModel.Instance.has_advanced_level = false;
	}
	
	IEnumerator ThrowTreasure ( Chest chest, TreasureVO treasure )
	{		
		yield return new WaitForSeconds(1f);
		if (_pop_ups_controller_cs.Audio_Source) 
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("chest"));
		}		
		
		Vector3 point								= chest.transform.localPosition;
		
		// One coin object is thrown per 15 in the treasure's coins. Each collected coin later adds
		// 15 coins in OnCollectCoinsFinish.
		float coins = treasure.coins / 15;
		for(int i = 0; i < coins; i++)
		{
			ThrowCoins(15, point, false);		
		}
		
		// One cash object is thrown per unit, and each adds 1 cash when collected.
		float cash = treasure.cash;
		for(int i = 0; i < cash; i++)
		{
			ThrowCash(1, point, false);
		}
		
		// Centres the map on the chest, with the same negate-the-position approach as CreateMapNew
		// plus a scaled upward offset.
		Vector3 center_point = new Vector3(0, 0, 0);
		center_point.x = -chest.gameObject.transform.localPosition.x;
		center_point.y = -chest.gameObject.transform.localPosition.y;
		center_point.y += 2700 * placeHoldersMulty;
		
		tr.localPosition = center_point;
	}
	
	//////////////////////////////////////////////////////////////
	// 
	// Animation for Gold
	//
	//////////////////////////////////////////////////////////////
	
	private void ThrowCoins ( int coins, Vector3 point, bool spent = true )
	{
		GameObject mapObject						= NGUITools.AddChild(levelsContainer.gameObject, coin_pf);
		_coins_award.Add(mapObject);
		
		mapObject.transform.localPosition			= point;
		
		// Throws toward the map centre: a chest at positive x sends its coins left. For example, x
		// 100 gives a target x between 40 and 60.
		int shift_x									= 1;
		if(point.x > 0)
		{
			shift_x									= -1;
		}
		
		// The first stage moves 40 to 60 units sideways and 20 to 40 units up in 0.1 seconds.
		// OnThrowCoinFinished then runs the falling stage.
		Vector3 point_f								= new Vector3(Random.Range(point.x + (40 * shift_x), point.x + (60 * shift_x)), Random.Range(point.y + 20, point.y + 40), 0);
		
		TweenPosition tw							= mapObject.GetComponent<TweenPosition>();
		
		if (tw != null)
		{
			tw.duration								= 0.1f;
			tw.delay								= 0;
			tw.method								= UITweener.Method.EaseIn;
							
			tw.from									= point;
			tw.to									= point_f;		  
			
			tw.onFinished 							+= OnThrowCoinFinished;
			tw.Reset();
	        tw.enabled								= true;
		}
		else
		{
			OnThrowCoinFinished(null);
		}
	}
	
	/// <summary>
	/// Second stage: it drops 20 to 40 units while still drifting sideways. It removes its own
	/// handler before adding OnThrowCoinOut, so each finish event moves the coin on by exactly one
	/// stage.
	/// </summary>
	private void OnThrowCoinFinished( UITweener tween )
	{
		TweenPosition tw							= tween.gameObject.GetComponent<TweenPosition>();
		
		Vector3 point								= tw.gameObject.transform.localPosition;
		
		int shift_x									= 1;
		if(point.x > 0)
		{
			shift_x									= -1;
		}

		Vector3 point_f								= new Vector3(Random.Range(point.x + (40 * shift_x), point.x + (60 * shift_x)), Random.Range(point.y - 20, point.y - 40), 0);
		
		if (tw != null)
		{
			tween.onFinished						-= OnThrowCoinFinished;
			
			tw.duration								= 0.1f;
			tw.delay								= 0;
			tw.method								= UITweener.Method.EaseIn;
							
			tw.from									= point;
			tw.to									= point_f;		  
			
			tw.onFinished 							+= OnThrowCoinOut;
			tw.Reset();
	        tw.enabled								= true;
		}
		else
		{
			OnThrowCoinOut(null);
		}
	}
 
	/// <summary>
	/// Each landed coin schedules one collection after 3 seconds. Each of these collects the oldest
	/// queued coin, which is not always the one that just landed.
	/// </summary>
	private void OnThrowCoinOut( UITweener tween )
	{
		if(tween != null)
		{
			tween.onFinished						-= OnThrowCoinOut;
			
			Invoke("CollectCoinsInvoke", 3f);
		}
	}
	
	private void CollectCoinsInvoke()
	{
		CollectCoins(null);
	}
	
	/// <summary>
	/// Collects the clicked coin or, with no click, dequeues the oldest coin. It flies half a
	/// screen up and to the left, scaled by pixelSize, while fading out over one second.
	/// </summary>
	private void CollectCoins( ClickSenderEvent cse )
	{
		GameObject coin								= null;
		if(cse != null)
		{
			coin									= cse.clicked_game_object;
		}
		else if(_coins_award.Count > 0)
		{
			coin									= _coins_award[0];
			_coins_award.RemoveAt(0);
		}
		
		if (coin != null)
		{	
			TweenPosition tw						= coin.GetComponent<TweenPosition>();		

			Vector3 point_i							= tw.gameObject.transform.localPosition;
			float point_f_x							= point_i.x - (Screen.width * 0.5f * AppConfig.Instance.pixelSize);
			float point_f_y							= point_i.y + (Screen.height * 0.5f * AppConfig.Instance.pixelSize);
			Vector3 point_f							= new Vector3(point_f_x, point_f_y, 0);

         	TweenAlpha.Begin(coin, 1f, 0f);
			
			if (tw != null)
			{			
				tw.duration							= 1f;
				tw.method							= UITweener.Method.EaseIn;
							
				tw.from								= point_i;
				tw.to								= point_f;		  
				
				tw.onFinished 						+= OnCollectCoinsFinish;
				tw.Reset();
	        	tw.enabled							= true;
			}
			else
			{
				OnCollectCoinsFinish(null);
			}
		}
	}
	
	/// <summary>
	/// Only a finished tween adds 15 coins and notifies the player model's listeners.
	/// </summary>
	private void OnCollectCoinsFinish( UITweener tween )
	{
		if (tween != null)
		{
			tween.onFinished						-= OnCollectCoinsFinish;

			PlayerModel.Instance.player.coins		+= 15;
			PlayerModel.Instance.Updated();	
		}
	}
	
	//////////////////////////////////////////////////////////////
	// 
	// Animation for Cash
	//
	//////////////////////////////////////////////////////////////
	
	private void ThrowCash ( int cash, Vector3 point, bool spent = true )
	{
		// Same two-stage throw as the coins, but with a smaller vertical spread and collection
		// after 3.1 seconds.
		Debug.Log("ThrowCash | cash = " + cash);
		
		GameObject mapObject						= NGUITools.AddChild(levelsContainer.gameObject, cash_pf);
		_cash_award.Add(mapObject);
		
		mapObject.transform.localPosition			= point;
		
		int shift_x									= 1;
		if(point.x > 0)
		{
			shift_x									= -1;
		}
		
		Vector3 point_f								= new Vector3(Random.Range(point.x + (40 * shift_x), point.x + (60 * shift_x)), Random.Range(point.y - 10, point.y + 10), 0);
		
		TweenPosition tw							= mapObject.GetComponent<TweenPosition>();
		if (tw != null)
		{
			tw.duration								= 0.1f;
			tw.delay								= 0;
			tw.method								= UITweener.Method.EaseIn;
							
			tw.from									= point;
			tw.to									= point_f;		  
			
			tw.onFinished 							+= OnThrowCashIn;
			tw.Reset();
	        tw.enabled								= true;
		}
		else
		{
			OnThrowCashIn(null);
		}
	}
	
	private void OnThrowCashIn( UITweener tween )
	{
		// Second cash stage: it drops 10 to 20 units and then hands over to OnThrowCashOut,
		// removing this handler first.
		TweenPosition tw							= tween.gameObject.GetComponent<TweenPosition>();
		
		Vector3 point								= tw.gameObject.transform.localPosition;
		
		int shift_x									= 1;
		if(point.x > 0)
		{
			shift_x									= -1;
		}		
		
		Vector3 point_f								= new Vector3(Random.Range(point.x + (40 * shift_x), point.x + (60 * shift_x)), Random.Range(point.y - 10, point.y - 20), 0);
		
		if (tw != null)
		{
			tween.onFinished						-= OnThrowCashIn;
			
			tw.duration								= 0.1f;
			tw.delay								= 0;
			tw.method								= UITweener.Method.EaseIn;
							
			tw.from									= point;
			tw.to									= point_f;		  
			
			tw.onFinished 							+= OnThrowCashOut;
			tw.Reset();
	        tw.enabled								= true;
		}
		else
		{
			OnThrowCashOut(null);
		}
	}
	
	private void OnThrowCashOut( UITweener tween )
	{
		if(tween != null)
		{
			tween.onFinished						-= OnThrowCashOut;
			
			Invoke("CollectCashInvoke", 3.1f);
		}
	}
	
	private void CollectCashInvoke()
	{
		CollectCash(null);
	}

	/// <summary>
	/// Same as CollectCoins, except the cash flies 0.4 of the screen width left instead of half.
	/// </summary>
	private void CollectCash( ClickSenderEvent cse )
	{
		GameObject cash								= null;
		if(cse != null)
		{
			cash									= cse.clicked_game_object;
		}
		else if(_cash_award.Count > 0)
		{
			cash									= _cash_award[0];
			_cash_award.RemoveAt(0);
		}
		
		if (cash != null)
		{	
			TweenPosition tw						= cash.GetComponent<TweenPosition>();

			Vector3 point_i							= tw.gameObject.transform.localPosition;
			float point_f_x							= point_i.x - (Screen.width * 0.4f  * AppConfig.Instance.pixelSize);
			float point_f_y							= point_i.y + (Screen.height * 0.5f  * AppConfig.Instance.pixelSize);
			Vector3 point_f							= new Vector3(point_f_x, point_f_y, 0);
			
         	TweenAlpha.Begin(cash, 1f, 0f);
			
			if (tw != null)
			{			
				tw.duration							= 1f;
				tw.method							= UITweener.Method.EaseIn;
							
				tw.from								= point_i;
				tw.to								= point_f;		  
				
				tw.onFinished 						+= OnCollectCashFinish;
				tw.Reset();
	        	tw.enabled							= true;
			}
			else
			{
				OnCollectCashFinish(null);
			}
		}
	}
	
	/// <summary>
	/// Only a finished tween adds one cash and notifies the player model's listeners.
	/// </summary>
	private void OnCollectCashFinish( UITweener tween )
	{
		if (tween != null)
		{
			tween.onFinished						-= OnCollectCashFinish;

			PlayerModel.Instance.player.cash		+= 1;	
			PlayerModel.Instance.Updated();	
		}
	}
	
	private void ZoomToPoint( Vector3 point)
	{			
		Hashtable _params 						= new Hashtable();
        _params.Add("position", point);
        _params.Add("islocal", true);
        _params.Add("time", 0.4f);
		_params.Add("easetype", iTween.EaseType.linear);
		
        _params.Add("oncomplete", "PlayerCanContinue");
        _params.Add("oncompletetarget", base.gameObject);
		
        iTween.MoveTo(base.gameObject, _params);	
	}
	
	private void PlayerCanContinue () 
	{
	}
	
	/// <summary>
	/// Sets up the shared RemoteManager with its headers and gateway URL on first use only;
	/// ClaimArea does the same check. The lives request itself has no parameters.
	/// </summary>
	public void UpdateLivesFromServer() 
	{
		
		if (_remote_manager == null)
		{	
			_remote_manager									= base.gameObject.GetComponent<RemoteManager>();		
			_remote_manager.AddHeader("Content-Type",		"application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding",	"gzip,deflate,sdch");
			_remote_manager.url				 				= AppConfig.Instance.GATEWAY_URL;
		}
		
		Amf3Array call_params 								= new Amf3Array();
		AMFRequest request									= new AMFRequest(AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.GET_LIVES_METHOD, call_params);
		request.successHandler								+= OnRefreshLivesSuccess;
		request.failHandler									+= OnRefreshLivesFail;
		_remote_manager.Call(request);
	}
	
	private void OnRefreshLivesSuccess(object data)
	{
		if (data != null)
		{
			object response							= ((AMFResponse)data).body.Content;
			// The server sends lives as a fraction. The whole part becomes the life count, and the
			// fractional part is progress toward the next life.
			double lives							= Math.Floor((double)Amf.Resolver.Resolve(response, "lives"));
			PlayerModel.Instance.player.lives		= (int)lives;
			PlayerModel.Instance.player.life_slots	= (int)Resolver.Resolve(response, "lifeSlots");
			
			double life_refill_time_from_server = 0;
			
			
			
			// Example: lives 2.25 with a refill time of 1800 means (2.25 - 2) * 1800 = 450 has
			// passed. The next life comes 1800 - 450 = 1350 after the current time. With full
			// slots, no refill time is set.
			if(PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots)
			{
				life_refill_time_from_server		= ((double)Resolver.Resolve(response, "lives") - (int)lives) * AppConfig.Instance.LIFE_REFILL_TIME;
				life_refill_time_from_server = AppConfig.Instance.LIFE_REFILL_TIME - life_refill_time_from_server;
				life_refill_time_from_server		= Math.Round(life_refill_time_from_server);
				life_refill_time_from_server		= ChronoModel.Instance.current_time + life_refill_time_from_server;
				
				ChronoModel.Instance.life_refill_time = (int)life_refill_time_from_server;	
			}
			else
			{
				ChronoModel.Instance.life_refill_time = 0;
			}
			
			int freeLives								= 0;
			// A free-lives value that does not parse leaves freeLives at 0.
			string freeLives_s = Resolver.Resolve(response, "freeLives").ToString();
			int.TryParse(freeLives_s, out freeLives);
			ChronoModel.Instance.SetUnlimitedLivesTime(freeLives);
			ChronoModel.Instance.InitTimer();
			
		}
		
		// Listeners are notified even when the response was null.
		PlayerModel.Instance.Updated();		
	}
	
	private void OnRefreshLivesFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	private void UnlockArea (ClickSenderEvent cse)
	{
		_pop_ups_controller_cs.ShowPanel("unlock_area");	
	}
	
	/// <summary>
	/// Area numbers in LevelVO are 1-based, as used elsewhere with area - 1, so
	/// areas_library[last_level.area] is the area after the one holding the player's top level.
	/// </summary>
	private void ClaimArea ( ClickSenderEvent cse ) 
	{
		LevelVO last_level								= AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level - 1];
		
		AreaVO current_area								= null;
		// When there is no next area, the method shows a message and the more-levels sign above
		// the top level, and sends no request.
		if (AppModel.Instance.areas_library.Count > last_level.area) 
		{
			current_area								= AppModel.Instance.areas_library[last_level.area];
		} 
		else 
		{
			_pop_ups_controller_cs.ShowPanel("simple_message");
			
			TextAsset levelsAsset							= Resources.Load("levels") as TextAsset;		
			JSONObject levels 							= new JSONObject(levelsAsset.text);
			
			JSONObject signLevel								= levels["levels"].list[PlayerModel.Instance.player.max_level - 1];
			Vector3 signPoint									= new Vector3(signLevel["x"].n, signLevel["y"].n,0) * mapMulty;
			signPoint.z										= - 1;
			
			NGUITools.SetActive(moreLevelsSign,true);
			moreLevelsSign.transform.localPosition = signPoint + new Vector3(0,150,0) * mapMulty;
			return;
		}
		
		if (_remote_manager == null)
		{	
			_remote_manager									= base.gameObject.GetComponent<RemoteManager>();		
			_remote_manager.AddHeader("Content-Type",		"application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding",	"gzip,deflate,sdch");
			_remote_manager.url				 				= AppConfig.Instance.GATEWAY_URL;
		}
		
		Amf3Array call_params 								= new Amf3Array();
		// Sends the next area's number. The unlock sound plays at once, before the server replies.
		call_params.DenseArray.Add(current_area.number);
		AMFRequest request									= new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.CLAIM_AREA_METHOD, call_params);
		
		if (_pop_ups_controller_cs.Audio_Source)
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationUnlock"));
		}		
		
		request.successHandler								+= OnClaimAreaSuccess;
		request.failHandler									+= OnClaimAreaFail;
		_remote_manager.Call(request);
	}
	
	/// <summary>
	/// Adds the new area's levels, marks the next area owned, raises max_level, and then calls
	/// EnableNextLevel, which relies on the raised max_level.
	/// </summary>
	private void OnClaimAreaSuccess(object data)
	{
		if( PlayerModel.Instance.player.max_level < 1 )
		{
			PlayerModel.Instance.player.max_level = 1;
		}

		if (data != null)
		{
			object response							= ((AMFResponse)data).body.Content;
			
			Amf3Array next_levels					= (Amf3Array)Resolver.Resolve(response, "nextAreaLevels");
			int count								= next_levels.DenseArray.Count;

            LevelVO new_level = null, last_lvl = null;

            if (AppModel.Instance.levels_library.Count > 0)
            {
                last_lvl = AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count - 1];
            }
			
			for (int i = 0; i < count; i++) 
			{
				Amf3Object args						= (Amf3Object)next_levels.DenseArray[i];
				
				new_level							= new LevelVO();
				new_level.FillData(args);

                // Only levels numbered above the last one already known are added, and each also
                // goes into its own area's list at index area - 1.
                if (last_lvl == null || new_level.number > last_lvl.number )
                {
					AppModel.Instance.levels_library.Add(new_level);
					AreaVO area						= AppModel.Instance.areas_library[new_level.area - 1];
					
					if (area != null)
					{
						area.levels_library.Add(new_level);
					}
				}
			}
		}
		
		// Reads the level before max_level is raised, so this is the same next area the request
		// was sent for.
		LevelVO last_level		= AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level - 1];
		
		AreaVO curr_area	= AppModel.Instance.areas_library[last_level.area];
		curr_area.owned		= true;
		
		PlayerModel.Instance.player.max_level++;		
		PlayerModel.Instance.Updated();
		
		// The zero-based index of the unlocked area is passed on.
		FacebookController.Instance.DoUnlockZoneCall(curr_area.number - 1);
		
		
		EnableNextLevel();		
		Panels();
	}
	
	private void OnClaimAreaFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	/// <summary>
	/// Selecting a level stores it in both the level and player models and loads its data the first
	/// time, when mode is still empty.
	/// </summary>
	private void StartLevel ( int level_id )
	{	
		if (_double_touch == false)
		{
			if (_pop_ups_controller_cs.Audio_Source)
			{
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationClick"));
			}
			
			LevelModel.Instance.current_level				= level_id;
			LevelModel.Instance.level						= AppModel.Instance.levels_library[level_id - 1];
			
			PlayerModel.Instance.player.current_level		= level_id;
			
			if (string.IsNullOrEmpty(LevelModel.Instance.level.mode)) {
				LevelModel.Instance.level.InitLevelData();
			}
			
			// A pre-level panel opens when lives remain or unlimited lives are active (time above
			// -1); otherwise the life panel opens.
			if (PlayerModel.Instance.player.lives > 0 || ChronoModel.Instance.unlimited_lifes_time > -1)
			{
				// The tablet layout is used for screens 800 or more tall, or exactly 768. For
				// example, 768 gets the tablet panel and 720 the phone panel.
				if (AppConfig.Instance.screenHeight >= 800 || AppConfig.Instance.screenHeight == 768)
				{
					_pop_ups_controller_cs.ShowPanel("pre_level_puzzle_tablet");
				}
				else
				{
					_pop_ups_controller_cs.ShowPanel("pre_level_puzzle");
				}
			}
			else
			{
				_pop_ups_controller_cs.ShowPanel("life");
			}
		}
	}
	
	void OnDisable ()
	{	
		// Matches the subscription made in Start.
		AppModel.Instance.DataUpdate	-= AppModelUpdated;
	}
	
	public void SetDepth(int my_depth) {
		min_depth = my_depth;
	}
}
