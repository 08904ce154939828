/*
 * Drives the interactive campaign map: loads a chapter's map prefab under this transform, then
 * every LateUpdate feeds shader parameters for layered parallax scrolling, tiling and a moving
 * scanner, and resizes the drag collider. Touches from the host widget's press and drag events are
 * tracked per touch ID. With one finger down, the finger scan and pointer follow it; with two, map
 * scrolling is turned off and the change in distance between them pinches the scale. All sizing in
 * UpdateMaterial derives from the view area passed to Init. OnActivate resets dragging,
 * multi-touch and the starting scale each time the screen opens.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class CampaignMap : MonoBehaviourExt
	{
		public UIWidget HostWidget;
		public UIScrollView ScrollView;
		public CampaignSelection CampaignSelection;
		public PVECampaignScreen CampaignScreen;
		public FingerScan FingerScan;
		public MapPointer MapPointer;
		
		public float BackgroundSpeed = 0f;
		public float MapSpeed = 0f;
		public float CrosshairsSpeed = 0f;
		public float GridSpeed = 0f;
		public float InterlaceHeight = 0f;
		
		public AnimationCurve ScannerIntensityCurve;

		public Action<bool> OnPress;

		public float ScaleDelta = 0.2f;
		public float ScaleElasticDelta = 0.1f;
		public float ScaleElasticFactor = 2f;
		public float ScaleFactor = 0.0005f;
		public float ScaleDamping = 5f;

		public float ScannerVelocity = 1f;

		/// <summary>
		/// Desired multi-touch state; LateUpdate copies it to the NGUI event handler whenever they
		/// differ, so a toggle takes effect on the next frame.
		/// </summary>
		bool _mutliTouchEnabled;

		UIDragScrollViewCustom _dragScrollView;

		Transform _scrollViewTransform;

		UnityEngine.Object _mapAsset;

		Material _material;
		Vector2 _viewArea;

		/// <summary>
		/// Latest position of each held touch, keyed by touch ID, in the parent's local space; two
		/// or more entries mean a pinch is in progress.
		/// </summary>
		Dictionary<int, Vector2> _touchIdPos = new Dictionary<int, Vector2>();
		/// <summary>
		/// Finger distance on the previous frame, so each frame scales by only the change since
		/// then.
		/// </summary>
		float _lastTouchDist;

		/// <summary>
		/// Seconds after activation over which easing back to the rest scale ramps up to full
		/// strength.
		/// </summary>
		float MAP_AUTOSCALE_DELAY = 1f;
		float _mapAutoScaleDelay = 0f;
		/// <summary>
		/// Rest scale the map eases to when fewer than two fingers are down; a pinch moves it, and
		/// ResetScale puts it back to 1.
		/// </summary>
		float _defaultScale = 1f;

		GameObject _campaignMapPrefabInstance;
		CampaignMapProps _mapProps;

		public void Init(Vector2 viewArea)
		{
			_viewArea = viewArea;
		}

		void Awake()
		{
			_scrollViewTransform = ScrollView.transform;
			
			UIEventListener listener = UIEventListener.Get(HostWidget.gameObject);
			listener.onPress += OnMapPress;
			listener.onDrag += OnMapDrag;

			_dragScrollView = HostWidget.gameObject.GetComponent<UIDragScrollViewCustom>();
		}

		void OnDestroy()
		{
			DestroyMap();

			// explicitly unload assets to reign in memory consumption
			Resources.UnloadUnusedAssets();
		}
	
        public void OnActivate()
		{
			_dragScrollView.Reset();
			
			if (ScreensManager.Instance != null)
			{
				ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
			}
			
			ToggleFingerScan(false);
			ToggleMapPointer(false);
			ToggleMultiTouch(true);
			// The 0.5 goes through the mapScale clamp, so with ScaleDelta 0.2 the map starts at
			// 0.8 and then eases toward the rest scale.
			mapScale = 0.5f;

			_mapAutoScaleDelay = MAP_AUTOSCALE_DELAY;
		}

		public void OnDeactivate()
		{
			ToggleMultiTouch(false);
		}

		void LateUpdate()
		{
			if (UICamera.eventHandler != null && UICamera.eventHandler.allowMultiTouch != _mutliTouchEnabled)
			{
				UICamera.eventHandler.allowMultiTouch = _mutliTouchEnabled;
			}

			// Without a loaded map there is no material or props to drive, so scaling waits too.
			if (_mapProps == null)
			{
				return;
			}

			UpdateMaterial();
			UpdateScaling();
		}

		void OnMapPress(GameObject host, bool pressed)
		{
			LangUtils.InvokeEvent<bool>(OnPress, pressed);

			Vector3 pos = UICamera.currentCamera.ViewportToWorldPoint(UICamera.currentCamera.ScreenToViewportPoint(UICamera.currentTouch.pos));
			UpdateFingerPos(UICamera.currentTouchID, pressed, pos);
		}

		void OnMapDrag(GameObject host, Vector2 delta)
		{
			Vector3 pos = UICamera.currentCamera.ViewportToWorldPoint(UICamera.currentCamera.ScreenToViewportPoint(UICamera.currentTouch.pos));
			UpdateFingerPos(UICamera.currentTouchID, true, pos);
		}
		
		void ToggleMultiTouch(bool toggle)
		{
			_mutliTouchEnabled = toggle;
		}

		public void OnChapterSelected(ChapterRef chapter)
		{
			LoadMap(chapter.chapter_map_prefab_path);
		}

		void ToggleFingerScan(bool toggle)
		{
			FingerScan.Toggle(toggle);
		}

		void ToggleMapPointer(bool toggle, Vector3? pos = null)
		{
			// A null position shows the pointer at its parent's origin; otherwise the world point
			// is converted into the pointer parent's local space.
			MapPointer.Toggle(toggle, pos == null ? Vector3.zero : MapPointer.transform.parent.InverseTransformPoint(pos.Value));
		}

		public void ResetScale()
		{
			_defaultScale = 1;
		}

		//--------------------------------
		#region Calculations
		//-------------------------------

		void UpdateFingerPos(int touchId, bool pressed, Vector3 worldPos)
		{
			Vector3 pos;

			if(pressed)
			{
				pos = transform.parent.InverseTransformPoint(worldPos);

				// When a second finger lands, seed the pinch distance from the first finger's
				// stored position so the first scaling frame adds no jump.
				if(!_touchIdPos.ContainsKey(touchId) && _touchIdPos.Count == 1)
				{
					_lastTouchDist = Vector2.Distance(_touchIdPos.Values.First(), new Vector2(pos.x, pos.y));
				}
	
				_touchIdPos[touchId] = new Vector2(pos.x, pos.y);
			}
			else
			{
				_touchIdPos.Remove(touchId);
			}

			bool multiTouch = _touchIdPos.Count > 1;

			// Scrolling is handed off while pinching, and the scan and pointer show only for a
			// single held finger; on release both are hidden.
			CampaignScreen.ToggleMapScroll(!multiTouch, this);
			ToggleFingerScan(pressed && !multiTouch);
			ToggleMapPointer(pressed && !multiTouch, worldPos);
		}
		
		void UpdateScaling()
		{
			// Clamping frame time to 0.2 s keeps a long hitch from jumping the scale or using up
			// the auto-scale delay at once.
			float deltaTime = Mathf.Clamp(RealTime.deltaTime, 0 , 0.2f);

			if(_mapAutoScaleDelay > 0f)
			{
				_mapAutoScaleDelay -= deltaTime;
			}

			if(_touchIdPos.Count >= 2)
			{
				// Only the first two entries the dictionary returns drive the pinch; further
				// fingers are ignored.
				List<Vector2> touches = _touchIdPos.Values.ToList();
				float newDist = Vector2.Distance(touches[0], touches[1]);
				float diff = newDist - _lastTouchDist;
				_lastTouchDist = newDist;

				// Pinch rate is damped near the limits: with defaults, InverseLerp(0.1, 0.2, |1 −
				// scale|) is 0 at scale 1.05 (full rate), 0.5 at 1.15 (rate divided by 1 + 2·0.5 =
				// 2) and 1 at 1.2 (a third). At full rate a 100-unit spread adds 0.05.
				mapScale += diff * ScaleFactor * 1f/(1f + ScaleElasticFactor * Mathf.InverseLerp(ScaleDelta - ScaleElasticDelta, ScaleDelta, Mathf.Abs(1f - mapScale)));
				// The rest scale excludes the elastic margin, so with defaults a pinch past 1.1
				// springs back to 1.1 on release, and one below 0.9 springs back to 0.9.
				_defaultScale = Mathf.Clamp(mapScale, 1f - ScaleDelta + ScaleElasticDelta, 1f + ScaleDelta - ScaleElasticDelta);
			}
			else
			{
				// Weight InverseLerp(1, 0, delay) is 0 right after activation and reaches 1 as the
				// delay runs out, so easing starts gently.
				mapScale = Mathf.Lerp(mapScale, _defaultScale, deltaTime * ScaleDamping * Mathf.InverseLerp(MAP_AUTOSCALE_DELAY, 0f, _mapAutoScaleDelay));
			}
		}

		/// <summary>
		/// Uniform scale of this transform, read from its x axis; writes clamp to 1 ± ScaleDelta,
		/// which is 0.8 to 1.2 with defaults.
		/// </summary>
		float mapScale
		{
			get
			{
				return transform.localScale.x;
			}
			set
			{
				float v = Mathf.Clamp(value, 1f - ScaleDelta, 1f + ScaleDelta);
				transform.localScale = new Vector3(v, v, v);
			}
		}

		void LoadMap(string mapPrefabPath)
		{
			// The previous map is destroyed first so only one instance and material exist at a
			// time.
			DestroyMap();
			
			_campaignMapPrefabInstance = Utils.LoadAndInstantiate(mapPrefabPath);

			Utils.PlaceUnderAndApplyLayer(_campaignMapPrefabInstance, transform);

			_mapProps = _campaignMapPrefabInstance.GetComponent<CampaignMapProps>();
			_campaignMapPrefabInstance.transform.localScale = new Vector3(_mapProps.ForegroundSize.x, _mapProps.ForegroundSize.y, 1f);

			// Takes the first renderer found; Renderer.material hands back a per-renderer copy,
			// which is why DestroyMap destroys it explicitly.
			_material = _campaignMapPrefabInstance.GetComponentsInChildren<Renderer>()[0].material;

			// The LOD cap comes from the current quality setting, so lower quality settings
			// restrict the shader to cheaper subshaders.
			_material.shader.maximumLOD = Env.qualitySettings.Quality.currentQuality.campaignMapLod;
		}

		public void DestroyMap()
		{
			// _mapProps is left set, but UpdateMaterial stops at its null material check.
			if (_material != null)
			{
				UnityEngine.Object.Destroy(_material);
				_material = null;
			}
			if (_campaignMapPrefabInstance != null)
			{
				UnityEngine.Object.Destroy(_campaignMapPrefabInstance);
				_campaignMapPrefabInstance = null;
			}
		}

		void UpdateMaterial()
		{
			if (_material == null)
			{
				return;
			}

			Vector2 mapSize = _mapProps.ForegroundSize;
			Vector2 colliderSize = GetColliderSize(_viewArea, _mapProps.ColliderSize, MapSpeed);
			
			// Rounding up keeps the widget at least as large as the computed collider.
			HostWidget.width = Mathf.CeilToInt(colliderSize.x);
			HostWidget.height = Mathf.CeilToInt(colliderSize.y);
			HostWidget.ResizeCollider();

			Vector2 backgroundImageSize = GetImageSize(_viewArea, colliderSize, BackgroundSpeed);
			// The background is widened or heightened to its texture's aspect so it is not
			// stretched.
			backgroundImageSize = ScaleUpToAspect(backgroundImageSize, _mapProps.BackgroundSize.x / _mapProps.BackgroundSize.y);
			
			CampaignSelection.SetLinesSizes(GetImageSize(_viewArea, colliderSize, MapSpeed));

			_material.SetVector("Background_ST", new Vector2(mapSize.x / backgroundImageSize.x, mapSize.y / backgroundImageSize.y));
			_material.SetVector("BackgroundSpeed", BackgroundSpeed * Vector2.one);

			_material.SetVector("MapSpeed", MapSpeed * Vector2.one);

			SetTiledTextureParameters("Crosshairs", mapSize);
			_material.SetVector("CrosshairsSpeed", CrosshairsSpeed * Vector2.one);

			SetTiledTextureParameters("Grid", mapSize);
			_material.SetVector("GridSpeed", GridSpeed * Vector2.one);

			Texture scannerTexture = _material.GetTexture("Scanner");
			// The scanner texture, scaled to the map height, repeats across the width: for a
			// 2000×1000 map and a 256×512 texture, 256·1000/512 = 500, giving x tiling 4.
			_material.SetVector("Scanner_ST", new Vector2(mapSize.x / ((float)scannerTexture.width * mapSize.y / (float)scannerTexture.height), 1f));
			// The offset sweeps from 0 to 1 and wraps every 1/ScannerVelocity seconds.
			_material.SetVector("ScannerPos", new Vector2(Mathf.Repeat(Time.time * ScannerVelocity, 1f), 0f));
			
			// Time wraps at the curve's last key so the intensity pattern loops.
			float time = Time.time % (ScannerIntensityCurve.keys[ScannerIntensityCurve.keys.Length - 1]).time;
			_material.SetFloat("ScannerIntensity", ScannerIntensityCurve.Evaluate(time));

			_material.SetFloat("InterlaceLines", mapSize.y / InterlaceHeight);

			// Scroll offset as a fraction of the foreground size, e.g. 500 of 2000 gives 0.25.
			Vector2 cameraShift = _scrollViewTransform.localPosition;
			cameraShift.x = cameraShift.x / _mapProps.ForegroundSize.x;
			cameraShift.y = cameraShift.y / _mapProps.ForegroundSize.y;
			
			_material.SetVector("CameraShift", cameraShift);
		}

		Vector2 GetColliderSize(Vector2 viewArea, Vector2 mainImageSize, float speed)
		{
			// Example: view 1000, image 2000 and speed 0.5 give 1000 / 0.5 + 1000 = 3000; at speed
			// 1 the result equals the image size.
			return (mainImageSize - viewArea) / speed + viewArea;
		}

		Vector2 GetImageSize(Vector2 viewArea, Vector2 colliderSize, float speed)
		{
			// Below speed 1 this blends collider and view size, undoing GetColliderSize: speed
			// 0.5, collider 3000 and view 1000 give 1500 + 500 = 2000.
			if(speed < 1f)
			{
				return speed * colliderSize + (1f - speed) * viewArea;
			}
			
			return speed * (2f * viewArea + colliderSize);
		}

		//scales up provided size to match target aspect retio
		Vector2 ScaleUpToAspect(Vector2 target, float aspect)
		{
			Vector2 result = target;

			// Only one side grows: 1600×900 with aspect 2 becomes 1800×900, and an equal aspect
			// returns the input unchanged.
			float targetAspect = result.x / result.y;
			if(aspect > targetAspect)
			{
				result.x = result.y * aspect;
			}
			else if(aspect < targetAspect)
			{
				result.y = result.x / aspect;
			}

			return result;
		}

		//sets general shader parameters to tile the specified texture  
		void SetTiledTextureParameters(string name, Vector2 mainImageSize)
		{
			Texture texture = _material.GetTexture(name);
			Vector2 textureSize = new Vector2(texture.width, texture.height);

			// Tiling is how many texture widths fit: a 2000-wide map over a 256-wide texture
			// repeats 7.8125 times.
			_material.SetVector(name + "_ST", new Vector2(mainImageSize.x/textureSize.x, mainImageSize.y/textureSize.y));
		}
		#endregion
	}
}
