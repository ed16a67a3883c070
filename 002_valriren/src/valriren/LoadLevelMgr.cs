/*
 * Switches Unity scenes and tears down the old one first. The LoadLevel overloads all funnel into
 * the four-argument version, which turns off touch input, clears caches, and then takes the
 * synchronous or coroutine path. Both paths unload resources, reset the PvP engine and destroy the
 * current scene's root objects before loading. The stored callback runs once, from
 * OnLevelWasLoaded. For synchronized PvP, only the host triggers the load through TNManager, and
 * each peer's handler loads the scene asynchronously while updating the loading screen.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace valriren
{
	public class LoadLevelMgr : MonoBehaviour
	{
		/// <summary>
		/// Set by each load path and run, then cleared, by OnLevelWasLoaded.
		/// </summary>
		System.Action 		LevelLoadCallback = null;
		/// <summary>
		/// Assigned only by the synchronized PvP path; the ordinary coroutine path uses its own
		/// local loading screen.
		/// </summary>
		UI_LoadingScreen	loadingUI = null;

		#region Load Level
		public void LoadLevel(string levelName)
		{
			LoadLevel(levelName, true, null);
		}

		public void LoadLevel(string levelName, bool showLoading)
		{
			LoadLevel(levelName, showLoading, null);
		}

		public void LoadLevel(string levelName, System.Action callback)
		{
			LoadLevel(levelName, true, callback);
		}

		public void LoadLevel(string levelName, bool showLoading, System.Action callback)
		{
			// Touch input is turned off only when an EasyTouch instance exists.
			if (EasyTouch.instance)
			{
				EasyTouch.SetEnabled(false);
			}
			GridsTrigger.ClearResource();
			PrefabsManager.Clear();
			UI_Mode.Reset();
			UniLog.Log(string.Format("LoadLevel {0} , Show Loading = {1}", levelName, showLoading));
			if (showLoading)
			{
				LoadLevelASync(levelName, callback);
			}
			else
			{
				LoadLevelSync(levelName, callback);
			}
		}

		void LoadLevelSync(string levelName)
		{
			LoadLevelSync(levelName, null);
		}

		void LoadLevelSync(string levelName, System.Action callback)
		{
			LevelLoadCallback = callback;
			if (!string.IsNullOrEmpty(levelName))
			{
				// Resources are unloaded and the scene is torn down before the load call, so the
				// new scene does not start with the old scene's root objects.
				GameMgr.Assets.UnloadAllRes();
				PvpEngine.ResetPvpEngine();
				DestroyScene();
				Application.LoadLevel(levelName);
				Resources.UnloadUnusedAssets();
			}
		}

		void LoadLevelASync(string levelName)
		{
			LoadLevelASync(levelName, null);
		}

		void LoadLevelASync(string levelName, System.Action callback)
		{
			StartCoroutine(LoadLevelAsyncCoroutine(levelName, callback));
		}

		IEnumerator LoadLevelAsyncCoroutine(string levelName, System.Action callback)
		{
			LevelLoadCallback = callback;
			if (!string.IsNullOrEmpty(levelName))
			{
				GameMgr.Assets.UnloadAllRes();
				PvpEngine.ResetPvpEngine();
				DestroyScene();

				UI_LoadingScreen loadingUI = UI_LoadingScreen.Create();
				loadingUI.Show();
				// Yielding the AsyncOperation resumes the coroutine only after the scene load has
				// finished.
				AsyncOperation asyncOp = Application.LoadLevelAsync(levelName);
				loadingUI.SetProgress(1f);
				yield return asyncOp;
				loadingUI.SetProgress(1f);
				loadingUI.Hide();
				// Waits one more frame before collecting garbage and unloading unused assets.
				yield return null;
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
			}
			else
			{
				// With an empty name nothing is loaded, so the callback is run directly here; the
				// synchronous path does nothing in that case.
				OnLevelWasLoaded();
			}
		}
		#endregion

		#region Destroy Scene
		/// <summary>
		/// Destroys the scene,except for the DontDestroyObject and the main camera and dynamic created singleton
		/// </summary>
		protected void DestroyScene()
		{
			LevelObjectStructure levelStruct = GetLevelStructure();

			UniLog.Log(string.Format("Destroying Level [{0}] , {1}", Application.loadedLevelName, levelStruct.debugInfo));
			// Unity defers Destroy to the end of the frame, so these objects still exist while the
			// rest of the calling load method runs.
			foreach (GameObject go in levelStruct.normalObjs)
			{
				Destroy(go);
			}
			if (levelStruct.levelSingletonRoot != null)
			{
				Destroy(levelStruct.levelSingletonRoot);
			}
		}

		protected LevelObjectStructure GetLevelStructure()
		{
			LevelObjectStructure levelStruct = new LevelObjectStructure();
			levelStruct.mainCam = (Camera.main != null) ? Camera.main.transform.root.gameObject : null;
			// FindObjectsOfType returns only active objects, and only root objects are classified,
			// since destroying a root also removes its children.
			GameObject[] allObj = FindObjectsOfType(typeof(GameObject)) as GameObject[];
			foreach (GameObject go in allObj)
			{
				if (go.transform.parent != null)
				{
					continue;
				}
				else if (go.name == SiegeConfig.globalSingletonRoot)
				{
					levelStruct.globalSingletonRoot = go;
				}
				else if (go.name == SiegeConfig.levelSingletonRoot)
				{
					levelStruct.levelSingletonRoot = go;
				}
				else if (IsDontDestroyObject(go))
				{
					levelStruct.dontDestroyObjes.Add(go);
				}
				else
				{
					// The main camera's root is kept even though it matches none of the rules
					// above.
					if (go == levelStruct.mainCam)
					{
						continue;
					}
					levelStruct.normalObjs.Add(go);
				}
			}

			return levelStruct;
		}

		protected bool IsDontDestroyObject(GameObject go)
		{
			if (go == null)
			{
				return false;
			}
			return go.GetComponent<DontDestroyOnLoad>() != null;
		}
		#endregion Destroy Scene


		public void OnLevelWasLoaded()
		{
			// GameMgr is notified before the stored callback runs, and the callback is cleared
			// afterwards so a later load cannot run it again.
			GameMgr.Instance.OnLevelWasLoaded();

			if (LevelLoadCallback != null)
			{
				LevelLoadCallback();
				LevelLoadCallback = null;
			}

			if (loadingUI != null)
			{
				Destroy(loadingUI.gameObject);
				loadingUI = null;
			}
		}

		#region SyncPvp&Stage
		public void LoadSyncPvpBattleLevel(string levelName)
		{
			if (!string.IsNullOrEmpty(levelName))
			{
				GameMgr.Assets.UnloadAllRes();
				PvpEngine.ResetPvpEngine();
				DestroyScene();

				loadingUI = UI_LoadingScreen.Create();

				// Every peer registers the load handler, but only the host calls
				// TNManager.LoadLevel, passing the PvP logical frame rate.
				TNManager.client.onLoadLevel = OnLoadSyncPvpBattleLevel;
				if (TNManager.isHosting)
				{
					TNManager.LoadLevel(levelName, PvpEngine.LogicalFrameRate);
				}
			}
		}

		private void OnLoadSyncPvpBattleLevel(string levelName)
		{
			if (!string.IsNullOrEmpty(levelName))
			{
				TNManager.AsyncLoad = true;
				// The coroutine is started by name, so this string must match the method name
				// LoadLevelCoroutine exactly.
				StartCoroutine("LoadLevelCoroutine", levelName);
			}
		}

		private IEnumerator LoadLevelCoroutine(string levelName)
		{
			yield return null;	//break event of TNM

			AsyncOperation loadLevelOperation = Application.LoadLevelAsync(levelName);
			// With activation held back, Unity stops reporting progress at 0.9 once loading is
			// done, so the loop feeds the loading screen until then and the scene activates only
			// after the flag is set.
			loadLevelOperation.allowSceneActivation = false;

			while (loadLevelOperation.progress < 0.9f)
			{
				if (loadingUI != null)
				{
					loadingUI.SetProgress(loadLevelOperation.progress);
				}
				yield return null;
			}

			loadLevelOperation.allowSceneActivation = true;
			yield return loadLevelOperation;
			loadLevelOperation = null;
			// AsyncLoad is reset only after the new scene has activated.
			TNManager.AsyncLoad = false;
			// loadingUI may already have been destroyed by OnLevelWasLoaded.
			if (loadingUI != null)
			{
				loadingUI.SetProgress(1f);
				loadingUI.Hide();
			}
		}
		#endregion SyncPvp&Stage

	}

	/// <summary>
	/// Result of GetLevelStructure: root objects to destroy, roots to keep, and the two singleton
	/// roots found by name.
	/// </summary>
	public class LevelObjectStructure
	{
		public GameObject globalSingletonRoot;
		public GameObject levelSingletonRoot;

		public GameObject mainCam;
		public List<GameObject> normalObjs = new List<GameObject>();
		public List<GameObject> dontDestroyObjes = new List<GameObject>();

		public string debugInfo
		{
			get
			{
				return string.Format
					(
					"Normal Object Count = {0} , Dont Destroy Object Count = {1} , LevelSingleton = {2} , GlobalSingleton = {3} , MainCamera = {4}",
					normalObjs.Count , dontDestroyObjes.Count , levelSingletonRoot , globalSingletonRoot, mainCam
					);
			}
		}

	}
}
