/*
 * Splash screen that loads the scene at build index 1 additively after a short delay. Once at
 * least two seconds have passed and loading is done, it may authenticate the game service, then
 * destroys itself.
 */
using UnityEngine;
using SA.Common.Pattern;
using SA.Android.SavedGames;


public class Splash : MonoBehaviour {
	AsyncOperation _aOperation;
	bool _done;
	bool _deleted;
	bool _loadingStarted;
	float _timer;
	bool _skipServiceConnection;


	// Use this for initialization
	void Start () {
		// The service connection is skipped entirely when the GameCenter.STORAGE_CONNECT key is
		// stored.
		_skipServiceConnection = GameDataController.Exists(GameCenter.STORAGE_CONNECT);

		var children = GetComponentsInChildren<Transform>();
		for (int i = 0; i < children.Length; i++) {
			Debug.Log("启动页=="+children[i].name+"=i="+i);
			if (children[i].name.Equals("SplashCar")) {
				children[i].gameObject.SetActive(false);
			}
			if (children[i].name.Equals("GaldetoLogo")) {
				children[i].gameObject.SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (_deleted) {return;}
		_timer += Time.deltaTime;
		if (!_loadingStarted) {
			if (_timer > 0.2f) {
				_loadingStarted = true;
				_aOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1, UnityEngine.SceneManagement.LoadSceneMode.Additive);
			}
		}
		// Destroy runs on the frame after _done is set, and _deleted stops any further work.
		if (_done) {
			Destroy(gameObject);
			_deleted = true;
		}
		// The load starts at 0.2 seconds, so _aOperation is already set by this check; the splash
		// stays at least two seconds.
		if (_timer > 2f) {
			if (_aOperation.isDone) {
				_done = true;
				if (!_skipServiceConnection && GameCenter.Instance !=null && !DeviceSettings.RunningOnTV) {
					// On the first run only the DroidFirst marker is saved; authentication happens
					// from the next launch on.
					if (GameDataController.Exists("DroidFirst")) {
							GameCenter.Instance.Authenticate(true);
					} else {
						GameDataController.Save(1, "DroidFirst");
					}
				}
				_timer = 0f;
			}
		}
	}
}
